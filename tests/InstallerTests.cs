/*
 * Runs the AUConfig installer form and the removeAUC program against IIS and management group
 * files kept in a fresh temporary folder. The constructor points the environment variables at that
 * folder; NTLM_USER_FILE is the file PrincipalContext.ValidateCredentials matches
 * DOMAIN:user:password lines against. Install fills the form's boxes by control name, clicks
 * Install and returns the status text. RemoveAUC runs the built program and returns its output,
 * which should be empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AUConfig;
using Microsoft.EnterpriseManagement;
using Microsoft.Web.Administration;
using Xunit;

namespace Tests
{
    /// AUConfig's Form1 and removeAUC against the stand-ins' files in a folder of their own.
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The connector id the installer is expected to register and removeAUC to remove.
        /// </summary>
        const string ConnectorId = "dc36fc3e-4319-49da-a7c5-bd3d10d724ca";
        /// <summary>
        /// A new GUID per test instance keeps the files of separate tests apart.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "alertupdate-install-" + Guid.NewGuid().ToString("N"));
        readonly string iisConfig, scomState;

        public InstallerTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "wwwroot/AlertUpdate"));
            iisConfig = Path.Combine(dir, "applicationHost.config");
            scomState = Path.Combine(dir, "scom.xml");
            Environment.SetEnvironmentVariable("IIS_CONFIG_FILE", iisConfig);
            Environment.SetEnvironmentVariable("SCOM_STATE_FILE", scomState);
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", SiteFixture.Root + "/stubs/ntlm_users");
        }

        /// <summary>
        /// Deletes the folder and everything the installer or removeAUC wrote in it.
        /// </summary>
        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Controls can be found by these strings because the designer gives each control the same
        /// Name and adds it directly to the form.
        /// </summary>
        static string Install(string password)
        {
            using (var form = new Form1())
            {
                string[] boxes = { "msSvrBox", "dbSvrBox", "dbNameBox", "myDomainBox", "userNameBox", "passWordBox", "resNumberBox", "resNameBox" };
                string[] values = { "scom01", "sql01", "OperationsManager", "DOMAIN", "scomadmin", password, "10", "Updated by Connector" };
                for (int i = 0; i < boxes.Length; i++)
                    form.Controls[boxes[i]].Text = values[i];
                // Button.PerformClick does nothing unless the button can be selected, which needs
                // the form to be shown.
                form.Show();
                ((Button)form.Controls["installButton"]).PerformClick();
                return form.Controls["statusBox"].Text;
            }
        }

        [Fact]
        public void InstallSetsUpThePoolTheSiteItsConfigAndTheConnector()
        {
            // SetConfig updates the site's Web.config, so a copy of the real one is placed where
            // the site is created.
            File.Copy(Path.Combine(SiteFixture.Root, "AlertUpdate/Web.config"), Path.Combine(dir, "wwwroot/AlertUpdate/Web.config"));
            string status = Install("Passw0rd!");
            // Ending on the resolution-state line means every step ran without an exception.
            Assert.EndsWith("Resolution state created.", status.Trim());

            var iis = new ServerManager();
            Assert.Equal("DOMAIN\\scomadmin", iis.ApplicationPools["AlertUpdateAppPool"].ProcessModel.UserName);
            Assert.Equal("AlertUpdateAppPool", iis.Sites["Default Web Site"].Applications["/AlertUpdate"].ApplicationPoolName);
            var settings = XDocument.Load(Path.Combine(dir, "wwwroot/AlertUpdate/Web.config")).Descendants("add")
                .Where(e => e.Attribute("key") != null).ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            Assert.Equal(new[] { "scom01", "sql01", "OperationsManager" }, new[] { settings["MSServer"], settings["DBSvr"], settings["DBName"] });
            Assert.NotEmpty(settings["Splinter"]);

            var mg = new ManagementGroup("scom01");
            Assert.True(mg.GetConnectorFrameworkAdministration().GetMonitoringConnector(new Guid(ConnectorId)).Initialized);
            Assert.Equal(new Guid(ConnectorId), mg.ConnectorFramework.GetConnectorSubscription("SCOM.Alert.Update.Connector.Pro").MonitoringConnectorId);
            Assert.Equal("Updated by Connector", mg.OperationalData.GetMonitoringAlertResolutionState(10).Name);

            // A second install finds the connector already present and still leaves only one
            // connector and one pool.
            Assert.Contains("Connector already present.", Install("Passw0rd!"));
            Assert.Single(new ManagementGroup("scom01").GetConnectorFrameworkAdministration().GetMonitoringConnectors());
            Assert.Single(new ServerManager().ApplicationPools);

            // ResetWebsite removes the pool, and a second call on the emptied configuration must
            // not throw.
            IISWork.ResetWebsite();
            Assert.Empty(new ServerManager().ApplicationPools);
            IISWork.ResetWebsite();
        }

        [Fact]
        public void InstallWithAWrongPasswordStopsBeforeIIS()
        {
            // The account check fails, so the IIS configuration file is never written.
            Assert.Contains("could not be validated", Install("wrong"));
            Assert.False(File.Exists(iisConfig));
        }

        static string RemoveAUC()
        {
            // MONO_IOMAP=all makes Mono match file paths without regard to case or slash
            // direction.
            var start = new ProcessStartInfo("mono", SiteFixture.Root + "/removeAUC/bin/removeAUC.exe") { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void RemoveAUCRemovesTheSiteThePoolAndTheConnector()
        {
            // An IIS configuration with the root application, the AlertUpdate application and its
            // pool.
            new XElement("configuration", new XElement("system.applicationHost",
                new XElement("applicationPools", new XElement("add", new XAttribute("name", "AlertUpdateAppPool"))),
                new XElement("sites", new XElement("site", new XAttribute("name", "Default Web Site"),
                    new XElement("application", new XAttribute("path", "/")),
                    new XElement("application", new XAttribute("path", "/AlertUpdate"), new XAttribute("applicationPool", "AlertUpdateAppPool")))))).Save(iisConfig);
            // A management group with the connector, its subscription, an unrelated subscription,
            // and an alert tied to the connector.
            new XElement("ManagementGroup",
                new XElement("Connector", new XAttribute("Id", ConnectorId), new XAttribute("Initialized", true)),
                new XElement("Subscription", new XAttribute("Name", "SCOM.Alert.Update.Connector.Pro"), new XAttribute("ConnectorId", ConnectorId)),
                new XElement("Subscription", new XAttribute("Name", "Other"), new XAttribute("ConnectorId", Guid.NewGuid())),
                new XElement("Alert", new XAttribute("Id", "1"), new XAttribute("ConnectorId", ConnectorId))).Save(scomState);

            Assert.Equal("", RemoveAUC());

            XElement iis = XElement.Load(iisConfig);
            Assert.Empty(iis.Descendants("applicationPools").Elements());
            Assert.Equal(new[] { "/" }, iis.Descendants("application").Select(a => (string)a.Attribute("path")));
            XElement scom = XElement.Load(scomState);
            Assert.Empty(scom.Elements("Connector"));
            // Only the connector's own subscription is removed, and the alert is kept but loses
            // its ConnectorId.
            Assert.Equal(new[] { "Other" }, scom.Elements("Subscription").Select(s => (string)s.Attribute("Name")));
            Assert.Null(scom.Element("Alert").Attribute("ConnectorId"));

            // Running again on an already cleaned state must also finish silently.
            Assert.Equal("", RemoveAUC());

            // the pool and the connector left by an earlier run, without the application
            iis.Element("system.applicationHost").Element("applicationPools").Add(new XElement("add", new XAttribute("name", "AlertUpdateAppPool")));
            iis.Save(iisConfig);
            scom.Add(new XElement("Connector", new XAttribute("Id", ConnectorId), new XAttribute("Initialized", true)));
            scom.Save(scomState);
            Assert.Equal("", RemoveAUC());
            Assert.Empty(XElement.Load(iisConfig).Descendants("applicationPools").Elements());
            Assert.Empty(XElement.Load(scomState).Elements("Connector"));
        }
    }
}
