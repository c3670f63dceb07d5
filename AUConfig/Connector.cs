/*
 * Registers an Operations Manager connector, gives it an alert subscription and adds alert
 * resolution states through the SDK, and reports whether each of these already exists. Every
 * method opens its own ManagementGroup connection from the server name passed in as RootMS, so no
 * connection is kept between calls. The connector and the subscription are tied together by
 * ConnectorGuid and the subscription name "SCOM.Alert.Update.Connector.Pro", which the create and
 * lookup methods must share. The create methods do not check for existing objects, so the matching
 * Is...Present method is the way to avoid inserting the same object twice.
 */
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Administration;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;

using System;

namespace AUConfig
{
    class Connector
    {
        /// <summary>
        /// Fixed identity of the connector. CreateConnector registers under it, IsConnectorPresent
        /// looks it up and CreateConfig binds the subscription to it. Changing the value would make
        /// IsConnectorPresent report false for a connector that was registered under the old value.
        /// </summary>
        internal static Guid ConnectorGuid = new Guid("dc36fc3e-4319-49da-a7c5-bd3d10d724ca");

        /// <summary>
        /// Connects to RootMS and fills a ConnectorInfo whose name, display name and description
        /// are the same text. It registers that info under ConnectorGuid and then initializes the
        /// returned connector. It does not test whether the connector already exists, so callers
        /// can check IsConnectorPresent first.
        /// </summary>
        internal static void CreateConnector(string RootMS)
        {
            try
            {
                var mg = new ManagementGroup(RootMS);
                var monitoringCfAdmin = mg.GetConnectorFrameworkAdministration();

                var conSettings = new ConnectorInfo();
                conSettings.Description = "SCOM Alert Update Connector Pro";
                conSettings.DisplayName = "SCOM Alert Update Connector Pro";
                conSettings.Name = "SCOM Alert Update Connector Pro";

                // Setup returns the connector object, and Initialize is then called on that same
                // object. Setup alone is not followed by any other step in this method.
                var myCon = monitoringCfAdmin.Setup(conSettings, ConnectorGuid);
                myCon.Initialize();
                return;
            }
            catch (Exception e)
            {
                // Only the message reaches the console; the full exception still goes to the
                // caller through the rethrow below.
                Console.WriteLine(e.Message);
                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the real failure rather than a silent return.
                throw;
            }
        }

        /// <summary>
        /// Builds the alert filter below, wraps it in an alert-changed subscription configuration
        /// and inserts it as a subscription bound to ConnectorGuid. Nothing here is caught, so a
        /// connection or insert failure propagates to the caller. It does not check IsSubPresent
        /// before inserting.
        /// </summary>
        internal static void CreateConfig(string RootMS)
        {
            var mg = new ManagementGroup(RootMS);

            // The criteria is an And of four parts: Severity is 0, 1 or 2; Priority is 0, 1 or 2;
            // Category is one of fifteen listed names; and ResolutionState is 0. For example, an
            // alert with Severity 2, Priority 1, Category Custom and ResolutionState 0 matches.
            // The same alert with any other ResolutionState does not match, because all four parts
            // must hold. To widen or narrow the filter, add or remove Expression blocks inside the
            // matching Or.
            var queryCriteria = @"
                  <And>
                    <Expression>
                      <Or>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Severity</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>2</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Severity</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>1</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Severity</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>0</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                      </Or>
                    </Expression>
                    <Expression>
                      <Or>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Priority</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>2</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Priority</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>1</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Priority</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>0</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                      </Or>
                    </Expression>
                    <Expression>
                      <Or>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>PerformanceCollection</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Operations</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>EventCollection</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>StateCollection</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>SoftwareAndUpdates</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Alert</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>System</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Custom</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>AvailabilityHealth</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>PerformanceHealth</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>ConfigurationHealth</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>SecurityHealth</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Discovery</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Notification</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                        <Expression>
                          <SimpleExpression>
                            <ValueExpression>
                              <Property>Category</Property>
                            </ValueExpression>
                            <Operator>Equal</Operator>
                            <ValueExpression>
                              <Value>Maintenance</Value>
                            </ValueExpression>
                          </SimpleExpression>
                        </Expression>
                      </Or>
                    </Expression>
                    <Expression>
                      <SimpleExpression>
                        <ValueExpression>
                          <Property>ResolutionState</Property>
                        </ValueExpression>
                        <Operator>Equal</Operator>
                        <ValueExpression>
                          <Value>0</Value>
                        </ValueExpression>
                      </SimpleExpression>
                    </Expression>
                  </And>
";
            // The XML text is given to the configuration as it is; nothing in this method parses
            // or validates it before the insert.
            var alertConfig = new AlertChangedSubscriptionConfiguration(AlertSubscriptionConfigurationType.Any);
            alertConfig.Criteria = queryCriteria;

            // This name must stay the same as the one IsSubPresent looks up, or the check will
            // never find the subscription created here. ConnectorGuid links the subscription to
            // the connector from CreateConnector.
            var sub = new MonitoringConnectorSubscription("SCOM.Alert.Update.Connector.Pro", ConnectorGuid, alertConfig);
            sub.DisplayName = "SCOM Alert Update Connector Pro All Alerts";
            sub.Description = "Rule to Send All New Alerts to Alert Update Connector Pro (Modify as needed)";

            // Inserts through mg.ConnectorFramework on the connection opened at the top of this
            // method.
            mg.ConnectorFramework.InsertConnectorSubscription(sub);
            return;
        }

        /// <summary>
        /// Adds one alert resolution state with the given number and name. Because ResNumber is a
        /// byte, only values from 0 to 255 can be passed in. There is no duplicate check here;
        /// IsResStatePresent with the same ResNumber can be called first.
        /// </summary>
        internal static void CreateResState(string RootMS, byte ResNumber, string ResName)
        {
            var mg = new ManagementGroup(RootMS);

            var resState = new MonitoringAlertResolutionState(ResNumber, ResName);
            // The insert goes through the Administration interface, while IsResStatePresent reads
            // through OperationalData.
            mg.Administration.InsertAlertResolutionState(resState);
            return;
        }

        /// <summary>
        /// Returns whether a connector with ConnectorGuid is registered. The lookup result itself
        /// is thrown away; only whether the call throws matters.
        /// </summary>
        internal static bool IsConnectorPresent(string RootMS)
        {
            // Starts as true and is cleared only in the catch below. A lookup that returns without
            // throwing therefore counts as present.
            var present = true;
            try
            {
                var mg = new ManagementGroup(RootMS);
                var monitoringCfAdmin = mg.GetConnectorFrameworkAdministration();
                monitoringCfAdmin.GetMonitoringConnector(ConnectorGuid);
            }
            catch (ObjectNotFoundException)
            {
                present = false;
            }

            return present;
        }

        /// <summary>
        /// Reports whether the subscription that CreateConfig inserts exists, by looking it up
        /// under the same fixed name. The lookup result is discarded.
        /// </summary>
        internal static bool IsSubPresent(string RootMS)
        {
            var present = true;
            try
            {
                var mg = new ManagementGroup(RootMS);
                mg.ConnectorFramework.GetConnectorSubscription("SCOM.Alert.Update.Connector.Pro");
            }
            catch (ObjectNotFoundException)
            {
                present = false;
            }

            return present;
        }

        /// <summary>
        /// Reports whether a resolution state with number ResNumber exists. It gives false only
        /// when the lookup throws ObjectNotFoundException.
        /// </summary>
        internal static bool IsResStatePresent(string RootMS, byte ResNumber)
        {
            var present = true;
            try
            {
                var mg = new ManagementGroup(RootMS);
                // The lookup is by number only, so a state with the same number but a different
                // name still counts as present.
                mg.OperationalData.GetMonitoringAlertResolutionState(ResNumber);
            }
            catch (ObjectNotFoundException)
            {
                present = false;
            }

            return present;
        }
    }
}
