using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ProcessAction = ant.download.BO.enums.DownloadExistsActionEnum;
namespace App.Views
{
	public sealed class CommandPanel : UserControl, System.Windows.Markup.IComponentConnector
	{
		private EventHandler<CommandArgs> commandHandler;
		internal CheckBox OptionCheckBox;
		private bool contentLoaded;
		public void AddCommandHandler(EventHandler<CommandArgs> handler)
		{
			EventHandler<CommandArgs> eventHandler = commandHandler;
			while (true)
			{
				EventHandler<CommandArgs> obj = eventHandler;
				EventHandler<CommandArgs> eventHandler2 = (EventHandler<CommandArgs>)Delegate.Combine(obj, handler);
				eventHandler = Interlocked.CompareExchange(ref commandHandler, eventHandler2, obj);
				if ((object)eventHandler == (object)obj)
				{
					break;
				}
			}
		}

		public void RemoveCommandHandler(EventHandler<CommandArgs> handler)
		{
			EventHandler<CommandArgs> eventHandler = commandHandler;
			while (true)
			{
				EventHandler<CommandArgs> obj = eventHandler;
				EventHandler<CommandArgs> value = (EventHandler<CommandArgs>)Delegate.Remove(obj, handler);
				eventHandler = Interlocked.CompareExchange(ref commandHandler, value, obj);
				if ((object)eventHandler == (object)obj)
				{
					break;
				}
			}
		}

		public CommandPanel()
		{
			InitializeComponent();
		}

		private void OnExecuteClick(object sender, RoutedEventArgs e)
		{
			if (commandHandler != null)
			{
				CommandArgs args = new CommandArgs();
				args.SetState(ProcessAction.Execute);
				args.SetRemember(OptionCheckBox.IsChecked.Value);
				commandHandler(this, args);
			}
		}

		private void OnRestartClick(object sender, RoutedEventArgs e)
		{
			if (commandHandler != null)
			{
				CommandArgs args = new CommandArgs();
				args.SetState(ProcessAction.Restart);
				args.SetRemember(OptionCheckBox.IsChecked.Value);
				commandHandler(this, args);
			}
		}

		private void OnAddNewClick(object sender, RoutedEventArgs e)
		{
			if (commandHandler != null)
			{
				CommandArgs args = new CommandArgs();
				args.SetState(ProcessAction.AddNew);
				args.SetRemember(OptionCheckBox.IsChecked.Value);
				commandHandler(this, args);
			}
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			if (commandHandler != null)
			{
				CommandArgs args = new CommandArgs();
				args.SetState(ProcessAction.Cancel);
				args.SetRemember(OptionCheckBox.IsChecked.Value);
				commandHandler(this, args);
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri("/lanlevex;component/dialogs/newtaskselectiondialog.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				OptionCheckBox = (CheckBox)target;
				break;
			case 2:
				((Button)target).Click += OnAddNewClick;
				break;
			case 3:
				((Button)target).Click += OnRestartClick;
				break;
			case 4:
				((Button)target).Click += OnExecuteClick;
				break;
			case 5:
				((Button)target).Click += OnCancelClick;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
