/*
 * Holds a database server name and a database name as settable strings.
 */
namespace AUConfig
{
    public class DBInfo
    {
        public string DatabaseServerName { get; set; }
        public string DatabaseName { get; set; }
    }
}
