/*
 * Reads lookup data from the database named by SiteGlobal.DBSvr and DBName, using Windows
 * integrated authentication. GetResolutionStateSQL lists resolution states from
 * ResolutionStateView. ScomObjects lists group objects for GetTargetObjects and counts agents for
 * InstallKey. Each method opens its own connection, runs one fixed query and closes the connection
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;

namespace AlertUpdate.Models
{
    /// <summary>
    /// Only ResolutionStateName and ResolutionState are filled by the query here; Status, FormType
    /// and Values are not filled by it.
    /// </summary>
    public class Resolution
    {
        public string ResolutionStateName { get; set; }

        public string ResolutionState { get; set; }

        public string Status { get; set; }

        public string FormType { get; set; }

        public System.Collections.Generic.IEnumerable<System.Web.Mvc.SelectListItem> Values { get; set; }


        /// <summary>
        /// Both columns are read through ToString, so a numeric state arrives as text, for example
        /// "5", and a DBNull becomes an empty string.
        /// </summary>
        public static List<Resolution> GetResolutionStateSQL()
        {
            // Integrated Security=SSPI connects as the process's Windows identity, so that account
            // needs read access to the views queried.
            string sqlConnectionString = "Server=" + SiteGlobal.DBSvr + ";" + "Database=" + SiteGlobal.DBName + ";" + "Integrated Security=SSPI";
            List<Resolution> resolutions = new List<Resolution>();

            //Sql connection
            SqlConnection cn = new SqlConnection(sqlConnectionString);
            cn.Open();

            //Getting Query String
            string sqlQuery = "SELECT ResolutionStateName, ResolutionState FROM dbo.ResolutionStateView";

            SqlDataReader sqlReader = null;
            SqlCommand command = new SqlCommand(sqlQuery, cn);
            sqlReader = command.ExecuteReader();

            // Rows come in whatever order the view returns them, since the query has no ORDER BY.
            while (sqlReader.Read())
            {
                resolutions.Add(new Resolution
                {
                    ResolutionStateName = sqlReader["ResolutionStateName"].ToString(),
                    ResolutionState = sqlReader["ResolutionState"].ToString(),
                });
            }

            cn.Close();

            return resolutions;
        }
    }



    public class ScomObjects
    {
        public string objname { get; set; }
        public string objguid { get; set; }



        /// <summary>
        /// Keeps entities that are not deleted, whose managed type derives from the base type id in
        /// the WHERE clause, and whose Name is null, ordered by DisplayName. DISTINCT removes an
        /// entity reached through several derived types.
        /// </summary>
        public static List<ScomObjects> GetGroupsSQL()
        {
            string sqlConnectionString = "Server=" + SiteGlobal.DBSvr + ";" + "Database=" + SiteGlobal.DBName + ";" + "Integrated Security=SSPI";
            List<ScomObjects> scomObjects = new List<ScomObjects>();


            //Sql connection
            SqlConnection cn = new SqlConnection(sqlConnectionString);
            cn.Open();

            //Getting Query String
            string sqlQuery = "SELECT DISTINCT Id,DisplayName FROM dbo.EnterpriseManagementObjectView AS SourceView INNER JOIN (SELECT DISTINCT [BaseManagedEntityId] FROM dbo.[TypedManagedEntity] TME WITH(NOLOCK) JOIN [dbo].[DerivedManagedTypes] DT ON DT.[DerivedTypeId] = TME.[ManagedTypeId] WHERE DT.[BaseTypeId] = 'D0B32736-5344-2FCC-74B3-F72DC64EF572' AND TME.IsDeleted = 0) AS ManagedTypeIdForManagedEntitiesByManagedTypeAndDerived ON ManagedTypeIdForManagedEntitiesByManagedTypeAndDerived.[BaseManagedEntityId] = SourceView.[BaseManagedEntityId] where Name IS Null ORDER BY DisplayName";

            SqlDataReader sqlReader = null;
            SqlCommand command = new SqlCommand(sqlQuery, cn);
            sqlReader = command.ExecuteReader();

            while (sqlReader.Read())
            {
                // Id is read as text, so a uniqueidentifier column arrives in its hyphenated
                // string form.
                scomObjects.Add(new ScomObjects
                {
                    objname = sqlReader["DisplayName"].ToString(),
                    objguid = sqlReader["Id"].ToString()
                });
            }

            cn.Close();

            return scomObjects;

        }

        /// <summary>
        /// Counts rows of BaseManagedEntity that are not deleted and whose FullName starts with
        /// either of the two type prefixes; InstallKey compares this total with its tier limits.
        /// </summary>
        public static int GetAgentCount()
        {
            string sqlConnectionString = "Server=" + SiteGlobal.DBSvr + ";" + "Database=" + SiteGlobal.DBName + ";" + "Integrated Security=SSPI";

            //Sql connection
            SqlConnection cn = new SqlConnection(sqlConnectionString);
            cn.Open();

            //Getting Query String
            string sqlQuery = @"SELECT COUNT(*) FROM BaseManagedEntity
                                WHERE (FullName like 'Microsoft.SystemCenter.HealthService:%'
                                OR FullName like 'Microsoft.Unix.Computer:%')
                                AND IsDeleted = 0";

            SqlCommand command = new SqlCommand(sqlQuery, cn);
            // COUNT(*) yields an SQL int, which ExecuteScalar returns boxed, so the direct cast to
            // int succeeds.
            int count = (int)command.ExecuteScalar();

            cn.Close();

            return count;
        }
    }
}
