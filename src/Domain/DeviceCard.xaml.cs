using System.Windows.Controls;

namespace MaterialDesignDemo.Domain
{
    /// <summary>
    /// One device on the device page: its picture, name, IP and MAC (with its settings as the MAC's
    /// tooltip), and the buttons whose handlers MassTool attaches.
    /// </summary>
    public partial class DeviceCard : UserControl
    {
        public DeviceCard()
        {
            InitializeComponent();
        }
    }
}
