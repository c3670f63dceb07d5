/*
 * Reads and saves site settings and installs the license key. The POST Index writes four filter
 * values into web.config appSettings; they share names with the SiteGlobal switches that
 * Workflow.GetWorkflowsSQL reads. SetKey checks a key with Quarovel.InstallKey. If the key is
 * valid with days remaining, SetKey stores it as Splinter both in web.config and in the config
 * file of the service executable, which is found through the registry. Both POST actions return
 * the _InstallLoading partial with a ProcessResult that holds an HTML message and a success flag.
 */
using System.Configuration;
using System;
using System.Web;
using System.Web.Mvc;
using AlertUpdate.Models;
using System.Web.Configuration;
using Microsoft.Win32;

namespace AlertUpdate.Controllers
{
    public class SettingsController : Controller
    {
        [HttpGet]
        public ActionResult Index()
        {
            var setting = Settings.GetSettings();
            return View(setting);
        }
        [HttpPost]
        public ActionResult Index(string ExcludedMpIDs, string PerformanceCollectionDisabled, string EventCollectionDisabled, string DeprecatedDisabled)
        {
            // process is returned as is when the try fails, so it must exist before the try.
            ProcessResult process = new ProcessResult();
            try
            {
                string result = "";
                ProcessResult processres = new ProcessResult();
                System.Configuration.Configuration configurationFile = WebConfigurationManager.OpenWebConfiguration("~");
                AppSettingsSection section = (AppSettingsSection)configurationFile.GetSection("appSettings");
                if (section != null)
                {
                    // Each key must already be present in appSettings. A missing key gives null,
                    // the Value assignment throws, and the catch reports an error.
                    section.Settings["ExcludedMpIDs"].Value = ExcludedMpIDs;
                    section.Settings["PerformanceCollectionDisabled"].Value = PerformanceCollectionDisabled;
                    section.Settings["EventCollectionDisabled"].Value = EventCollectionDisabled;
                    section.Settings["DeprecatedDisabled"].Value = DeprecatedDisabled;
                    configurationFile.Save();
                }
                result = "<b>Sucess:</b> Configuration has been updated successfully";
                processres.Message = result;
                processres.Successful = true;
                process = processres;
            }
            catch (Exception)
            {
                process.Message = "<b>Error:</b> updating configuration";
                process.Successful = false;
            }
            return PartialView("_InstallLoading", process);
        }

        public ActionResult SetKey(string LicenseKey)
        {
            ProcessResult process = new ProcessResult();
          try
            {
                string result = "";
                ProcessResult processres = new ProcessResult();
                processres.Successful = true;
                System.Configuration.Configuration configurationFile = WebConfigurationManager.OpenWebConfiguration("~");
                AppSettingsSection section = (AppSettingsSection)configurationFile.GetSection("appSettings");
                Quarovel CheckStatus = Quarovel.InstallKey(LicenseKey);
                // A key is installed only when Quarovel marks it valid and it has more than zero
                // days left. A key with exactly zero days counts as expired.
                if (CheckStatus.LicenseValid == true && CheckStatus.NumberOfDayRemaining > 0)
                {
                    if (section != null)
                    {
                        section.Settings["Splinter"].Value = LicenseKey;
                        // The service's config is changed before web.config is saved. If that step
                        // throws, web.config keeps the old key, while the service file may already
                        // hold the new one.
                        UpdateServiceLicense(LicenseKey);
                        result = "<b>Sucess:</b> License Key has been installed successfully.";
                        configurationFile.Save();
                    }
                }
                else
                {
                    result = "<b>Error:</b> License Key Invalid or Expired.  Please contact support@alertconnector.example";
                    processres.Successful = false;
                }
                processres.Message = result;
                process = processres;
            }
            catch (Exception ex)
            {
                String strMessage = ex.Message;
                // These two messages are the ones Base-64 decoding or decryption give for
                // malformed input. They are swapped for a plain invalid-key message; any other
                // message is shown as is.
                if (strMessage == "Invalid length for a Base-64 char array or string." || strMessage == "Length of the data to decrypt is invalid.")
                {
                    strMessage = "License Key Invalid.  Please contact support@alertconnector.example";
                }
                process.Message = "<b>Error:</b> " + strMessage;
                process.Successful = false;
            }
            return PartialView("_InstallLoading", process);
        }

        /// <summary>
        /// Overwrites the Splinter setting in the config of the service executable in the install
        /// folder, saving only the entries that changed. When GetInstallLocation returns "", the
        /// path is just the bare file name.
        /// </summary>
        void UpdateServiceLicense(string LicenseKey)
        {
            String Location = GetInstallLocation() + "AlertUpdateConnectorPro.exe";
            var updateConfigurationFile = ConfigurationManager.OpenExeConfiguration(Location);
            updateConfigurationFile.AppSettings.Settings["Splinter"].Value = LicenseKey;
            updateConfigurationFile.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Reads the Path value under HKLM through the 64-bit registry view, so a 32-bit process
        /// sees the same key. The key is opened for writing. A missing key or any error gives an
        /// empty string. The value is joined directly to a file name, so it must end in a
        /// backslash.
        /// </summary>
        public static string GetInstallLocation()
        {
            string path = "";
            try
            {
                RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                localKey = localKey.OpenSubKey(@"SOFTWARE\EVTENEX\SCOM Alert Update Connector Pro", true);
                if (localKey != null)
                {
                    path = localKey.GetValue("Path", true).ToString();
                }
            }
            catch (Exception)
            {

            }
            return path;
        }

    }
}
