// Stand-in for the WpfLocalization library (not served by NuGet here). It holds only what this program uses:
// the callback reference that XAML declares as a resource (its Callback event names the method that turns a key
// into localized text) and LocalizationManager.UpdateValues, which tells the localized values to read again.
using System;
using System.Globalization;

namespace WpfLocalization
{
    /// <summary>Turns a parameter (the key) into a localized value for the given cultures.</summary>
    public delegate object LocalizationCallback(CultureInfo culture, CultureInfo uiCulture, object parameter);

    /// <summary>A resource that refers to the localization method of the window or control declaring it.</summary>
    public class LocalizationCallbackReference
    {
        public event LocalizationCallback Callback;

        /// <summary>The value for a key in the current cultures, or null when no method is attached.</summary>
        public object GetValue(object parameter)
        {
            LocalizationCallback callback = Callback;
            return callback == null ? null : callback(CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture, parameter);
        }
    }

    public static class LocalizationManager
    {
        /// <summary>Raised by UpdateValues: every localized value reads its text again.</summary>
        public static event EventHandler ValuesUpdated;

        public static void UpdateValues()
        {
            EventHandler handler = ValuesUpdated;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
