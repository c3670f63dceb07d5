using System;
using System.Configuration;
using System.Linq;
using Microsoft.Web.Administration;

namespace AUConfig
{
    /// <summary>
    /// Each method opens its own ServerManager and commits on its own, so a failure in a later step
    /// leaves earlier commits in place.
    /// </summary>
    public class IISWork
    {
        public static void SetAppPool(string myAppPoolName, string myAppPoolUser, string myAppPoolPass)
        {

            //'Used to query the current OS version
            string osVersion = ServerInfo.GetOSVersion();

            //'Create the app pool
            var mgr = new ServerManager();

            // This throws if a pool of this name already exists; Form1 removes the old one first.
            var appPool1 = mgr.ApplicationPools.Add(myAppPoolName);

            appPool1.AutoStart = true;

            appPool1.ManagedPipelineMode = ManagedPipelineMode.Integrated;

            appPool1.ManagedRuntimeVersion = "v4.0";

            // A zero idle timeout together with a zero periodic restart means the pool is never
            // stopped for idleness and never recycled on a timer.
            appPool1.ProcessModel.IdleTimeout = TimeSpan.Zero;

            appPool1.Recycling.PeriodicRestart.Time = TimeSpan.Zero;

            /*
            'Configure Always Running/Preload for the app pool, except
            'on 2012 versions that are not R2
            */
            if (osVersion.Contains("2012"))
            {
                if (osVersion.Contains("R2"))
                {
                    appPool1.SetAttributeValue("startmode", "AlwaysRunning");
                    appPool1.SetAttributeValue("autostart", true);
                }
            }
            else
            {
                // Any product name without "2012" takes this branch, including the empty string
                // GetOSVersion returns when the name can't be read.
                appPool1.SetAttributeValue("startmode", "AlwaysRunning");
                appPool1.SetAttributeValue("autostart", true);
            }

            //'Setting the Application Pool Process Model identity
            //'This must be set to NetworkService prior to changing to a custom account, as a
            //'bug in the IIS API does not correctly update the password if just setting the
            //'custom account. If the account is already set to NetworkService, setting it again
            //'has no effect so we can safely set it to NetworkService and then set the custom account
            appPool1.ProcessModel.IdentityType = ProcessModelIdentityType.NetworkService;
            appPool1.ProcessModel.IdentityType = ProcessModelIdentityType.SpecificUser;

            appPool1.ProcessModel.UserName = myAppPoolUser;

            appPool1.ProcessModel.Password = myAppPoolPass;

            //'Save the configuration settings
            mgr.CommitChanges();
        }


        /// <summary>
        /// Requires a site named "Default Web Site", and fails when /AlertUpdate is already an
        /// application there.
        /// </summary>
        public static string CreateSite(string myAppPoolName)
        {
            //'Create the website
            var mgr = new ServerManager();

            //'Create path to physical location folder on server for AlertUpdate
            Site default_web_site = mgr.Sites["Default Web Site"];
            // The root path is often stored with variables. For example,
            // %SystemDrive%\inetpub\wwwroot becomes C:\inetpub\wwwroot\AlertUpdate.
            string physical_path_to_alertupdate = Environment.ExpandEnvironmentVariables(default_web_site.Applications["/"].VirtualDirectories["/"].PhysicalPath) + @"\AlertUpdate";
            // The folder is not created here; SetConfig expects a Web.config to already exist in
            // it.
            Application my_app1 = default_web_site.Applications.Add("/AlertUpdate", physical_path_to_alertupdate);

            my_app1.ApplicationPoolName = myAppPoolName;

            // Preload pairs with the AlwaysRunning start mode set on the pool.
            my_app1.SetAttributeValue("preloadEnabled", true);

            mgr.CommitChanges();
            return physical_path_to_alertupdate;
        }




        public static void SetConfig(string msSvrBox, string path, string dbSvrBox, string dbNameBox)
        {

            //put the settings in the web.config on the remote server
            string filePath = path + @"\Web.config";
            var configFile = new ExeConfigurationFileMap {ExeConfigFilename = filePath};
            var config = ConfigurationManager.OpenMappedExeConfiguration(configFile, ConfigurationUserLevel.None);
            // The indexer returns null for a missing key. MSServer, DBSvr, DBName and Splinter
            // must therefore already exist in Web.config.
            config.AppSettings.Settings["MSServer"].Value = msSvrBox;
            config.AppSettings.Settings["DBSvr"].Value = dbSvrBox;
            config.AppSettings.Settings["DBName"].Value = dbNameBox;
            // A key is generated only when Splinter is empty, so a reinstall keeps the existing
            // one.
            if (config.AppSettings.Settings["Splinter"].Value == "")
            {
                config.AppSettings.Settings["Splinter"].Value = rocco.GetKey();
            }
            // forceSaveAll writes the file even when nothing changed.
            config.Save(ConfigurationSaveMode.Minimal, true);
        }


        /// <summary>
        /// The application is removed before the pool so no application is left pointing at a
        /// deleted pool.
        /// </summary>
        public static void ResetWebsite()
        {
            //'Delete the website if it exists
            DeleteWebsite();

            //'Delete the application pool, if it exists
            DeleteApplicationPool();
        }

        static void DeleteApplicationPool()
        {
            var mgr = new ServerManager();
            ApplicationPool myAppPool = mgr.ApplicationPools["AlertUpdateAppPool"];
            if (myAppPool != null)
            {
                mgr.ApplicationPools.Remove(myAppPool);
                mgr.CommitChanges();
            }

        }

        static void DeleteWebsite()
        {

            var mgr = new ServerManager();
            Site default_web_site = mgr.Sites["Default Web Site"];

            // Only the /AlertUpdate application is removed, not the site. When it is absent,
            // nothing is committed.
            Application app = default_web_site.Applications["/AlertUpdate"];
            if (app != null)
            {
                default_web_site.Applications.Remove(app);
                mgr.CommitChanges();
            }

        }

        /// <summary>
        /// The name must match the one Form1 passes to SetAppPool.
        /// </summary>
        public static bool PoolExists()
        {
            bool pool_exists = false;
            using (ServerManager mgr = new ServerManager())
            {

                pool_exists = mgr.ApplicationPools.Any(t => t.Name == "AlertUpdateAppPool");
            }
            
            return pool_exists;
        }


    }
}
