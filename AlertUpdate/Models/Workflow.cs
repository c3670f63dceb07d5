/*
 * Describes one rule or monitor and loads all of them from the database named in SiteGlobal.
 * GetWorkflowsSQL turns the SiteGlobal switches into extra WHERE conditions, unions rules and
 * monitors whose language code is ENU or null, and maps each row onto a Workflow. The DisplayName
 * attributes give the labels that views show for the properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.ComponentModel;

namespace AlertUpdate.Models
{
    public class Workflow
    {
        /// <summary>
        /// The rule or monitor Id as text. HomeController matches it against an AlertSource Id.
        /// </summary>
        public string iD { get; set; }
        public string Name { get; set; }
        [DisplayName("Type")]
        public string WorkFlowType { get; set; }
        [DisplayName("Management Pack")]
        public string ManagementPack { get; set; }
        public string Description { get; set; }
        [DisplayName("Default")]
        public string Enabled { get; set; }
        [DisplayName("Class")]
        public string ClassName { get; set; }
        /// <summary>
        /// The internal name. It replaces Name when the display name comes back blank.
        /// </summary>
        public string FullName { get; set; }


        public static List<Workflow> GetWorkflowsSQL()
        {
            string ExcludedMpIDs = "";
            string ExcludeGuids = SiteGlobal.ExcludedMpIDs;
            string PerformanceCollectionDisabled = "";
            string EventCollectionDisabled = "";
            string DeprecatedDisabledRules = "";
            string DeprecatedDisabledMonitors = "";
            List<string> excludedNames = new List<string>();
            // ExcludedMpIDs is a comma list of management pack names, with spaces removed, and
            // each name gets its own parameter. For "A, B" the clause is " and mpv.Name <> @mp0
            // and mpv.Name <> @mp1", with @mp0 = A and @mp1 = B.
            if (!String.IsNullOrWhiteSpace(ExcludeGuids))
            {
                ExcludeGuids = ExcludeGuids.Replace(" ", "");
                if (ExcludeGuids.Contains(','))
                {
                    string[] arr = ExcludeGuids.Split(',');
                    foreach (string guid in arr)
                    {
                        ExcludedMpIDs = ExcludedMpIDs + " and mpv.Name <> @mp" + excludedNames.Count;
                        excludedNames.Add(guid);
                    }
                }
                else
                {
                    // A single name skips Split but builds the same clause with @mp0.
                    ExcludedMpIDs = "and mpv.Name <> @mp0";
                    excludedNames.Add(ExcludeGuids);
                }
            }
            // The performance and event filters limit only the rule half, since monitors have no
            // matching clauses. The deprecated and excluded-pack filters go into both halves.
            if (SiteGlobal.PerformanceCollectionDisabled)
            {
                PerformanceCollectionDisabled = "AND rv.Category <> 'PerformanceCollection' ";
            }
            if (SiteGlobal.EventCollectionDisabled)
            {
                EventCollectionDisabled = "and rv.Category <> 'EventCollection' ";
            }
            if (SiteGlobal.DeprecatedDisabled)
            {
                DeprecatedDisabledRules = "and rv.DisplayName NOT Like '%Deprecated%' ";
                DeprecatedDisabledMonitors = "and mv.DisplayName NOT Like '%Deprecated%' ";
            }
            // Integrated Security connects as the Windows identity the code runs under, so that
            // account needs read access to the views.
            string connString = "Server=" + SiteGlobal.DBSvr + ";Database=" + SiteGlobal.DBName + ";Integrated Security=SSPI";
            List<Workflow> workflow = new List<Workflow>();
            SqlConnection con = new SqlConnection(connString);
            con.Open();
            // Every appended filter starts with AND, so it extends the WHERE clause of its half.
            // UNION also drops rows that are identical in both halves, while the Type column tells
            // rules from monitors.
            string querySQL = @"
SELECT rv.Id AS 'Id',
rv.Name AS 'FullName',
rv.Category as 'Category',
rv.Description,
mtv.DisplayName AS 'ClassName',
mpv.DisplayName AS 'MPName',
'Rule' AS 'Type',
(CASE
    WHEN rv.DisplayName IS NULL THEN rv.Name
    ELSE rv.DisplayName
END) AS 'DisplayName',
(CASE rv.Enabled
WHEN '0' THEN 'Disabled'
ELSE 'Enabled'
End) AS 'Enabled'
FROM RuleView rv
JOIN ManagementPackView mpv ON mpv.Id = rv.ManagementPackId
JOIN ManagedTypeView mtv ON mtv.Id = rv.TargetMonitoringClassId
WHERE (mpv.LanguageCode = 'ENU' OR mpv.LanguageCode IS NULL)
AND (mtv.LanguageCode = 'ENU' OR mtv.LanguageCode IS NULL)
AND (rv.LanguageCode = 'ENU' OR rv.LanguageCode IS NULL)
" + PerformanceCollectionDisabled + EventCollectionDisabled + DeprecatedDisabledRules + ExcludedMpIDs + @"
UNION
SELECT mv.Id AS 'Id',
mv.Name AS 'FullName',
mv.Category as 'Category',
mv.Description,
mtv.DisplayName AS 'ClassName',
mpv.DisplayName AS 'MPName',
'Monitor' AS 'Type',
(CASE
    WHEN mv.DisplayName IS NULL THEN mv.Name
    ELSE mv.DisplayName
END) AS 'DisplayName',
(CASE mv.Enabled
WHEN '0' THEN 'Disabled'
ELSE 'Enabled'
End) AS 'Enabled'
FROM MonitorView mv
JOIN ManagementPackView mpv ON mpv.Id = mv.ManagementPackId
JOIN ManagedTypeView mtv ON mtv.Id = mv.TargetMonitoringClassId
WHERE (mpv.LanguageCode = 'ENU' OR mpv.LanguageCode IS NULL)
AND (mtv.LanguageCode = 'ENU' OR mtv.LanguageCode IS NULL)
AND (mv.LanguageCode = 'ENU' OR mv.LanguageCode IS NULL)
" + DeprecatedDisabledMonitors + ExcludedMpIDs;
            SqlDataReader myReader = null;
            SqlCommand selectCommand = new SqlCommand(querySQL, con);
            // Placeholder and parameter names both come from the count of excludedNames, so the
            // i-th name binds to @mp followed by i.
            for (int i = 0; i < excludedNames.Count; i++)
            {
                selectCommand.Parameters.AddWithValue("@mp" + i, excludedNames[i]);
            }
            myReader = selectCommand.ExecuteReader();
            while (myReader.Read())
            {
                workflow.Add(new Workflow()
                {
                    Name = myReader["DisplayName"].ToString(),
                    FullName = myReader["FullName"].ToString(),
                    iD = myReader["Id"].ToString(),
                    Description = myReader["Description"].ToString(),
                    ManagementPack = myReader["MPName"].ToString(),
                    WorkFlowType = myReader["Type"].ToString(),
                    Enabled = myReader["Enabled"].ToString(),
                    ClassName = myReader["ClassName"].ToString()
                });
            }
            con.Close();
            foreach (Workflow wf in workflow)
            {
                // The query already swaps a NULL display name for the internal name. This step
                // also catches display names that are empty or only whitespace.
                if (String.IsNullOrWhiteSpace(wf.Name))
                {
                    wf.Name = wf.FullName;
                }
            }
            return workflow;
        }

    }
}
