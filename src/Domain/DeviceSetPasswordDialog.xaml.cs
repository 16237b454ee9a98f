/*
 * Collects an old password, a new one and a confirmation for a device, optionally prefilled, with
 * the device name in the header message. The change button accepts only when the new and
 * confirmation entries match, are not empty and differ from the old one; every other case records
 * false. The parent then reads Result and the three password properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignDemo.Domain
{
    /// <summary>
    /// DeviceSetPasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceSetPasswordDialog : UserControl
    {
        private bool DialogResult;

        public DeviceSetPasswordDialog(string deviceip, string defaultpassword = "", string defaultnewpassword = "", string defaultchkpassword = "", string devicename = "")
        {
            InitializeComponent();
            txtDevIP.Text = deviceip;
            txtPassword_old.Password = defaultpassword;
            txtPassword_new.Password = defaultnewpassword;
            txtPassword_chk.Password = defaultchkpassword;
            txtDevMessage.Text = "Set Log in Password to " + devicename;
        }

        // Close with true and return to parent
        private void btnChangePassword_Click(object sender, RoutedEventArgs e)
        {
            // Example: new "abc", confirm "abc", old "xyz" gives true; confirm "abd" gives false;
            // new and old both "abc" gives false.
            if (txtPassword_new.Password == txtPassword_chk.Password)
            {
                // Both entries are equal at this point, so checking either one for empty would be
                // enough.
                if (txtPassword_new.Password == "" || txtPassword_chk.Password == "")
                {
                    DialogResult = false;
                }
                else
                {
                    if (txtPassword_new.Password == txtPassword_old.Password)
                    {
                        DialogResult = false;
                    }
                    else
                    {
                        DialogResult = true;
                    }
                }
            }
            else
            {
                DialogResult = false;
            }
            
        }
        // Close with false and return to parent
        private void btnDeviceExit_Click(object sender, RoutedEventArgs e)
        {
            // Cancel also records false, so Result alone does not tell a rejected change from a
            // cancel.
            DialogResult = false;
        }
        // Update password_old
        public string Password_old
        {
            get
            {
                return txtPassword_old.Password;
            }
        }
        // Update password_new
        public string Password_new
        {
            get
            {
                return txtPassword_new.Password;
            }
        }
        // Update password_chk
        public string Password_chk
        {
            get
            {
                return txtPassword_chk.Password;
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
