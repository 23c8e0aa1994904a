/*
 * Message window whose caller sets Title, Description and a DialogMode before it loads. OnLoaded
 * copies the texts once and picks which button pair is visible. Clicking OK sets the Dismissed
 * flag and closes. Cancel only closes, so Dismissed keeps whatever value it already had. The
 * Confirmed flag is read and written only through its accessors.
 */
namespace App.Views
{
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using MahApps.Metro.Controls;
	
	public sealed partial class MessageDialog : MetroWindow
	{
        private string description;
        /// <summary>
        /// Backs GetConfirmed/SetConfirmed; no handler in this class changes it.
        /// </summary>
        private bool MAs = false;
        /// <summary>
        /// Backs GetDismissed/SetDismissed. OnOkClick is the only handler that sets it, and it sets
        /// it to true.
        /// </summary>
        private bool cancelOrOk = false;
        private MessageDialog.DialogMode strType;

		public MessageDialog()
		{
			InitializeComponent();

            this.Opacity = 0;
			this.Loaded += OnLoaded;
		}

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public bool GetConfirmed()
        {
            return MAs;
        }

        public void SetConfirmed(bool value)
        {
            MAs = value;
        }

        public bool GetDismissed()
        {
            return cancelOrOk;
        }

        public void SetDismissed(bool value)
        {
            cancelOrOk = value;
        }

        public MessageDialog.DialogMode GetMode()
        {
            return strType;
        }

        public void SetMode(MessageDialog.DialogMode val)
        {
            strType = val;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The texts are copied once, so changing Description or Title after Loaded does not
            // update what is shown.
            this.DescriptionText.Text = this.Description;
            this.TitleText.Text = this.Title;
            
            switch (strType)
            {
                // QuestionYesNo and QuestionYesNoCancel show the same primary pair. YesNo switches
                // to the secondary pair. Any other mode keeps the visibilities set in XAML.
                case MessageDialog.DialogMode.QuestionYesNo:
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.OkButton.Visibility = Visibility.Visible;
                    this.SecondaryCancelButton.Visibility = Visibility.Collapsed;
                    this.SecondaryOkButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageDialog.DialogMode.QuestionYesNoCancel:
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.OkButton.Visibility = Visibility.Visible;
                    this.SecondaryCancelButton.Visibility = Visibility.Collapsed;
                    this.SecondaryOkButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageDialog.DialogMode.YesNo:
                    this.CancelButton.Visibility = Visibility.Collapsed;
                    this.OkButton.Visibility = Visibility.Collapsed;
                    this.SecondaryCancelButton.Visibility = Visibility.Visible;
                    this.SecondaryOkButton.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            this.SetDismissed(true);
            this.Close();
        }

        private object TranslateCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo targetCulture, object value)
        {
            // The "value as string" cast turns non-string input into null before the lookup.
            return ninja.LanguageEngine.GetInstance().TranslationByKey(value as string);
        }
    }
}
