/*
 * Hosts the Details control in a window: its OnSave is passed on as this window's OnSave before
 * the window closes, and its OnClose just closes the window.
 */
using System;
using System.Windows;
using ant.download.api;
using MahApps.Metro.Controls;

namespace lanlevex
{
    public partial class EditCategoryWindow : MetroWindow
    {
        public EditCategoryWindow()
        {
            InitializeComponent();
            Loaded += EditCategoryWindow_Loaded;
        }

        private void EditCategoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed in Loaded, after InitializeComponent has created Details.
            Details.OnClose += Details_OnClose;
            Details.OnSave += Details_OnSave;
        }

        public event EventHandler<EventArgs> OnSave;

        void Details_OnSave(object sender, EventArgs e)
        {
            // Raised before Close so listeners can refresh while the window is still open.
            if (OnSave != null)
            {
                OnSave.Invoke(this, new EventArgs());
            }

            this.Close();
        }

        void Details_OnClose(object sender, EventArgs e)
        {
            this.Close();
        }
        
        private void EditCategoryControl_OnClose(object sender, EventArgs e)
        {
            
        }

        private void EditCategoryControl_OnSave(object sender, EventArgs e)
        {
            
        }
    }
}
