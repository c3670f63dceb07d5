/*
 * Result of an operation: whether it succeeded, plus a message text.
 */
using System.Web;

namespace AlertUpdate.Models
{
    public class ProcessResult
    {
        public bool Successful { get; set; }
        public string Message { get; set; }
    }
}
