using System.Windows;

namespace RSSI_Repeater
{
    public partial class App : Application
    {
    }
}
