/*
 * Provides a user control with header text, a closable flag and a close button. Both properties
 * are dependency properties with registered defaults, so they can be bound and styled. Clicks on
 * the close button, wired in Connect, are forwarded to handlers kept in one delegate field that
 * AddClick and RemoveClick update without locks.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{

    public sealed class HeaderedControl : UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Null while no handler is subscribed. It changes only through compare-and-exchange loops,
        /// so concurrent adds and removes don't overwrite each other's updates.
        /// </summary>
        private RoutedEventHandler _closeClickHandler;
        internal HeaderedControl RootControl;
        internal System.Windows.Controls.Button CloseButton;
        private bool _contentLoaded;

        public HeaderedControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The default is true, so a control whose value was never set reads as closable.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.RegisterAttached(StringTable.Get(-1412738004), typeof(bool), typeof(HeaderedControl), new PropertyMetadata(defaultValue: true));
        /// <summary>
        /// <para>Determines whether the Tab can be closed or not.</para>
        /// </summary>
        public bool CanClose
        {
            get
            {
                return (bool)this.GetValue(CanCloseProperty);
            }

            set
            {
                this.SetValue(CanCloseProperty, value);
            }
        }

        /// <summary>
        /// <see cref="DependencyProperty"/> for <see cref="Header"/> property.
        /// </summary>
        public static DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached(StringTable.Get(-1412737987), typeof(string), typeof(HeaderedControl), new PropertyMetadata(StringTable.Get(-1412738040)));
        /// <summary>
        /// <para>This is the tab header text.</para>
        /// </summary>
        public string Header
        {
            get
            {
                return (string)this.GetValue(HeaderProperty);
            }

            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Lock-free add: read the current delegate, build the combined one, and publish it only if
        /// the field still holds what was read. If another thread changed the field in between,
        /// retry with the newer value.
        /// </summary>
        public void AddClick(RoutedEventHandler handler)
        {
            RoutedEventHandler _closebuttonclickhandler = this._closeClickHandler;
            RoutedEventHandler closeClickHandler;
            do
            {
                closeClickHandler = _closebuttonclickhandler;
                RoutedEventHandler newval = (RoutedEventHandler)System.Delegate.Combine(closeClickHandler, handler);
                _closebuttonclickhandler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this._closeClickHandler, newval, closeClickHandler);
            } while (_closebuttonclickhandler != closeClickHandler);
        }

        /// <summary>
        /// Delegate.Remove drops the last occurrence of handler. A handler not in the list leaves
        /// the list unchanged, and removing the only one sets the field back to null.
        /// </summary>
        public void RemoveClick(RoutedEventHandler handler)
        {
            RoutedEventHandler _closebuttonclickhandler = this._closeClickHandler;
            RoutedEventHandler closeClickHandler;
            do
            {
                closeClickHandler = _closebuttonclickhandler;
                RoutedEventHandler newval = (RoutedEventHandler)System.Delegate.Remove(closeClickHandler, handler);
                _closebuttonclickhandler = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref this._closeClickHandler, newval, closeClickHandler);
            } while (_closebuttonclickhandler != closeClickHandler);
        }

        /// <summary>
        /// Forwards the click with this control as sender rather than the button; with no handler
        /// subscribed nothing happens.
        /// </summary>
        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            if (this._closeClickHandler != null)
            {
                this._closeClickHandler(this, e);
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

            var resourceLocator = new Uri(StringTable.Get(-1412738027), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Id 1 is the root element and id 2 the close button, whose Click is hooked here; any
            // other id marks the content as loaded.
            if (connectionId == 1)
            {
                this.RootControl = ((HeaderedControl)(target));
                return;
            }
            if (connectionId == 2)
            {
                this.CloseButton = ((System.Windows.Controls.Button)(target));
                this.CloseButton.Click += this.OnCloseButtonClick;
                return;
            }
            this._contentLoaded = true;
        }
    }
}
