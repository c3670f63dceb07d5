/*
 * Holds app settings from Web.config in static properties. The static constructor reads them once,
 * before the first member access, and all requests then share them. Each property has a public
 * setter, so a change made at run time affects every later reader but is not written back to the
 * configuration.
 */
using System.Web;
using System.Web.Configuration;
using System.Data.SqlClient;
using System.Web.Mvc;
using System;



    /// <summary>
    /// Declared outside any namespace, so every file can reach it as SiteGlobal without a using
    /// directive.
    /// </summary>
    public static class SiteGlobal

    {

        public static string MSServer { get; set; }
        public static string Splinter { get; set; }
        public static string AppVersion { get; set; }
        public static string DBSvr { get; set; }
        public static string DBName { get; set; }

    public static string ExcludedMpIDs { get; set; }
    public static Boolean PerformanceCollectionDisabled { get; set; }
    public static Boolean EventCollectionDisabled { get; set; }
    public static Boolean DeprecatedDisabled { get; set; }


    public static Boolean SCOMAuth { get; set; }

    static SiteGlobal()

        {
            MSServer = WebConfigurationManager.AppSettings["MSServer"];
            DBSvr = WebConfigurationManager.AppSettings["DBSvr"];
            DBName = WebConfigurationManager.AppSettings["DBName"];
            Splinter = WebConfigurationManager.AppSettings["splinter"];
            AppVersion = WebConfigurationManager.AppSettings["AppVersion"];
            ExcludedMpIDs = WebConfigurationManager.AppSettings["ExcludedMpIDs"];
        // Convert.ToBoolean turns a missing key (null) into false. Any text other than "True" or
        // "False" (in any case, with surrounding spaces allowed) throws FormatException, which
        // makes every SiteGlobal access throw TypeInitializationException.
        PerformanceCollectionDisabled = Convert.ToBoolean(WebConfigurationManager.AppSettings["PerformanceCollectionDisabled"]);
        EventCollectionDisabled = Convert.ToBoolean(WebConfigurationManager.AppSettings["EventCollectionDisabled"]);
        DeprecatedDisabled = Convert.ToBoolean(WebConfigurationManager.AppSettings["DeprecatedDisabled"]);
        SCOMAuth = Convert.ToBoolean(WebConfigurationManager.AppSettings["SCOMAuth"]);
    }
}
