/*
 * Object graph that Newtonsoft.Json maps to and from the connector's JSON configuration:
 * RootObject holds ConnectorConfig, which holds a list of alert sources, each with a list of
 * property changes. Members marked JsonIgnore are neither read from nor written to the file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlertUpdate.Models
{

    public class Property
    {
        public string Name { get; set; }
        public string NewValue { get; set; }
        public string GroupIdFilter { get; set; }

        [JsonIgnore]
        public string GroupName { get; set; }
    }

    public class PropertiesToModify
    {
        /// <summary>
        /// DoWork adds to this list and indexes into it, so it must not be null once the JSON is
        /// loaded.
        /// </summary>
        public List<Property> Property { get; set; }
    }

    public class AlertSources
    {
        public List<AlertSource> AlertSource { get; set; }
    }

    public class ConnectorConfig
    {
        public string GlobalResolutionState { get; set; }
        public AlertSources AlertSources { get; set; }
    }

    public class RootObject
    {
        [JsonIgnore]
        public string selectedID { get; set; }
        [JsonIgnore]
        public string workflowType { get; set; }
        [JsonIgnore]
        public List<Resolution> Resolutions { get; set; }

        public ConnectorConfig ConnectorConfig { get; set; }
    }
}
