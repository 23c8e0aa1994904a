/*
 * Shows a list of download entries taken from an AntDownloadSummaryData data context. Each row's
 * button toggles pause for its download by Guid, and any selection is cleared at once so rows
 * never stay selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ant.download.api;
using lanlevex;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for AntDownloadSummary.xaml
    /// </summary>
    public partial class AntDownloadSummary : UserControl
    {
        public AntDownloadSummary()
        {
            InitializeComponent();
            DataContextChanged += AntDownloadSummary_DataContextChanged;
        }

        void AntDownloadSummary_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A context of any other type leaves the current ItemsSource in place.
            var entry = DataContext as AntDownloadSummaryData;

            //There has been a mistake somehwere
            if (entry == null)
                return;

            //Set the item source
            List.ItemsSource = entry.DataList;
        }

        /// <summary>
        /// Setting null raises this event again, and that second call finds nothing to change, so
        /// it stops there.
        /// </summary>
        private void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Reset selection
            List.SelectedItem = null;
        }

        protected void Button_TogglePause(object sender, RoutedEventArgs e)
        {
            // Finds the clicked button's row through ContainerFromElement; any exception, such as
            // from a missing container, is swallowed so the click does nothing.
            try
            {
                //Get the content
                var entry = (List.ContainerFromElement((Button)sender) as ListBoxItem).Content as AntDownloadSummaryEntry;

                if (entry == null)
                    return;


				AntDownloadManager.Instance.TogglePause(entry.Guid);


            }
            catch (Exception)
            { }
        }
    }
}
