/*
 * Holds one exception, set through SetError and returned by GetError. The load and button handlers
 * are empty, so nothing here shows or acts on that exception.
 */
namespace App.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using MahApps.Metro.Controls;
	
	public sealed partial class ErrorWindow : MetroWindow	
	{
		private Exception exceptionObj;
		
		public ErrorWindow()
		{
			InitializeComponent();
			
			Loaded += OnLoaded;
		}
		
		private void OnLoaded(object sender, RoutedEventArgs e)
		{	

		}

        public Exception GetError()
        {
            return exceptionObj;
        }
        public void SetError(Exception paramValue)
        {
            exceptionObj = paramValue;
        }
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {

        }
	}
}
