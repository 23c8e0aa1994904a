/*
 * Stores a key combination and an Enabled flag; Keys starts as an empty list, not null.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace lanlevex.api
{
    public class KeyPressConfig
    {
        public KeyPressConfig()
        {
            this.Keys = new List<Key>();
        }

        public bool Enabled { get; set; }

        public List<Key> Keys { get; set; }
    }
}
