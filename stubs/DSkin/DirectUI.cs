// Stand-in for the DSkin library (DSkin.dll): the DirectUI controls. Here each is an ordinary child
// control; a DuiControlCollection puts them into its owner's Controls so that they show and dock.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DSkin.DirectUI
{
    /// <summary>Mouse data of a DirectUI mouse event.</summary>
    public class DuiMouseEventArgs : MouseEventArgs
    {
        public DuiMouseEventArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { }
    }

    /// <summary>The base of DirectUI controls: transparent, and MouseClick carries DuiMouseEventArgs.</summary>
    public class DuiBaseControl : Control
    {
        public DuiBaseControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.Transparent;
        }

        public new event EventHandler<DuiMouseEventArgs> MouseClick;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            MouseClick?.Invoke(this, new DuiMouseEventArgs(e));
        }
    }

    /// <summary>
    /// DirectUI children of a control. Each added item goes to the front of the owner's Controls, so items
    /// dock in the order they were added (the first one takes its edge first, a Fill item takes what is left).
    /// </summary>
    public class DuiControlCollection : Collection<DuiBaseControl>
    {
        private readonly Control owner;

        public DuiControlCollection(Control owner) { this.owner = owner; }

        public void AddRange(DuiBaseControl[] items)
        {
            foreach (DuiBaseControl c in items) Add(c);
        }

        protected override void InsertItem(int index, DuiBaseControl item)
        {
            base.InsertItem(index, item);
            owner.Controls.Add(item);
            owner.Controls.SetChildIndex(item, 0);
        }

        protected override void RemoveItem(int index)
        {
            owner.Controls.Remove(this[index]);
            base.RemoveItem(index);
        }
    }

    /// <summary>
    /// A text box. Read-only it draws its text on a transparent background; otherwise an inner TextBox edits it.
    /// </summary>
    public class DuiTextBox : DuiBaseControl
    {
        private readonly TextBox box = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
        private bool border;

        public DuiTextBox()
        {
            Controls.Add(box);
            box.TextChanged += (s, e) => { Invalidate(); OnTextChanged(e); };
        }

        public override string Text { get { return box.Text; } set { box.Text = value; } }
        public bool ReadOnly { get { return box.ReadOnly; } set { box.ReadOnly = value; box.Visible = !value; Invalidate(); } }
        public bool ShowBorder { get { return border; } set { border = value; Padding = new Padding(value ? 1 : 0); Invalidate(); } }

        protected override void OnForeColorChanged(EventArgs e) { box.ForeColor = ForeColor; base.OnForeColorChanged(e); }

        protected override void OnBackColorChanged(EventArgs e)
        {
            if (BackColor.A == 255) box.BackColor = BackColor;
            base.OnBackColorChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (border) ControlPaint.DrawBorder(e.Graphics, ClientRectangle, ForeColor, ButtonBorderStyle.Solid);
            if (ReadOnly) Skin.Text(e.Graphics, Text, Font, ForeColor, Rectangle.Inflate(ClientRectangle, -1, -1), ContentAlignment.MiddleLeft);
        }
    }

    /// <summary>An image button; a click raises MouseClick.</summary>
    public class DuiButton : DuiBaseControl
    {
        public Image Image { get; set; }
        public Color BaseColor { get; set; }
        public bool ShowBorder { get; set; } = true;
        public Color ButtonBorderColor { get; set; }
        public ContentAlignment ImageAlign { get; set; } = ContentAlignment.MiddleCenter;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (BaseColor.A > 0) using (var b = new SolidBrush(BaseColor)) g.FillRectangle(b, ClientRectangle);
            if (Image != null)
            {
                Point p = Skin.Place(Image.Size, ClientRectangle, ImageAlign);
                if (Enabled) g.DrawImage(Image, p.X, p.Y, Image.Width, Image.Height);
                else ControlPaint.DrawImageDisabled(g, Image, p.X, p.Y, Color.Transparent);
            }
            Skin.Text(g, Text, Font, ForeColor, ClientRectangle, ContentAlignment.MiddleCenter);
            if (ShowBorder && ButtonBorderColor.A > 0) ControlPaint.DrawBorder(g, ClientRectangle, ButtonBorderColor, ButtonBorderStyle.Solid);
            base.OnPaint(e);
        }
    }
}
