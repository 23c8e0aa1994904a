/*
 * Counts down from Timeout (two minutes by default) and then shuts the system down through
 * SystemShutdownManager with ShutdownType and Force. A 50 ms DispatcherTimer calls Update, which
 * recomputes the remaining time from the clock on each tick rather than counting ticks, and
 * refreshes the progress bar and the mm:ss label. Cancel closes the window without shutting down,
 * and Shutdown now skips the wait.
 */
using System;
using System.Windows.Threading;
using ninja;
using lanlevex.BO;

namespace lanlevex
{
	public partial class ShutdownSystemWarningWindow
	{
		public SystemShutdownType ShutdownType { get; set; }
		public bool Force { get; set; }
		public TimeSpan Timeout { get; set; }
		private DispatcherTimer _timer = new DispatcherTimer();
		/// <summary>
		/// Set when the object is created, not when it is shown, so any delay before Loaded already
		/// counts against Timeout.
		/// </summary>
		private DateTime _startTime = DateTime.UtcNow;

		public ShutdownSystemWarningWindow()
		{
			Timeout = new TimeSpan(0, 0, 2, 0);
			InitializeComponent();
			Loaded += ShutdownSystemWarningWindow_Loaded;
			Closed += delegate { _timer.Stop(); };
		}
		private void ShutdownSystemWarningWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			Title = LanguageEngine.GetInstance().TranslationByKey("Shutdown_Header"); 
			_timer.Tick += timer_tick;
			_timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
			_timer.Start();
			Update();
		}

		private void timer_tick(object sender, EventArgs e)
		{
			Update();
		}

		private void Update()
		{
			TimeSpan diff = DateTime.UtcNow - _startTime;
			TimeSpan remainingTime = Timeout - diff;


			if (remainingTime.TotalSeconds < 0)
			{
				_timer.Stop();
				RunShutdown();
			}

			// Example: with the two-minute Timeout and 30 s elapsed, 90 s remain, percentage is
			// 0.75 and the bar shows 25.
			double percentage = remainingTime.TotalSeconds / Timeout.TotalSeconds;
			TimeProgress.Value = 100 - (percentage * 100);
			TimeRemaining.Text = remainingTime.ToString(@"mm\:ss");
		}

		

		private void RunShutdown()
		{
			// CloseWindow stops the timer, so no further tick can start a second shutdown.
			CloseWindow();
			SystemShutdownManager.Shutdown(ShutdownType, Force);
		}

		private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			CloseWindow();
		}

		private void CloseWindow()
		{
			if (_timer.IsEnabled)
				_timer.Stop();
			Close();
		}

		private void ShutdownNowButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			RunShutdown();
		}
	}
}
