/*
 * Holds a column's width and whether it is shown; both are settable.
 */
namespace ant.download.api
{
    public class AntListColumnConfig
    {
        public double Width { get; set; }
        public bool Visible { get; set; }
    }
}
