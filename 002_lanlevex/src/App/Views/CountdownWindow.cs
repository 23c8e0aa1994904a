using MahApps.Metro.Controls;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace App.Views
{
	public sealed class CountdownWindow : MetroWindow, System.Windows.Markup.IComponentConnector
	{
		private PowerAction target;
		private bool autoRestart;
		private TimeSpan totalDuration;
		internal ProgressBar Progress;
		internal TextBlock RemainingText;
		private bool contentLoaded;
		private DispatcherTimer timer = new DispatcherTimer();
		private DateTime startTime = DateTime.UtcNow;
		public PowerAction GetTarget()
		{
			return target;
		}

		public void SetTarget(PowerAction value)
		{
			target = value;
		}

		public bool GetAutoRestart()
		{
			return autoRestart;
		}

		public void SetAutoRestart(bool value)
		{
			autoRestart = value;
		}

		public TimeSpan GetTotalDuration()
		{
			return totalDuration;
		}

		public void SetTotalDuration(TimeSpan value)
		{
			totalDuration = value;
		}

		public CountdownWindow()
		{
			SetTotalDuration(new TimeSpan(0, 0, 2, 0));
			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			Title = ninja.LanguageEngine.GetInstance().TranslationByKey("wait2s");
			timer.Tick += OnTimerTick;
			timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
			timer.Start();
			UpdateProgress();
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			UpdateProgress();
		}

		private void UpdateProgress()
		{
			TimeSpan timeSpan = DateTime.UtcNow - startTime;
			TimeSpan timeSpan2 = GetTotalDuration() - timeSpan;
			if (timeSpan2.TotalSeconds < 0.0)
			{
				timer.Stop();
				Execute();
			}
			double num = timeSpan2.TotalSeconds / GetTotalDuration().TotalSeconds;
			Progress.Value = 100.0 - num * 100.0;
			RemainingText.Text = timeSpan2.ToString("hh\\:mm\\:ss");
		}

		private void Execute()
		{
			StopAndClose();
			ExpiryActions.afw(GetTarget(), GetAutoRestart());
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			StopAndClose();
		}

		private void StopAndClose()
		{
			if (timer.IsEnabled)
			{
				timer.Stop();
			}
			Close();
		}

		private void OnExecuteClick(object sender, RoutedEventArgs e)
		{
			Execute();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri("/lanlevex;component/dialogs/duplicatedtaskdiaog.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				Progress = (ProgressBar)target;
				break;
			case 2:
				RemainingText = (TextBlock)target;
				break;
			case 3:
				((Button)target).Click += OnExecuteClick;
				break;
			case 4:
				((Button)target).Click += OnCancelClick;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
