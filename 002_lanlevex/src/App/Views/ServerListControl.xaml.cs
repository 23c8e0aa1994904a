/*
 * Shows a list of servers where each row has a select button and a favorite button. A click finds
 * that row's ServerItem and passes it, wrapped in ServerEventArgs, either to ServerSelected or to
 * the handlers registered for favorite requests. ServerItem holds each row's bound data, and its
 * Favorite setter drives FavOpacity through PropertyChanged. AccessPoint supplies the display text
 * for each access point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    public sealed partial class ServerListControl : UserControl
    {
        /// <summary>
        /// Handlers are added and removed through AddFavoriteRequested and RemoveFavoriteRequested.
        /// Because this is a plain delegate field, it stays null until a handler is added, which
        /// the null-conditional invoke allows for.
        /// </summary>
        EventHandler<ServerEventArgs> favoriteRequested;
        bool busy;
        public ServerListControl()
        {
            InitializeComponent();
        }

        public event EventHandler<ServerEventArgs> ServerSelected;

        public void AddFavoriteRequested(EventHandler<ServerEventArgs> value)
        {
            favoriteRequested += value;
        }

        public void RemoveFavoriteRequested(EventHandler<ServerEventArgs> value)
        {
            favoriteRequested -= value;
        }

        public bool Busy()
        {
            return busy;
        }

        public void Busy(bool value)
        {
            busy = value;
        }

        void OnServerListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection at once means rows never stay selected, so actions come only
            // from the buttons inside each row.
            this.serverList.SelectedItem = null;
        }

        void OnSelectButtonClick(object sender, RoutedEventArgs e)
        {
            // This walks from the clicked button to the ListBoxItem that contains it and takes
            // that item's data. The button, not this control, is passed on as the event sender.
            ServerItem item = ((this.serverList.ContainerFromElement((Button)sender) as ListBoxItem).Content as ServerItem);
            // If the row's content is not a ServerItem, the method returns without raising
            // anything.
            if (item == null)
                return;
            ServerSelected?.Invoke(sender, new ServerEventArgs(item));
        }

        void OnFavoriteButtonClick(object sender, RoutedEventArgs e)
        {
            // This uses the same lookup as the select button, but the item goes to the
            // favorite-request handlers instead of ServerSelected.
            ServerItem item = ((this.serverList.ContainerFromElement((Button)sender) as ListBoxItem).Content as ServerItem);
            if (item == null)
                return;
            favoriteRequested?.Invoke(sender, new ServerEventArgs(item));
        }

        public sealed partial class ServerItem : INotifyPropertyChanged
        {
            string location;
            string host;
            System.Windows.Media.ImageSource image;
            List<ServerItem.AccessPoint> accessPoints;
            ServerItem.AccessPoint selectedAccessPoint;
            bool demoServer;
            bool favorite;
            bool ipComboEnabled;
            System.Windows.Media.SolidColorBrush foreground;
            string iso;

            public ServerItem()
            {
            }

            /// <summary>
            /// These plain field-backed properties raise no PropertyChanged, so a binding sees only
            /// the value present when it first reads it.
            /// </summary>
            public string Location { get => location; set => location = value; }

            public string Host { get => host; set => host = value; }

            public System.Windows.Media.ImageSource Image { get => image; set => image = value; }

            public List<ServerItem.AccessPoint> AccessPoints { get => accessPoints; set => accessPoints = value; }

            public ServerItem.AccessPoint SelectedAccessPoint { get => selectedAccessPoint; set => selectedAccessPoint = value; }

            public bool DemoServer { get => demoServer; set => demoServer = value; }

            public bool IpComboEnabled { get => ipComboEnabled; set => ipComboEnabled = value; }

            public System.Windows.Media.SolidColorBrush Foreground { get => foreground; set => foreground = value; }

            public bool Favorite
            {
                get => favorite;
                set
                {
                    favorite = value;
                    // The setter announces FavOpacity rather than Favorite. A binding on
                    // FavOpacity therefore refreshes, but a binding on Favorite itself would not.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("FavOpacity"));
                    }
                }
            }

            public double FavOpacity
            {
                get
                {
                    // For example, a favorite server shows at full opacity 1.0 and any other
                    // server at 0.5.
                    if (Favorite)
                        return 1.0;
                    else
                        return 0.5;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Iso { get => iso; set => iso = value; }

            public sealed partial class AccessPoint
            {
                string name;
                string host;

                public AccessPoint()
                {
                }

                public string Host { get => host; set => host = value; }

                public override string ToString()
                {
                    // When the name is non-empty, the text is a string-table format filled with
                    // the name. When the name is null or empty, the text falls back to Host.
                    if (Name() != null && Name().Length > 0)
                        return string.Format(StringTable.GetString(-1412747481), Name());
                    else
                        return Host;
                }
            }
        }

        public sealed partial class ServerEventArgs : EventArgs
        {
            ServerItem server;
            public ServerEventArgs(ServerItem item)
            {
                Server(item);
            }
        }
    }
}
