/*
 * Reads and checks the license key held in SiteGlobal.Splinter. A key is two Base64 segments
 * joined by '-'. TurtleOut decrypts each segment with Triple DES, keyed by the MD5 hash of a fixed
 * passphrase, which yields a number and an expiry date. CheckLicense and InstallKey sort the
 * number into Trial or Full and set LicenseValid from the days left; InstallKey also compares the
 * agent count from ScomObjects.GetAgentCount with the limit for the tier. GetLicenseExpire returns
 * only the days left.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Globalization;
using System.Diagnostics;

namespace AlertUpdate.Models
{
    public class Quarovel
    {
        public string LicenseType { get; set; }
        public DateTime DateExpires { get; set; }
        public int NumberOfAgents { get; set; }
        public string LicenseKey { get; set; }
        public int NumberKey { get; set; }
        public Boolean LicenseValid { get; set; }
        public int NumberOfDayRemaining { get; set; }

        /// <summary>
        /// The inverse of TurtleOut. The text's ASCII bytes are encrypted in ECB mode with the
        /// provider's default PKCS7 padding and returned as Base64. Non-ASCII characters become '?'
        /// before encryption, and the 16-byte MD5 hash serves as a two-key Triple DES key.
        /// </summary>
        public static string TurtleIn(string Plaintext, string Key)
        {
            byte[] results = new byte[0];

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();

            des.Key = hashMD5Provider.ComputeHash(Encoding.ASCII.GetBytes(Key));
            des.Mode = CipherMode.ECB;

            ICryptoTransform DESEncrypt = des.CreateEncryptor();

            results = Encoding.ASCII.GetBytes(Plaintext);
            return Convert.ToBase64String(DESEncrypt.TransformFinalBlock(results, 0, results.Length));
        }

        /// <summary>
        /// Decodes the Base64, decrypts with the same MD5-derived key in ECB mode, then decodes the
        /// result as ASCII. A malformed string throws FormatException, and a wrong key or corrupted
        /// data usually throws CryptographicException when the padding is checked.
        /// </summary>
        public static string TurtleOut(string base64Text, string Key)
        {
            byte[] results = new byte[0];

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();

            des.Key = hashMD5Provider.ComputeHash(Encoding.ASCII.GetBytes(Key));
            des.Mode = CipherMode.ECB;

            ICryptoTransform DESDecrypt = des.CreateDecryptor();

            results = Convert.FromBase64String(base64Text);
            return Encoding.ASCII.GetString(DESDecrypt.TransformFinalBlock(results, 0, results.Length));
        }

        /// <summary>
        /// Starts as an invalid Trial, so an empty key, or a decoded number outside 1 to 4001,
        /// stays invalid and is written to the Application event log. Decoding errors are not
        /// caught and reach the caller.
        /// </summary>
        public static Quarovel CheckLicense()
        {
            Quarovel quarovelObject = new Quarovel();

            quarovelObject.LicenseKey = SiteGlobal.Splinter;
            quarovelObject.LicenseValid = false;
            quarovelObject.LicenseType = "Trial";

            if (!string.IsNullOrEmpty(quarovelObject.LicenseKey))
            {
                //Set the number properties
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                // The thread culture is set to en-US first, so Convert.ToDateTime parses the
                // decrypted date month-first; the change stays on the thread after this method
                // returns. A key with fewer than two segments throws IndexOutOfRangeException.
                string[] TurtleArray = quarovelObject.LicenseKey.Split('-');
                quarovelObject.NumberKey = Convert.ToInt32(TurtleOut(TurtleArray[0], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                quarovelObject.DateExpires = Convert.ToDateTime(TurtleOut(TurtleArray[1], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                // Days left are rounded up. For example, an expiry 0.2 days ahead gives 1, and one
                // 1.5 days past gives -1.
                quarovelObject.NumberOfDayRemaining = Convert.ToInt32(Math.Ceiling((quarovelObject.DateExpires - DateTime.Now).TotalDays));

                //Check for a valid trial key
                if (quarovelObject.NumberKey >= 1 && quarovelObject.NumberKey < 100)
                {
                    // A number from 1 to 99 is a Trial, valid only while the expiry is still in
                    // the future.
                    quarovelObject.LicenseType = "Trial";
                    if (quarovelObject.NumberOfDayRemaining > 0)
                    {
                        quarovelObject.LicenseValid = true;
                    }
                }
                else if (quarovelObject.NumberKey >= 100 && quarovelObject.NumberKey <= 4001)
                {
                    // A number from 100 to 4001 is Full and stays valid for up to 30 days after
                    // expiry: -29 days left passes, -30 fails.
                    quarovelObject.LicenseType = "Full";
                    if (quarovelObject.NumberOfDayRemaining > -30)
                    {
                        quarovelObject.LicenseValid = true;
                    }
                }
            }

            // Within this file, only this method logs an invalid license; InstallKey and
            // GetLicenseExpire do not.
            if (quarovelObject.LicenseValid == false)
            {
                CreateErrorEventLog("SCOM Alert Update Connector Pro License Expired. Go to http://www.vendor-store.example/shop to purchase or renew license", 999);
            }

                return quarovelObject;
        }

        /// <summary>
        /// Creates the event source on first use. SourceExists and CreateEventSource can throw
        /// SecurityException when the process lacks the rights to read every log or to create a
        /// source.
        /// </summary>
        public static void CreateErrorEventLog(string eventInfo, int eventNumber)
        {
            //Declare the environment variables
            string eventLog = "Application";
            string eventSource = "AlertUpdate";

            if (!EventLog.SourceExists(eventSource))
            {
                EventLog.CreateEventSource(eventSource, eventLog);
            }

            EventLog.WriteEntry(eventSource, eventInfo, EventLogEntryType.Error, eventNumber);
        }

        /// <summary>
        /// Decodes the key the same way as CheckLicense but skips the tier check and logging. An
        /// empty key leaves the result at 0, which callers see as zero days left.
        /// </summary>
        public static int GetLicenseExpire()
        {
            Quarovel quarovelObject = new Quarovel();

            quarovelObject.LicenseKey = SiteGlobal.Splinter;

            if (!string.IsNullOrEmpty(quarovelObject.LicenseKey))
            {
                //Set the number properties
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                string[] TurtleArray = quarovelObject.LicenseKey.Split('-');
                quarovelObject.NumberKey = Convert.ToInt32(TurtleOut(TurtleArray[0], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                quarovelObject.DateExpires = Convert.ToDateTime(TurtleOut(TurtleArray[1], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                quarovelObject.NumberOfDayRemaining = Convert.ToInt32(Math.Ceiling((quarovelObject.DateExpires - DateTime.Now).TotalDays));
            }

            return quarovelObject.NumberOfDayRemaining;
        }

        /// <summary>
        /// Checks a candidate key passed in, not the configured one, and does not store it. Unlike
        /// CheckLicense, it also counts agents and throws for a decoded number outside 1 to 4001.
        /// </summary>
        public static Quarovel InstallKey(string Key)
        {
            Quarovel quarovelObject = new Quarovel();

            quarovelObject.LicenseKey = Key;
            quarovelObject.LicenseValid = false;
            quarovelObject.LicenseType = "Trial";

            if (!string.IsNullOrEmpty(quarovelObject.LicenseKey))
            {
                //Set the number properties
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                string[] TurtleArray = quarovelObject.LicenseKey.Split('-');
                quarovelObject.NumberKey = Convert.ToInt32(TurtleOut(TurtleArray[0], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                quarovelObject.DateExpires = Convert.ToDateTime(TurtleOut(TurtleArray[1], "LICENSE_PASSPHRASE_PLACEHOLDER"));
                quarovelObject.NumberOfDayRemaining = Convert.ToInt32(Math.Ceiling((quarovelObject.DateExpires - DateTime.Now).TotalDays));
                // A database query that runs before the tier check, so it runs for Trial keys as
                // well.
                quarovelObject.NumberOfAgents = ScomObjects.GetAgentCount();

                //Check for a valid trial key 
                if (quarovelObject.NumberKey >= 1 && quarovelObject.NumberKey < 100)
                {
                    quarovelObject.LicenseType = "Trial";
                    if (quarovelObject.NumberOfDayRemaining > 0)
                    {
                        quarovelObject.LicenseValid = true;
                    }
                }
                else if (quarovelObject.NumberKey >= 100 && quarovelObject.NumberKey <= 4001)
                {
                    quarovelObject.LicenseType = "Full";
                    if (quarovelObject.NumberOfDayRemaining > -30)
                    {
                        // Each Full tier caps the agent count. For example, number 1500 with 1200
                        // agents passes the 1001–2001 tier (under 1500); with 1600 agents no tier
                        // matches and the key stays invalid. The boundary numbers 2001 and 3001
                        // belong to two tiers and pass if either limit holds.
                        if (quarovelObject.NumberKey >= 100 && quarovelObject.NumberKey <= 1000 && quarovelObject.NumberOfAgents < 500) { quarovelObject.LicenseValid = true; }
                        if (quarovelObject.NumberKey >= 1001 && quarovelObject.NumberKey <= 2001 && quarovelObject.NumberOfAgents < 1500) { quarovelObject.LicenseValid = true; }
                        if (quarovelObject.NumberKey >= 2001 && quarovelObject.NumberKey <= 3001 && quarovelObject.NumberOfAgents < 5000) { quarovelObject.LicenseValid = true; }
                        if (quarovelObject.NumberKey >= 3001 && quarovelObject.NumberKey <= 4001 && quarovelObject.NumberOfAgents < 20000) { quarovelObject.LicenseValid = true; }
                    }
                }
                else
                {
                    // Reached by any decoded number below 1 or above 4001.
                    throw new Exception("Error! Issue with License.");
                }
            }

            return quarovelObject;
        }
    }
}
