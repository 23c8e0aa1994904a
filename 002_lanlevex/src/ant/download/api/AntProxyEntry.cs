/*
 * Holds proxy settings: a mode (Disabled, UseIE or HTTP), address, port and credentials. Password
 * itself is skipped by JSON. PasswordSecure stands in for it, running it through
 * AntHelpers.Protect when read and AntHelpers.Unprotect when written, so serialized data holds
 * only the protected form.
 */
using Newtonsoft.Json;

namespace ant.download.api
{
    public class AntProxyEntry
    {
        public enum ProxyTypes
        {
            Disabled,
            UseIE,
            HTTP
        };

        public AntProxyEntry()
        {
            // New entries start on port 8888 in UseIE mode.
            Port = 8888;
            ProxyType = ProxyTypes.UseIE;
        }



        /// <summary>
        /// Copies every setting from src, so src must not be null.
        /// </summary>
        public AntProxyEntry(AntProxyEntry src)
        {
            this.Port = src.Port;
            this.ProxyType = src.ProxyType;
            this.Address = src.Address;
            this.Username = src.Username;
            this.Password = src.Password;
        }

        public ProxyTypes ProxyType { get; set; }
        public string Address { get; set; }
        public string Username { get; set; }
        [JsonIgnore]
        public string Password { get; set; }
        public string PasswordSecure { 
            get { 
            return Password == null ? null : AntHelpers.Protect(Password); 
            }
            set
            {
                // A null value is ignored, so Password keeps its old value instead of being
                // cleared.
                if (value != null)
                    Password = AntHelpers.Unprotect(value);
            }
        }
        public int Port { get; set; }
    }
}
