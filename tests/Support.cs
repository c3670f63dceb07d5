// Test helpers: the site started by its README command on a copy of the site, with the
// SQL Server stand-in on its own port; app settings; a request's session.
using System;
using System.Collections.Generic;
using System.Web.Configuration;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.InstallerLast", "Tests")]

namespace Tests
{
    /// <summary>
    /// Copies the site into a fresh temporary folder, points its database address at TdsPort,
    /// starts it through start-site.sh and blocks until /Help answers; Dispose stops the process
    /// and deletes the copy.
    /// </summary>
    public class SiteFixture : IDisposable
    {
        public const int Port = 8190;
        public const string TdsPort = "14330";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        /// <summary>
        /// The GUID makes each fixture instance use its own folder, so a leftover copy from an
        /// earlier run cannot collide.
        /// </summary>
        public readonly string Site = Path.Combine(Path.GetTempPath(), "alertupdate-site-" + Guid.NewGuid().ToString("N"));
        readonly Process host;

        public SiteFixture()
        {
            string src = Path.Combine(Root, "AlertUpdate");
            foreach (string file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(src.Length + 1);
                // Source files, project files and build output are not copied; the "obj/" test
                // assumes '/' as the path separator.
                if (relative.StartsWith("obj/") || relative.EndsWith(".cs") || relative.EndsWith(".csproj"))
                    continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Site, relative)));
                File.Copy(file, Path.Combine(Site, relative));
            }
            string webConfig = Path.Combine(Site, "Web.config");
            File.WriteAllText(webConfig, File.ReadAllText(webConfig).Replace("\"127.0.0.1\"", "\"127.0.0.1," + TdsPort + "\""));

            var start = new ProcessStartInfo("bash", Root + "/start-site.sh " + Site + " " + Port) { UseShellExecute = false };
            // TDS_PORT goes into the child's environment only, so start-site.sh receives the same
            // port written into Web.config.
            start.EnvironmentVariables["TDS_PORT"] = TdsPort;
            host = Process.Start(start);
            // This variable is set on the test process after the host has started, so it applies
            // to code running in the tests.
            Environment.SetEnvironmentVariable("NTLM_USER_FILE", Root + "/stubs/ntlm_users");
            // Tries up to 121 times, 500 ms apart, about a minute; once i reaches 120 the filter
            // no longer matches and the WebException escapes, failing fixture construction.
            for (int i = 0; ; i++)
            {
                try
                {
                    new WebClient().DownloadString(Url("/Help"));
                    return;
                }
                catch (WebException) when (i < 120)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        public static string Url(string path)
        {
            return "http://127.0.0.1:" + Port + path;
        }

        public void Dispose()
        {
            // kill sends the default signal to the host's process id; the fixture then waits up to
            // 10 seconds before removing the folder.
            Process.Start("kill", host.Id.ToString()).WaitForExit();
            host.WaitForExit(10000);
            Directory.Delete(Site, true);
        }
    }

    /// AUConfig's Install saves a mapped configuration file, after which Mono reloads this process's
    /// appSettings from the test host's own configuration file: the installer's tests run last.
    public class InstallerLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            // OrderBy sorts false before true and is stable, so collections ending in
            // ".InstallerTests" move to the end while all others keep their order.
            return testCollections.OrderBy(c => c.DisplayName.EndsWith(".InstallerTests"));
        }
    }

    /// <summary>
    /// Every test class in the "site" collection shares one SiteFixture, so the site starts once
    /// per run.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    public static class Support
    {
        /// Lays a fresh copy of the shipped configuration file where App.config's ConfigurationFilePath points.
        public static string ConfigurationFile()
        {
            string path = Path.GetFullPath(WebConfigurationManager.AppSettings["ConfigurationFilePath"]);
            // Overwriting on each call gives every test an unmodified configuration file.
            File.Copy(Path.Combine(SiteFixture.Root, "AlertUpdate/App_Data/ConnectorConfig.json"), path, true);
            return path;
        }

        class Session : HttpSessionStateBase
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            /// <summary>
            /// A missing key yields null instead of throwing, as a real session does.
            /// </summary>
            public override object this[string name] { get { object v; values.TryGetValue(name, out v); return v; } set { values[name] = value; } }
        }

        class Context : HttpContextBase
        {
            readonly Session session = new Session();
            public override HttpSessionStateBase Session { get { return session; } }
        }

        /// A controller in a request whose session holds what Session_Start puts there.
        public static T InRequest<T>(T controller) where T : Controller
        {
            // Context overrides only Session, so the controller can use the session but not the
            // request or response.
            controller.ControllerContext = new ControllerContext(new Context(), new RouteData(), controller);
            controller.Session["CheckStatus"] = AlertUpdate.Models.Quarovel.CheckLicense();
            return controller;
        }
    }
}
