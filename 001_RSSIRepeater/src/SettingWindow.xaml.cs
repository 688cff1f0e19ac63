/*
 * Lets the user choose a CSV save path and a reading interval in seconds, then saves both. Saving
 * first checks the interval with TryParseInterval. Only if that passes does it write both
 * configuration keys, update MainWindow's static interval, timer and file name, and close the
 * window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;

namespace RSSI_Repeater
{
    /// <summary>
    /// SettingWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// Not assigned in this window. It is the text the interval box is reset to whenever input
        /// is rejected.
        /// </summary>
        public static string TempInterval;
        /// <summary>
        /// Interval in seconds, filled only by TryParseInterval and read by the save handler right
        /// after it returns true.
        /// </summary>
        private int _rssiInterval;

        public SettingWindow()
        {
            InitializeComponent();
        }

        private void BtnSelectPath_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "Select File Path";
            sfd.DefaultExt = "csv";
            sfd.Filter = "csv file|*.csv|All File|*.*";
            // The dialog's result is ignored. A cancelled dialog leaves FileName empty, so the
            // check below skips it.
            sfd.ShowDialog();
            if (sfd.FileName != "")
            {
                try
                {
                    TextPath.Text = sfd.FileName;
                }
                catch (Exception)
                {
                    MessageBox.Show("Please select file path and try again!", "Warning");
                }
            }
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSaveSetting_Click(object sender, RoutedEventArgs e)
        {
            if (TryParseInterval())
            {
                try
                {
                    // Configuration is written before MainWindow is touched. If either write
                    // throws, the error box shows, the window stays open and the running settings
                    // keep their old values.
                    CommonTools.SetConfigValue("RSSI_Interval", _rssiInterval.ToString());
                    CommonTools.SetConfigValue("HistoryData_Path", TextPath.Text);

                    // The interval is entered in seconds and kept in milliseconds, as at start,
                    // e.g. 5 becomes 5000.
                    MainWindow.RSSIInterval = _rssiInterval * 1000;
                    MainWindow.UserSettingTimer.Interval = MainWindow.RSSIInterval;
                    MainWindow.FileName = TextPath.Text;
                    // Runs after FileName has been assigned the new path.
                    MainWindow.ChangeSaveFileName();
                    Close();
                }
                catch (Exception)
                {
                    MessageBox.Show("Save configuration error!", "Error");
                }
            }
        }

        /// <summary>
        /// Lets the window be moved by dragging with the left mouse button.
        /// </summary>
        private void BorderWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Parses TextTime into _rssiInterval and returns whether saving may go on. Rejected input
        /// restores TempInterval.
        /// </summary>
        private bool TryParseInterval()
        {
            try
            {
                // int.Parse throws on empty, non-numeric or out-of-range text, which lands in the
                // catch below. The accepted range is 1 to 10000 seconds, so "0" or "10001" is
                // rejected, while "10000" later becomes 10000000 ms.
                _rssiInterval = int.Parse(TextTime.Text);
                if (_rssiInterval >= 1 && _rssiInterval <= 10000)
                {
                    return true;
                }
                MessageBox.Show("Please enter the correct interval");
                TextTime.Text = TempInterval;
                return false;
            }
            catch (Exception)
            {
                MessageBox.Show("Please enter the correct interval");
                TextTime.Text = TempInterval;
                return false;
            }
        }
    }
    
}
