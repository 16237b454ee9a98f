/*
 * Clones settings onto networked devices, either from a source device picked in a scanned list or
 * from settings held in szImportCGISetting. It also runs the device scan. The scan sets iCloneMode
 * to 1 and resets the shared connection state. The clone handler branches on iCloneMode: 0 means
 * no mode has been set, 1 first reads settings from the selected source, and 2 skips that read.
 * For each selected target the handler pings it, picks a device family from its name, loads its
 * page and settles login through a dialog, then writes with SetCGISetting, reads back with
 * ChkCGISetting and marks the list row.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MaterialDesignDemo.Domain;
using MaterialDesignThemes.Wpf;
using NetCut;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows.Threading;
using MaterialDesignDemo;
using mshtml;
using System.Web;
using USearch_Ns;
using DeviceItem = MaterialDesignDemo.MassTool.DeviceItem;

namespace MaterialDesignDemo
{
    /// <summary>
    /// MassDevice.xaml 的互動邏輯
    /// </summary>
    public partial class MassDevice : UserControl
    {
        /// <summary>
        /// This is an async void UI handler. The awaits on DialogHost.Show let login dialogs appear
        /// partway through a run, while the ping, the fixed delays and the CGI calls run
        /// synchronously between them. Failures in the source stage return at once. Failures in the
        /// target stage only move on to the next target.
        /// </summary>
        private async void CloneButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Both indexes start at -1, meaning nothing is selected. iSrcDeviceIndex is only set
            // in mode 1, and it indexes the parallel arrays sModuleInfo, sDevIOInfo and
            // iDevicePortNum.
            Int16 iSrcDeviceIndex = -1, iDesDeviceIndex = -1;
            // Mode 0 means neither a scan nor an import has set a mode yet, so there is nothing to
            // clone from.
            if (iCloneMode == 0)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Please_scan_device_import_file").ToString());
                return;
            }
            // The bar stays indeterminate for the run. It is switched back to determinate only
            // when the source read fails or when the run ends without error.
            lstPB.IsIndeterminate = true;

            // With no target selected, the source stage is skipped here and the target stage below
            // is skipped too.
            if (lstDesDevice.SelectedItems.Count > 0)
            {
                if (iCloneMode == 1)
                {
                    // Only the first selected source is used. It is located by its position in
                    // Items, so that the same index addresses the per-device arrays.
                    iSrcDeviceIndex = lstSrcDevice.SelectedItems.Count > 0
                        ? (Int16)lstSrcDevice.Items.IndexOf(lstSrcDevice.SelectedItems[0])
                        : (Int16)(-1);
                    if (iSrcDeviceIndex < 0)
                    {
                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Please_select_src_device").ToString());
                        return;
                    }
                }
                // Only the first selected target's index is checked here, although the write loop
                // later walks every selected target.
                iDesDeviceIndex = (Int16)lstDesDevice.Items.IndexOf(lstDesDevice.SelectedItems[0]);
                if (iDesDeviceIndex < 0)
                {
                    MainWindow.Snackbar.Background = MainWindow.brWarring;
                    MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Please_select_dest_device").ToString());
                    return;
                }

                // Holds the family's default login password, which is passed to the set-password
                // dialog if the source needs a new password.
                string szPasswordForLogin = "";
                if (iCloneMode == 1)
                {
                    // The source's port count and DIO/DO/DI counts are copied into the shared gw
                    // fields before its settings are read.
                    gwGetMaxPortNum = (UInt16)iDevicePortNum[iSrcDeviceIndex];
                    gwGetDIOMaxNum = sDevIOInfo[iSrcDeviceIndex].wDIO_Num;
                    gwGetDOMaxNum = sDevIOInfo[iSrcDeviceIndex].wDO_Num;
                    gwGetDIMaxNum = sDevIOInfo[iSrcDeviceIndex].wDI_Num;

                    // Family is tested by name substring in this order: tSH, tSL, then the
                    // ET-22/PET-22/tET-/tPET- group, else the default family. A name matching more
                    // than one test takes the first branch that matches. The same order picks the
                    // CGI mode further down.
                    if (sModuleInfo[iSrcDeviceIndex].szName.Contains("tSH"))
                    {
                        szPasswordForLogin = "admin";
                    }
                    else if (sModuleInfo[iSrcDeviceIndex].szName.Contains("tSL"))
                    {
                        szPasswordForLogin = "Admin";
                    }
                    else if (sModuleInfo[iSrcDeviceIndex].szName.Contains("ET-22") || sModuleInfo[iSrcDeviceIndex].szName.Contains("PET-22") || sModuleInfo[iSrcDeviceIndex].szName.Contains("tET-") || sModuleInfo[iSrcDeviceIndex].szName.Contains("tPET-"))
                    {
                        szPasswordForLogin = "Admin";
                    }
                    else
                    {
                        szPasswordForLogin = "admin";
                    }
                    // Loads the source's network page with a 10000 timeout, then waits two seconds
                    // before its document is inspected.
                    WbSrcNavigate("http://" + sModuleInfo[iSrcDeviceIndex].szIP + "/network.html", 10000);  //转到要获得的网站
                    Delay(2000);//不能太短，否则runtime error
                    UInt16 iLogin = 0;
                    // CheckLoginStatus reads the loaded page's HTML document and reports the login
                    // state through iLogin. Because iLogin starts at 0, a call that leaves it
                    // unchanged leads to the set-password branch.
                    CheckLoginStatus((HTMLDocument)WbDevicePage.Document, ref iLogin);
                    // Cleared here, so that after the switch it holds only what a dialog returned
                    // for this device, or stays empty when iLogin is 2.
                    sGetUserPassword = "";

                    // iLogin 1 opens the login dialog, 0 opens the set-new-password dialog seeded
                    // with the family default, 2 goes on with no dialog, and any other value
                    // aborts. A cancelled dialog ends the whole clone, because every target
                    // depends on the source settings.
                    switch (iLogin)
                    {
                        case 1:
                            //>>>>>>> Login to get Data
                            keybd_event(40, 0, 0x0001, UIntPtr.Zero); // Key down Down-arrow
                            keybd_event(40, 0, 0x0001 | 0x0002, UIntPtr.Zero); // Key up Down-arrow

                            // The dialog shows a product image found from the device name. The
                            // await holds this handler until the dialog closes, and Result must be
                            // true to continue.
                            DeviceLoginDialog lgd = new DeviceLoginDialog(sModuleInfo[iSrcDeviceIndex].szIP, "", sModuleInfo[iSrcDeviceIndex].szName);
                            lgd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[iSrcDeviceIndex].szName), UriKind.Relative));
                            await DialogHost.Show(lgd, "RootDialog");
                            if (lgd.Result == true)
                                sGetUserPassword = lgd.Password;
                            else
                            {
                                MainWindow.Snackbar.Background = MainWindow.brWarring;
                                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                wRtn = 1;
                                return;
                            }
                            break;
                        // In this branch a cancelled dialog returns without setting wRtn, unlike
                        // the login branch and the default branch.
                        case 0:
                            //>>>>>>> SetNewPassword to get Data
                            DeviceSetPasswordDialog spd = new DeviceSetPasswordDialog(sModuleInfo[iSrcDeviceIndex].szIP, szPasswordForLogin, "", "", sModuleInfo[iSrcDeviceIndex].szName);
                            spd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[iSrcDeviceIndex].szName), UriKind.Relative));
                            await DialogHost.Show(spd, "RootDialog");
                            if (spd.Result == true)
                            {
                                sGetUserPassword = spd.Password_new;
                            }
                            else
                            {
                                MainWindow.Snackbar.Background = MainWindow.brWarring;
                                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                return;
                            }
                            break;
                        // State 2 needs no credentials, so the settings read starts directly.
                        case 2:
                            break;
                        default:
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                            wRtn = 1;
                            return;
                    }


                    // GetCGISetting gets a mode chosen by the same family order: 1 for tSH, 2 for
                    // tSL, 3 for the ET/PET group, 0 otherwise. gwGetMode keeps a copy of that
                    // mode. For example, a name containing "tSL" but not "tSH" gives mode 2.
                    lstPB.Visibility = Visibility.Visible;
                    if (sModuleInfo[iSrcDeviceIndex].szName.Contains("tSH"))
                    {
                        wRtn = GetCGISetting(sModuleInfo[iSrcDeviceIndex].szIP, 1);//tSH
                        gwGetMode = 1;
                    }
                    else if (sModuleInfo[iSrcDeviceIndex].szName.Contains("tSL"))
                    {
                        wRtn = GetCGISetting(sModuleInfo[iSrcDeviceIndex].szIP, 2);//tSL
                        gwGetMode = 2;
                    }
                    else if (sModuleInfo[iSrcDeviceIndex].szName.Contains("ET-22") || sModuleInfo[iSrcDeviceIndex].szName.Contains("PET-22") || sModuleInfo[iSrcDeviceIndex].szName.Contains("tET-") || sModuleInfo[iSrcDeviceIndex].szName.Contains("tPET-"))
                    {
                        wRtn = GetCGISetting(sModuleInfo[iSrcDeviceIndex].szIP, 3);//Eocean
                        gwGetMode = 3;
                    }
                    else
                    {
                        wRtn = GetCGISetting(sModuleInfo[iSrcDeviceIndex].szIP, 0);//TAP
                        gwGetMode = 0;
                    }
                    lstPB.Visibility = Visibility.Hidden;

                    // Any nonzero read result stops the clone before any target is touched, and
                    // the code is shown in the message.
                    if (wRtn > 0)
                    {
                        lstPB.IsIndeterminate = false;
                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Errorcode").ToString() + wRtn.ToString() + ":" + FindResource("Message_Get_src_device_setting_fail").ToString());
                        return;
                    }

                }
            }

            // Reset so that the final result counts only target-stage outcomes. A failed source
            // read has already returned by this point.
            wRtn = 0;
            if (lstDesDevice.SelectedItems.Count > 0)
            {
                // iMode is set again for each target from that target's own name, so targets of
                // different families each get their own CGI mode.
                Int16 iMode = 0;
                if (iCloneMode == 1)
                {
                    // Every selected target is handled in turn, not just the first one, with
                    // SelectedItems read again on each pass.
                    for (Int32 iCheckIndex = 0; iCheckIndex < lstDesDevice.SelectedItems.Count; iCheckIndex++)
                    {
                        DeviceItem di = (DeviceItem)lstDesDevice.SelectedItems[iCheckIndex];

                        // The ping blocks the UI thread while it waits. An unreachable target gets
                        // a warning and raises wRtn, but its Status is not changed.
                        Ping pingsender = new Ping();
                        // Ping.Send with only an address uses the library's default timeout.
                        PingReply reply = pingsender.Send(di.IP);
                        pingsender.Dispose();
                        if (reply.Status != IPStatus.Success)
                        {
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Check_network_setting").ToString());
                            wRtn = 1;
                        }
                        else
                        {
                            // The target's family is tested in the same order as the source's,
                            // setting both the write mode and the default password together.
                            String szPasswordForLogin = "";
                            if (di.Name.Contains("tSH"))
                            {
                                iMode = 1;//tSH
                                szPasswordForLogin = "admin";
                            }
                            else if (di.Name.Contains("tSL"))
                            {
                                iMode = 2;//tSL
                                szPasswordForLogin = "Admin";
                            }
                            else if (di.Name.Contains("ET-22") || di.Name.Contains("PET-22") || di.Name.Contains("tET-") || di.Name.Contains("tPET-"))
                            {
                                iMode = 3;//Eocean
                                szPasswordForLogin = "Admin";
                            }
                            else
                            {
                                iMode = 0;//TAP server
                                szPasswordForLogin = "admin";
                            }

                            // The target page loads into the destination browser and is inspected
                            // after the same fixed two-second wait.
                            WbDesNavigate("http://" + di.IP + "/network.html", 10000);  //转到要获得的网站
                            Delay(2000);//不能太短，否则runtime error
                            UInt16 iLogin = 0;

                            CheckLoginStatus((HTMLDocument)WbDesDevicePage.Document, ref iLogin);
                            sGetUserPassword = "";

                            // Login is handled as for the source, except that a failure sets wRtn
                            // and moves to the next target instead of ending the handler.
                            switch (iLogin)
                            {
                                case 1:
                                    keybd_event(40, 0, 0x0001, UIntPtr.Zero); // Key down Down-arrow
                                    keybd_event(40, 0, 0x0001 | 0x0002, UIntPtr.Zero); // Key up Down-arrow

                                    DeviceLoginDialog lgd = new DeviceLoginDialog(di.IP, "", di.Name);
                                    lgd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(di.Name), UriKind.Relative));
                                    await DialogHost.Show(lgd, "RootDialog");
                                    if (lgd.Result == true)
                                    {
                                        sGetUserPassword = lgd.Password;
                                    }
                                    else
                                    {
                                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                        wRtn = 1;
                                        // Here continue applies to the enclosing for loop, not the
                                        // switch, so this target's write and status update are
                                        // skipped.
                                        continue;
                                    }
                                    break;
                                case 0:
                                    //>>>>>>> SetNewPassword to get Data
                                    DeviceSetPasswordDialog spd = new DeviceSetPasswordDialog(di.IP, szPasswordForLogin, "", "", di.Name);
                                    spd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(di.Name), UriKind.Relative));
                                    await DialogHost.Show(spd, "RootDialog");
                                    if (spd.Result == true)
                                    {
                                        sGetUserPassword = spd.Password_new;
                                    }
                                    else
                                    {
                                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                        wRtn = 1;
                                        continue;
                                    }
                                    break;
                                case 2:
                                    break;
                                default:
                                    MainWindow.Snackbar.Background = MainWindow.brWarring;
                                    MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                    wRtn = 1;
                                    continue;
                            }

                            lstPB.Visibility = Visibility.Visible;
                            // wRtn adds up the write results of all targets, so any failure fails
                            // the run. Each target's mark comes from its own write alone.
                            UInt16 wSetRtn = SetCGISetting(di.IP, false, iMode);
                            wRtn += wSetRtn;
                            // ChkCGISetting runs after the write with the same IP and mode, and
                            // the comparison below reads szChkCGISetting after it. Its return adds
                            // to wChkRtn, not wRtn, so it does not change the final message.
                            wChkRtn += ChkCGISetting(di.IP, iMode);

                            UInt16 wSetting = 0;
                            // Entry 0 and the entry at iGetNetInfoCGIIndex are not compared. For
                            // example, with iGetCGIMaxNum 5 and iGetNetInfoCGIIndex 2, entries 1,
                            // 3 and 4 are compared, and two mismatches give wSetting 2.
                            for (Int16 i = 1; i < iGetCGIMaxNum; i++)
                            {
                                if (i != iGetNetInfoCGIIndex)
                                {
                                    if (szSrcCGISetting[i] != szChkCGISetting[i])
                                    {
                                        wSetting++;
                                    }
                                }
                            }
                            lstPB.Visibility = Visibility.Hidden;

                            // √ means the write succeeded and every compared entry matches. !
                            // means the write succeeded but wSetting entries differ. ╳ means the
                            // write failed.
                            if (wSetRtn == 0)
                            {
                                if (wSetting == 0)
                                    di.Status = "√";
                                else
                                    di.Status = "!";
                            }
                            else
                            {
                                di.Status = "╳";
                            }

                            // Items.Refresh regenerates the list view, so this target's new Status
                            // shows before the next target is processed.
                            lstDesDevice.Items.Refresh();
                        }
                    }
                }
                // Mode 2 runs the same per-target steps as mode 1 with two differences:
                // SetCGISetting gets true instead of false, and the read-back is compared with
                // szImportCGISetting instead of szSrcCGISetting. No source device is read, so none
                // of the source-stage fields are filled for this run.
                if (iCloneMode == 2)
                {
                    DeviceItem di;
                    for (Int32 iCheckIndex = 0; iCheckIndex < lstDesDevice.SelectedItems.Count; iCheckIndex++)
                    {
                        di = (DeviceItem)lstDesDevice.SelectedItems[iCheckIndex];

                        Ping pingsender = new Ping();
                        PingReply reply = pingsender.Send(di.IP);
                        pingsender.Dispose();
                        if (reply.Status != IPStatus.Success)
                        {
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Check_network_setting").ToString());
                            wRtn = 1;
                        }
                        else
                        {
                            String szPasswordForLogin = "";

                            if (di.Name.Contains("tSH"))
                            {
                                iMode = 1;//tSH
                                szPasswordForLogin = "admin";
                            }
                            else if (di.Name.Contains("tSL"))
                            {
                                iMode = 2;//tSL
                                szPasswordForLogin = "Admin";
                            }
                            else if (di.Name.Contains("ET-22") || di.Name.Contains("PET-22") || di.Name.Contains("tET-") || di.Name.Contains("tPET-"))
                            {
                                iMode = 3;//Eocean
                                szPasswordForLogin = "Admin";
                            }
                            else
                            {
                                iMode = 0;//TAP server
                                szPasswordForLogin = "admin";
                            }

                            WbDesNavigate("http://" + di.IP + "/network.html", 10000);  //转到要获得的网站
                            Delay(2000);//不能太短，否则runtime error
                            UInt16 iLogin = 0;
                            CheckLoginStatus((HTMLDocument)WbDesDevicePage.Document, ref iLogin);
                            sGetUserPassword = "";
                            switch (iLogin)
                            {
                                case 1:
                                    keybd_event(40, 0, 0x0001, UIntPtr.Zero); // Key down Down-arrow
                                    keybd_event(40, 0, 0x0001 | 0x0002, UIntPtr.Zero); // Key up Down-arrow

                                    DeviceLoginDialog lgd = new DeviceLoginDialog(di.IP, "", di.Name);
                                    lgd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(di.Name), UriKind.Relative));
                                    await DialogHost.Show(lgd, "RootDialog");
                                    if (lgd.Result == true)
                                    {
                                        sGetUserPassword = lgd.Password;
                                    }
                                    else
                                    {
                                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                        wRtn = 1;
                                        continue;
                                    }
                                    break;
                                case 0:
                                    //>>>>>>> SetNewPassword to get Data
                                    DeviceSetPasswordDialog spd = new DeviceSetPasswordDialog(di.IP, szPasswordForLogin, "", "", di.Name);
                                    spd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(di.Name), UriKind.Relative));
                                    await DialogHost.Show(spd, "RootDialog");
                                    if (spd.Result == true)
                                    {
                                        sGetUserPassword = spd.Password_new;
                                    }
                                    else
                                    {
                                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                        wRtn = 1;
                                        continue;
                                    }
                                    break;
                                case 2:
                                    break;
                                default:
                                    MainWindow.Snackbar.Background = MainWindow.brWarring;
                                    MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Set_password_exception").ToString());
                                    wRtn = 1;
                                    continue;
                            }
                            lstPB.Visibility = Visibility.Visible;
                            // The true flag is the only write argument that differs from mode 1;
                            // the IP and family mode come from this target.
                            UInt16 wSetRtn = SetCGISetting(di.IP, true, iMode);
                            wRtn += wSetRtn;
                            wChkRtn += ChkCGISetting(di.IP, iMode);
                            UInt16 wSetting = 0;
                            for (Int16 i = 1; i < iGetCGIMaxNum; i++)
                            {
                                if (i != iGetNetInfoCGIIndex)
                                {
                                    // Each mismatch against the imported value counts toward the !
                                    // mark.
                                    if (szImportCGISetting[i] != szChkCGISetting[i])
                                    {
                                        wSetting++;
                                    }
                                }
                            }
                            lstPB.Visibility = Visibility.Hidden;
                            if (wSetRtn == 0)
                            {
                                if (wSetting == 0)
                                    di.Status = "√";
                                else
                                    di.Status = "!";
                            }
                            else
                            {
                                di.Status = "╳";
                            }

                            lstDesDevice.Items.Refresh();
                        }
                    }
                }
            }
            // wRtn holds whatever the target loop left in it. An unreachable target or a failed
            // login sets it to 1, and each write adds its own code. Any positive value brings up
            // the error message with that number.
            if (wRtn > 0)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Errorcode").ToString() + wRtn.ToString() + ":" + FindResource("Message_Clone_device_setting_failed").ToString());
            }
            else
            {
                // Only this path returns the bar to determinate mode, and the success message
                // needs at least one selected target.
                lstPB.IsIndeterminate = false;
                if (lstDesDevice.SelectedItems.Count > 0)
                {
                    MainWindow.Snackbar.Background = MainWindow.brNormal;
                    MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Clone_device_setting_succeed").ToString());
                }
            }

        }
        /// <summary>
        /// Scans for devices and, when some are found, prepares to clone from a live source. The
        /// visible progress bar and the DoEvents calls let the UI update around the blocking
        /// search.
        /// </summary>
        private void ScanButton_OnClick(object sender, RoutedEventArgs e)
        {
            UInt16 wDevCount = 0;
            lstPB.Visibility = System.Windows.Visibility.Visible;
            DoEvents();
            // SearchDeviceToList reports the number found through wDevCount. Any nonzero return is
            // treated as no device found: export is disabled and the method returns.
            wRtn = SearchDeviceToList(ref wDevCount);
            if (wRtn != 0)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_No_Device").ToString());
                btnExport.IsEnabled = false;
                return;
            }
            else
            {
                MainWindow.Snackbar.Background = MainWindow.brNormal;
                MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Found").ToString() + " " + wDevCount.ToString() + " " + FindResource("Message_Devices").ToString());
                // The source header is relabelled to show that the source list now comes from an
                // online scan.
                SrcTextblock.Text = FindResource("Message_Source").ToString() + " (" + FindResource("Message_Online").ToString() + ")";
                btnExport.IsEnabled = true;
            }
            DoEvents();
            // For each found device row, every connection slot gets a new TcpClient with its
            // status flag cleared. An existing client is closed first, and ?. skips empty slots.
            // Only rows 0 to wDevCount-1 are reset.
            for (int i = 0; i < wDevCount; i++)
            {
                for (int j = 0; j < MassTool.MAXCONNECTION; j++)
                {
                    tcpclnt[i, j]?.Close();
                    tcpclnt[i, j] = new TcpClient();
                    tcpclntStatus[i, j] = false;
                }
            }

            // The Connection flags, one per slot and shared across devices, are all cleared as
            // well.
            for (uint j = 0; j < MassTool.MAXCONNECTION; j++)
            {
                Connection[j] = false;
            }

            // Mode 1 makes the clone handler read settings from a selected source device, so the
            // source list is shown and the file-path and icon controls are hidden.
            iCloneMode = 1;
            lstSrcDevice.Visibility = System.Windows.Visibility.Visible;
            FilePathTextBox.Visibility = Visibility.Hidden; IconTextBox.Visibility = Visibility.Hidden;
            DoEvents();
            lstPB.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
