/*
 * Closes the version window as soon as it is clicked or loses focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace RSSI_Repeater
{
    /// <summary>
    /// VersionWindow.xaml 的互動邏輯
    /// </summary>
    public partial class VersionWindow : Window
    {
        private bool isWindowClosing = false;
        public VersionWindow()
        {
            InitializeComponent();
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (isWindowClosing) return;
            this.Close();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sets the flag so that a Deactivated event fired while the window is already closing does
        /// not call Close a second time.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            isWindowClosing = true;
        }
    }
}
