using dalrevel.drabetor;
using ant.download.api;
using ant.download.BO;
using WpfLocalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

namespace dalrevel.drabetor
{
    public sealed partial class DownloadListBox
    {
        /// <summary>
        /// Only stored and read here.
        /// </summary>
        private bool selectionSuspended;
        public DownloadListBox()
        {
            InitializeComponent();

            BaseInit();

            RightClickMenu = listBox.ContextMenu;
            listBox.MouseDown += lbx_Component_MouseDown;
            listBox.KeyUp += lbx_Component_KeyUp;
        }

        /// <summary>
        /// A mouse press that reaches the list unhandled clears the whole selection.
        /// </summary>
        private void lbx_Component_MouseDown(object sender, MouseButtonEventArgs e)
        {
            listBox.SelectedItems.Clear();
        }
        
        /// <summary>
        /// Rebuilds the selection from guids; guids with no matching item are skipped. Cost is
        /// guids times items.
        /// </summary>
        protected override void OnSelectedOrderChanged(System.Collections.Generic.List<string> guids)
        {
            listBox.SelectedItems.Clear();

            foreach (string guid in guids)
            {
                foreach (var source in listBox.ItemsSource)
                {
                    var d = source as DownloadListData;
                    if (d.Guid == guid)
                    {
                        listBox.SelectedItems.Add(d);
                        break;
                    }
                }
            }
        }
        

        /// <summary>
        /// Selected mirrors listBox.SelectedItems and is rebuilt in full on every change;
        /// items that are not DownloadListData are left out.
        /// </summary>
        private void UpdateSelectionOnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            Selected.Clear();

            foreach (var selectedItem in listBox.SelectedItems)
            {
                var selectedTask = selectedItem as DownloadListData;
                if (selectedTask != null)
                {
                    Selected.Add(selectedTask);
                }
            }
        }

        public bool IsSelectionSuspended()
        {
            return selectionSuspended;
        }

        public void SetSelectionSuspended(bool value)
        {
            selectionSuspended = value;
        }

        protected void OnItemDoubleClick(object sender, MouseButtonEventArgs e) 
        {
            // Walks up from the clicked element, so a double-click on a scroll bar or empty space
            // does nothing. A task plays only if it is inside a row and exactly one task is
            // selected.
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;

            while ((originalSource != null) && (originalSource != listBox)) 
            { 
                if (originalSource.GetType() == typeof(ListBoxItem))
                {
                    if (Selected.Count == 1)
                    {
                        DoubleClickAction(Selected[0].Guid);
                    }
                    return;
                }
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }        
        }

        #region ContextMenu
        protected void OnRemoveItemClick(object sender, RoutedEventArgs e) 
        {
            try {

                // ContainerFromElement maps the template button to its row, so the action hits
                // that row's task, not the selection.
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }
                // Guids are taken before the task changes because the change can reset the
                // selection, which RaiseSortOrderChanged then restores.
                var guids = Selected.Select(x => x.Guid).ToList();
                AntDownloadManager.GetInstance().DeleteTask(data.Guid);

                RaiseSortOrderChanged(guids);
            } catch (System.Exception) { 
                
            } 
        }

        protected void OnPauseButtonClick(object sender, RoutedEventArgs e) 
        {
            try {
                
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }
                AntDownloadManager.GetInstance().PauseTask(data.Guid);
            } catch (System.Exception) { 

            } 
        }

        protected void OnResumeButtonClick(object sender, RoutedEventArgs e) 
        {
            try {
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }

                AntDownloadManager.GetInstance().ResumeTask(data.Guid);
            } catch (System.Exception) { 

            } 
        }

        protected void OnRestartButtonClick(object sender, RoutedEventArgs e) 
        {
            try {
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }
                AntDownloadManager.GetInstance().RestartTask(data.Guid);
            } catch (System.Exception) { 

            } 
        }

        protected void OnToggleConnectionsClick(object sender, RoutedEventArgs e) 
        {
            try {
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }

                // Flips the flag of this row only; other rows keep theirs.
                data.ConnectionsVisible = !data.ConnectionsVisible;
            } catch (System.Exception) { 

            } 
        }

        protected void OnDeleteItemClick(object sender, RoutedEventArgs e) 
        {           
            try {
                // Taken before the task call so the selection can be restored afterwards.
                var guids = Selected.Select(x => x.Guid).ToList();
                DownloadListData data = ((ListBoxItem)this.listBox.ContainerFromElement((Button)sender)).Content as DownloadListData;

                if (data == null)
                {
                    return;
                }

                AntDownloadManager.GetInstance().Execute(data.Guid, false);
                RaiseSortOrderChanged(guids);

            } catch (System.Exception) {                
            }            
        }

        private void lbx_Component_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Delete key acts; the task is chosen in Menu_Delete_Click.
            if (e.Key == Key.Delete)
            {
                Menu_Delete_Click(sender, e);
            }
        }
        #endregion
    }
}
