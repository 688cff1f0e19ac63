/*
 * A small window that closes itself when clicked or when it loses focus. The flag set in
 * Window_Closing stops a Deactivated event raised during closing from calling Close a second time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RSSI_Subscriber
{
    /// <summary>
    /// VersionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VersionWindow : Window
    {
        bool isWindowClosing = false;
        public VersionWindow()
        {
            InitializeComponent();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (isWindowClosing)
            {
                return;
            }
            this.Close();
        }


        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            isWindowClosing = true;
        }
    }
}
