using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace lanlevex
{
    /// <summary>
    /// Helpers to read and fill a CookieContainer.
    /// </summary>
    public static class CookieContainerExtension
    {
        /// <summary>
        /// Lists all the cookies in a given cookie container. 
        /// </summary>
        /// <param name="container">
        /// Cookie Container to list.
        /// </param>
        /// <returns>
        /// List of Cookies in the container.
        /// </returns>
        public static List<Cookie> List(this CookieContainer container)
        {

            // This is to hold the list of cookies obtained later. 
            List<Cookie> myList = new List<Cookie>();

            // Get domain table in the CookieContainer 
            Hashtable table = (Hashtable)container.GetType().InvokeMember("m_domainTable",

            BindingFlags.NonPublic |

            BindingFlags.GetField |

            BindingFlags.Instance,

            null,

            container,

            new object[] { });

            // The key of the hashtable is the host name, the 
            // value is the CookieCollection. 

            foreach (Object key in table.Keys)
            {
                Uri urlOut = null;

                if (key is String)
                {
                    string theKey = key as string;

                    // Domain keys can start with a dot. It is stripped so the key forms a usable
                    // host name.
                    if (theKey.StartsWith("."))
                    {
                        theKey = theKey.Substring(1);
                    }

                    String url = String.Format("http://{0}/", theKey);

                    // For each host in the domain table we need to create a 
                    //faux Uri that gets wrapped with the cookie itself
                    if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out urlOut))
                    {
                        // GetCookies filters by this http root URL, so cookies limited to a deeper
                        // path or to https are not listed.
                        foreach (Cookie cookie in container.GetCookies(urlOut))
                        {

                            myList.Add(cookie);
                        }
                    }
                }
            }

            return myList;
        }

        /// <summary>
        /// Parses "a=1; b=2" into cookies scoped to the host's last two labels. For example,
        /// "dl.example.com" becomes "example.com". Splitting on both ';' and ',' cuts any value
        /// that contains either.
        /// </summary>
        public static void SetFromHeader(this CookieContainer container, string cookieHeaders, string host)
        {
            // A null header or host is swallowed and leaves the container unchanged.
            try
            {
                string[] cookies = cookieHeaders.Split(new char[] { ';', ',' });

                string[] parts = host.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                host = String.Join(".", parts.Reverse().Take(2).Reverse());


                foreach (string s in cookies)
                {
                    // A cookie the container rejects is dropped, and the rest are still added.
                    try
                    {
                        int firstEquals = 0;
                        // Pieces without '=' are skipped. The value keeps later '=' signs and its
                        // spacing: "t=a=b" gives name "t" and value "a=b".
                        if ((firstEquals = s.IndexOf('=')) == -1) continue;
                        string name = s.Substring(0, firstEquals);
                        string value = s.Substring(firstEquals + 1);
                        name = name.Trim();

                        Cookie cookie = new Cookie(name, value);

                        cookie.Domain = host;

                        container.Add(cookie);

                    }
                    catch (Exception )
                    {
                    }
                }
            }
            catch (Exception )
            {
            }
        }
    }
}
