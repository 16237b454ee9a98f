/*
 * Edits a device's IP address, alias, gateway, mask and DHCP flag, and keeps the values it was
 * opened with so it can tell whether anything changed. When an address box loses focus, its text
 * is checked as a dotted IPv4 string. Bad input shows a resource message and puts the opening
 * value back; good input reruns the change check. The change check reads the DHCP toggle into
 * iGetDhcp and compares every field with its opening value, showing the update button only when
 * something differs. The parent reads Result and the sNew properties afterwards.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignDemo.Domain
{
    /// <summary>
    /// DeviceInfoEditDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoEditDialog : UserControl
    {
        /// <summary>
        /// Set only by the update and cancel buttons and exposed through Result; it stays false
        /// until one of them is clicked.
        /// </summary>
        private bool DialogResult;
        private bool ModifySetting;
        /// <summary>
        /// The opening values serve two jobs: they detect changes and they restore a box after
        /// invalid input.
        /// </summary>
        private string sDefaultIP;
        private string sDefaultAlias;
        private string sDefaultGateway;
        private string sDefaultMask;
        private int iDefaultDhcp;
        /// <summary>
        /// Holds 1 or 0 only, while iDefaultDhcp keeps the raw value passed in. An opening value of
        /// 2 turns the toggle on, then compares 2 against 1 and reads as changed.
        /// </summary>
        private int iGetDhcp;
        public DeviceInfoEditDialog(
            string sDevIp,
            string sDevAlias,
            string sDevGateway,
            string sDevMask,
            int iDhcp
            )
        {
            InitializeComponent();

            // Set value from device
            tbxEditIP.Text = sDevIp;
            sDefaultIP = sDevIp;
            tbxEditAlias.Text = sDevAlias;
            sDefaultAlias = sDevAlias;
            tbxEditGateway.Text = sDevGateway;
            sDefaultGateway = sDevGateway;
            tbxEditMask.Text = sDevMask;
            sDefaultMask = sDevMask;
            iDefaultDhcp = iDhcp;
            if (iDhcp > 0)
            {
                btnEditDhcp.IsChecked = true;
            }
            else
            {
                btnEditDhcp.IsChecked = false;
            }
            // Hidden at start because nothing differs from the opening values yet.
            btnUpdateSetting.Visibility = Visibility.Collapsed;
        }

        // Close with true and return to parent
        private void btnUpdateSetting_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        // Close with false and return to parent
        private void btnCancelSetting_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public bool IsValidIp(string addr)
        {
            // Accepts anything IPAddress.TryParse accepts, including IPv6 forms; the lost-focus
            // handlers use ValidateIPv4 instead.
            if (string.IsNullOrEmpty(addr) || !IPAddress.TryParse(addr, out _))
                return false;
            return true;
        }
        public  bool ValidateIPv4(string ipString)
        {
            //null 체크
            if (string.IsNullOrWhiteSpace(ipString))
            {
                return false;
            }

            //정상 형식 체크
            string[] splitValues = ipString.Split('.');
            // Exactly four dot-separated parts are required, so "10.0.0" and "10.0.0.1.2" both
            // fail.
            if (splitValues.Length != 4)
            {
                return false;
            }

            return splitValues.All(r => byte.TryParse(r, out byte tempForParsing));
        }

        public bool ValidateSettingChange()
        {
            // Recomputes iGetDhcp from the toggle so both the comparison and iNewDhcp reflect the
            // current state.
            if (btnEditDhcp.IsChecked == true)
            {
                iGetDhcp = 1;
            }
            else
            {
                iGetDhcp = 0;
            }
            // Strings compare exactly, so typing the original value back hides the update button
            // again, while any whitespace or case difference counts as a change.
            if (tbxEditIP.Text != sDefaultIP
                || tbxEditAlias.Text != sDefaultAlias
                || tbxEditGateway.Text != sDefaultGateway
                || tbxEditMask.Text != sDefaultMask
                || iDefaultDhcp != iGetDhcp)
            {
                return true;
            }
            return false;
        }

        private void btnEditDhcp_Click(object sender, RoutedEventArgs e)
        {
            if (btnEditDhcp.IsChecked == true)
            {
                iGetDhcp = 1;
            }
            else
            {
                iGetDhcp = 0;
            }
            // Shows the update button only while some field differs from its opening value.
            if (ValidateSettingChange())
            {
                btnUpdateSetting.Visibility = Visibility.Visible;
            }
            else
            {
                btnUpdateSetting.Visibility = Visibility.Collapsed;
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
        // Update Deice IP
        public string sNewDeviceIP
        {
            get
            {
                return tbxEditIP.Text;
            }
        }
        // Update Device Alias
        public string sNewDeviceAlias
        {
            get
            {
                return tbxEditAlias.Text;
            }
        }
        // Update Device Gateway
        public string sNewDeviceGateway
        {
            get
            {
                return tbxEditGateway.Text;
            }
        }
        // Update Device Mask
        public string sNewDeviceMask
        {
            get
            {
                return tbxEditMask.Text;
            }
        }
        // Device DHCP setting
        public int iNewDhcp
        {
            get
            {
                // Holds whatever the last change check set; before any check runs it is 0,
                // whatever DHCP value the dialog was opened with.
                return iGetDhcp;
            }
        }

        private void tbxEditIP_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ValidateIPv4(tbxEditIP.Text))
            {
                if (ValidateSettingChange())
                {
                    btnUpdateSetting.Visibility = Visibility.Visible;
                }
                else
                {
                    btnUpdateSetting.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Rejected input shows a message looked up by resource key and restores the
                // opening IP, discarding the edit; the update button keeps its current visibility.
                MessageBox.Show(FindResource("Message_Invalid_ip_value").ToString());
                tbxEditIP.Text = sDefaultIP;
            }
        }

        private void tbxEditGateway_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ValidateIPv4(tbxEditGateway.Text))
            {
                if (ValidateSettingChange())
                {
                    btnUpdateSetting.Visibility = Visibility.Visible;
                }
                else
                {
                    btnUpdateSetting.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                MessageBox.Show(FindResource("Message_Invalid_gateway_value").ToString());
                // Restores the opening gateway after the message is dismissed.
                tbxEditGateway.Text = sDefaultGateway;
            }
        }

        private void tbxEditMask_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ValidateIPv4(tbxEditMask.Text))
            {
                if (ValidateSettingChange())
                {
                    btnUpdateSetting.Visibility = Visibility.Visible;
                }
                else
                {
                    btnUpdateSetting.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                MessageBox.Show(FindResource("Message_Invalid_mask_value").ToString());
                // The mask gets the same four-byte check as an address, so any values 0 to 255 in
                // each part pass.
                tbxEditMask.Text = sDefaultMask;
            }
        }

        private void tbxEditAlias_LostFocus(object sender, RoutedEventArgs e)
        {
            // Alias has no format check, so any text, including empty, is accepted and only
            // compared with the opening alias.
            if (ValidateSettingChange())
            {
                btnUpdateSetting.Visibility = Visibility.Visible;
            }
            else
            {
                btnUpdateSetting.Visibility = Visibility.Collapsed;
            }
        }
    }
}
