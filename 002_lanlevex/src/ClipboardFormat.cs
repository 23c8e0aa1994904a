/// <summary>
/// The clipboard formats ClipboardMonitor looks for, named as System.Windows.Forms.DataFormats
/// names them (the names are passed to GetDataPresent/GetData). The first one present wins, so
/// text comes first.
/// </summary>
public enum ClipboardFormat : byte
{
    Text,
    UnicodeText,
    Html,
    Rtf,
    CommaSeparatedValue,
    FileDrop,
    Bitmap,
    Dib,
    EnhancedMetafile,
    MetafilePict,
    Tiff,
    WaveAudio,
    Riff,
    Serializable,
}
