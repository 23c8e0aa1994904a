/*
 * Holds the data of a request to add downloads: a list of links plus a command string and a
 * user-initiated flag, all set and read through plain properties with no checks. Each link carries
 * its URL, referer, filename, an options string and an array of header key/value pairs.
 * HeadersToDictionary turns that array into a lookup for code that needs headers by name.
 */
using System.Collections.Generic;

namespace lanlevex.BO
{
    public sealed class AddDownloadRequest
    {
        /// <summary>
        /// One request header as a key/value pair; either part may be null, as nothing here checks
        /// it.
        /// </summary>
        public sealed class HeaderEntry
        {
            private string headerKey;

            private string headerValue;

            public string key
            {
                get
                {
                    return headerKey;
                }
                set
                {
                    headerKey = value;
                }
            }

            public string value
            {
                get
                {
                    return headerValue;
                }
                set
                {
                    headerValue = value;
                }
            }
        }

        /// <summary>
        /// One link to download; every property may stay null, and HeadersToDictionary copes with a
        /// null headers array.
        /// </summary>
        public sealed class LinkEntry
        {
            private string linkUrl;

            private string linkReferer;

            private HeaderEntry[] linkHeaders;

            private string linkFilename;

            private string linkOptions;

            public string url
            {
                get
                {
                    return linkUrl;
                }
                set
                {
                    linkUrl = value;
                }
            }

            public string referer
            {
                get
                {
                    return linkReferer;
                }
                set
                {
                    linkReferer = value;
                }
            }

            public HeaderEntry[] headers
            {
                get
                {
                    return linkHeaders;
                }
                set
                {
                    linkHeaders = value;
                }
            }

            public string filename
            {
                get
                {
                    return linkFilename;
                }
                set
                {
                    linkFilename = value;
                }
            }

            public string options
            {
                get
                {
                    return linkOptions;
                }
                set
                {
                    linkOptions = value;
                }
            }

            /// <summary>
            /// Builds a new dictionary on each call with the default case-sensitive comparer, so
            /// the first header with a given key wins and later duplicates are dropped: headers
            /// [(A,1),(A,2),(a,3)] give {A:1, a:3}. A null headers array gives an empty dictionary,
            /// while a null entry or a null key throws, since ContainsKey rejects a null key.
            /// </summary>
            public Dictionary<string, string> HeadersToDictionary()
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                if (headers == null)
                {
                    return dictionary;
                }
                HeaderEntry[] array = headers;
                foreach (HeaderEntry header in array)
                {
                    if (!dictionary.ContainsKey(header.key))
                    {
                        dictionary.Add(header.key, header.value);
                    }
                }
                return dictionary;
            }
        }

        private LinkEntry[] linkEntries;

        private string command;

        private bool userInitiated;

        /// <summary>
        /// The links of this request; may be null, as nothing in this type sets a default.
        /// </summary>
        public LinkEntry[] links
        {
            get
            {
                return linkEntries;
            }
            set
            {
                linkEntries = value;
            }
        }

        public string Command
        {
            get
            {
                return command;
            }
            set
            {
                command = value;
            }
        }

        public bool UserInitiated
        {
            get
            {
                return userInitiated;
            }
            set
            {
                userInitiated = value;
            }
        }
    }
}
