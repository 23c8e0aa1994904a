// Stand-in for the DSkin library (DSkin.dll): the tab control, its pages, and the tab bar whose items
// select pages.
using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.DirectUI;

namespace DSkin.Controls
{
    /// <summary>Where a page's TabItemImage sits on its tab.</summary>
    public enum ePageImagePosition { Left, Right, Top, Bottom }

    /// <summary>A tab control; pages are switched by SelectedIndex or SelectedTab as in TabControl.</summary>
    public class DSkinTabControl : TabControl
    {
        public bool BitmapCache { get; set; } = true;
        public Borders Borders { get; } = new Borders();
        public Color[] NormalBackColors { get; set; } = new Color[0];
        public Color[] HoverBackColors { get; set; } = new Color[0];
        public Color[] SelectedBackColors { get; set; } = new Color[0];
        public Image ItemBackgroundImage { get; set; }
        public Image ItemBackgroundImageHover { get; set; }
        public Image ItemBackgroundImageSelected { get; set; }
        public ePageImagePosition PageImagePosition { get; set; }
        public Color UpdownBtnArrowNormalColor { get; set; }
        public Color UpdownBtnArrowPressColor { get; set; }
        public Color UpdownBtnBackColor { get; set; }
        public Color UpdownBtnBorderColor { get; set; }
    }

    /// <summary>A tab page with an optional image for its tab.</summary>
    public class DSkinTabPage : TabPage
    {
        public DSkinTabPage()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        public Image TabItemImage { get; set; }
    }

    /// <summary>A bar of DSkinTabItem that lays its items out in a row (or column) and selects pages of TabControl.</summary>
    public class DSkinTabBar : Panel
    {
        public DSkinTabBar()
        {
            Items = new DuiControlCollection(this);
        }

        public DuiControlCollection Items { get; }
        public Orientation Orientation { get; set; }
        public DSkinTabControl TabControl { get; set; }
        public bool EnabledLayoutContent { get; set; }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (!EnabledLayoutContent) return;
            int p = 0;
            foreach (DuiBaseControl c in Items)
            {
                c.Location = Orientation == Orientation.Horizontal ? new Point(p, 0) : new Point(0, p);
                p += Orientation == Orientation.Horizontal ? c.Width : c.Height;
            }
        }
    }

    /// <summary>An item of a DSkinTabBar: a click selects its TabPage in the bar's TabControl.</summary>
    public class DSkinTabItem : DuiBaseControl
    {
        private bool hover, down;

        public Color HoverColor { get; set; }
        public Color PressColor { get; set; }
        public DSkinTabPage TabPage { get; set; }
        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleCenter;

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            DSkinTabControl tabs = (Parent as DSkinTabBar)?.TabControl;
            if (tabs != null && TabPage != null) tabs.SelectedTab = TabPage;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color fill = down ? PressColor : hover ? HoverColor : Color.Empty;
            if (fill.A > 0) using (var b = new SolidBrush(fill)) e.Graphics.FillRectangle(b, ClientRectangle);
            Skin.Text(e.Graphics, Text, Font, ForeColor, ClientRectangle, TextAlign);
            base.OnPaint(e);
        }
    }
}
