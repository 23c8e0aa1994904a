using ant.download.api;
using easy.vpn.BO;
using System.Windows.Controls;

namespace lanlevex
{
    /// <summary>
    /// Proxy tab of the settings: shows an AntProxyEntry (Load) and builds a new one from the
    /// boxes (Get). The host stores the result; nothing is saved here.
    /// </summary>
    public partial class AntProxySettings : UserControl
    {
        public AntProxySettings()
        {
            InitializeComponent();
            TypeDisabled.Tag = AntProxyEntry.ProxyTypes.Disabled;
            TypeUseIE.Tag = AntProxyEntry.ProxyTypes.UseIE;
            TypeHTTP.Tag = AntProxyEntry.ProxyTypes.HTTP;
            Misc.SetupTextAsNumeric(Port);
        }

        public void Load(AntProxyEntry entry)
        {
            if (entry == null)
                entry = new AntProxyEntry();

            ProxyType.SelectedValue = entry.ProxyType;
            Address.Text = entry.Address;
            Port.Text = entry.Port.ToString();
            Username.Text = entry.Username;
            Password.Password = entry.Password ?? string.Empty;
        }

        /// <summary>
        /// A port that does not parse keeps the entry's default port.
        /// </summary>
        public AntProxyEntry Get()
        {
            AntProxyEntry entry = new AntProxyEntry();
            if (ProxyType.SelectedValue != null)
                entry.ProxyType = (AntProxyEntry.ProxyTypes)ProxyType.SelectedValue;

            int port;
            if (int.TryParse(Port.Text, out port))
                entry.Port = port;

            entry.Address = Address.Text;
            entry.Username = Username.Text;
            entry.Password = Password.Password;
            return entry;
        }
    }
}
