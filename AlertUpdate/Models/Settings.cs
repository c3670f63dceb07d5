/*
 * View model for a settings form, filled from SiteGlobal's values and the license status.
 * GetSettings copies the static settings, turns the days left from Quarovel.GetLicenseExpire into
 * a message and exposes the raw key. DisplayName attributes supply the field labels.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace AlertUpdate.Models
{
    public class Settings
    {
        [DisplayName("Management Server:")]
        public string MsServer { get; set; }

        [DisplayName("Hide Management Packs (Comma Separated List of IDs)")]
        [DataType(DataType.MultilineText)]
        public string ExcludedMpIDs { get; set; }

        [DisplayName("Hide Performance Collection Rules")]
        public bool PerformanceCollectionDisabled { get; set; }

        [DisplayName("Hide Event Collection Rules")]
        public bool EventCollectionDisabled { get; set; }

        [DisplayName("Hide Deprecated Monitors and Rules")]
        public bool DeprecatedDisabled { get; set; }


        [DisplayName("License Key:")]
        public string LicenseKey { get; set; }
        [DisplayName("License:")]
        public string LicenseExpire { get; set; }
        [DisplayName("Version: ")]
        public string AppVersion { get; set; }



        /// <summary>
        /// Decodes the license on every call; a malformed key throws here, because GetLicenseExpire
        /// catches nothing.
        /// </summary>
        public static Settings GetSettings()
        {
            Settings settings = new Settings();
            int days = Quarovel.GetLicenseExpire();
            settings.MsServer = SiteGlobal.MSServer;
            settings.AppVersion = SiteGlobal.AppVersion;
            settings.ExcludedMpIDs = SiteGlobal.ExcludedMpIDs;
            settings.PerformanceCollectionDisabled = SiteGlobal.PerformanceCollectionDisabled;
            settings.EventCollectionDisabled = SiteGlobal.EventCollectionDisabled;
            settings.DeprecatedDisabled = SiteGlobal.DeprecatedDisabled;

            // Zero or more days gives a countdown; for example, 12 gives "Your license will expire
            // in 12 days". An empty key also yields 0 and shows "expire in 0 days". A Full license
            // inside its 30-day grace period shows "Expired" even though CheckLicense still
            // accepts it.
            if (days >= 0)
            {
                settings.LicenseExpire = "Your license will expire in " + Convert.ToString(days) + " days";
            }
            else
            {
                settings.LicenseExpire = "Expired";
            }


            settings.LicenseKey = SiteGlobal.Splinter;

            return settings;
        }
    }
}
