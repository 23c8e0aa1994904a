/*
 * Plain window whose constructor only loads its XAML-defined content.
 */
namespace App.Views
{
	using System.Windows;
	using System.Windows.Controls;
	using easy.vpn.BO;
	using ant.download.api;
	
	public sealed partial class SplashWindow : Window
	{
		public SplashWindow()
		{
			InitializeComponent();	
		}
	}
}
