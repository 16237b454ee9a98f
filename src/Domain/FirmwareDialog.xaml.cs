using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignDemo.Domain
{
    /// <summary>
    /// FirmwareDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareDialog : UserControl
    {
        /// <summary>
        /// Stays false unless the Update click handler runs; the X button or any other close
        /// reports false.
        /// </summary>
        private bool DialogResult;

        public FirmwareDialog(string deviceip, string devicemac = "", string devicename = "", string filename = "")
        {
            InitializeComponent();
            txtDevIP.Text = deviceip;
            txtDevMAC.Text = devicemac;
            txtFileName.Text = filename;
        }

        // Close with true and return to parent
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        // Close with false and return to parent
        private void btnDeviceExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        // Update DevMAC
        public string DevMAC
        {
            get
            {
                // The box is read-only, so this is the MAC passed to the constructor.
                return txtDevMAC.Text;
            }
        }
        // Update Result
        public bool Result
        {
            get
            {
                return DialogResult;
            }
        }
    }
}
