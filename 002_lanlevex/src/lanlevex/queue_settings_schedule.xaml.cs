/*
 * A list row for a queue, with a name, an identifier, a running flag and display values derived
 * from that flag. Setting IsRunning raises change notifications for itself and its three derived
 * properties, so bound controls redraw. Setting Name raises only Name, and Guid raises nothing.
 */
using System;

namespace lanlevex
{
    public class AntQueueListEntry : System.ComponentModel.INotifyPropertyChanged
    {
        string _name = "";
        public string Guid { get; set; }
        private bool _isRunning = false;
        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                // The value is stored and events are raised even when it has not changed.
                _isRunning = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsRunning"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("StartButtonOpacity"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("StopButtonOpacity"));
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("BackgroundColor"));
                }
            }
        }

        public string BackgroundColor
        {
            get
            {
                return "#00442222";
            }
        }

        public double StartButtonOpacity
        {
            get
            {
                // A running queue dims Start to 0.2 and shows Stop at 0.9. A stopped queue gives
                // 0.9 and 0.1.
                if (IsRunning == true) return 0.2;
                else return 0.9;
            }
        }

        public double StopButtonOpacity
        {
            get
            {
                if (IsRunning == true) return 0.9;
                else return 0.1;
            }
        }

        public string Name 
        { 
            get 
            {
                return _name;
            }
            set
            {
                _name = value;
                // Listeners are checked for first because raising an event with none attached
                // would throw.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Name"));
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
