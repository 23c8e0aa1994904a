using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace ant.download.api
{
    /// <summary>
    /// Saved site logins, one per host, kept in logins.json in the data folder with the
    /// passwords protected for the current Windows user.
    /// </summary>
    public class AntLoginManager
    {
        public class AntLoginDetails
        {
            public string Domain { get; set; }
            public string Username { get; set; }

            [JsonIgnore]
            public string Password { get; set; }

            public string PasswordSecure
            {
                get
                {
                    if (string.IsNullOrEmpty(Password)) return null;
                    return AntHelpers.Protect(Password);
                }
                set
                {
                    try
                    {
                        Password = string.IsNullOrEmpty(value) ? null : AntHelpers.Unprotect(value);
                    }
                    catch (Exception)
                    {
                        Password = null;
                    }
                }
            }

            public string GetPassword() { return Password; }
        }

        readonly object _sync = new object();
        List<AntLoginDetails> _logins;

        static string FilePath { get { return Path.Combine(AntDownloadManager.DataFolder, "logins.json"); } }

        List<AntLoginDetails> Logins
        {
            get
            {
                if (_logins == null)
                {
                    try
                    {
                        _logins = File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<AntLoginDetails>>(File.ReadAllText(FilePath)) : null;
                    }
                    catch (Exception)
                    {
                    }
                    if (_logins == null) _logins = new List<AntLoginDetails>();
                }
                return _logins;
            }
        }

        void Save()
        {
            Directory.CreateDirectory(AntDownloadManager.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Logins, Formatting.Indented));
        }

        public IEnumerable<AntLoginDetails> GetLogins()
        {
            lock (_sync) return Logins.ToList();
        }

        /// <summary>The login saved for exactly this host, or null.</summary>
        public AntLoginDetails Get(string host)
        {
            lock (_sync) return Logins.FirstOrDefault(l => string.Equals(l.Domain, host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The login for the host or for the nearest parent domain it lies under.</summary>
        public AntLoginDetails FindLogin(string host)
        {
            if (string.IsNullOrEmpty(host)) return null;
            lock (_sync)
            {
                return Logins.Where(l => easy.vpn.BO.Misc.IsSubDomain(host, l.Domain))
                    .OrderByDescending(l => l.Domain.Length).FirstOrDefault();
            }
        }

        public void Set(string host, string username, string password)
        {
            lock (_sync)
            {
                var login = Logins.FirstOrDefault(l => string.Equals(l.Domain, host, StringComparison.OrdinalIgnoreCase));
                if (login == null) Logins.Add(login = new AntLoginDetails { Domain = host });
                login.Username = username;
                login.Password = password;
                Save();
            }
        }

        public void Delete(string host)
        {
            lock (_sync)
            {
                Logins.RemoveAll(l => string.Equals(l.Domain, host, StringComparison.OrdinalIgnoreCase));
                Save();
            }
        }
    }
}
