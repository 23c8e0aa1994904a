using System.Windows.Controls;
using ant.download.api;
using lanlevex.api;

namespace lanlevex
{
    /// <summary>
    /// Media conversion of a download once it is complete: the target type (None for no
    /// conversion) and whether the original file is deleted afterwards.
    /// </summary>
    public partial class AntMediaConversionControl : UserControl
    {
        public AntMediaConversionControl()
        {
            InitializeComponent();
            ConversionType.ItemsSource = EnumUtil.GetValues<AntMediaConversionType>();
            SelectedType = AntMediaConversionType.None;
        }

        public AntMediaConversionType SelectedType
        {
            set { ConversionType.SelectedItem = value; }
        }

        public void Load(AntDownloadProcess.AntMediaConversionInfo info)
        {
            SelectedType = info == null ? AntMediaConversionType.None : info.Type;
            DeleteOriginalFiles.IsChecked = info != null && info.DeleteOriginalFiles;
        }

        public AntDownloadProcess.AntMediaConversionInfo Save()
        {
            return new AntDownloadProcess.AntMediaConversionInfo
            {
                Type = ConversionType.SelectedItem is AntMediaConversionType ? (AntMediaConversionType)ConversionType.SelectedItem : AntMediaConversionType.None,
                DeleteOriginalFiles = DeleteOriginalFiles.IsChecked == true
            };
        }
    }
}
