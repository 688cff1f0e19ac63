/*
 * Holds one history record as seven settable values, each kept in a private field. Every setter
 * stores the new value and then raises PropertyChanged with that property's name, even when the
 * value is unchanged, so a bound view refreshes.
 */
using System.ComponentModel;

namespace RSSI_Repeater
{
    public class HistoryData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int index;
        private string senderID;
        private string dateTime;
        private int level;
        private int dbmValue;
        private string callStatus;
        private string slot;

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                OnPropertyChanged("Index");
            }
        }
        public string SenderID
        {
            get { return senderID; }
            set
            {
                senderID = value;
                OnPropertyChanged("SenderID");
            }
        }
        public string DateTime
        {
            get { return dateTime; }
            set
            {
                dateTime = value;
                OnPropertyChanged("DateTime");
            }
        }
        public int Level
        {
            get { return level; }
            set
            {
                level = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// The name passed to OnPropertyChanged must match this property's exact spelling,
        /// lower-case d included, or listeners bound to dBmValue will not update.
        /// </summary>
        public int dBmValue
        {
            get { return dbmValue; }
            set
            {
                dbmValue = value;
                OnPropertyChanged("dBmValue");
            }
        }
        public string CallStatus
        {
            get { return callStatus; }
            set
            {
                callStatus = value;
                OnPropertyChanged("CallStatus");
            }
        }
        public string Slot
        {
            get { return slot; }
            set
            {
                slot = value;
                OnPropertyChanged("Slot");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. With no subscribers the setter
        /// just stores the value. The info string is the property name, as each setter passes it.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
