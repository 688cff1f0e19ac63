/*
 * Holds one history record of a subscriber reading. The numeric fields are the index, the signal
 * level and the dBm value. The sender, time, GPS position, speed, direction and call status are
 * kept as strings. Every setter stores its value and then raises PropertyChanged with the
 * property's own name, so bindings and other listeners see each change. Setters do not compare
 * against the old value, so assigning the same value again still raises the event.
 */
using System;
using System.ComponentModel;


namespace RSSI_Subscriber
{
    public class HistoryData:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int index;
        public int Index
        {
            set
            {
                index = value;
                // The name passed must match the property name exactly, because a listener waiting
                // for "Index" would not refresh if this string were different.
                OnPropertyChanged("Index");
            }
            get
            {
                return index;
            }
        }

        private String senderId;
        /// <summary>
        /// ESN Code
        /// </summary>
        public String SenderId
        {
            get { return senderId; }
            set { senderId = value; OnPropertyChanged("SenderId"); }
        }

        private String dateTime;
        /// <summary>
        /// date and time
        /// </summary>
        public String DateTime
        {
            get { return dateTime; }
            set { dateTime = value; OnPropertyChanged("DateTime"); }
        }
       
        private String latitude;
        /// <summary>
        /// latitude
        /// </summary>
        public String Latitude
        {
            get { return latitude; }
            set { latitude = value; OnPropertyChanged("Latitude"); }
        }

        private String longtitude;
        /// <summary>
        /// longtitude
        /// </summary>
        public String Longtitute
        {
            get { return longtitude; }
            // The event is raised as "Longtitute", matching the public property rather than the
            // backing field longtitude, because listeners match changes by property name.
            set { longtitude = value; OnPropertyChanged("Longtitute"); }
        }

        private String gpsSpeed;
        /// <summary>
        /// 速度
        /// </summary>
        public String GPSSpeed
        {
            get { return gpsSpeed; }
            set { gpsSpeed = value; OnPropertyChanged("GPSSpeed"); }
        }

        private String gpsTime;
        /// <summary>
        /// time
        /// </summary>
        public String GPSTime
        {
            get { return gpsTime; }
            set { gpsTime = value; OnPropertyChanged("GPSTime"); }
        }

        private String gpsDirection;
        /// <summary>
        /// Direction
        /// </summary>
        public String GPSDirection
        {
            get { return gpsDirection; }
            set { gpsDirection = value; OnPropertyChanged("GPSDirection"); }
        }

        private int level;
        /// <summary>
        /// level
        /// </summary>
        public int Level
        {
            get { return level; }
            set { level = value; OnPropertyChanged("Level"); }
        }

        private int dbmValue;
        /// <summary>
        /// dBm
        /// </summary>
        public int dBmValue
        {
            get { return dbmValue; }
            // The name is raised as "dBmValue" with its lower-case start, which is the exact
            // spelling of the property.
            set { dbmValue = value; OnPropertyChanged("dBmValue");}
        }

        private String callStatus;
        /// <summary>
        /// status
        /// </summary>
        public String CallStatus
        {
            get { return callStatus; }
            set { callStatus = value; OnPropertyChanged("CallStatus");}
        }


        private void OnPropertyChanged(String info)
        {
            // PropertyChanged is null when no listener is attached, so this check avoids a
            // NullReferenceException on a record nobody is watching.
            if (PropertyChanged!=null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
