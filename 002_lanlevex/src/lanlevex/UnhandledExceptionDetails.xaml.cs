/*
 * Shows details of an unhandled exception. Setup builds a text with the app version, build date
 * and OS version, followed by each exception's message and stack trace, walking InnerException
 * recursively. Failures while reading that data or formatting the text are caught, so the window
 * still shows something. The buttons copy the text to the clipboard or shut the application down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Text;
using easy.vpn.BO;
using System.Text.RegularExpressions;

namespace lanlevex
{
	public partial class UnhandledExceptionDetails
	{
		public UnhandledExceptionDetails()
		{
			InitializeComponent();
		}

		public void Setup(Exception ex)
		{
			string version = string.Empty;
			string date = string.Empty;
			string osVersion = string.Empty;
			try
			{
				version = Misc.AppVersionFull;
				date = Misc.AppBuildDate;
				osVersion = Environment.OSVersion.ToString();
			}
			catch (Exception)
			{
			}

			try
			{
				StringBuilder sb = new StringBuilder();
				AddException(sb, ex); 

				// Arguments are ordered version, exception text, date, OS, so {2} puts the build
				// date beside the version.
				ExceptionDetails.Text = string.Format("Version: {0} ({2})\nOS: {3}\n{1}",
					version, sb.ToString(), date, osVersion);
			}
			catch (Exception)
			{
				ExceptionDetails.Text = "Error reporting exception details";
			}
		}

		private void AddException(StringBuilder builder, Exception ex)
		{
			string stackTrace = ex.StackTrace;

			Regex r = new Regex("\\w:\\\\(.+\\\\)");
			stackTrace = r.Replace(stackTrace, "");

			builder.AppendLine(string.Format("{0}\n{1}", ex.Message, stackTrace));
			if (ex.InnerException != null)
			{
				builder.AppendLine(); 
				AddException(builder, ex.InnerException);
			}
		}

		private void Button_QuitClick(object sender, RoutedEventArgs e)
		{
			Close();
			// Shutdown ends the whole application, not just this window.
			Application.Current.Shutdown();
		}

		private void Button_CopyClick(object sender, RoutedEventArgs e)
		{
			try
			{
				Clipboard.SetText(ExceptionDetails.Text);
				MessageBox.Show("Exception details successfully copied to the clipboard", "Ninja Download Manager", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception)
			{
			}
		}

	}
}
