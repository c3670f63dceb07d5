/*
 * Writes entries to a Windows event log through one lazily created EventLog instance that all
 * calls share.
 */
using System;
using System.Diagnostics;
using System.Web;

namespace AlertUpdate.Models
{
    public class Common
    {
        /// <summary>
        /// Created on the first LogEvent call and reused on later ones; it stays null if the
        /// constructor threw, so the next call tries to create it again.
        /// </summary>
        private static EventLog logger;

        internal static void LogEvent(string msg, EventLogEntryType eventType, int evtId)
        {
            try
            {
                if (logger == null)
                {
                    logger = new EventLog("Operations Manager", ".", "SCOM Alert Update Connector Pro");
                }
                logger.WriteEntry(msg, eventType, evtId);
            }
            catch (ArgumentException)
            {
                if (EventLog.SourceExists("SCOM Alert Update Connector Pro"))
                {
                    EventLog.DeleteEventSource("SCOM Alert Update Connector Pro");
                }
                if (!EventLog.SourceExists("SCOM Alert Update Connector Pro"))
                {
                    EventLog.CreateEventSource("SCOM Alert Update Connector Pro", "Operations Manager");
                }
                Console.WriteLine("Event log is set to Operations Manager");
            }
        }
    }
}
