/*
 * Implements a settings window whose Close hides it instead of ending it, so the same instance can
 * be shown again. The always-on-top option is read from AntConfigManager when the window is built
 * and written back each time its check box is clicked. A button copies the log text to the
 * clipboard and confirms with a message box. Closing also asks the main window to refresh its
 * state.
 */
using System;
using System.Windows;
using ant.download.api;

namespace App.Views
{

    public sealed class SettingsWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.CheckBox TopmostCheckBox;
        internal lanlevex.AddDownloadControl ConfigPanel;

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent must come first, because Connect assigns TopmostCheckBox while the
        /// markup loads and the last line would hit null before that.
        /// </summary>
        public SettingsWindow()
        {
            this.InitializeComponent();
            this.Closing += this.OnClosing;
            this.SetTopmost(Singleton<AntConfigManager>.GetInstance().LogAlwaysOnTop());
            this.TopmostCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().LogAlwaysOnTop();
        }

        private object Localize(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            return ninja.LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // Cancelling keeps the window object alive, and hiding it gives the look of a close.
            args.Cancel = true;
            this.Visibility = System.Windows.Visibility.Hidden;
            // The refresh happens only when the main window is a dalreVelWindow; otherwise the
            // method just returns.
            var win = Application.Current.MainWindow as draveNo.dalreVelWindow;
            if (win == null)
                return;
            win.syncUI();
        }

        /// <summary>
        /// IsChecked is nullable, and the casts assume the box holds true or false, as a two-state
        /// check box does. The value goes both to this window and to the saved setting, so the next
        /// SettingsWindow starts with it.
        /// </summary>
        private void OnTopmostClick(object sender, RoutedEventArgs args)
        {
            this.SetTopmost((bool)TopmostCheckBox.IsChecked);
            Singleton<AntConfigManager>.GetInstance().LogAlwaysOnTop((bool)TopmostCheckBox.IsChecked);
        }

        protected void SetTopmost(bool visible)
        {
            if (visible)
            {
                this.Topmost = true;
            }
            else
            {
                this.Topmost = false;
            }
        }

        /// <summary>
        /// Any failure is swallowed, for example the clipboard being held by another process, and
        /// in that case no confirmation is shown.
        /// </summary>
        private void OnCopyDiagnosticsClick(object sender, RoutedEventArgs args)
        {
            try
            {
                System.Windows.Clipboard.SetText(lanlevex.LoggingBO.Instance.GetText());
                MessageBox.Show(ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412748460)),
                    StringTable.Get(-1412748371), MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch
            {
            }
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            var resourceLocator = new Uri(StringTable.Get(-1412748408), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string methodName)
        {
            return System.Delegate.CreateDelegate(delegateType, this, methodName);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Id 1 is the localization callback, 2 the copy button, 3 the topmost check box and 4
            // the panel; any other id marks the content as loaded.
            switch (connectionId)
            {
                case 1:
                    ((WpfLocalization.LocalizationCallbackReference)(target)).Callback += this.Localize;
                    break;
                case 2:
                    ((System.Windows.Controls.Button)(target)).Click += this.OnCopyDiagnosticsClick;
                    break;
                case 3:
                    this.TopmostCheckBox = ((System.Windows.Controls.CheckBox)(target));
                    this.TopmostCheckBox.Click += this.OnTopmostClick;
                    break;
                case 4:
                    this.ConfigPanel = ((lanlevex.AddDownloadControl)(target));
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
    }
}
