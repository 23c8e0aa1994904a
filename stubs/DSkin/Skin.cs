// Stand-in for the DSkin library (DSkin.dll, a commercial WinForms skin library that cannot be had here).
// Only the types and members the game downloader uses. Each control sits on the nearest Windows Forms
// control and draws itself plainly; members that only style are stored and used where that is cheap.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DSkin
{
    /// <summary>How a form shows its caption text.</summary>
    public enum TextShowModes { None, Normal }

    /// <summary>Border widths and colour of a skinned control.</summary>
    public class Borders
    {
        private readonly int[] w = { 1, 1, 1, 1 };
        private Color color = Color.Transparent;
        internal event EventHandler Changed;

        public int LeftWidth { get { return w[0]; } set { Set(0, value); } }
        public int TopWidth { get { return w[1]; } set { Set(1, value); } }
        public int RightWidth { get { return w[2]; } set { Set(2, value); } }
        public int BottomWidth { get { return w[3]; } set { Set(3, value); } }
        public int AllWidth { get { return w[0]; } set { for (int i = 0; i < 4; i++) Set(i, value); } }
        public Color AllColor { get { return color; } set { color = value; Changed?.Invoke(this, EventArgs.Empty); } }

        private void Set(int i, int v) { w[i] = v; Changed?.Invoke(this, EventArgs.Empty); }

        internal Padding Padding { get { return new Padding(w[0], w[1], w[2], w[3]); } }

        internal void Draw(Graphics g, Rectangle r)
        {
            if (color.A == 0) return;
            using (var b = new SolidBrush(color))
            {
                g.FillRectangle(b, r.Left, r.Top, w[0], r.Height);
                g.FillRectangle(b, r.Left, r.Top, r.Width, w[1]);
                g.FillRectangle(b, r.Right - w[2], r.Top, w[2], r.Height);
                g.FillRectangle(b, r.Left, r.Bottom - w[3], r.Width, w[3]);
            }
        }
    }

    /// <summary>Drawing helpers shared by the controls.</summary>
    internal static class Skin
    {
        // ContentAlignment: bits 0x111 left column, 0x222 centre column; below 16 top row, below 256 middle row.
        private static StringAlignment H(ContentAlignment a)
        {
            return ((int)a & 0x111) != 0 ? StringAlignment.Near : ((int)a & 0x222) != 0 ? StringAlignment.Center : StringAlignment.Far;
        }

        private static StringAlignment V(ContentAlignment a)
        {
            return (int)a < 16 ? StringAlignment.Near : (int)a < 256 ? StringAlignment.Center : StringAlignment.Far;
        }

        internal static void Text(Graphics g, string text, Font font, Color color, Rectangle r, ContentAlignment a)
        {
            if (string.IsNullOrEmpty(text)) return;
            using (var f = new StringFormat { Alignment = H(a), LineAlignment = V(a), Trimming = StringTrimming.EllipsisCharacter })
            using (var b = new SolidBrush(color))
                g.DrawString(text, font, b, r, f);
        }

        internal static Point Place(Size s, Rectangle r, ContentAlignment a)
        {
            int x = H(a) == StringAlignment.Near ? 0 : H(a) == StringAlignment.Center ? (r.Width - s.Width) / 2 : r.Width - s.Width;
            int y = V(a) == StringAlignment.Near ? 0 : V(a) == StringAlignment.Center ? (r.Height - s.Height) / 2 : r.Height - s.Height;
            return new Point(r.X + x, r.Y + y);
        }
    }
}

namespace DSkin.Forms
{
    /// <summary>
    /// A borderless form: it is moved by dragging its background, draws its icon and caption when asked and
    /// toggles maximised on a double click when DoubleClickMaximized is set.
    /// </summary>
    public class DSkinForm : Form
    {
        private Point grab;

        public DSkinForm()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            FormBorderStyle = FormBorderStyle.None;
        }

        public bool CanResize { get; set; } = true;
        public TextShowModes CaptionShowMode { get; set; } = TextShowModes.Normal;
        public bool DoubleClickMaximized { get; set; } = true;
        public bool DrawIcon { get; set; } = true;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) grab = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
                Location = new Point(Left + e.X - grab.X, Top + e.Y - grab.Y);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (DoubleClickMaximized)
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 4;
            if (DrawIcon && Icon != null)
            {
                e.Graphics.DrawIcon(Icon, new Rectangle(4, 4, 16, 16));
                x = 24;
            }
            if (CaptionShowMode != TextShowModes.None)
                Skin.Text(e.Graphics, Text, Font, ForeColor, new Rectangle(x, 4, Width - x, 16), ContentAlignment.MiddleLeft);
        }
    }
}
