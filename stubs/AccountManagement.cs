// Stand-in for Active Directory (System.DirectoryServices.AccountManagement, which Mono lacks):
// PrincipalContext.ValidateCredentials checks domain, user and password against the
// DOMAIN:user:password lines of the file $NTLM_USER_FILE, the same file gss-ntlmssp reads.
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine, Domain, ApplicationDirectory }

    [Flags]
    public enum ContextOptions { Negotiate = 1, SimpleBind = 2, SecureSocketLayer = 4, Signing = 8, Sealing = 16, ServerBind = 32 }

    public class PrincipalContext : IDisposable
    {
        readonly string name;

        public PrincipalContext(ContextType contextType, string name)
        {
            this.name = name;
        }

        public bool ValidateCredentials(string userName, string password, ContextOptions options)
        {
            string file = Environment.GetEnvironmentVariable("NTLM_USER_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return false;
            return File.ReadAllLines(file).Select(l => l.Split(new[] { ':' }, 3)).Any(f => f.Length == 3
                && string.Equals(f[0], name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(f[1], userName, StringComparison.OrdinalIgnoreCase) && f[2] == password);
        }

        public void Dispose() { }
    }
}
