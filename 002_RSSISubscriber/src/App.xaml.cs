using System.Windows;

namespace RSSI_Subscriber
{
    public partial class App : Application
    {
    }
}
