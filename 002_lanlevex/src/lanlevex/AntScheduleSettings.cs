/*
 * Edits a download queue's schedule: an optional start time, either a one-off date or a set of
 * weekdays, and an optional stop time. SetFromQueue copies an AntQueueInfo into the controls, or
 * loads fixed defaults when it is null. UpdateQueue later writes the controls back into the same
 * object. Times are stored as TimeSpan offsets and shown as today's UTC date plus that offset.
 * LanguageResolveCallback turns a string parameter into a translated text.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using ninja;
using WpfLocalization;
using ant.download.api;
using Xceed.Wpf.Toolkit;
using System.Windows.Threading;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for AntScheduleSettings.xaml
    /// </summary>
    public partial class AntScheduleSettings : UserControl
    {

        public AntScheduleSettings()
        {
            InitializeComponent();
        }


        public void SetFromQueue(AntQueueInfo info)
        {
            if (info == null)
            {
                Queue_StartAt.IsChecked = false;
                // With no queue, both times start at midnight of today's UTC date, the one-off
                // date is today, and all seven weekdays are ticked.
                StartAtTime.Value = DateTime.UtcNow.Date;
                Queue_StartOnce.IsChecked = true;
                StartAtDate.Value = DateTime.UtcNow.Date;
                Queue_StartDaily.IsChecked = false;
                Start_Mon.IsChecked = true;
                Start_Tue.IsChecked = true;
                Start_Wed.IsChecked = true;
                Start_Thu.IsChecked = true;
                Start_Fri.IsChecked = true;
                Start_Sat.IsChecked = true;
                Start_Sun.IsChecked = true;
                Queue_StopAt.IsChecked = false;
                StopAtTime.Value = DateTime.UtcNow.Date;
                return;
            }

            Queue_StartAt.IsChecked = info.StartAtEnabled;
            // The stored offset is added to today's UTC midnight so the picker can show it, e.g.
            // 07:30 becomes today 07:30. UpdateQueue reads back only TimeOfDay, so the date part
            // is never saved.
            StartAtTime.Value = DateTime.UtcNow.Date.Add(info.StartAtTime);
            // Only the radio button for the stored type is set. A StartType matching neither case
            // leaves both buttons as they were.
            switch(info.StartType)
            {
                case AntQueueInfo.StartTypeEnum.StartEvery: Queue_StartDaily.IsChecked = true; break;
                case AntQueueInfo.StartTypeEnum.StartOnce: Queue_StartOnce.IsChecked = true; break;
            }
            StartAtDate.Value = info.StartOnceDate;
            Start_Mon.IsChecked = info.StartMon;
            Start_Tue.IsChecked = info.StartTue;
            Start_Wed.IsChecked = info.StartWed;
            Start_Thu.IsChecked = info.StartThu;
            Start_Fri.IsChecked = info.StartFri;
            Start_Sat.IsChecked = info.StartSat;
            Start_Sun.IsChecked = info.StartSun;
            Queue_StopAt.IsChecked = info.StopAtEnabled;
            StopAtTime.Value = DateTime.UtcNow.Date.Add(info.StopAtTime);
        }

        public void UpdateQueue(AntQueueInfo info)
        {
            // A null queue is left alone and nothing is written.
            if (info == null) return;

            // Each `.Value` on a nullable throws if it is empty, so every checkbox and picker must
            // hold a value first, as SetFromQueue ensures.
            info.StartAtEnabled = Queue_StartAt.IsChecked.Value;
            info.StartAtTime = StartAtTime.Value.Value.TimeOfDay;
            // Anything other than a checked StartOnce is saved as StartEvery.
            if (Queue_StartOnce.IsChecked.Value) info.StartType = AntQueueInfo.StartTypeEnum.StartOnce;
            else info.StartType = AntQueueInfo.StartTypeEnum.StartEvery;
            info.StartOnceDate = StartAtDate.Value.Value;
            info.StartMon = Start_Mon.IsChecked.Value;
            info.StartTue = Start_Tue.IsChecked.Value;
            info.StartWed = Start_Wed.IsChecked.Value;
            info.StartThu = Start_Thu.IsChecked.Value;
            info.StartFri = Start_Fri.IsChecked.Value;
            info.StartSat = Start_Sat.IsChecked.Value;
            info.StartSun = Start_Sun.IsChecked.Value;
            info.StopAtEnabled = Queue_StopAt.IsChecked.Value;
            info.StopAtTime = StopAtTime.Value.Value.TimeOfDay;
        }

        #region LanguageHandler
        private object LanguageResolveCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            // A parameter that is not a string is passed on as a null key.
            return global::ninja.LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }
        #endregion
    }
}
