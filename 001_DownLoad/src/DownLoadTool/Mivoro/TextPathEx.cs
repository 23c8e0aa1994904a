/*
 * Pairs a caption with a read-only path box and a folder button that together pick the save
 * directory. The box and button are built and docked inside dSkinPanel1 when the control loads,
 * and the path starts at the application's base directory. Every path passed through SetPathText
 * is forced to end in a "下载目录" subfolder, which is created on disk. PathText reads the result
 * back.
 */
using DSkin.Controls;
using DSkin.DirectUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DownLoadTool.Mivoro
{
    public partial class TextPathEx : DSkinUserControl
    {
        public TextPathEx()
        {
            InitializeComponent();
        }

        public TextPathEx(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Docking puts the button on the right and lets the text box fill the remaining width.
        /// </summary>
        private void TextPathEx_Load(object sender, EventArgs e)
        {
            PathTextBox = new DuiTextBox()
            {
                ReadOnly = true
            };
            BtnSelectPath = new DuiButton()
            {
                Image = DownLoad.UI.PNG._00053_14x12x8BPP_,
                Size = new Size(18,18),
                BackColor = Color.Transparent,
                BaseColor = Color.Transparent,
                ShowBorder=false,
                ButtonBorderColor= Color.Transparent,
                ImageAlign= ContentAlignment.MiddleCenter,
                Cursor = Cursors.Hand,
            };
            dSkinPanel1.DUIControls.AddRange(new DuiBaseControl[]{ BtnSelectPath,PathTextBox });
            PathTextBox.Dock = DockStyle.Fill;
            BtnSelectPath.Dock = DockStyle.Right;
            BtnSelectPath.MouseClick += new EventHandler<DuiMouseEventArgs>(this.BtnSelectPath_MouseClick);

            dSkinPanel1.Borders.AllColor = Color.FromArgb(255, 134, 0);
            dSkinLabel1.ForeColor = Color.BurlyWood;
            PathTextBox.ShowBorder = true;
            PathTextBox.ForeColor = Color.BurlyWood;
            PathTextBox.BackColor = Color.Transparent;
            SetPathText(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Only an OK result applies; cancelling leaves the current path unchanged.
        /// </summary>
        private void BtnSelectPath_MouseClick(object sender, DuiMouseEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog() { Description = "请选择保存路径" };
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                SetPathText(fbd.SelectedPath);
            }
        }

        /// <summary>
        /// SetPathText stores the path with one leading space for padding, and this strips it off
        /// again.
        /// </summary>
        public string PathText { get {
                return PathTextBox.Text.TrimStart(' ');
            } }
        /// <summary>
        /// For example, "C:\App" becomes "C:\App\下载目录", while a path already containing "\下载目录"
        /// anywhere is kept as it is.
        /// </summary>
        public void SetPathText(string path)
        {
            if (!path.Contains(System.IO.Path.DirectorySeparatorChar + "下载目录"))
            {
                path = System.IO.Path.Combine(path, "下载目录");
            }
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // Before Load runs, the text box does not exist yet, so only the directory is created.
            if (PathTextBox != null)
            {
                PathTextBox.Text = " " + path;
            }
        }

        /// <summary>
        /// BtnSelectPath is created in TextPathEx_Load, so this must be called after the control
        /// has loaded.
        /// </summary>
        public void SetSelectPathEnabled(bool Enableds)
        {
            BtnSelectPath.Enabled = Enableds;
        }
    }
}
