using System;
using System.Windows;

namespace App.Views
{

    public sealed class ChildWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector
    {
        private EventHandler<EventArgs> _closedHandler;
        internal ProgressWindow ProgressHost;
        private bool _contentLoaded;

        public ChildWindow()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
        }

        public void AddClosedHandler(EventHandler<EventArgs> value)
        {
            EventHandler<EventArgs> previousHandler;
            EventHandler<EventArgs> currentHandler = this._closedHandler;
            do
            {
                previousHandler = currentHandler;
                EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Combine(previousHandler, value);
                currentHandler = System.Threading.Interlocked.CompareExchange(ref this._closedHandler, newHandler,
                    previousHandler);
            } while (currentHandler != previousHandler);
        }

        public void RemoveClosedHandler(EventHandler<EventArgs> value)
        {
            EventHandler<EventArgs> previousHandler;
            EventHandler<EventArgs> currentHandler = this._closedHandler;
            do
            {
                previousHandler = currentHandler;
                EventHandler<EventArgs> newHandler = (EventHandler<EventArgs>)Delegate.Remove(previousHandler, value);
                currentHandler = System.Threading.Interlocked.CompareExchange(ref this._closedHandler, newHandler,
                    previousHandler);
            } while (currentHandler != previousHandler);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.ProgressHost.Removed += this.OnProgressRemoved;

            this.ProgressHost.Completed += this.OnProgressCompleted;
        }

        private void OnProgressCompleted(object sender, EventArgs e)
        {
            if (this._closedHandler != null)
            {
                this._closedHandler(this, new EventArgs());
            }

            this.Close();
        }

        private void OnProgressRemoved(object sender, EventArgs e)
        {
            this.Close();
        }

        private void l1lilliIililI(object sender, EventArgs e)
        {
        }

        private void ii1i1i1IIlll(object sender, EventArgs e)
        {
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            var resourceLocator = new Uri(StringTable.Get(-1412747094), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string methodName)
        {
            return System.Delegate.CreateDelegate(delegateType, this, methodName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.ProgressHost = ((ProgressWindow)(target));
                return;
            }
            this._contentLoaded = true;
        }
    }
}
