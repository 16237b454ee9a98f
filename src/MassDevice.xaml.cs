/*
 * Loads a saved device configuration for cloning. The click handler lets the user pick an
 * encrypted .cfg file and decrypts it to a throwaway INI file. It then copies the file's CGI
 * command strings into the shared szImportCGISetting array and the szImportCGIAPSetting string,
 * and stores port and I/O counts and indexes in shared fields. The device TYPE value decides which
 * INI sections are read. After parsing, the temporary file is removed and ScanButton_OnClick is
 * called. The scan results are checked against the file's NAME and FWVER before the source panel
 * switches to showing the file instead of a device list.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using USearch_Ns;
using DeviceItem = MaterialDesignDemo.MassTool.DeviceItem;
using MaterialDesignExtensions.Controls;
using MaterialDesignExtensionsDemo.ViewModel;
using MaterialDesignThemes.Wpf;
using NetCut;
using static USearch_Ns.USearch;
using static MaterialDesignDemo.MainWindow;
using System.Linq;
using INI;
using AESFile;

namespace MaterialDesignDemo
{
    public partial class MassDevice : UserControl
    {
        /// <summary>
        /// Imports a .cfg file by decrypting it to a temporary INI file. Each section's
        /// CGI string goes into szImportCGISetting at the slot named by that section's INDEX. After
        /// the temporary file is deleted and a scan runs, the page switches to offline file mode,
        /// but only if no device was found or a found device matches the file's NAME and FWVER.
        /// </summary>
        private async void ImportButton_OnClick(object sender, RoutedEventArgs e)
        {
            string sName = "";
            string sVer = "";
            short iIndex = -1;
            string sIniFullFileName = "";
            string sCfgFullFileName = "";

            // The path box is cleared before the dialog opens. After a cancel or a failed import
            // it shows no stale file name, only a failure message where one is set.
            FilePathTextBox.Text = "";
            FilePathTextBox.ToolTip = "";

            var arguments = new OpenFileDialogArguments
            {
                Width = 600,
                Height = 400,
                Filters = "Cfg files|*.cfg",
                CurrentDirectory = Directory.GetCurrentDirectory()
            };

            // The dialog is hosted by the DialogHost named "RootDialog". Execution resumes here
            // only after the user picks a file or cancels.
            OpenFileDialogResult result = await OpenFileDialog.ShowDialogAsync("RootDialog", arguments);

            if (DataContext is FileSystemDialogViewModel viewModel)
            {
                viewModel.SelectedAction = result.Canceled
                    ? "Cancel open file"
                    : $"Selected file: {result.FileInfo.FullName}";

                // The two paths are assigned only in this branch. A canceled dialog ends the
                // handler here, with nothing changed but the cleared path box and the view model's
                // action text.
                if (!result.Canceled)
                {
                    sCfgFullFileName = result.FileInfo.FullName;  //取得檔名路徑
                    // A random name in the temp directory gives each import its own decrypted INI
                    // file. The handled exits below delete it, so the plain-text copy does not
                    // linger.
                    sIniFullFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                }
                else
                {
                    return;
                }
            }

            //cfg-> ini 要先解密才能讀取檔案內容
            bool binitRet = AESFileClass.DecryptFile(sCfgFullFileName, sIniFullFileName);
            // When decryption fails, a partly written output file may exist, so it is removed
            // before the failure text replaces the device list.
            if (!binitRet)
            {
                if (File.Exists(sIniFullFileName))
                    File.Delete(sIniFullFileName);

                lstSrcDevice.Visibility = Visibility.Hidden;
                FilePathTextBox.Visibility = Visibility.Visible;
                IconTextBox.Visibility = Visibility.Visible;
                FilePathTextBox.Text = FindResource("Message_Import_file_failed").ToString();
                FilePathTextBox.ToolTip = "";
                return;
            }

            // All values below are read from the decrypted temporary copy, never from the .cfg
            // file itself.
            IniFile mIni = new IniFile(sIniFullFileName);

            // Every slot is cleared, so commands from an earlier import cannot carry over. Slot 0
            // is reserved for the Login CGI, and later INDEX values can overwrite it.
            Array.Clear(szImportCGISetting, 0, MAXCGISETTING);
            szImportCGISetting[0] = mIni.IniReadValue("Login", "CGI");

            //讀取 設備名稱 和 FW Version 
            sName = mIni.IniReadValue("DEVICEINFORMATION", "NAME");
            // An empty NAME marks the file as unusable. The import stops before any shared count
            // or index is touched, and Clone is disabled.
            if (sName == "")
            {
                //Log Message
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                // The warning names the full path of the chosen file so the user can see which
                // file was rejected.
                MainWindow.Snackbar.MessageQueue.Enqueue($"{FindResource("Message_Import_file_failed")} {FindResource("Message_From")} {result.FileInfo.FullName}");

                File.Delete(sIniFullFileName);
                lstPB.IsIndeterminate = false;
                lstSrcDevice.Visibility = Visibility.Hidden;
                FilePathTextBox.Visibility = Visibility.Visible;
                IconTextBox.Visibility = Visibility.Visible;
                FilePathTextBox.Text = FindResource("Message_Import_file_failed").ToString();
                FilePathTextBox.ToolTip = "";
                btnClone.IsEnabled = false;
                return;
            }
            else try
            {
                //Log Message
                MainWindow.Snackbar.Background = MainWindow.brNormal;
                MainWindow.Snackbar.MessageQueue.Enqueue($"{FindResource("Message_Import_file_succeed")} {FindResource("Message_From")} {result.FileInfo.FullName}");

                // Clone is enabled before the rest is parsed. The catch block below disables it
                // again if a later value turns out to be invalid.
                btnClone.IsEnabled = true;
                // The progress bar spins during parsing and the scan. It is stopped in the catch
                // block and at the end of the handler.
                lstPB.IsIndeterminate = true;

                sVer = mIni.IniReadValue("DEVICEINFORMATION", "FWVER");
                // A missing count is treated as 0, which skips the MQTTDO and MQTTDI loops further
                // down. A present value must parse as UInt16 (0 to 65535), or Convert throws and
                // the import fails.
                if (mIni.IniReadValue("DEVICEINFORMATION", "PORTNUM") != "")
                {
                    // These counts go into shared fields, not locals, so they keep their values
                    // after this handler returns. PORTNUM drives the port loop in modes 0 and 1.
                    gwGetMaxPortNum = Convert.ToUInt16(mIni.IniReadValue("DEVICEINFORMATION", "PORTNUM"));
                }
                else
                {
                    gwGetMaxPortNum = 0;
                }

                if (mIni.IniReadValue("DEVICEINFORMATION", "DIONUM") != "")
                {
                    gwGetDIOMaxNum = Convert.ToUInt16(mIni.IniReadValue("DEVICEINFORMATION", "DIONUM"));
                }
                else
                {
                    gwGetDIOMaxNum = 0;
                }

                if (mIni.IniReadValue("DEVICEINFORMATION", "DONUM") != "")
                {
                    gwGetDOMaxNum = Convert.ToUInt16(mIni.IniReadValue("DEVICEINFORMATION", "DONUM"));
                }
                else
                {
                    gwGetDOMaxNum = 0;
                }

                if (mIni.IniReadValue("DEVICEINFORMATION", "DINUM") != "")
                {
                    gwGetDIMaxNum = Convert.ToUInt16(mIni.IniReadValue("DEVICEINFORMATION", "DINUM"));
                }
                else
                {
                    gwGetDIMaxNum = 0;
                }

                // TYPE has no empty check, so it must be present and numeric. Its value picks the
                // branch: 0 or 1 for ports, 2 or 3 for the fixed section sets. Any other value
                // loads no slot beyond the Login CGI in slot 0.
                gwGetMode = Convert.ToUInt16(mIni.IniReadValue("DEVICEINFORMATION", "TYPE"));
                // NET0's INDEX is kept in a shared field on its own, so it is parsed here in every
                // mode, even though the branches read it again.
                iGetNetInfoCGIIndex = Convert.ToInt16(mIni.IniReadValue("NET0", "INDEX"));
                iGetCGIMaxNum = Convert.ToInt16(mIni.IniReadValue("DEVICEINFORMATION", "CGINUM"));

                if (gwGetMode == 0 || gwGetMode == 1)  //port mode
                {
                    // Port sections are numbered from 1 and the bound is inclusive. For example,
                    // PORTNUM 4 reads P1, P2, P3 and P4.
                    for (Int16 i = 1; i <= gwGetMaxPortNum; i++)
                    {
                        //取得目前Port CGI 指令和 它對應的INDEX
                        iIndex = Convert.ToInt16(mIni.IniReadValue("P" + i.ToString(), "INDEX"));
                        // The INDEX value picks the slot. It must lie within the array bounds, or
                        // the import fails. If two sections share an INDEX, the one read later
                        // overwrites the earlier one.
                        szImportCGISetting[iIndex] = mIni.IniReadValue("P" + i.ToString(), "CGI");
                    }
                    //取得目前 NETWORK CGI 指令和 它對應的INDEX
                    for (Int16 i = 0; i < 2; i++)
                    {
                        // Both network sections, NET0 and NET1, are loaded after the ports, so
                        // their slots win over any port section that shares an INDEX.
                        iIndex = Convert.ToInt16(mIni.IniReadValue("NET" + i.ToString(), "INDEX"));
                        szImportCGISetting[iIndex] = mIni.IniReadValue("NET" + i.ToString(), "CGI");
                    }
                }
                else if (gwGetMode == 2)  //Cool-Brick
                {
                    //IOSET
                    iIndex = Convert.ToInt16(mIni.IniReadValue("IOSET0", "INDEX"));
                    // Mode 2 reads a fixed list of 18 sections: IOSET0 to IOSET2, STACKLIGHT0 to
                    // STACKLIGHT8, MQTT0 to MQTT3, and NET0 and NET1.
                    szImportCGISetting[iIndex] = mIni.IniReadValue("IOSET0", "CGI");

                    iIndex = Convert.ToInt16(mIni.IniReadValue("IOSET1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("IOSET1", "CGI");

                    iIndex = Convert.ToInt16(mIni.IniReadValue("IOSET2", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("IOSET2", "CGI");


                    //STACKLIGHT
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT1", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT2", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT2", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT3", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT3", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT4", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT4", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT5", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT5", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT6", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT6", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT7", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT7", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("STACKLIGHT8", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("STACKLIGHT8", "CGI");

                    //MQTT 
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT1", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT2", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT2", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT3", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT3", "CGI");

                    //NETWORK
                    iIndex = Convert.ToInt16(mIni.IniReadValue("NET0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("NET0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("NET1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("NET1", "CGI");
                }
                else if (gwGetMode == 3)  //Cool-IOT
                {
                    //IOSET
                    iIndex = Convert.ToInt16(mIni.IniReadValue("IOSET0", "INDEX"));
                    // Mode 3 reads IOSET0 and IOSET1 first. The check below depends on iIndex
                    // still holding IOSET1's INDEX.
                    szImportCGISetting[iIndex] = mIni.IniReadValue("IOSET0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("IOSET1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("IOSET1", "CGI");
                    if (gwGetDIOMaxNum > 0)
                    {
                        // With any DIO lines, IOSET1's slot is recorded in iGetIOSetCGIIndex.
                        // Otherwise -1 is stored. Moving another read between IOSET1 and this
                        // check would record the wrong slot.
                        iGetIOSetCGIIndex = iIndex;
                    }
                    else
                    {
                        iGetIOSetCGIIndex = -1;
                    }                   

                    //SYNC
                    iIndex = Convert.ToInt16(mIni.IniReadValue("SYNC0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("SYNC0", "CGI");

                    //PWM
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PWM0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PWM0", "CGI");

                    //OUTPUTPAIR
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR0", "INDEX"));
                    // PAIR0 to PAIR15, 16 sections, are always read in mode 3, whatever the I/O
                    // counts are.
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR1", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR2", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR2", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR3", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR3", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR4", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR4", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR5", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR5", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR6", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR6", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR7", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR7", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR8", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR8", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR9", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR9", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR10", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR10", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR11", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR11", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR12", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR12", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR13", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR13", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR14", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR14", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("PAIR15", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("PAIR15", "CGI");


                    //MQTTInfo
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("MQTT1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("MQTT1", "CGI");

                    //MQUTTDO
                    for (UInt16 i = 0; i < (gwGetDIOMaxNum + gwGetDOMaxNum) / 8 * 2; i++)
                    {
                        iIndex = Convert.ToInt16(mIni.IniReadValue("MQTTDO" + i.ToString(), "INDEX"));
                        szImportCGISetting[iIndex] = mIni.IniReadValue("MQTTDO" + i.ToString(), "CGI");
                    }
                    //MQUTTDI
                    for (UInt16 i = 0; i < (gwGetDIOMaxNum + gwGetDIMaxNum) / 8; i++)
                    {
                        iIndex = Convert.ToInt16(mIni.IniReadValue("MQTTDI" + i.ToString(), "INDEX"));
                        szImportCGISetting[iIndex] = mIni.IniReadValue("MQTTDI" + i.ToString(), "CGI");
                    }

                    //SNMP
                    iIndex = Convert.ToInt16(mIni.IniReadValue("SNMP0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("SNMP0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("SNMP1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("SNMP1", "CGI");

                    //NETWORK
                    iIndex = Convert.ToInt16(mIni.IniReadValue("NET0", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("NET0", "CGI");
                    iIndex = Convert.ToInt16(mIni.IniReadValue("NET1", "INDEX"));
                    szImportCGISetting[iIndex] = mIni.IniReadValue("NET1", "CGI");

                }

                // The APPMODE command lives in its own string rather than an array slot. It is
                // replaced on every import that gets this far.
                szImportCGIAPSetting = "";
                //APPMODE
                szImportCGIAPSetting = mIni.IniReadValue("APPMODE", "CGI");

                //移除暫存檔
                File.Delete(sIniFullFileName);

                //觸發一次搜尋
                ScanButton_OnClick(sender, e);

                // Export stays disabled while the imported file, not a live device, is the clone
                // source.
                btnExport.IsEnabled = false; //讀檔搜尋到 則 暫時停止 export 鈕的功能

                //檢查範例為同一款device
                if (lstSrcDevice.Items.Count > 0)
                {
                    for (short i = 0; i < lstSrcDevice.Items.Count; i++)
                    {
                        // Each item is selected in turn so SelectedItem can be read. The version
                        // comes from sModuleInfo at the same position, so list order and
                        // sModuleInfo order must match.
                        lstSrcDevice.SelectedIndex = i;
                        // NAME needs only to appear inside the device name, but FWVER must match
                        // exactly. For example, NAME "AB" matches a device called "AB-1" only if
                        // that device's szVer equals FWVER.
                        if ((lstSrcDevice.SelectedItem as DeviceItem).Name.Contains(sName) == true && (sModuleInfo[i].szVer == sVer))
                        {
                            // One match is enough. The list is cleared and the loop ends, so the
                            // page falls through to file mode.
                            lstSrcDevice.Items.Clear();
                            break;
                        }
                        else if (i == lstSrcDevice.Items.Count - 1)
                        {
                            // The last item is reached with no match. The list is cleared and the
                            // handler returns without entering file mode. The parsed settings stay
                            // in the shared fields.
                            lstSrcDevice.Items.Clear();

                            //Log Message
                            MainWindow.Snackbar.Background = MainWindow.brWarring;
                            MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_No_matching_device_found").ToString());
                            return;
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is IndexOutOfRangeException)
            {
                // TYPE, CGINUM or an INDEX that is missing, not a number or out of range.
                File.Delete(sIniFullFileName);
                lstPB.IsIndeterminate = false;
                btnClone.IsEnabled = false;
                MainWindow.Snackbar.Background = MainWindow.brWarring;
                MainWindow.Snackbar.MessageQueue.Enqueue($"{FindResource("Message_Import_file_failed")} {FindResource("Message_From")} {result.FileInfo.FullName}");
                return;
            }


            // File mode: the device list is hidden, and the path box shows the file name with its
            // full path as the tooltip.
            lstSrcDevice.Items.Clear();
            SrcTextblock.Text = FindResource("Message_Source").ToString() + " (" + FindResource("Message_Offline").ToString() + ")";
            lstSrcDevice.Visibility = Visibility.Hidden;
            FilePathTextBox.Visibility = Visibility.Visible;
            IconTextBox.Visibility = Visibility.Visible;
            FilePathTextBox.Text = result.FileInfo.Name;
            FilePathTextBox.ToolTip = result.FileInfo.FullName;
            // iCloneMode 2 records that the clone source is the imported file rather than a
            // scanned device.
            iCloneMode = 2; //scan stop mode = file mode 
            lstPB.IsIndeterminate = false;
        }
    }
}
