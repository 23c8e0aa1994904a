/*
 * Maps three tab-label keys to fixed English text set by the static constructor. Get returns that
 * text, and for any key without a default it catches the lookup failure and returns an empty
 * string.
 */
namespace lanlevex.api {
    using System;
    using System.Collections.Generic;

    public class TranslationBO {
	
		public static Dictionary<AntStringKey, string> DefaultValues = new Dictionary<AntStringKey, string>();

        public static object _lock = new object();
        static TranslationBO() {
            DefaultValues.Add(AntStringKey.Tabs_AllDownloads, "All Downloads");
            DefaultValues.Add(AntStringKey.Tabs_Finished, "Finished");
            DefaultValues.Add(AntStringKey.Tabs_Pending, "Pending");


        }
		
        public static string Get(AntStringKey key) {
			
			try {
				return DefaultValues[key];
			} catch (Exception) {
				return string.Empty;
			}
		}
		
		
		
    }
}
