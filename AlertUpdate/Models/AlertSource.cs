/*
 * One alert source entry of the JSON configuration, holding its id, type, user name and property
 * changes.
 */
namespace AlertUpdate.Models
{
    public class AlertSource
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string UserName { get; set; }
        public PropertiesToModify PropertiesToModify { get; set; }
    }
}
