/*
 * Edits a download speed limit as a number plus a "KB" or "MB" unit, next to a check box that
 * turns the limit on, and exposes the value through DownloadRate in whole KB. Typing and pasting
 * into the number box are filtered so it holds only digits and at most one '.', which lets the
 * getter parse with the invariant culture. The setter picks MB for values of 1024 and above, so a
 * stored rate round-trips to about the same number.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using ninja;

namespace lanlevex
{
    public partial class DownloadRateControl : UserControl
    {
        /// <summary>
        /// Can be set before InitializeComponent has created the check box; Loaded copies the text
        /// over again.
        /// </summary>
        public string InfoText
        {
            get { return _infoText; }
            set
            {
                _infoText = value;
                if (LimitEnabled != null)
                {
                    LimitEnabled.Content = InfoText;
                }
            }
        }

        public DownloadRateControl()
        {
            InitializeComponent();
            Loaded += DownloadRateControl_Loaded;
        }

        public bool Enabled
        {
            get { return LimitEnabled.IsChecked.Value; }
            set { LimitEnabled.IsChecked = value; }
        }

        /// <summary>
        /// A unit other than "KB" or "MB", a missing unit, or unparseable text such as an empty box
        /// gives 0; fractions are truncated by the int cast.
        /// </summary>
        public int DownloadRate
        {
            get
            {
                if (!(DataSize.SelectedValue is string))
                {
                    return 0;
                }

                double v = 0;

                // Input only allows '.', so the text is read with the invariant culture.
                if (!double.TryParse(Speed.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    return 0;
                }

                switch (DataSize.SelectedValue as string)
                {
                    case "KB":
                        return (int)v;

                    case "MB":
                        // Example: "1.5" with MB gives 1536.
                        return (int)(v * 1024);
                }

                return 0;
            }
            set
            {
                if (value >= 1024)
                {
                    double v = (double)value;
                    v /= 1024;
                    // Example: 1500 gives 1.46484375, rounded to 1.465 and shown as MB; reading
                    // back gives 1.465 * 1024 = 1500.16, truncated to 1500.
                    v = Math.Round(v, 3);
                    Speed.Text = v.ToString(CultureInfo.InvariantCulture);
                    DataSize.SelectedValue = "MB";
                    return;
                }

                // Zero leaves the current text in place and only switches the unit to KB.
                if (value != 0)
                {
                    Speed.Text = value.ToString();
                }
                DataSize.SelectedValue = "KB";
            }
        }

        protected string _infoText = String.Empty;

        private void DownloadRateControl_Loaded(object sender, RoutedEventArgs e)
        {
            LimitEnabled.Content = InfoText;
        }

        /// <summary>
        /// Data with no string form cancels the paste.
        /// </summary>
        private void NumericTextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text, sender as TextBox))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the input handled drops the typed characters.
            e.Handled = !IsTextAllowed(e.Text, sender as TextBox);
        }

        /// <summary>
        /// Rejects text containing anything other than digits and '.', and rejects any '.' when the
        /// box already holds one.
        /// </summary>
        private static bool IsTextAllowed(string text, TextBox box)
        {
            if (text.Contains(".") && box.Text.Contains("."))
            {
                return false;
            }

            var reg = new Regex("[^0-9\\.]+");
            return !reg.IsMatch(text);
        }

        private object LanguageResolveCallback(CultureInfo culture, CultureInfo uiCulture, object parameter)
        {
            return LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }
    }
}
