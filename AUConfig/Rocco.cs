using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Security.Cryptography;
using System.Text;

namespace AUConfig
{
    public class rocco
    {

        /// <summary>
        /// TurtleOut reverses this only with the same Key. Text goes through ASCII, so non-ASCII
        /// characters come back as '?'.
        /// </summary>
        public static string TurtleIn(String Plaintext, String Key)
        {
            Byte[] encrypted = new Byte[0];
            var DES = new TripleDESCryptoServiceProvider();
            //' Note: In the .NET Framework version 1.1, the key size must be
            //'       in the range 128 to 192 bits in 64-bit increments.
            var md5 = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes whatever the length of Key, and TripleDES accepts that as a
            // 128-bit key.
            DES.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(Key));
            DES.Mode = CipherMode.ECB;
            var DESEncrypt = DES.CreateEncryptor();
            encrypted = Encoding.ASCII.GetBytes(Plaintext);
            return Convert.ToBase64String(DESEncrypt.TransformFinalBlock(encrypted, 0, encrypted.Length));
        }


        public static string TurtleOut(String base64Text, String Key)
        {
            Byte[] encrypted = new Byte[0];
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            //' Note: In the .NET Framework version 1.1, the key size must be
            //'       in the range 128 to 192 bits in 64-bit increments.

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            DES.Key = md5.ComputeHash(Encoding.ASCII.GetBytes(Key));
            DES.Mode = CipherMode.ECB;
            var DESDecrypt = DES.CreateDecryptor();
            encrypted = Convert.FromBase64String(base64Text);
            return Encoding.ASCII.GetString(DESDecrypt.TransformFinalBlock(encrypted, 0, encrypted.Length));
        }

        public static void CreateEventLog(string eventInfo)
        {
            string eventSource = "AlertUpdateConfig";
            string eventLog = "Application";

            // Creating a source needs administrative rights; after the first run, only the write
            // happens.
            if (!EventLog.SourceExists(eventSource))
                EventLog.CreateEventSource(eventSource, eventLog);

            // Every entry uses event ID 411.
            EventLog.WriteEntry(eventSource, eventInfo, EventLogEntryType.Information, 411);
        }


        /// <summary>
        /// GetKey() Returns a key made of two encrypted parts,
        /// the second holding the date the key expires on
        /// </summary>
        public static string GetKey()
        {

            string strFirstPart = TurtleIn("1", "ENCRYPTION_KEY_PLACEHOLDER");
            // The local clock is used. The month name follows the current culture, so reading the
            // date back needs the same culture.
            var encryptDate = DateTime.Now;

            //'get a future date that the key will expire on
            encryptDate = encryptDate.AddDays(30);
            //Encrypt the expiry date as the second part of the key
            string strLastPart = TurtleIn(encryptDate.ToString("MMMM dd, yyyy"), "ENCRYPTION_KEY_PLACEHOLDER");

            //'Return the AUconfig key as first and second part with '-' seperator
            return strFirstPart + "-" + strLastPart;
        }

        /// <summary>
        /// Negotiate lets the domain choose Kerberos or NTLM for the check.
        /// </summary>
        public static bool CheckADuser(string userName, string passWord, string myDomain)
        {
            using (var context = new PrincipalContext(ContextType.Domain, myDomain))
            {
                return context.ValidateCredentials(userName, passWord,ContextOptions.Negotiate);
            }
        }

    }
}
