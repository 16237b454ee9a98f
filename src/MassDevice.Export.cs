/*
 * Exports the settings of the device selected in lstSrcDevice into an encrypted .cfg file. Before
 * it reads anything it checks the selection and pings the device, asks for a save path, and then
 * picks a model family from the device name. Next it opens the device's network page and,
 * depending on the login status found there, may show a login or set-password dialog.
 * GetCGISetting is then called with the family mode, and the entries of szSrcCGISetting are copied
 * into INI sections in a fixed order, one index after another. Finally the temporary INI file is
 * encrypted to the chosen path and then deleted.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MaterialDesignExtensionsDemo.ViewModel;
using NetCut;
using USearch_Ns;
using MaterialDesignThemes.Wpf;
using MaterialDesignDemo.Domain;
using SnackbarMessageQueue = MaterialDesignThemes.Wpf.SnackbarMessageQueue;
using MaterialDesignExtensions.Controls;

namespace MaterialDesignDemo
{
    /// <summary>
    /// Interaction logic for MassDevice.xaml
    /// </summary>
    public partial class MassDevice : UserControl
    {
        /// <summary>
        /// Async void click handler, so each await gives the UI thread back while a dialog is open.
        /// Every failed check shows a warning in the shared snackbar and leaves the method early.
        /// Later steps depend on fields of this partial class, such as sModuleInfo, sDevIOInfo,
        /// iDevicePortNum and szSrcCGISetting, being filled for the selected list index.
        /// </summary>
        private async void ExportButton_OnClick(object sender, RoutedEventArgs e)
        {
            // -1 means no device found; the checks below stop the method while it keeps that
            // value.
            short iSrcListIndex = -1;
            short iMode = 0;
            string szPasswordForLogin = "";
            string sIniFullFileName = "";
            string sCfgFullFileName = "";

            //Check device selected
            if (lstSrcDevice.SelectedItems.Count > 0)
            {
                // Only the first selected item is used. Its position in Items indexes the parallel
                // arrays sModuleInfo, sDevIOInfo and iDevicePortNum.
                iSrcListIndex = (Int16)lstSrcDevice.Items.IndexOf(lstSrcDevice.SelectedItems[0]);
            }
            else
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Please_select_src_device").ToString());
                return;
            }
            // IndexOf returns -1 when the selected item is not in Items, so this covers a
            // selection that no longer matches the list.
            if (iSrcListIndex == -1)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Please_select_src_device").ToString());
                return;
            }
            // Ping.Send is synchronous and runs on the UI thread, so the window waits until the
            // reply or its timeout. Any status other than Success stops the export before the file
            // dialog opens.
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingReply reply = pingSender.Send(sModuleInfo[iSrcListIndex].szIP);
            pingSender.Dispose();
            if (reply.Status != System.Net.NetworkInformation.IPStatus.Success)
            {
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Check_network_setting").ToString());
                return;
            }
            // The dialog lists only *.cfg files and starts in the process's current directory.
            SaveFileDialogArguments args = new SaveFileDialogArguments()
            {
                Width = 600,
                Height = 400,
                Filters = "CFG files|*.cfg",
                CurrentDirectory = Directory.GetCurrentDirectory()
            };

            // "RootDialog" names the DialogHost that shows the dialog; this same identifier is
            // used for the login dialogs further down.
            var result = await SaveFileDialog.ShowDialogAsync("RootDialog", args);

            var viewModel = DataContext as FileSystemDialogViewModel;
            if (viewModel != null)
            {
                if (result.Canceled == false)
                {
                    // Shows the chosen path through the view model's SelectedAction text.
                    viewModel.SelectedAction = "Selected file: " + result.FileInfo.FullName;
                    // The plain settings go to a new file in the temporary folder, so no file of the
                    // user's is overwritten or deleted for them.
                    sIniFullFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    if (result.FileInfo.Exists == true)
                    {
                        // An existing file is rewritten in place by the encryption, so it stays
                        // as it was until a new export is ready.
                        sCfgFullFileName = result.FileInfo.FullName;
                    }
                    else
                    {
						// For a new name, ".cfg" is appended for the encrypted output unless the
						// name already ends in it. "C:\x\dev" and "C:\x\dev.cfg" both give "C:\x\dev.cfg".
						sCfgFullFileName = result.FileInfo.FullName.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase) ? result.FileInfo.FullName : result.FileInfo.FullName + ".cfg";
					}
                    // This message names the target file before the export has run; the success or
                    // failure message comes after encryption.
                    MainWindow.Snackbar.Background = MainWindow.brNormal;
                    MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Export_file").ToString() + " " + this.FindResource("Message_To").ToString() + " " + sCfgFullFileName);
                }
                else
                {
                    // When the dialog is cancelled, nothing is written and the progress bar has
                    // not been touched yet.
                    viewModel.SelectedAction = "Cancel save file";
                    return;
                }
            }

            // Every IniWriteValue call below writes into the temporary plain file, not into the
            // .cfg target.
            INI.IniFile iniExport = new INI.IniFile(sIniFullFileName);
            // The progress bar stays indeterminate for the whole device read and is reset only at
            // the end of the successful path.
            lstPB.IsIndeterminate = true;

            if (lstSrcDevice.Items.IndexOf(lstSrcDevice.SelectedItems[0]) != -1)
            {

                // The mode 3 counts and loop bounds further down are computed from these fields.
                gwGetMaxPortNum = (ushort)iDevicePortNum[iSrcListIndex];
                gwGetDIOMaxNum = sDevIOInfo[iSrcListIndex].wDIO_Num;
                gwGetDOMaxNum = sDevIOInfo[iSrcListIndex].wDO_Num;
                gwGetDIMaxNum = sDevIOInfo[iSrcListIndex].wDI_Num;

                // The model family is picked by substring match on the device name, and the first
                // match wins. iMode is passed to GetCGISetting and stored as TYPE, and it selects
                // the section layout below. szPasswordForLogin goes only to the set-password dialog,
                // and its case differs by family.
                if (sModuleInfo[iSrcListIndex].szName.Contains("tSH"))
                {
                    iMode = 1;
                    szPasswordForLogin = "admin";
                }
                else if (sModuleInfo[iSrcListIndex].szName.Contains("tSL"))
                {
                    iMode = 2;
                    szPasswordForLogin = "Admin";
                }
                else if (sModuleInfo[iSrcListIndex].szName.Contains("ET-22") || sModuleInfo[iSrcListIndex].szName.Contains("PET-22") || sModuleInfo[iSrcListIndex].szName.Contains("tET-")
                    || sModuleInfo[iSrcListIndex].szName.Contains("tPET-"))
                {
                    iMode = 3;
                    szPasswordForLogin = "Admin";
                }
                else
                {
                    iMode = 0;
                    szPasswordForLogin = "admin";
                }
                // Loads the device's network page into the embedded browser with a 10000 timeout,
                // and then waits 2000 more. After that the page is inspected, so the login check
                // works on the document that has loaded by then.
                WbSrcNavigate("http://" + sModuleInfo[iSrcListIndex].szIP + "/network.html", 10000);
                Delay(2000);
                ushort wStatus = 0;
                // wStatus picks the branch below. With 1 the user enters the existing password,
                // with 0 a new password is set using the family default from above, and with 2 no
                // dialog is shown. Any other value stops the method.
                CheckLoginStatus((mshtml.HTMLDocument)WbDevicePage.Document, ref wStatus);
                // Cleared before the dialogs so a password from an earlier run is not kept. Status
                // 2 leaves it empty.
                sGetUserPassword = "";
                switch (wStatus)
                {
                    case 1:
                        // Sends a press and then a release (flag 0x0002) of virtual key 0x28, the
                        // Down arrow, both with the extended-key flag 0x0001.
                        keybd_event(0x28, 0, 0x0001, UIntPtr.Zero);
                        keybd_event(0x28, 0, 0x0001 | 0x0002, UIntPtr.Zero);
                        DeviceLoginDialog lgd;
                        lgd = new DeviceLoginDialog(sModuleInfo[iSrcListIndex].szIP, "", sModuleInfo[iSrcListIndex].szName);
                        // The dialog image comes from a relative resource URI that is chosen by
                        // the product name.
                        lgd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[iSrcListIndex].szName), UriKind.Relative));
                        await DialogHost.Show(lgd, "RootDialog");
                        // Only a true Result accepts the entered password; false or no result is
                        // treated as a password error.
                        if (lgd.Result == true)
                        {
                            sGetUserPassword = lgd.Password;
                        }
                        else
                        {
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Set_password_exception").ToString());
                            return;
                        }
                        break;
                    case 0:
                        // The set-password dialog receives the family default password chosen
                        // above, and on success its new password is kept.
                        DeviceSetPasswordDialog spd = new DeviceSetPasswordDialog(sModuleInfo[iSrcListIndex].szIP, szPasswordForLogin, "", "", sModuleInfo[iSrcListIndex].szName);
                        spd.imgLoginDev.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[iSrcListIndex].szName), UriKind.Relative));
                        await DialogHost.Show(spd, "RootDialog");
                        if (spd.Result == true)
                        {
                            sGetUserPassword = spd.Password_new;
                        }
                        else
                        {
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Set_password_exception").ToString());
                            return;
                        }
                        break;
                    case 2:
                        break;
                    default:
                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                        MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Set_password_exception").ToString());
                        return;
                }

                // The progress bar is shown only while GetCGISetting runs, and is hidden again
                // whatever that call returns.
                lstPB.Visibility = Visibility.Visible;
                wRtn = GetCGISetting(sModuleInfo[iSrcListIndex].szIP, iMode);

                lstPB.Visibility = Visibility.Hidden;
                // Any positive return code stops the export, and the code appears in the message.
                // Zero or below goes on to write the file.
                if (wRtn > 0)
                {
                    MainWindow.Snackbar.Background = MainWindow.brWarring;
                    MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Errorcode").ToString() + wRtn.ToString() + ":" + this.FindResource("Message_Export_file_failed").ToString());
                    return;
                }

                iniExport.IniWriteValue("DEVICEINFORMATION", "NAME", sModuleInfo[iSrcListIndex].szName);
                iniExport.IniWriteValue("DEVICEINFORMATION", "ALIAS", sModuleInfo[iSrcListIndex].szAlias);
                iniExport.IniWriteValue("DEVICEINFORMATION", "MASK", sModuleInfo[iSrcListIndex].szMask);
                iniExport.IniWriteValue("DEVICEINFORMATION", "GATEWAY", sModuleInfo[iSrcListIndex].szGate);
                iniExport.IniWriteValue("DEVICEINFORMATION", "FWVER", sModuleInfo[iSrcListIndex].szVer);
                // Counts are written only when positive, so a device with no ports or no I/O of a
                // kind has no key for it.
                if (iDevicePortNum[iSrcListIndex] > 0)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "PORTNUM", iDevicePortNum[iSrcListIndex].ToString());
                }
                if (sDevIOInfo[iSrcListIndex].wDIO_Num > 0)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "DIONUM", sDevIOInfo[iSrcListIndex].wDIO_Num.ToString());
                }
                if (sDevIOInfo[iSrcListIndex].wDO_Num > 0)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "DONUM", sDevIOInfo[iSrcListIndex].wDO_Num.ToString());
                }
                if (sDevIOInfo[iSrcListIndex].wDI_Num > 0)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "DINUM", sDevIOInfo[iSrcListIndex].wDI_Num.ToString());
                }

                // These fixed counts match the number of sections each family writes below. For
                // example, MQTTMUM "4" goes with MQTT0 to MQTT3 in mode 2.
                if (iMode == 2)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "IOSETTING", "3");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "MQTTMUM", "4");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "STACKLIGHT", "8");
                }
                if (iMode == 3)
                {
                    iniExport.IniWriteValue("DEVICEINFORMATION", "IOSETTING", "2");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "SYNCNUM", "1");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "PWMNUM", "1");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "PAIR", "16");
                    iniExport.IniWriteValue("DEVICEINFORMATION", "MQTTMUM", "2");
                    // The cast applies to the sum, and the division is an integer division. With
                    // wDIO_Num 0 and wDO_Num 16 this gives 16/8*2 = 4. A sum of 12 gives 1*2 = 2,
                    // because the remainder is dropped.
                    iniExport.IniWriteValue("DEVICEINFORMATION", "MQTTDOMUM", ((ushort)(gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2).ToString());
                    // Same rounding as above without the doubling. For example, wDIO_Num 0 and
                    // wDI_Num 16 give 2.
                    iniExport.IniWriteValue("DEVICEINFORMATION", "MQTTDIMUM", ((ushort)(gwGetDIOMaxNum + gwGetDIMaxNum) / 8).ToString());
                    iniExport.IniWriteValue("DEVICEINFORMATION", "SNMPMUM", "2");
                }
                iniExport.IniWriteValue("DEVICEINFORMATION", "TYPE", iMode.ToString());
                // sCGINum is both the next index into szSrcCGISetting and the number of sections
                // written, which is later stored as CGINUM.
                short sCGINum = 0;
                iniExport.IniWriteValue("Login", "INDEX", "0");
                // Login always takes entry 0, so every family's sections start at index 1.
                iniExport.IniWriteValue("Login", "CGI", szSrcCGISetting[sCGINum++]);
                // Mode 2 layout: IOSET0 to IOSET2 take indexes 1 to 3, STACKLIGHT0 to STACKLIGHT8
                // take 4 to 12, MQTT0 to MQTT3 take 13 to 16 and NET0 to NET1 take 17 to 18. This
                // leaves sCGINum at 19.
                if (iMode == 2)
                {
                    iniExport.IniWriteValue("IOSET0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("IOSET0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("IOSET1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("IOSET1", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("IOSET2", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("IOSET2", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("STACKLIGHT0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT1", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT2", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT2", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT3", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT3", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT4", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT4", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT5", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT5", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT6", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT6", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT7", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT7", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("STACKLIGHT8", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("STACKLIGHT8", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("MQTT0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("MQTT1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT1", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("MQTT2", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT2", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("MQTT3", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT3", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("NET0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("NET0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("NET1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("NET1", "CGI", szSrcCGISetting[sCGINum++]);
                }
                else if (iMode == 3)
                {
                    // Mode 3 layout: IOSET0 to IOSET1 take indexes 1 to 2, SYNC0 takes 3, PWM0
                    // takes 4, PAIR0 to PAIR15 take 5 to 20 and MQTT0 to MQTT1 take 21 to 22. The
                    // variable-length MQTTDO and MQTTDI blocks follow.
                    iniExport.IniWriteValue("IOSET0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("IOSET0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("IOSET1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("IOSET1", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("SYNC0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("SYNC0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PWM0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PWM0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR1", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR2", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR2", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR3", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR3", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR4", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR4", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR5", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR5", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR6", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR6", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR7", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR7", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR8", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR8", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR9", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR9", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR10", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR10", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR11", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR11", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR12", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR12", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR13", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR13", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR14", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR14", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("PAIR15", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("PAIR15", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("MQTT0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("MQTT1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("MQTT1", "CGI", szSrcCGISetting[sCGINum++]);

                    // The loop bound repeats the MQTTDOMUM formula, so the number of MQTTDO
                    // sections equals the count written above. With a count of 4, MQTTDO0 to
                    // MQTTDO3 take indexes 23 to 26.
                    for (UInt16 i = 0; i < (ushort)(gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2; i++)
                    {
                        iniExport.IniWriteValue("MQTTDO" + i.ToString(), "INDEX", sCGINum.ToString());
                        iniExport.IniWriteValue("MQTTDO" + i.ToString(), "CGI", szSrcCGISetting[sCGINum++]);
                    }
                    // Same formula as MQTTDIMUM. Following the example above with a count of 2,
                    // MQTTDI0 to MQTTDI1 take 27 to 28, so SNMP0 to SNMP1 take 29 to 30, NET0 to
                    // NET1 take 31 to 32, and CGINUM becomes 33.
                    for (UInt16 i = 0; i < (ushort)(gwGetDIOMaxNum + gwGetDIMaxNum) / 8; i++)
                    {
                        iniExport.IniWriteValue("MQTTDI" + i.ToString(), "INDEX", sCGINum.ToString());
                        iniExport.IniWriteValue("MQTTDI" + i.ToString(), "CGI", szSrcCGISetting[sCGINum++]);
                    }

                    iniExport.IniWriteValue("SNMP0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("SNMP0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("SNMP1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("SNMP1", "CGI", szSrcCGISetting[sCGINum++]);

                    iniExport.IniWriteValue("NET0", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("NET0", "CGI", szSrcCGISetting[sCGINum++]);
                    iniExport.IniWriteValue("NET1", "INDEX", sCGINum.ToString());
                    iniExport.IniWriteValue("NET1", "CGI", szSrcCGISetting[sCGINum++]);
                }
                else
                {
                    // For other families, port sections P1 to PN use the port number itself as
                    // both INDEX and array position. Entry 0 has already gone to Login, so sCGINum
                    // counts 1 plus N.
                    for (Int16 i = 1; i <= iDevicePortNum[iSrcListIndex]; i++)//port:1~NUM
                    {
                        iniExport.IniWriteValue("P" + i.ToString(), "INDEX", i.ToString());
                        iniExport.IniWriteValue("P" + i.ToString(), "CGI", szSrcCGISetting[i]);
                        sCGINum++;
                    }
                    for (Int16 i = 0; i < 2; i++) //network:X
                    {
                        // NET0 and NET1 read positions N+1 and N+2 and are written only when
                        // non-empty. With N = 4, NET0 is 5 and NET1 is 6. If NET0 is empty, NET1
                        // still uses 6, and CGINUM becomes 6 rather than 7.
                        if (szSrcCGISetting[iDevicePortNum[iSrcListIndex] + 1 + i] != "")
                        {
                            iniExport.IniWriteValue("NET" + i.ToString(), "INDEX", (iDevicePortNum[iSrcListIndex] + 1 + i).ToString());
                            iniExport.IniWriteValue("NET" + i.ToString(), "CGI", szSrcCGISetting[iDevicePortNum[iSrcListIndex] + 1 + i]);
                            sCGINum++;
                        }
                    }
                }
                // APPMODE is written only when non-empty. It has no INDEX key and is not counted
                // in CGINUM.
                if (szSrcCGIAPSetting != "")
                {
                    iniExport.IniWriteValue("APPMODE", "CGI", szSrcCGIAPSetting);
                }
                // CGINUM is written last, once every counted section is in place.
                iniExport.IniWriteValue("DEVICEINFORMATION", "CGINUM", sCGINum.ToString());

                // EncryptFile writes nothing when it fails, so an earlier file of that name stays
                // as it was.
                if (AESFile.AESFileClass.EncryptFile(sIniFullFileName, sCfgFullFileName) == true)
                {
                    // The success message names the encrypted target, not the temporary INI file.
                    MainWindow.Snackbar.Background = MainWindow.brNormal;
					MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Export_file_succeed")?.ToString() + " " + this.FindResource("Message_To")?.ToString() + " " + sCfgFullFileName);
                }
                else
                {
                    MainWindow.Snackbar.Background = MainWindow.brWarring;
					MainWindow.Snackbar.MessageQueue.Enqueue(this.FindResource("Message_Export_file_failed")?.ToString() + " " + this.FindResource("Message_To")?.ToString() + " " + sCfgFullFileName);
				}
                // The plain temporary file is deleted whether encryption succeeded or not, so only
                // the .cfg output stays.
                File.Delete(sIniFullFileName);
                
                // Stops the indeterminate animation that was started before the device was read.
                lstPB.IsIndeterminate = false;
            }
        }
    }
}
