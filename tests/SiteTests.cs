/*
 * Sends HTTP requests to the running site through the shared "site" fixture and checks the
 * returned pages and the site's Web.config. Without a license key every page still opens but
 * reports the license state. Posted forms are checked both by the answer text and by the settings
 * written to Web.config.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace Tests
{
    /// The site over HTTP, started by its README command on a copy of the site.
    [Collection("site")]
    public class SiteTests
    {
        readonly SiteFixture site;
        /// <summary>
        /// xUnit passes in the collection's SiteFixture, whose Site is the copy of the site folder
        /// being served.
        /// </summary>
        public SiteTests(SiteFixture site) { this.site = site; }

        /// <summary>
        /// UploadValues sends a form-encoded POST and returns the raw response bytes, decoded here
        /// as UTF-8.
        /// </summary>
        static string Post(string path, NameValueCollection values)
        {
            return Encoding.UTF8.GetString(new WebClient().UploadValues(SiteFixture.Url(path), values));
        }

        [Fact]
        public void PagesOpenBehindTheLicenseWall()
        {
            var web = new WebClient();
            Assert.Contains("License Expired", web.DownloadString(SiteFixture.Url("/")));
            // With no license, the settings page reports zero days left.
            Assert.Contains("License:</label> Your license will expire in 0 days", web.DownloadString(SiteFixture.Url("/Settings")));
            Assert.Contains("<h2>Resolution states</h2>", web.DownloadString(SiteFixture.Url("/Help/ResolutionStates")));
        }

        [Fact]
        public void SetKeyRefusesAKeyThatIsNotOne()
        {
            // The posted value has the shape of a key but is not accepted, so the answer starts
            // with the error paragraph.
            string answer = Post("/Settings/SetKey", new NameValueCollection { { "LicenseKey", "bm90-YWtleQ==" } });
            Assert.StartsWith("<p><b>Error:</b>", answer.Trim());
            // A refused key must not be stored under Splinter in Web.config.
            Assert.DoesNotContain("<add key=\"Splinter\" value=\"bm90", File.ReadAllText(Path.Combine(site.Site, "Web.config")));
        }

        [Fact]
        public void SettingsFormWritesTheFiltersIntoWebConfig()
        {
            // Filter fields posted like the settings form; the boolean fields arrive as "true" or
            // "false" text.
            string answer = Post("/Settings", new NameValueCollection {
                { "ExcludedMpIDs", "Contoso.Sql.Monitoring" }, { "PerformanceCollectionDisabled", "true" },
                { "EventCollectionDisabled", "false" }, { "DeprecatedDisabled", "true" } });
            Assert.Contains("Configuration has been updated successfully", answer);
            string config = File.ReadAllText(Path.Combine(site.Site, "Web.config"));
            Assert.Contains("<add key=\"ExcludedMpIDs\" value=\"Contoso.Sql.Monitoring\" />", config);
            Assert.Contains("<add key=\"PerformanceCollectionDisabled\" value=\"true\" />", config);
            Assert.Contains("<add key=\"DeprecatedDisabled\" value=\"true\" />", config);
        }
    }
}
