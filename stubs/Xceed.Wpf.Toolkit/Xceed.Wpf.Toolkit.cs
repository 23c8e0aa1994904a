// Stand-in for Xceed.Wpf.Toolkit (the Extended WPF Toolkit, not served by NuGet here). It holds only what this
// program uses: DateTimeUpDown with its Value, under the toolkit's XAML namespace.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box holding a date and time as "yyyy-MM-dd HH:mm". Typed text becomes Value on Enter or when the
    /// box loses focus (text that does not parse is put back); Up and Down step the part under the caret.
    /// </summary>
    public class DateTimeUpDown : TextBox
    {
        private const string Format = "yyyy-MM-dd HH:mm";

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimeUpDown)d).ShowValue()));

        public DateTimeUpDown()
        {
            MinWidth = 120;
        }

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private string ValueText
        {
            get { return Value.HasValue ? Value.Value.ToString(Format, CultureInfo.InvariantCulture) : ""; }
        }

        private void ShowValue()
        {
            Text = ValueText;
        }

        private void ReadText()
        {
            DateTime parsed;
            if (Text != ValueText && DateTime.TryParseExact(Text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                Value = DateTime.SpecifyKind(parsed, Value.HasValue ? Value.Value.Kind : DateTimeKind.Unspecified);
            ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                ReadText();
                int caret = CaretIndex, step = e.Key == Key.Up ? 1 : -1;
                DateTime value = Value ?? DateTime.Today;
                Value = caret <= 4 ? value.AddYears(step) : caret <= 7 ? value.AddMonths(step) : caret <= 10 ? value.AddDays(step)
                    : caret <= 13 ? value.AddHours(step) : value.AddMinutes(step);
                CaretIndex = caret;
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
                ReadText();
            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ReadText();
            base.OnLostKeyboardFocus(e);
        }
    }
}
