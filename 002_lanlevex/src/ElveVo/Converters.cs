/*
 * Two one-way WPF binding converters. StringToImageConverter loads a non-null string as a URI into
 * a BitmapImage, and TabWidthConverter returns a double width less 10. Both pass null through, and
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ElveVo
{
	public class StringToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				var uri = (string)value;
				return new BitmapImage(new Uri(uri));
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// not needed in this example
			return null;
		}
	}

	public class TabWidthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				var width = (System.Double)value;
				// A bound width of 200 becomes 190. The value must be a boxed double or the cast
				// throws.
				return width - 10;
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// not needed in this example
			return null;
		}
	}
}
