/*
 * Runs a one-button setup of the AlertUpdate site and its connector. The constructor prefills the
 * database server and name from the Operations Manager setup registry key. The Install click then
 * checks the app pool account, rebuilds the IIS application pool and site, and writes the site's
 * settings. After that it creates the connector, its subscription and a resolution state, each
 * only where it is absent. Each finished step adds a line through Status, and the gathered status
 * text is finally passed to rocco.CreateEventLog. An exception ends the run at the failing step,
 * and its message becomes the last line.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AUConfig
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();

            //Prefill the database boxes from the SCOM setup key, where present
            DBInfo dbInfo = GetDBInfo();
            dbSvrBox.Text = dbInfo.DatabaseServerName;
            dbNameBox.Text = dbInfo.DatabaseName;
        }

        /// <summary>
        /// Registry.GetValue returns null when the Setup key itself is missing and "" when only the
        /// value is missing. Either way the box shows empty text.
        /// </summary>
        static DBInfo GetDBInfo()
        {
            string setupKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Microsoft Operations Manager\3.0\Setup";
            return new DBInfo
            {
                DatabaseServerName = (string)Registry.GetValue(setupKey, "DatabaseServerName", ""),
                DatabaseName = (string)Registry.GetValue(setupKey, "DatabaseName", "")
            };
        }

        void Status(string message)
        {
            statusBox.AppendText(message + Environment.NewLine);
        }

        /// <summary>
        /// The steps run in a fixed order because later ones use earlier results; for example, the
        /// site path from CreateSite feeds SetConfig.
        /// </summary>
        private void installButton_Click(object sender, EventArgs e)
        {
            statusBox.Clear();
            try
            {
                // Nothing in IIS or the management group is touched until the account passes, so a
                // wrong password leaves no pool or site behind.
                if (!rocco.CheckADuser(userNameBox.Text, passWordBox.Text, myDomainBox.Text))
                {
                    Status("The account " + myDomainBox.Text + "\\" + userNameBox.Text + " could not be validated. Install stopped.");
                    return;
                }
                Status("Account validated.");

                // An existing pool means an earlier install, so the website and pool are removed
                // first and then recreated with the current account.
                if (IISWork.PoolExists())
                {
                    IISWork.ResetWebsite();
                    Status("Existing website and application pool removed.");
                }
                IISWork.SetAppPool("AlertUpdateAppPool", myDomainBox.Text + "\\" + userNameBox.Text, passWordBox.Text);
                Status("Application pool AlertUpdateAppPool created.");
                string path = IISWork.CreateSite("AlertUpdateAppPool");
                Status("Website created at " + path + ".");
                IISWork.SetConfig(msSvrBox.Text, path, dbSvrBox.Text, dbNameBox.Text);
                Status("Website configuration updated.");

                // The presence checks let the installer run again without duplicating the
                // connector, subscription or resolution state.
                if (!Connector.IsConnectorPresent(msSvrBox.Text))
                {
                    Connector.CreateConnector(msSvrBox.Text);
                    Status("Connector created.");
                }
                else
                {
                    Status("Connector already present.");
                }
                if (!Connector.IsSubPresent(msSvrBox.Text))
                {
                    Connector.CreateConfig(msSvrBox.Text);
                    Status("Connector subscription created.");
                }
                else
                {
                    Status("Connector subscription already present.");
                }
                // Convert.ToByte accepts only 0 to 255. For example, "10" gives 10, while "300" or
                // "abc" throws, and that exception is reported by the catch after the IIS and
                // connector steps are already done.
                byte resNumber = Convert.ToByte(resNumberBox.Text);
                if (!Connector.IsResStatePresent(msSvrBox.Text, resNumber))
                {
                    Connector.CreateResState(msSvrBox.Text, resNumber, resNameBox.Text);
                    Status("Resolution state created.");
                }
                else
                {
                    Status("Resolution state already present.");
                }

                // The event log gets the status box text exactly as shown, one line per completed
                // step.
                rocco.CreateEventLog(statusBox.Text);
            }
            catch (Exception ex)
            {
                Status(ex.Message);
            }
        }
    }
}
