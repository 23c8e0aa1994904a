/*
 * Saves a list of favourite host strings as JSON in a favs.config file under the common
 * application data folder, and loads it back. SaveFav overwrites the file and drops any failure
 * without a trace. LoadFav returns an empty list when the file is missing, empty or cannot be read
 * or parsed.
 */
namespace dalrevel.drabetor.BO {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using Newtonsoft.Json;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;
	using System.Net.Security;
	using System.Security;

    class UserStorage {

        public static string ConfigPath(string name) {
            String commonAppDataPath =  System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // For example, the name favs gives a path ending in favs.config inside a fixed
            // subfolder. The subfolder is not created here, so writes succeed only if it already
            // exists.
            return String.Format(@"{0}\Easy-Hide-IP VPN\{1}.config", commonAppDataPath, name);
        }

        public static void SaveFav(List<string> hosts) {
            try {
                var data = JsonConvert.SerializeObject(hosts);

                File.WriteAllText(ConfigPath("favs"), data);
            }  catch (Exception) {
                
            }
        }

        public static List<string> LoadFav() {
            try {

                string loc = ConfigPath("favs");
                FileInfo info = new FileInfo(ConfigPath("favs"));
                if (!info.Exists || info.Length == 0) {
                    return new List<string>();
                }

                var file = File.ReadAllText(loc);

                return JsonConvert.DeserializeObject<List<string>>(file);
            } catch (Exception) {
                return new List<string>();
            }
        }
		
        
    }
}
