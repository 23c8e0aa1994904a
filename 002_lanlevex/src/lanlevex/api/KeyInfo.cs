/*
 * Pairs a WPF key with a translation key; Name asks the LanguageEngine instance for the translated
 * label on every read.
 */
using System.Windows.Input;

namespace lanlevex.api
{
    public class KeyInfo
    {
        public KeyInfo()
        {
        }

        public string Name
        {
            get
            {
                return global::ninja.LanguageEngine.GetInstance().TranslationByKey(NameLookup);
            }
        }

        public Key Key { get; set; }

        public string NameLookup { get; set; }
    }

}
