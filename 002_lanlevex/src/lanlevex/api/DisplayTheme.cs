/*
 * Describes a named colour theme stored with Json.NET; DisplayName and IsSystem are left out of
 * the JSON, so only Name, Author, Guid and the colour map are saved.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace lanlevex.api
{
    public class DisplayTheme
    {
        public DisplayTheme()
        {
        }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Adds the author in brackets after the name only when one is set.
                if (Author != null && Author.Length > 0)
                {
                    return string.Format("{0} ({1})", Name, Author);
                }
                else
                {
                    return Name;
                }
            }
        }

        public string Name { get; set; }
        public string Author { get; set; }

        public string Guid { get; set; }

        [JsonIgnore]
        public bool IsSystem { get; set; }

        public Dictionary<string, Color> Colours { get; set; }
    }
}
