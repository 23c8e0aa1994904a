/*
 * Text box that shows DefaultText as a placeholder while empty. Text reports the placeholder as an
 * empty string, and setting it to empty restores the placeholder. The inner box Txt is wired up on
 * Loaded, and its TextChanged is passed on with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace lanlevex
{
    public partial class TextBoxWithDefault
    {
		private string _defaultText = "";
		 
		public TextBoxWithDefault()
		{
			InitializeComponent();
			Loaded += TextBoxWithDefault_Loaded;
		}

		private void TextBoxWithDefault_Loaded(object sender, RoutedEventArgs e)
		{
			Txt.TextChanged += Text_TextChanged;
			Txt.GotFocus += Txt_GotFocus;
			Txt.LostFocus += Txt_LostFocus; 
			Txt.Text = DefaultText;
			// Margin and padding are copied only here, so later changes to TextMargin or
			// TextPadding do not reach Txt.
			Txt.Margin = TextMargin;
			Txt.Padding = TextPadding;
		}

		private void Txt_LostFocus(object sender, RoutedEventArgs e)
		{
			if (Text == string.Empty)
			{
				Txt.Text = DefaultText;
			}
		}

		private void Txt_GotFocus(object sender, RoutedEventArgs e)
		{
			if (Text == string.Empty)
			{
				// Text is empty while the placeholder shows, so focusing clears it and the user
				// types into a blank box.
				Txt.Text = string.Empty;
			}
		}
		 
		public string DefaultText
		{
			get
			{
				return _defaultText;
			}
			set
			{
				var oldValue = _defaultText;
				_defaultText = value;
				// Txt is replaced only while it still shows the old placeholder, so text the user
				// typed survives a placeholder change.
				if (Txt.Text == oldValue)
				{ 
					Txt.Text = value;
				}
			}
		}

		public string Text
		{
			get 
			{
				// Typing exactly the placeholder text is also reported as empty.
				if (Txt.Text == DefaultText)
				{
					return string.Empty;
				}
				return Txt.Text;
			}
			set
			{
				// Set to default
				if (value.Length == 0)
				{
					Txt.Text = DefaultText;
				}
				else
				{
					Txt.Text = value;
				}
			}
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public Thickness TextMargin { get; set; }	
		public Thickness TextPadding { get; set; }


		private void Text_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (TextChanged != null)
			{
				TextChanged(this, e);
			}
		}
    }
}
