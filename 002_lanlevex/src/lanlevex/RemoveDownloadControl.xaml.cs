#pragma warning disable 1591

namespace lanlevex
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Collections.Generic;
    using global::ninja;
    using WpfLocalization;
    using ant.download.api;
    using System.Linq;
    using System.Threading;
    using MahApps.Metro.Controls.Dialogs;
    using System.Threading.Tasks;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Media.Animation;
    using draveNo;
    
    
    /// <summary>
    /// RemoveDownloadControl
    /// </summary>
    public sealed partial class RemoveDownloadControl : UserControl, IComponentConnector
    {

        private EventHandler<EventArgs> removed;

        internal System.Windows.Controls.ComboBox typeCombo;

        internal System.Windows.Controls.CheckBox removeFilesCheck;

        internal System.Windows.Controls.CheckBox removeDataCheck;

        internal System.Windows.Controls.ComboBox retryCountCombo;

        private bool contentLoaded;

        private List<string> selectedGuids = new List<string>();
        
        public RemoveDownloadControl()
        {
            this.InitializeComponent();
        }

        public event EventHandler<EventArgs> Removed
        {
            add
            {
                EventHandler<EventArgs> eventHandler = this.removed;
                EventHandler<EventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Combine(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.removed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler<EventArgs> eventHandler = this.removed;
                EventHandler<EventArgs> eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Remove(eventHandler2, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange(ref this.removed, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        protected dalreVelWindow GetMainWindow()
        {
            return (Application.Current.MainWindow as dalreVelWindow);
        }

        private void OnRemoveClick(object sender, RoutedEventArgs e)
        {
            int retryCount = 1;
            int.TryParse(this.retryCountCombo.SelectedValue.ToString(), out retryCount);
            this.StartRemoval(this.typeCombo.SelectedValue.ToString(), this.removeFilesCheck.IsChecked.Value, this.removeDataCheck.IsChecked.Value, this.selectedGuids.ToArray(), retryCount);
        }

        private void RaiseRemoved()
        {
            if (this.removed != null)
            {
                this.removed(this, new EventArgs());
            }
        }

        public void StartRemoval(string target, bool removeFiles, bool removeAll, string[] guids, int retryCount)
        {
            RemoveRequest request = new RemoveRequest();
            request.Owner = this;
            request.Target = target;
            request.RemoveFiles = removeFiles;
            request.RemoveAll = removeAll;
            request.Guids = guids;
            request.RetryCount = retryCount;
            Singleton<ant.download.api.AntConfigManager>.GetInstance().SetShredData(request.RemoveAll);
            Singleton<ant.download.api.AntConfigManager>.GetInstance().SetDeleteData(request.RemoveFiles);
            Singleton<ant.download.api.AntConfigManager>.GetInstance().SetShredPasses(request.RetryCount);
            string message = LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412749053));
            if (request.RemoveAll)
            {
                message = LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412749031));
            }
            Task<MahApps.Metro.Controls.Dialogs.ProgressDialogController> task = MahApps.Metro.Controls.Dialogs.MetroWindowDialogExtensions.ShowProgressAsync(this.GetParentMetroWindow(), LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412739261)), message, false, null);
            LoggingBO.Instance.Log(string.Format(StringTable.Get(-1412748946), request.Target, request.RemoveFiles, request.RemoveAll, LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412748962))), 1);
            task.ContinueWith(new Action<Task<MahApps.Metro.Controls.Dialogs.ProgressDialogController>>(request.csd));
        }

        protected void OnRemovalCompleted(object sender, EventArgs e)
        {
            this.RaiseRemoved();
        }

        internal void LoadSettings(DeleteDownloadEventArgs messageArgs)
        {
            DeleteDownloadEventArgs request = messageArgs;
            switch (request.Type)
            {
                case DeleteDownloadEventArgs.DeleteType.All:
                    this.typeCombo.SelectedValue = StringTable.Get(-1412748873);
                    break;
                case DeleteDownloadEventArgs.DeleteType.Single:
                    this.typeCombo.SelectedValue = StringTable.Get(-1412748924);
                    break;
                case DeleteDownloadEventArgs.DeleteType.Completed:
                    this.typeCombo.SelectedValue = StringTable.Get(-1412748914);
                    break;
            }
            this.retryCountCombo.SelectedValue = Singleton<ant.download.api.AntConfigManager>.GetInstance().GetShredPasses().ToString();
            if (this.retryCountCombo.SelectedValue == null)
            {
                this.retryCountCombo.SelectedValue = StringTable.Get(-1412748898);
            }
            this.removeFilesCheck.IsChecked = new bool?(false);
            bool? isChecked = new bool?(Singleton<ant.download.api.AntConfigManager>.GetInstance().GetShredData());
            this.removeDataCheck.IsChecked = isChecked;
            if (messageArgs.DownloadDetails != null)
            {
                this.selectedGuids = (from d in messageArgs.DownloadDetails
                                      select d.Guid).ToList<string>();
            }
            else
            {
                this.selectedGuids = new List<string>();
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-1412748823), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.typeCombo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 2:
                    this.removeFilesCheck = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 3:
                    this.removeDataCheck = ((System.Windows.Controls.CheckBox)(target));
                    return;
                case 4:
                    this.retryCountCombo = ((System.Windows.Controls.ComboBox)(target));
                    return;
                case 5:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRemoveClick);
                    return;
                case 6:
                    ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnRemovalCompleted);
                    return;
                default:
                    this.contentLoaded = true;
                    return;
            }
        }

        private sealed partial class RemoveRequest
        {
            public string Target;

            public bool RemoveFiles;

            public bool RemoveAll;

            public string[] Guids;

            public int RetryCount;

            public RemoveDownloadControl Owner;
        }
    }
}
