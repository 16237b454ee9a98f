/*
 * Asks for a device password and is prefilled with the given IP, an optional default password and
 * a message naming the device. The buttons only record true or false in DialogResult; the parent
 * reads Result and Password afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignDemo.Domain
{
    /// <summary>
    /// DeviceLoginDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceLoginDialog : UserControl
    {
        /// <summary>
        /// False until the login button is clicked.
        /// </summary>
        private bool DialogResult;

        public DeviceLoginDialog(string deviceip, string defaultpassword="", string devicename="")
        {
            InitializeComponent();
            txtDevIP.Text = deviceip;
            txtPassword.Password = defaultpassword;
            txtDevMessage.Text = "Log in " + devicename;
        }

        // Close with true and return to parent
        private void btnDevicelogin_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        // Close with false and return to parent
        private void btnDeviceExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // Update password
        public string Password
        {
            get
            {
                // Reads the box at call time, so it returns whatever the user typed, not just the
                // default.
                return txtPassword.Password;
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
