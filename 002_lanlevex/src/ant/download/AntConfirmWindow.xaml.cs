/*
 * A confirmation dialog. The caller sets ConfirmMode, Description and Title before showing it.
 * When the window loads, it copies the text into its text blocks and makes visible only the
 * buttons that mode uses. OK simply closes the window, while Cancel sets Cancelled first, so the
 * caller reads Cancelled after the window closes to learn the choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using WpfLocalization;

namespace ant.download
{
    /// <summary>
    /// Interaction logic for AntConfirmWindow.xaml
    /// </summary>
    public partial class AntConfirmWindow : MetroWindow
    {
        public enum AntConfirmMode
        {
            OK,
            OKCancel,
            YesNo
        }

        public AntConfirmWindow()
        {
            InitializeComponent();
            // Setup waits for Loaded because the caller assigns the properties after construction,
            // and reading them in the constructor would see only defaults.
            Loaded += AntConfirmWindow_Loaded;
        }

        /// <summary>
        /// Defaults to OK, the first enum member, when the caller never sets it.
        /// </summary>
        public AntConfirmMode ConfirmMode { get; set; }
        public String Description { get; set; }
        public bool HasCancel { get; set; }
        /// <summary>
        /// Stays false unless Cancel is clicked, so closing through OK leaves it false.
        /// </summary>
        public bool Cancelled { get; set; }

        void AntConfirmWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DescBlock.Text = Description;
            TitleBlock.Text = Title;

            switch (ConfirmMode)
            {
                case AntConfirmMode.OK:
                    OKButton.Visibility = Visibility.Visible;
                    // Hidden buttons still keep their layout space, unlike Collapsed.
                    CancelButton.Visibility = Visibility.Hidden;
                    YesButton.Visibility = Visibility.Hidden;
                    NoButton.Visibility = Visibility.Hidden;
                    break;

                case AntConfirmMode.OKCancel:
                    OKButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    YesButton.Visibility = Visibility.Hidden;
                    NoButton.Visibility = Visibility.Hidden;
                    break;

                case AntConfirmMode.YesNo:
                    OKButton.Visibility = Visibility.Hidden;
                    CancelButton.Visibility = Visibility.Hidden;
                    YesButton.Visibility = Visibility.Visible;
                    NoButton.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {   
            //Mark for cancellation
            Cancelled = true;

            Close();
        }

        private object LanguageResolveCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            // A parameter that is not a string becomes null through the as cast and is passed on
            // as the key.
            return ninja.LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }
    }
}
