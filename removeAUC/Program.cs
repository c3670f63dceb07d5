/*
 * Removes the "/AlertUpdate" web application and its IIS application pool from the local server,
 * then tears down one monitoring connector in the local management group. Main looks for the pool
 * first, and only if it exists removes the application and then the pool. Connector cleanup runs
 * whether or not the pool existed. All steps share one try block, so the first exception skips the
 * remaining steps and only its message is printed.
 */
using System;
using System.Linq;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;
using Microsoft.Web.Administration;

namespace removeAUC
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (PoolExists())
                {
                    ResetWebsite();
                }

                DeleteConnector();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }   
        }

        static private bool PoolExists()
        {
            var poolexists = false;
            using (var mgr = new ServerManager())
            {
                // Names are matched with exact, case-sensitive string equality.
                poolexists = mgr.ApplicationPools.Any(t => t.Name == "AlertUpdateAppPool");
            }

            return poolexists;
        }

        public static void DeleteApplicationPool()
        {
            var sm = new ServerManager();
            ApplicationPool pool = sm.ApplicationPools["AlertUpdateAppPool"];
            sm.ApplicationPools.Remove(pool);
            sm.CommitChanges();
        }

        static private void DeleteWebsite()
        {
            var serverManager = new ServerManager();
            Site site = serverManager.Sites["Default Web Site"];

            Application app = site.Applications["/AlertUpdate"];
            // When the application is absent, changes are still committed with nothing removed.
            if (app != null)
            {
                site.Applications.Remove(app);
            }

            serverManager.CommitChanges();
        }

        static private void ResetWebsite()
        {
            DeleteWebsite();

            // The pool is checked again after the application is removed, so the pool is deleted
            // only if it is still present.
            if (PoolExists())
            {
                DeleteApplicationPool();
            }
        }

        static private void DeleteConnector()
        {
            var mg = new Microsoft.EnterpriseManagement.ManagementGroup("localhost");

            var connectorHelper = mg.GetConnectorFrameworkAdministration();
            var connectors = connectorHelper.GetMonitoringConnectors();
            var subscriptions = connectorHelper.GetConnectorSubscriptions();

            foreach (var connector in connectors)
            {
                // Only the connector with this fixed id is processed. Other connectors are left
                // untouched.
                if (connector.Id == Guid.Parse("dc36fc3e-4319-49da-a7c5-bd3d10d724ca"))
                {
                    // Subscriptions that point at this connector are deleted before the connector
                    // itself is cleaned up.
                    foreach (MonitoringConnectorSubscription subscription in subscriptions)
                    {
                        if (subscription.MonitoringConnectorId == connector.Id)
                        {
                            connectorHelper.DeleteConnectorSubscription(subscription);
                        }
                    }

                    if (connector.Initialized)
                    {
                        // Each alert is detached by clearing its connector id and saved with a
                        // comment, before the connector is uninitialized.
                        foreach (var alert in connector.GetMonitoringAlerts())
                        {
                            alert.ConnectorId = null;
                            alert.Update("Delete Connector");
                        }

                        connector.Uninitialize();
                    }

                    // Cleanup runs whether or not the connector was initialized.
                    connectorHelper.Cleanup(connector);
                }
            }
        }
    }
}
