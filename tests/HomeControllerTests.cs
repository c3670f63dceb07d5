/*
 * Drives HomeController's create, edit and delete actions against a fresh configuration file.
 * After each step the test reads the file back as JSON and checks the alert sources and their
 * property lists. Properties are addressed by their index within a source, and a source is dropped
 * when it loses its last property.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using AlertUpdate.Controllers;
using AlertUpdate.Models;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class HomeControllerTests
    {
        const string Rule = "1c7d3e33-0000-4000-8000-000000000004", Monitor = "2d8e4f44-0000-4000-8000-000000000001";
        const string SqlGroup = "4fa06b66-0000-4000-8000-000000000001", WebGroup = "4fa06b66-0000-4000-8000-000000000002";

        /// <summary>
        /// Reads the file from disk each time, so the checks see what the controller actually
        /// saved.
        /// </summary>
        static List<AlertSource> Sources(string path)
        {
            return JsonConvert.DeserializeObject<RootObject>(File.ReadAllText(path)).ConnectorConfig.AlertSources.AlertSource;
        }

        [Fact]
        public void ActionCreateAddsEachSourceThenUpdatesOrAddsProperties()
        {
            string path = Support.ConfigurationFile();
            var home = Support.InRequest(new HomeController());

            // A comma-separated id list adds one source per id, typed in the same order as the
            // type list.
            home.ActionCreate(Rule + "," + Monitor, "Owner", SqlGroup, "dba", "Rule,Monitor");
            List<AlertSource> sources = Sources(path);
            Assert.Equal(new[] { Rule, Monitor }, sources.Select(s => s.Id));
            Assert.Equal(new[] { "Rule", "Monitor" }, sources.Select(s => s.Type));
            Assert.All(sources, s => Assert.Equal("dba", s.PropertiesToModify.Property.Single().NewValue));

            // A second create with the same property name overwrites its value, while a new name
            // is appended; the result is Owner:ops, TicketId:T-1.
            home.ActionCreate(Rule, "Owner", SqlGroup, "ops", "Rule");
            home.ActionCreate(Rule, "TicketId", SqlGroup, "T-1", "Rule");
            var props = Sources(path)[0].PropertiesToModify.Property;
            Assert.Equal(new[] { "Owner:ops", "TicketId:T-1" }, props.Select(p => p.Name + ":" + p.NewValue));
        }

        [Fact]
        public void PartialEditChangesTheNumberedProperty()
        {
            string path = Support.ConfigurationFile();
            var home = Support.InRequest(new HomeController());
            home.ActionCreate(Rule, "Owner", SqlGroup, "ops", "Rule");
            home.ActionCreate(Rule, "TicketId", SqlGroup, "T-1", "Rule");

            // The final "1" picks the second property, so only TicketId is replaced, along with
            // its group and value.
            home.PartialEdit(Rule, "ResolutionState", WebGroup, "255", "Rule", "1");

            var props = Sources(path)[0].PropertiesToModify.Property;
            Assert.Equal("Owner", props[0].Name);
            Assert.Equal(new[] { "ResolutionState", WebGroup, "255" }, new[] { props[1].Name, props[1].GroupIdFilter, props[1].NewValue });
        }

        [Fact]
        public void PartialDeleteRemovesThePropertyAndTheSourceWithItsLast()
        {
            string path = Support.ConfigurationFile();
            var home = Support.InRequest(new HomeController());
            home.ActionCreate(Rule, "Owner", SqlGroup, "ops", "Rule");
            home.ActionCreate(Rule, "TicketId", SqlGroup, "T-1", "Rule");

            // Deleting index 0 twice first removes Owner, then TicketId, which empties and removes
            // the source.
            home.PartialDelete(Rule, "0");
            Assert.Equal("TicketId", Sources(path).Single().PropertiesToModify.Property.Single().Name);

            home.PartialDelete(Rule, "0");
            Assert.Empty(Sources(path));
        }

        [Fact]
        public void IndexWithoutAValidKeyShowsLicenseExpired()
        {
            // With no valid license key in the configuration, Index returns the LicenseExpired
            // view.
            var result = (ViewResult)Support.InRequest(new HomeController()).Index();
            Assert.Equal("LicenseExpired", result.ViewName);
        }
    }
}
