/*
 * Checks the site's workflow, group, resolution state and agent queries against the test database.
 * The Workflows helper sets the SiteGlobal filter settings before listing names. Because those
 * settings are static and shared, every call that changes them is followed by a call that restores
 * the defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using AlertUpdate.Controllers;
using AlertUpdate.Models;
using Xunit;

namespace Tests
{
    /// The site's queries through Mono's SqlClient against the SQL Server stand-in.
    [Collection("site")]
    public class DatabaseTests
    {
        /// <summary>
        /// Ids of one rule, one monitor and the SQL group in the seeded data; the HomeController
        /// tests use the same ids.
        /// </summary>
        const string Rule = "1c7d3e33-0000-4000-8000-000000000004", Monitor = "2d8e4f44-0000-4000-8000-000000000001";
        const string SqlGroup = "4fa06b66-0000-4000-8000-000000000001";

        /// <summary>
        /// Sorting by name makes list comparisons independent of query order, and the defaults mean
        /// "no filter".
        /// </summary>
        static List<string> Workflows(string excludedMpIDs = "", bool performance = false, bool events = false, bool deprecated = false)
        {
            SiteGlobal.ExcludedMpIDs = excludedMpIDs;
            SiteGlobal.PerformanceCollectionDisabled = performance;
            SiteGlobal.EventCollectionDisabled = events;
            SiteGlobal.DeprecatedDisabled = deprecated;
            return Workflow.GetWorkflowsSQL().Select(w => w.Name).OrderBy(n => n).ToList();
        }

        [Fact]
        public void GetWorkflowsSQLListsRulesAndMonitorsNamedByFullNameWithoutDisplayName()
        {
            // the rule without DisplayName and the monitor have no language code of their own
            List<Workflow> workflows = Workflow.GetWorkflowsSQL();
            // Five workflows are seeded; the rule without a DisplayName falls back to its full
            // name.
            Assert.Equal(5, workflows.Count);
            Assert.Equal("Contoso.Sql.BackupFailed.Alert", workflows.Single(w => w.iD == Rule).Name);
            Workflow monitor = workflows.Single(w => w.iD == Monitor);
            Assert.Equal(new[] { "Monitor", "Contoso SQL Monitoring", "SQL Database", "Enabled" },
                new[] { monitor.WorkFlowType, monitor.ManagementPack, monitor.ClassName, monitor.Enabled });
            Assert.Equal("Disabled", workflows.Single(w => w.Name == "System Event Collection").Enabled);
        }

        [Fact]
        public void EachSettingHidesJustWhatItNames()
        {
            var all = Workflows();
            // Excluding the SQL management pack leaves only the workflows whose names start with P
            // or S, that is, Processor Time Collection and System Event Collection.
            Assert.Equal(all.Where(n => n.StartsWith("P") || n.StartsWith("S")), Workflows("Contoso.Sql.Monitoring"));
            // Spaces around the comma-separated ids are tolerated, and excluding both packs leaves
            // nothing.
            Assert.Empty(Workflows(" Contoso.Sql.Monitoring , Contoso.Windows.Monitoring"));
            Assert.Equal(all.Where(n => n != "Processor Time Collection"), Workflows(performance: true));
            Assert.Equal(all.Where(n => n != "System Event Collection"), Workflows(events: true));
            // NOT LIKE leaves out a rule without DisplayName too, as on SQL Server
            Assert.Equal(new[] { "Database Status", "Processor Time Collection", "System Event Collection" }, Workflows(deprecated: true));
            // Restores the default filters so that later tests in the collection see the full
            // list.
            Workflows();
        }

        [Fact]
        public void GetSelectedWorkflowsAnswersByHowManyAreSelected()
        {
            // Starts from a fresh configuration file so that the one created source is the only
            // one.
            Support.ConfigurationFile();
            var home = Support.InRequest(new HomeController());
            home.ActionCreate(Rule, "Owner", SqlGroup, "dba", "Rule");

            var one = home.GetSelectedWorkflows(Rule, "Rule");
            Assert.Equal("GetSelectedWorkflows", one.ViewName);
            var source = ((RootObject)one.Model).ConnectorConfig.AlertSources.AlertSource.Single();
            Assert.Equal("SQL Servers Group", source.PropertiesToModify.Property.Single().GroupName);
            Assert.Equal(new[] { "New", "Closed" }, ((RootObject)one.Model).Resolutions.Select(r => r.ResolutionStateName));

            // Two comma-separated ids choose the multi-select view, and an empty selection chooses
            // the no-workflows view.
            Assert.Equal("GetMultiSelectedWorkflows", home.GetSelectedWorkflows(Rule + "," + Monitor, "Rule,Monitor").ViewName);
            Assert.Equal("GetNoWorkflows", home.GetSelectedWorkflows("", "").ViewName);
        }

        [Fact]
        public void FormsListGroupsAndResolutionStatesAndEditPreselects()
        {
            Support.ConfigurationFile();
            var home = Support.InRequest(new HomeController());
            var create = (FixedAlertSource)home.PartialCreate(Rule, "Rule").Model;
            Assert.Equal(new[] { "SQL Servers Group", "Web Servers Group" }, create.TargetObjectsList.Select(i => i.Text));

            var states = (Resolution)home.GetResolutionStates("Yes", "Create").Model;
            // Each state's item pairs its name with its number, so "New:0" means the state named
            // New with value 0.
            Assert.Equal(new[] { "New:0", "Closed:255" }, states.Values.Select(i => i.Text + ":" + i.Value));

            home.ActionCreate(Rule, "TicketId", SqlGroup, "T-1", "Rule");
            // "0" is the index of the property inside the rule's source, here the TicketId entry
            // just created.
            var edit = (EditAlertSource)home.PartialEdit(Rule, "0").Model;
            Assert.Equal(SqlGroup, edit.EditTargetObjectsList.Single(i => i.Selected).Value);
            Assert.Equal("TicketId", edit.EditPropName);
            Assert.Equal("T-1", edit.EditNewValue);
        }

        /// <summary>
        /// Three is the number of healthy agents plus Unix computers in the seeded data.
        /// </summary>
        [Fact]
        public void GetAgentCountCountsLiveHealthServicesAndUnixComputers()
        {
            Assert.Equal(3, ScomObjects.GetAgentCount());
        }
    }
}
