/*
 * Pairs an Enabled flag with an integer Rate value; both are settable.
 */
namespace ant.download.api
{
    public class AntMaxDownloadRate
    {
        public bool Enabled { get; set; }
        public int Rate { get; set; }
    }
}
