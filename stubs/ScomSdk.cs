// Stand-in for the SCOM SDK (Microsoft.EnterpriseManagement.*) and the management server
// behind it: only the members AUConfig and removeAUC call. The management group's
// connectors, subscriptions, alert resolution states and alerts are kept in one XML file,
// $SCOM_STATE_FILE or scom-managementgroup.xml in the temp folder, so that what AUConfig
// creates, removeAUC finds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Administration;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;

namespace Microsoft.EnterpriseManagement.Common
{
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string message) : base(message) { }
    }
}

namespace Microsoft.EnterpriseManagement
{
    public class ManagementGroup
    {
        readonly string path;
        internal readonly XElement State;

        /// <summary>
        /// The server name is ignored. The real SDK connects to that management server, but this
        /// stub loads the whole management group from the XML file once, here, and later saves
        /// write that snapshot back. So two ManagementGroup objects open at the same time can
        /// overwrite each other's changes.
        /// </summary>
        public ManagementGroup(string serverName)
        {
            path = Environment.GetEnvironmentVariable("SCOM_STATE_FILE") ?? Path.Combine(Path.GetTempPath(), "scom-managementgroup.xml");
            State = File.Exists(path) ? XElement.Load(path) : new XElement("ManagementGroup");
        }

        public ConnectorFrameworkAdministration ConnectorFramework { get { return new ConnectorFrameworkAdministration(this); } }
        public ManagementGroupAdministration Administration { get { return new ManagementGroupAdministration(this); } }
        public OperationalDataManagement OperationalData { get { return new OperationalDataManagement(this); } }

        public ConnectorFrameworkAdministration GetConnectorFrameworkAdministration()
        {
            return ConnectorFramework;
        }

        internal void Save()
        {
            State.Save(path);
        }

        internal XElement Find(string kind, string key, string value)
        {
            XElement found = State.Elements(kind).FirstOrDefault(e => string.Equals((string)e.Attribute(key), value, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                throw new ObjectNotFoundException(kind + " " + value + " was not found.");
            return found;
        }
    }

    public class OperationalDataManagement
    {
        readonly ManagementGroup mg;
        internal OperationalDataManagement(ManagementGroup mg) { this.mg = mg; }

        public MonitoringAlertResolutionState GetMonitoringAlertResolutionState(byte resolutionState)
        {
            XElement e = mg.Find("ResolutionState", "Number", resolutionState.ToString());
            return new MonitoringAlertResolutionState(resolutionState, (string)e.Attribute("Name"));
        }
    }
}

namespace Microsoft.EnterpriseManagement.Administration
{
    public class ManagementGroupAdministration
    {
        readonly ManagementGroup mg;
        internal ManagementGroupAdministration(ManagementGroup mg) { this.mg = mg; }

        public void InsertAlertResolutionState(MonitoringAlertResolutionState state)
        {
            mg.State.Add(new XElement("ResolutionState", new XAttribute("Number", state.ResolutionState), new XAttribute("Name", state.Name)));
            mg.Save();
        }
    }
}

namespace Microsoft.EnterpriseManagement.Monitoring
{
    public class MonitoringAlertResolutionState
    {
        public MonitoringAlertResolutionState(byte resolutionState, string name)
        {
            ResolutionState = resolutionState;
            Name = name;
        }

        public byte ResolutionState { get; private set; }
        public string Name { get; private set; }
    }

    public class MonitoringAlert
    {
        readonly ManagementGroup mg;
        readonly XElement element;
        internal MonitoringAlert(ManagementGroup mg, XElement element) { this.mg = mg; this.element = element; }

        public Guid? ConnectorId { get; set; }

        public void Update(string comments)
        {
            element.SetAttributeValue("ConnectorId", ConnectorId);
            element.SetAttributeValue("Comments", comments);
            mg.Save();
        }
    }
}

namespace Microsoft.EnterpriseManagement.ConnectorFramework
{
    public enum AlertSubscriptionConfigurationType { Any }

    public class AlertChangedSubscriptionConfiguration
    {
        public AlertChangedSubscriptionConfiguration(AlertSubscriptionConfigurationType type) { }
        public string Criteria { get; set; }
    }

    public class ConnectorInfo
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    public class MonitoringConnectorSubscription
    {
        public MonitoringConnectorSubscription(string name, Guid monitoringConnectorId, AlertChangedSubscriptionConfiguration configuration)
        {
            Name = name;
            MonitoringConnectorId = monitoringConnectorId;
            Configuration = configuration;
        }

        public string Name { get; private set; }
        public Guid MonitoringConnectorId { get; private set; }
        public AlertChangedSubscriptionConfiguration Configuration { get; private set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }

    public class MonitoringConnector
    {
        readonly ManagementGroup mg;
        readonly XElement element;
        internal MonitoringConnector(ManagementGroup mg, XElement element) { this.mg = mg; this.element = element; }

        public Guid Id { get { return (Guid)element.Attribute("Id"); } }
        public bool Initialized { get { return (bool)element.Attribute("Initialized"); } }

        public void Initialize() { SetInitialized(true); }
        public void Uninitialize() { SetInitialized(false); }

        void SetInitialized(bool value)
        {
            element.SetAttributeValue("Initialized", value);
            mg.Save();
        }

        public IList<MonitoringAlert> GetMonitoringAlerts()
        {
            return mg.State.Elements("Alert").Where(a => (string)a.Attribute("ConnectorId") == Id.ToString())
                .Select(a => new MonitoringAlert(mg, a) { ConnectorId = Id }).ToList();
        }
    }

    public class ConnectorFrameworkAdministration
    {
        readonly ManagementGroup mg;
        internal ConnectorFrameworkAdministration(ManagementGroup mg) { this.mg = mg; }

        public MonitoringConnector Setup(ConnectorInfo info, Guid id)
        {
            XElement e = new XElement("Connector", new XAttribute("Id", id), new XAttribute("Name", info.Name),
                new XAttribute("DisplayName", info.DisplayName), new XAttribute("Description", info.Description), new XAttribute("Initialized", false));
            mg.State.Add(e);
            mg.Save();
            return new MonitoringConnector(mg, e);
        }

        public MonitoringConnector GetMonitoringConnector(Guid id)
        {
            return new MonitoringConnector(mg, mg.Find("Connector", "Id", id.ToString()));
        }

        public IList<MonitoringConnector> GetMonitoringConnectors()
        {
            return mg.State.Elements("Connector").Select(e => new MonitoringConnector(mg, e)).ToList();
        }

        public void Cleanup(MonitoringConnector connector)
        {
            mg.Find("Connector", "Id", connector.Id.ToString()).Remove();
            mg.Save();
        }

        public void InsertConnectorSubscription(MonitoringConnectorSubscription subscription)
        {
            mg.State.Add(new XElement("Subscription", new XAttribute("Name", subscription.Name),
                new XAttribute("ConnectorId", subscription.MonitoringConnectorId), new XAttribute("DisplayName", subscription.DisplayName),
                new XAttribute("Description", subscription.Description), new XElement("Criteria", subscription.Configuration.Criteria)));
            mg.Save();
        }

        public MonitoringConnectorSubscription GetConnectorSubscription(string name)
        {
            return ToSubscription(mg.Find("Subscription", "Name", name));
        }

        public IList<MonitoringConnectorSubscription> GetConnectorSubscriptions()
        {
            return mg.State.Elements("Subscription").Select(ToSubscription).ToList();
        }

        public void DeleteConnectorSubscription(MonitoringConnectorSubscription subscription)
        {
            mg.Find("Subscription", "Name", subscription.Name).Remove();
            mg.Save();
        }

        static MonitoringConnectorSubscription ToSubscription(XElement e)
        {
            var configuration = new AlertChangedSubscriptionConfiguration(AlertSubscriptionConfigurationType.Any) { Criteria = (string)e.Element("Criteria") };
            return new MonitoringConnectorSubscription((string)e.Attribute("Name"), (Guid)e.Attribute("ConnectorId"), configuration)
            {
                DisplayName = (string)e.Attribute("DisplayName"),
                Description = (string)e.Attribute("Description")
            };
        }
    }
}
