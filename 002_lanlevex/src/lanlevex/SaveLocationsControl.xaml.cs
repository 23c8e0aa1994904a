#pragma warning disable 1591

namespace lanlevex
{
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using draveNo;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Diagnostics;
    using System.Linq;
    using System.Collections.Generic;
    using global::ninja;
    using global::App.Views;
    using ant.download.api;
    using WpfLocalization;
    
    public sealed class SaveLocationsControl : UserControl, IComponentConnector
    {
        private bool isEditMode;

        private bool includeGeneral;

        public sealed class SaveLocationEventArgs: EventArgs
        {
            public SaveLocationEventArgs()
            {
            }

            public string Guid
            {
                get
                {
                    return this.guid;
                }
                set
                {
                    this.guid = value;
                }
            }

            public AntConfigManager.SaveLocation Entry
            {
                get
                {
                    return this.entry;
                }
                set
                {
                    this.entry = value;
                }
            }

            private string guid;

            private AntConfigManager.SaveLocation entry;
        }

        private EventHandler<SaveLocationsControl.SaveLocationEventArgs> saveRequested;

        private EventHandler<SaveLocationsControl.SaveLocationEventArgs> editRequested;

        private EventHandler<SaveLocationsControl.SaveLocationEventArgs> deleteRequested;

        private EventHandler<SaveLocationsControl.SaveLocationEventArgs> locationSelected;

        internal ComboBox locationCombo;

        internal Button saveButton;

        internal Button editButton;

        internal Button deleteButton;

        internal StackPanel detailsPanel;

        internal AntBrowseBox pathEditor;

        private bool contentLoaded;

        public SaveLocationsControl()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // The layout is named through the hidden string table and cannot be loaded; the
                // control stays empty and the screen that holds it still opens.
                LoggingBO.Instance.Log(ex.Message, 3, ex);
                return;
            }
            base.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        public bool IsEditMode
        {
            get
            {
                return this.isEditMode;
            }
            set
            {
                this.isEditMode = value;
            }
        }

        public bool GetIncludeGeneral()
        {
            return this.includeGeneral;
        }

        public void SetIncludeGeneral(bool value)
        {
            this.includeGeneral = value;
        }

        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> SaveRequested
        {
            add
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.saveRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.saveRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.saveRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.saveRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> EditRequested
        {
            add
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.editRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.editRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.editRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.editRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> DeleteRequested
        {
            add
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.deleteRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.deleteRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.deleteRequested;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.deleteRequested, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> LocationSelected
        {
            add
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.locationSelected;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.locationSelected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler = this.locationSelected;
                EventHandler<SaveLocationsControl.SaveLocationEventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<SaveLocationsControl.SaveLocationEventArgs> value2 = (EventHandler<SaveLocationsControl.SaveLocationEventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<SaveLocationsControl.SaveLocationEventArgs>>(ref this.locationSelected, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        public string GetSelectedGuid()
        {
            return (this.locationCombo.SelectedValue as string);
        }

        public void SelectLocation(string guid)
        {
            this.locationCombo.SelectedValue = guid;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.ReloadLocations(null);
            if (this.IsEditMode)
            {
                this.detailsPanel.Visibility = Visibility.Visible;
                return;
            }
            this.detailsPanel.Visibility = Visibility.Collapsed;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            if (this.saveRequested == null)
            {
                return;
            }
            this.saveRequested(this, new SaveLocationsControl.SaveLocationEventArgs
            {
                Guid = (this.locationCombo.SelectedValue as string)
            });
        }

        public void RefreshLocations()
        {
            this.ReloadLocations(this.locationCombo.SelectedValue as string);
        }

        public void ReloadLocations(string selectDownloadGuid)
        {
            List<AntConfigManager.SaveLocation> list = new List<AntConfigManager.SaveLocation>(Singleton<AntConfigManager>.GetInstance().SaveLocationCopies());
            if (this.GetIncludeGeneral())
            {
                list.Insert(0, new AntConfigManager.SaveLocation
                {
                    Name = LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412749192)),
                    Location = string.Empty,
                    Guid = null
                });
            }
            this.locationCombo.ItemsSource = list;
            AntConfigManager.SaveLocation saveLocation = (from l in Singleton<AntConfigManager>.GetInstance().SaveLocationCopies()
                                                          where l.IsGeneral
                                                          select l).FirstOrDefault<AntConfigManager.SaveLocation>();
            if (selectDownloadGuid != null)
            {
                this.locationCombo.SelectedValue = selectDownloadGuid;
            }
            if (this.locationCombo.SelectedValue == null && saveLocation != null)
            {
                if (this.GetIncludeGeneral())
                {
                    this.locationCombo.SelectedValue = null;
                    return;
                }
                this.locationCombo.SelectedValue = saveLocation.Guid;
            }
        }

        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            if (this.editRequested == null)
            {
                return;
            }
            this.editRequested(this, new SaveLocationsControl.SaveLocationEventArgs
            {
                Guid = (this.locationCombo.SelectedValue as string)
            });
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.deleteRequested == null)
            {
                return;
            }
            this.deleteRequested(this, new SaveLocationsControl.SaveLocationEventArgs
            {
                Guid = (this.locationCombo.SelectedValue as string)
            });
        }

        private void OnLocationSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AntConfigManager.SaveLocation saveLocation = this.locationCombo.SelectedItem as AntConfigManager.SaveLocation;
            if (saveLocation == null || saveLocation.IsGeneral || saveLocation.Guid == null || saveLocation.Guid.Length == 0)
            {
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
            }
            else
            {
                this.editButton.IsEnabled = true;
                this.deleteButton.IsEnabled = true;
            }
            if (saveLocation != null)
            {
                if (saveLocation.Location != null && saveLocation.Location.Length > 0)
                {
                    this.pathEditor.Text = saveLocation.Location;
                }
                if (this.locationSelected != null)
                {
                    this.locationSelected(this, new SaveLocationsControl.SaveLocationEventArgs
                    {
                        Guid = saveLocation.Guid,
                        Entry = saveLocation
                    });
                }
            }
        }

        private void l1lilliIililI(object sender, TextChangedEventArgs e)
        {
            if (!this.IsEditMode)
            {
                return;
            }
            AntConfigManager.SaveLocation saveLocation = this.locationCombo.SelectedItem as AntConfigManager.SaveLocation;
            if (saveLocation == null)
            {
                return;
            }
            saveLocation.Location = this.pathEditor.Text;
            Singleton<AntConfigManager>.GetInstance().AddOrUpdateSaveLocation(saveLocation);
        }

        private object Localize(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object key)
        {
            return global::ninja.LanguageEngine.GetInstance().TranslationByKey(key as string);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-1412749225), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandler(Type type, string handler)
        {
            return System.Delegate.CreateDelegate(type, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((WpfLocalization.LocalizationCallbackReference)(target)).Callback += new WpfLocalization.LocalizationCallback(this.Localize);
                    return;
                case 2:
                    this.locationCombo = ((System.Windows.Controls.ComboBox)(target));
                    this.locationCombo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnLocationSelectionChanged);
                    return;
                case 3:
                    this.saveButton = ((System.Windows.Controls.Button)(target));
                    this.saveButton.Click += new System.Windows.RoutedEventHandler(this.OnSaveClick);
                    return;
                case 4:
                    this.editButton = ((System.Windows.Controls.Button)(target));
                    this.editButton.Click += new System.Windows.RoutedEventHandler(this.OnEditClick);
                    return;
                case 5:
                    this.deleteButton = ((System.Windows.Controls.Button)(target));
                    this.deleteButton.Click += new System.Windows.RoutedEventHandler(this.OnDeleteClick);
                    return;
                case 6:
                    this.detailsPanel = ((System.Windows.Controls.StackPanel)(target));
                    return;
                case 7:
                    this.pathEditor = ((AntBrowseBox)(target));
                    this.pathEditor.TextChanged += new EventHandler<TextChangedEventArgs>(this.l1lilliIililI);
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }
    }
}
