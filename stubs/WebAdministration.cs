// Stand-in for IIS administration (Microsoft.Web.Administration): only the members AUConfig
// and removeAUC call. Application pools and sites are kept in one applicationHost.config-style
// XML file, $IIS_CONFIG_FILE or applicationHost.config in the temp folder, seeded with
// "Default Web Site" whose root virtual directory is the folder wwwroot beside that file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode { Integrated, Classic }

    public enum ProcessModelIdentityType { LocalSystem, LocalService, NetworkService, SpecificUser, ApplicationPoolIdentity }

    public class ConfigurationElement
    {
        internal readonly XElement Element;
        internal ConfigurationElement(XElement element) { Element = element; }

        XAttribute Attribute(string attributeName)
        {
            return Element.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, attributeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// This gives the raw attribute text, or null when the attribute is absent. The real API
        /// gives a typed value (for example a bool or a TimeSpan) and falls back to the schema
        /// default.
        /// </summary>
        public object GetAttributeValue(string attributeName)
        {
            XAttribute found = Attribute(attributeName);
            return found == null ? null : found.Value;
        }

        /// <summary>
        /// Any attribute name is accepted and stored as invariant text, with bools lowercased,
        /// without the schema checks the real API applies.
        /// </summary>
        public void SetAttributeValue(string attributeName, object value)
        {
            XAttribute found = Attribute(attributeName);
            string text = value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (found != null)
                found.Value = text;
            else
                Element.SetAttributeValue(attributeName, text);
        }

        /// The child element of the given name whose key attribute holds the value, or null.
        internal static XElement Keyed(XElement parent, string name, string key, string value)
        {
            return parent.Elements(name).FirstOrDefault(e => (string)e.Attribute(key) == value);
        }

        internal XElement Child(string name)
        {
            XElement child = Element.Element(name);
            if (child == null)
                Element.Add(child = new XElement(name));
            return child;
        }
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element) { }

        public string Name { get { return (string)GetAttributeValue("name"); } }
        /// <summary>
        /// An absent autoStart reads as false here, whereas the IIS schema default for application
        /// pools is true.
        /// </summary>
        public bool AutoStart { get { return (string)GetAttributeValue("autoStart") == "true"; } set { SetAttributeValue("autoStart", value); } }
        public ManagedPipelineMode ManagedPipelineMode
        {
            get { return (ManagedPipelineMode)Enum.Parse(typeof(ManagedPipelineMode), (string)GetAttributeValue("managedPipelineMode") ?? "Integrated"); }
            set { SetAttributeValue("managedPipelineMode", value); }
        }
        public string ManagedRuntimeVersion { get { return (string)GetAttributeValue("managedRuntimeVersion"); } set { SetAttributeValue("managedRuntimeVersion", value); } }
        public ApplicationPoolProcessModel ProcessModel { get { return new ApplicationPoolProcessModel(Child("processModel")); } }
        public ApplicationPoolRecycling Recycling { get { return new ApplicationPoolRecycling(Child("recycling")); } }
    }

    public class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element) : base(element) { }

        public TimeSpan IdleTimeout { get { return TimeSpan.Parse((string)GetAttributeValue("idleTimeout") ?? "00:20:00"); } set { SetAttributeValue("idleTimeout", value); } }
        public ProcessModelIdentityType IdentityType
        {
            get { return (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), (string)GetAttributeValue("identityType") ?? "ApplicationPoolIdentity"); }
            set { SetAttributeValue("identityType", value); }
        }
        public string UserName { get { return (string)GetAttributeValue("userName"); } set { SetAttributeValue("userName", value); } }
        /// <summary>
        /// The password is stored and returned as plain text, whereas IIS keeps the process-model
        /// password encrypted in its configuration.
        /// </summary>
        public string Password { get { return (string)GetAttributeValue("password"); } set { SetAttributeValue("password", value); } }
    }

    public class ApplicationPoolRecycling : ConfigurationElement
    {
        internal ApplicationPoolRecycling(XElement element) : base(element) { }

        public ApplicationPoolPeriodicRestart PeriodicRestart { get { return new ApplicationPoolPeriodicRestart(Child("periodicRestart")); } }
    }

    public class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        internal ApplicationPoolPeriodicRestart(XElement element) : base(element) { }

        public TimeSpan Time { get { return TimeSpan.Parse((string)GetAttributeValue("time") ?? "1.05:00:00"); } set { SetAttributeValue("time", value); } }
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        readonly XElement element;
        internal ApplicationPoolCollection(XElement element) { this.element = element; }

        public ApplicationPool this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }

        public ApplicationPool Add(string name)
        {
            XElement added = new XElement("add", new XAttribute("name", name));
            element.Add(added);
            return new ApplicationPool(added);
        }

        public void Remove(ApplicationPool pool)
        {
            pool.Element.Remove();
        }

        public IEnumerator<ApplicationPool> GetEnumerator()
        {
            return element.Elements("add").Select(e => new ApplicationPool(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement element) : base(element) { }

        public string PhysicalPath { get { return (string)GetAttributeValue("physicalPath"); } set { SetAttributeValue("physicalPath", value); } }
    }

    public class VirtualDirectoryCollection
    {
        readonly XElement element;
        internal VirtualDirectoryCollection(XElement element) { this.element = element; }

        public VirtualDirectory this[string path]
        {
            get { XElement e = ConfigurationElement.Keyed(element, "virtualDirectory", "path", path); return e == null ? null : new VirtualDirectory(e); }
        }
    }

    public class Application : ConfigurationElement
    {
        internal Application(XElement element) : base(element) { }

        public string Path { get { return (string)GetAttributeValue("path"); } }
        public string ApplicationPoolName { get { return (string)GetAttributeValue("applicationPool"); } set { SetAttributeValue("applicationPool", value); } }
        public VirtualDirectoryCollection VirtualDirectories { get { return new VirtualDirectoryCollection(Element); } }
    }

    public class ApplicationCollection
    {
        readonly XElement element;
        internal ApplicationCollection(XElement element) { this.element = element; }

        public Application this[string path]
        {
            get { XElement e = ConfigurationElement.Keyed(element, "application", "path", path); return e == null ? null : new Application(e); }
        }

        public Application Add(string path, string physicalPath)
        {
            XElement added = new XElement("application", new XAttribute("path", path),
                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)));
            element.Add(added);
            return new Application(added);
        }

        public void Remove(Application application)
        {
            application.Element.Remove();
        }
    }

    public class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element) { }

        public string Name { get { return (string)GetAttributeValue("name"); } }
        public ApplicationCollection Applications { get { return new ApplicationCollection(Element); } }
    }

    public class SiteCollection
    {
        readonly XElement element;
        internal SiteCollection(XElement element) { this.element = element; }

        public Site this[string name]
        {
            get { XElement e = ConfigurationElement.Keyed(element, "site", "name", name); return e == null ? null : new Site(e); }
        }
    }

    public class ServerManager : IDisposable
    {
        readonly string path;
        readonly XElement config;

        public ServerManager()
        {
            // The real ServerManager does not write anything when it is created. When no file
            // exists, this stub creates the wwwroot folder and saves a new config straight away,
            // holding an empty pool list and the default site, even if CommitChanges is never
            // called.
            path = Environment.GetEnvironmentVariable("IIS_CONFIG_FILE") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "applicationHost.config");
            if (File.Exists(path))
            {
                config = XElement.Load(path);
            }
            else
            {
                string wwwroot = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)), "wwwroot");
                Directory.CreateDirectory(wwwroot);
                config = new XElement("configuration", new XElement("system.applicationHost", new XElement("applicationPools"),
                    new XElement("sites", new XElement("site", new XAttribute("name", "Default Web Site"), new XAttribute("id", 1),
                        new XElement("application", new XAttribute("path", "/"),
                            new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", wwwroot)))))));
                config.Save(path);
            }
        }

        public ApplicationPoolCollection ApplicationPools { get { return new ApplicationPoolCollection(config.Element("system.applicationHost").Element("applicationPools")); } }
        public SiteCollection Sites { get { return new SiteCollection(config.Element("system.applicationHost").Element("sites")); } }

        /// <summary>
        /// This only rewrites the XML file; unlike IIS, nothing reads the change or applies it to
        /// running pools or sites.
        /// </summary>
        public void CommitChanges()
        {
            config.Save(path);
        }

        public void Dispose() { }
    }
}
