/*
 * Lets the user set the RSSI and GPS intervals in seconds and choose the path of the CSV history
 * file. On save, TryParseInterval first validates the RSSI interval and leaves the parsed value in
 * _rssiInterval. Only after that is the GPS interval parsed and all three values written to
 * configuration. MainWindow's static intervals, file name and two timers are then updated, and the
 * window closes. Rejected RSSI input is reset to the static TempInterval text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace RSSI_Subscriber
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        private int _rssiInterval = 0;
        private int _gpsInterval = 0;
        /// <summary>
        /// This text is put back into TextTime whenever the RSSI interval is rejected. It is never
        /// assigned in this class, so it holds whatever other code last stored, or null if nothing
        /// did.
        /// </summary>
        public static string TempInterval;

        public SettingWindow()
        {
            InitializeComponent();
        }

        private void BtnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Title = "Select File Path";
                saveFileDialog.DefaultExt = "csv";
                saveFileDialog.Filter = "csv file|*.csv|All File|*.*";
                saveFileDialog.ShowDialog();
                // A cancelled dialog leaves FileName empty, so the path already in TextPath is
                // kept.
                if (saveFileDialog.FileName != "")
                {
                    TextPath.Text = saveFileDialog.FileName;
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show("Please select file path and try again!","Warning");
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            if (TryParseInterval())
            {
                try
                {
                    // The GPS interval has no range check. Non-numeric text makes int.Parse throw,
                    // which lands in the catch below and shows the save error rather than the
                    // interval warning.
                    _gpsInterval = int.Parse(comBoxGpsInterval.Text);
                    CommonTools.SetConfigValue("RSSI_Interval", _rssiInterval.ToString());
                    CommonTools.SetConfigValue("GPS_Interval", _gpsInterval.ToString());
                    CommonTools.SetConfigValue("HistoryData_Path", TextPath.Text);
                    // The settings are in seconds and are kept in milliseconds, as at start. For
                    // example, 30 s becomes 30000; the largest allowed value, 10000 s, becomes
                    // 10,000,000.
                    MainWindow.RSSIInterval = _rssiInterval * 1000;
                    MainWindow.GPSInterval = _gpsInterval * 1000;
                    MainWindow.FileName = TextPath.Text;
                    MainWindow.ChangeSaveFileName();
                    // Both timers read the millisecond values just stored on MainWindow, so these
                    // two lines must come after those assignments.
                    MainWindow.UserSettingTimer.Interval = MainWindow.RSSIInterval;
                    MainWindow.LocalGPSTimer.Interval = MainWindow.GPSInterval;
                    Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Save configuration error!", "Error");
                }
            }
        }

        private void BorderWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private bool TryParseInterval()
        {
            try
            {
                _rssiInterval = int.Parse(TextTime.Text);
                // Accepts 1 to 10000 inclusive. For example, "30" passes, while "0", "10001" or
                // "abc" show the warning and return false.
                if (_rssiInterval >= 1 && _rssiInterval <= 10000)
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("Please enter the correct interval");
                    TextTime.Text = TempInterval;
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please enter the correct interval");
                TextTime.Text = TempInterval;
                return false;
            }
        }
    }
}
