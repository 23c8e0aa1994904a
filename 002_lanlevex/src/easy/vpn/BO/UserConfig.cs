/*
 * Keeps the VPN client's per-user settings (credentials, protocol, redial and remember flags,
 * window size) in memory and persists them as values under one key in the current user's registry
 * hive. Load fills the fields from the registry and Save writes them back; both go through the
 * static GetXxxValue and SetValue helpers. Each helper reopens the key through OpenConfigKey, so
 * no key handle is held between calls. The password is run through TripleDESStringEncryptor before
 * it is stored and after it is read.
 */
using System;

using Microsoft.Win32;
using System.Security.AccessControl;

namespace easy.vpn.BO
{
    public class UserConfig
    {
        private string _username = string.Empty;
        private string _password = string.Empty;
        private string _protocol = string.Empty;
        private bool _remember = false;
        private bool _redialIfDropped = false;

        public UserConfig()
        {
        }

        /// <summary>
        /// Shared instance that starts with empty strings and false flags until Load is called on
        /// it.
        /// </summary>
        public static UserConfig Instance = new UserConfig();

        public double Width { get; set; }
        public double Height { get; set; }

        #region "Credential"
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string Protocol
        {
            get { return _protocol; }
            set { _protocol = value; }

        }

        public bool Remember
        {
            get { return _remember; }
            set { _remember = value; }
        }

        public bool RedialIfDropped
        {
            get { return _redialIfDropped; }
            set { _redialIfDropped = value; }
        }

        #endregion

        #region "Registry Value Save"
        /// <summary>
        /// A folder under the machine-wide common application data directory, unlike the settings
        /// below, which are per-user registry values.
        /// </summary>
        public static string BasePath
        {
            get
            {
                var userPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return $@"{userPath}\Easy-Hide-IP VPN";
            }
        }

        /// <summary>
        /// Opens the key writable and creates it on first use, then reopens it, so callers always
        /// receive a writable key.
        /// </summary>
        static RegistryKey OpenConfigKey()
        {
            RegistryKey HKCU = Registry.CurrentUser;
            RegistryKey HKCUSoftXL = HKCU.OpenSubKey(@"Software\Easy-Hide-IP VPN", true);
            if (HKCUSoftXL == null)
            {
                HKCU.CreateSubKey(@"Software\Easy-Hide-IP VPN");
                HKCUSoftXL = HKCU.OpenSubKey(@"Software\Easy-Hide-IP VPN", true);
            }
            return HKCUSoftXL;
        }

        public void Load()
        {
            //Load from registry
            _username = GetStringValue("Username");
            // A missing value defaults to 1, so both flags come out true on first run.
            _remember = (GetIntValue("Remember", 1) == 1);
            _redialIfDropped = (GetIntValue("RedialIfDropped", 1) == 1);
            _protocol = GetStringValue("Protocol");
            this.Width = UserConfig.GetDoubleValue("Width", 0.0);
            this.Height = UserConfig.GetDoubleValue("Height", 0.0);

            // An empty stored value means no password and skips decryption; if decryption throws,
            // the exception is swallowed and _password keeps whatever it held before.
            var storedPassword = GetStringValue("Password");
            try
            {
                if (storedPassword == string.Empty)
                {
                    this._password = string.Empty;
                }
                else
                {
                    var x = new TripleDESStringEncryptor();
                    this._password = x.DecryptString(storedPassword.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            // With Remember off, the stored username and password are blanked, but the other
            // settings below are still written.
            if (!_remember)
            {
                SetValue("Username", "");
                SetValue("Password", "");
            }
            else
            {
                SetValue("Username", (_username));


                // If encryption throws, SetValue is skipped and the previously stored Password
                // value stays unchanged.
                try
                {
                    var x = new TripleDESStringEncryptor();
                    string encryptedPassword = string.Empty;
                    if (_password != null && _password.Length > 0)
                    {
                        encryptedPassword = x.EncryptString(_password);
                    }

                    SetValue("Password", encryptedPassword);
                }
                catch (Exception)
                {

                }

            }
            SetValue("Protocol", (_protocol));
            // The int literals bind to the long overload, which stores a DWORD that GetIntValue's
            // int cast reads back.
            SetValue("Remember", (_remember ? 1 : 0));
            SetValue("RedialIfDropped", (_redialIfDropped ? 1 : 0));
            SetValue("Width", (this.Width));
            SetValue("Height", (this.Height));
        }

        /// <summary>
        /// Any stored kind is converted to text, and a missing value gives an empty string.
        /// </summary>
        public static string GetStringValue(string key)
        {
            RegistryKey HKCUSoftXL = OpenConfigKey();
            object obj = HKCUSoftXL.GetValue(key);
            if (obj != null)
                return Convert.ToString(obj);
            else
                return string.Empty;
        }

        /// <summary>
        /// Expects a DWORD value; a value of another kind makes the cast throw.
        /// </summary>
        public static int GetIntValue(string key, int def = 0)
        {
            RegistryKey HKCUSoftXL = OpenConfigKey();
            object obj = HKCUSoftXL.GetValue(key);
            if (obj != null)
                return (int)obj;
            else
                return def;
        }

        /// <summary>
        /// Doubles are saved as text by the string overload and parsed back here; a missing value
        /// returns def.
        /// </summary>
        public static double GetDoubleValue(string key, double def = 0)
        {
            RegistryKey HKCUSoftXL = OpenConfigKey();
            object obj = HKCUSoftXL.GetValue(key);
            if (obj != null)
            {
                string x = Convert.ToString(obj);
                if (double.TryParse(x, out def))
                {
                    return def;
                }
            }

            return def;
        }

        public static void SetValue(string key, string value)
        {
            RegistryKey HKCUSoftXL = OpenConfigKey();
            HKCUSoftXL.SetValue(key, value, RegistryValueKind.String);
        }

        public static void SetValue(string key, long value)
        {
            RegistryKey HKCUSoftXL = OpenConfigKey();
            HKCUSoftXL.SetValue(key, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Stores the number as text via ToString, which GetDoubleValue parses back.
        /// </summary>
        public static void SetValue(string key, double value)
        {
            UserConfig.SetValue(key, value.ToString());
        }
        #endregion

    }
}
