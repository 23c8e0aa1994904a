// Stand-in for the DSkin library (DSkin.dll): the skinned controls in DSkin.Controls, each on the nearest
// Windows Forms control.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using DSkin.DirectUI;

namespace DSkin.Controls
{
    /// <summary>An image button: shows NormalImage, HoverImage under the mouse and PressedImage while held.</summary>
    public class DSkinButton : Button
    {
        private bool hover, down;
        private Image normal, hoverImage, pressed;

        public DSkinButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public Image NormalImage { get { return normal; } set { normal = value; Invalidate(); } }
        public Image HoverImage { get { return hoverImage; } set { hoverImage = value; Invalidate(); } }
        public Image PressedImage { get { return pressed; } set { pressed = value; Invalidate(); } }
        public Color HoverColor { get; set; }
        public Color PressColor { get; set; }
        public Color ButtonBorderColor { get; set; }
        public int ButtonBorderWidth { get; set; } = 1;
        public bool ShowButtonBorder { get; set; } = true;
        public int Radius { get; set; }
        public int TextPadding { get; set; }
        public TextRenderingHint TextRenderMode { get; set; } = TextRenderingHint.SystemDefault;

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = e.Button == MouseButtons.Left; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = ClientRectangle;
            Image img = down && PressedImage != null ? PressedImage : (down || hover) && HoverImage != null ? HoverImage : NormalImage;
            Color fill = down ? PressColor : hover ? HoverColor : Color.Empty;
            if (img != null) g.DrawImage(img, r);
            else if (fill.A > 0) using (var b = new SolidBrush(fill)) g.FillRectangle(b, r);
            if (ShowButtonBorder && ButtonBorderColor.A > 0 && ButtonBorderWidth > 0)
                using (var p = new Pen(ButtonBorderColor, ButtonBorderWidth) { Alignment = PenAlignment.Inset })
                    g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            g.TextRenderingHint = TextRenderMode;
            r.Inflate(-TextPadding, -TextPadding);
            Skin.Text(g, Text, Font, Enabled ? ForeColor : SystemColors.GrayText, r, TextAlign);
        }
    }

    /// <summary>
    /// A check box drawn with its own check rectangle. Click is raised before Checked changes, so a Click
    /// handler still reads the state the box had when it was clicked.
    /// </summary>
    public class DSkinCheckBox : CheckBox
    {
        private bool hover, down;

        public DSkinCheckBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        public Color CheckFlagColor { get; set; } = Color.Black;
        public Color CheckFlagColorDisabled { get; set; } = Color.Gray;
        public Color CheckRectBackColorNormal { get; set; } = Color.White;
        public Color CheckRectBackColorHighLight { get; set; } = Color.White;
        public Color CheckRectBackColorPressed { get; set; } = Color.White;
        public Color CheckRectBackColorDisabled { get; set; } = Color.White;
        public Color CheckRectColor { get; set; } = Color.Black;
        public Color CheckRectColorDisabled { get; set; } = Color.Gray;
        public int CheckRectWidth { get; set; } = 14;
        public int InnerPaddingWidth { get; set; } = 2;
        public int InnerRectInflate { get; set; } = 3;
        public int SpaceBetweenCheckMarkAndText { get; set; } = 3;
        public Color TextColorDisabled { get; set; } = Color.Gray;
        public TextRenderingHint TextRenderingHint { get; set; } = TextRenderingHint.SystemDefault;

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = e.Button == MouseButtons.Left; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }

        protected override void OnClick(EventArgs e)
        {
            bool auto = AutoCheck;
            AutoCheck = false;
            base.OnClick(e);
            AutoCheck = auto;
            if (auto) Checked = !Checked;
        }

        protected override void OnCheckedChanged(EventArgs e) { Invalidate(); base.OnCheckedChanged(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int w = CheckRectWidth;
            bool right = ((int)CheckAlign & 0x444) != 0;
            var box = new Rectangle(right ? Width - w - 1 : 0, (Height - w) / 2, w, w);
            Color back = !Enabled ? CheckRectBackColorDisabled : down ? CheckRectBackColorPressed : hover ? CheckRectBackColorHighLight : CheckRectBackColorNormal;
            using (var b = new SolidBrush(back)) g.FillRectangle(b, box);
            using (var p = new Pen(Enabled ? CheckRectColor : CheckRectColorDisabled)) g.DrawRectangle(p, box);
            if (CheckState != CheckState.Unchecked)
            {
                Rectangle flag = Rectangle.Inflate(box, -InnerRectInflate, -InnerRectInflate);
                using (var b = new SolidBrush(Enabled ? CheckFlagColor : CheckFlagColorDisabled)) g.FillRectangle(b, flag);
            }
            g.TextRenderingHint = TextRenderingHint;
            int gap = w + 1 + SpaceBetweenCheckMarkAndText;
            var tr = new Rectangle(right ? 0 : gap, 0, Width - gap, Height);
            Skin.Text(g, Text, Font, Enabled ? ForeColor : TextColorDisabled, tr, right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft);
        }
    }

    /// <summary>A progress bar drawing BackgroundImage, the done part (ForeImage or ForeColors) and the percentage.</summary>
    public class DSkinProgressBar : ProgressBar
    {
        public DSkinProgressBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor, true);
        }

        public Color[] ForeColors { get; set; } = new Color[0];
        public float ForeColorsAngle { get; set; }
        public Image ForeImage { get; set; }
        public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleCenter;

        public new int Value
        {
            get { return base.Value; }
            set { base.Value = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = ClientRectangle;
            if (BackgroundImage != null) g.DrawImage(BackgroundImage, r);
            else using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, r);
            int range = Math.Max(1, Maximum - Minimum), done = base.Value - Minimum;
            int w = r.Width * done / range;
            if (w > 0)
            {
                var part = new Rectangle(0, 0, w, r.Height);
                if (ForeImage != null)
                    g.DrawImage(ForeImage, part, new Rectangle(0, 0, ForeImage.Width * done / range, ForeImage.Height), GraphicsUnit.Pixel);
                else if (ForeColors.Length > 1)
                    using (var b = new LinearGradientBrush(r, ForeColors[0], ForeColors[ForeColors.Length - 1], ForeColorsAngle)) g.FillRectangle(b, part);
                else
                    using (var b = new SolidBrush(ForeColors.Length == 1 ? ForeColors[0] : ForeColor)) g.FillRectangle(b, part);
            }
            Skin.Text(g, done * 100 / range + "%", Font, ForeColor, r, TextAlign);
        }
    }

    /// <summary>A label with a transparent background that sizes itself to its text unless AutoSize is cleared.</summary>
    public class DSkinLabel : Label
    {
        public DSkinLabel()
        {
            AutoSize = true;
            BackColor = Color.Transparent;
        }
    }

    /// <summary>A panel with coloured borders that hosts DirectUI controls in DUIControls.</summary>
    public class DSkinPanel : Panel
    {
        public DSkinPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Borders = new Borders();
            Borders.Changed += (s, e) => { Padding = Borders.Padding; Invalidate(); };
            Padding = Borders.Padding;
            DUIControls = new DuiControlCollection(this);
        }

        public Borders Borders { get; }
        public DuiControlCollection DUIControls { get; }
        public Image RightBottom { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Borders.Draw(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>The base of the program's user controls; DUIControls hosts DirectUI controls.</summary>
    public class DSkinUserControl : UserControl
    {
        public DSkinUserControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            DUIControls = new DuiControlCollection(this);
        }

        public bool BitmapCache { get; set; } = true;
        public Image RightBottom { get; set; }
        public DuiControlCollection DUIControls { get; }
    }
}
