using Microsoft.Win32;

namespace AUConfig
{
    public class ServerInfo
    {
        /// <summary>
        /// GetOSVersion() Returns the product name of the OS, empty when it can't be read
        /// </summary>
        public static string GetOSVersion()
        {
            // A missing key gives null and a missing value gives the "" default; both come back as
            // "".
            object productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "");
            return productName == null ? "" : productName.ToString();
        }
    }
}
