/*
 * Edits a queue's start/stop schedule. LoadSchedule copies an AntQueueInfo into the check boxes,
 * radios and pickers, or fills in defaults when given null. SaveSchedule writes the controls back
 * into an AntQueueInfo. Times are stored as TimeSpans and shown by adding them to today's UTC
 * date, then read back through TimeOfDay, so the date part is dropped on save. The two methods use
 * mirror-image radio mappings, so a load followed by a save keeps the values.
 */
namespace App.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using ant.download.api;
	
	public sealed partial class QueueSchedulePanel : UserControl
	{
		public QueueSchedulePanel()
		{
			InitializeComponent();
		}
		
		public void LoadSchedule(AntQueueInfo paramAntQueueInfo)
		{
			 // Null gives defaults: start and stop disabled, both times at midnight, start-once
			 // selected with today's UTC date, and every weekday checked.
			 if(paramAntQueueInfo == null)
             {
                 this.StartAtEnabledCheckBox.IsChecked = false;
                 this.StartAtTimePicker.Value = DateTime.UtcNow.Date;

                 this.StartOnceRadio.IsChecked = true;
                 this.StartOnceDatePicker.Value = DateTime.UtcNow.Date;
                 this.StartRepeatRadio.IsChecked = false; 

                 this.MondayCheckBox.IsChecked = true;
                 this.TuesdayCheckBox.IsChecked = true;
                 this.WednesdayCheckBox.IsChecked = true;
                 this.ThursdayCheckBox.IsChecked = true;
                 this.FridayCheckBox.IsChecked = true;
                 this.SaturdayCheckBox.IsChecked = true;
                 this.SundayCheckBox.IsChecked = true;

                 this.StopAtEnabledCheckBox.IsChecked = false;
                 this.StopAtTimePicker.Value = DateTime.UtcNow.Date;
                 
                 return;
             }
			
			 this.StartAtEnabledCheckBox.IsChecked = paramAntQueueInfo.StartAtEnabled;
             // Example: a StartAtTime of 08:30 shows as today's UTC date at 08:30. SaveSchedule
             // takes TimeOfDay and stores 08:30 again.
             this.StartAtTimePicker.Value = DateTime.UtcNow.Date.Add(paramAntQueueInfo.StartAtTime);

             // Scheduled maps to StartOnceRadio and OnceOn maps to StartRepeatRadio. Any other
             // value leaves both radios as they were.
             switch (paramAntQueueInfo.StartType)
             {
                 case AntQueueInfo.iy.Scheduled:
                     this.StartOnceRadio.IsChecked = true;
                     break;

                 case AntQueueInfo.iy.OnceOn:
                     this.StartRepeatRadio.IsChecked = true;
                     break;
             }
             
             this.StartOnceDatePicker.Value = paramAntQueueInfo.StartOnceDate;

             this.MondayCheckBox.IsChecked = paramAntQueueInfo.StartMon;
             this.TuesdayCheckBox.IsChecked = paramAntQueueInfo.StartTue;
             this.WednesdayCheckBox.IsChecked = paramAntQueueInfo.StartWed;
             this.ThursdayCheckBox.IsChecked = paramAntQueueInfo.StartThu; 
             this.FridayCheckBox.IsChecked = paramAntQueueInfo.StartFri;
             this.SaturdayCheckBox.IsChecked = paramAntQueueInfo.StartSat;
             this.SundayCheckBox.IsChecked = paramAntQueueInfo.StartSun;

             this.StopAtEnabledCheckBox.IsChecked = paramAntQueueInfo.StopAtEnabled;
             this.StopAtTimePicker.Value = DateTime.UtcNow.Date.Add(paramAntQueueInfo.StopAtTime);
		}
		
		public void SaveSchedule(AntQueueInfo paramAntQueueInfo)
        {
            if (paramAntQueueInfo == null)
                return;

            // Each .Value read throws InvalidOperationException if a check box is indeterminate or
            // a picker is empty, so every control must hold a value before saving.
            paramAntQueueInfo.StartAtEnabled = this.StartAtEnabledCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartAtTime = this.StartAtTimePicker.Value.Value.TimeOfDay;

            // This is the inverse of the load mapping: a checked once radio stores Scheduled, and
            // anything else stores OnceOn.
            if (this.StartOnceRadio.IsChecked.Value)
                paramAntQueueInfo.StartType = AntQueueInfo.iy.Scheduled;
            else
                paramAntQueueInfo.StartType = AntQueueInfo.iy.OnceOn;

            // Unlike the times, the once-date is stored as the picker's full DateTime.
            paramAntQueueInfo.StartOnceDate = this.StartOnceDatePicker.Value.Value;

            paramAntQueueInfo.StartMon = this.MondayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartTue = this.TuesdayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartWed = this.WednesdayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartThu = this.ThursdayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartFri = this.FridayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartSat = this.SaturdayCheckBox.IsChecked.Value;
            paramAntQueueInfo.StartSun = this.SundayCheckBox.IsChecked.Value;

            paramAntQueueInfo.StopAtEnabled = this.StopAtEnabledCheckBox.IsChecked.Value;
            paramAntQueueInfo.StopAtTime = this.StopAtTimePicker.Value.Value.TimeOfDay;
        }
		
		private object TranslateCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo targetCulture, object value)
        {
            return ninja.LanguageEngine.GetInstance().TranslationByKey(value as string);
        }

	}
}
