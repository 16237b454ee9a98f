/*
 * Lets a WPF user find devices on the network with the USearch library, shows one DeviceCard per
 * device found, and acts on each device through the card's buttons. ScanButton_OnClick calls
 * SearchDeviceEx, which fills sModuleInfo and the count, then builds the cards, picks a firmware
 * mode for each device from its name, and attaches the button handlers. Each handler finds its
 * card by comparing the sender with the same button on every card. The card's index then selects
 * the entry in sModuleInfo and gsFW_MODE, and index + 1 addresses the module in USearch, so
 * handlers depend on the arrays from the most recent scan. Firmware update checks the chosen file
 * against the device, then writes and runs a batch file that calls eflash, or unzips the file for
 * HEX devices. The remaining public methods start external programs and read their output in
 * several different ways.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Threading;
using System.Net;
using USearch_Ns;
using MaterialDesignThemes.Wpf;
using System.Diagnostics;
using static MaterialDesignDemo.MainWindow;

namespace MaterialDesignDemo
{
    /// <summary>
    /// MassTool.xaml 的互動邏輯 一次處理多張GUI
    /// </summary>
    public partial class MassTool : UserControl
    {
        #region Constant
        /// <summary>
        /// These positions differ from the INDEX_ list below: IP is 1 here but 3 there, and MAC is
        /// 6 here but INDEX_DHCP is 7, so a value from one list must not index the other.
        /// </summary>
        public const short BATCH_COL_DHCP = 0;
        public const short BATCH_COL_IP = 1;
        public const short BATCH_COL_NAME = 2;
        public const short BATCH_COL_ALIAS = 3;
        public const short BATCH_COL_GATEWAY = 4;
        public const short BATCH_COL_MASK = 5;
        public const short BATCH_COL_MAC = 6;

        /*********************************************************
         * GUI List Item Index                                   *
         *********************************************************/
        public const UInt16 INDEX_SELECT = 0;
        /// <summary>
        /// Column order for a device row, matching the properties of DeviceItem at the end of the
        /// class.
        /// </summary>
        public const UInt16 INDEX_DEVICENAME = 1;
        public const UInt16 INDEX_ALIAS = 2;
        public const UInt16 INDEX_IP = 3;
        public const UInt16 INDEX_MASK = 4;
        public const UInt16 INDEX_GATEWAY = 5;
        public const UInt16 INDEX_MAC = 6;
        public const UInt16 INDEX_DHCP = 7;

        /*********************************************************
        * Return Code List                                      *
        *********************************************************/
        public const UInt16 RETURNCODE_NOERROR = 0;
        /// <summary>
        /// SearchDeviceEx returns only NOERROR or NONESEARCHDEVICE; a failed USearch_Init is also
        /// reported as NONESEARCHDEVICE.
        /// </summary>
        public const UInt16 RETURNCODE_NONESEARCHDEVICE = 1;
        public const UInt16 RETURNCODE_SETTINGERROR = 2;
        public const UInt16 RETURNCODE_INFSECTIONERROR = 3;


        public const UInt16 MAXCONTROLITEM = 15;
        /// <summary>
        /// Every per-device array below has this length, so a scan may fill indices 0 to 254 at
        /// most.
        /// </summary>
        public const UInt16 MAXDEVICENUM = 255;
        public const UInt16 MAXCONNECTION = 32;
        public const UInt16 MAXCGINUM = 10;
        public const UInt16 MAXPORTNUM = 5;

        // 固件模式
        public const string FW_MODE_HEX = "HEX";
        /// <summary>
        /// gsFW_MODE holds one of these strings per device; the scan never assigns FW_MODE_BIN,
        /// which only appears as the fallback file filter.
        /// </summary>
        public const string FW_MODE_BIN = "BIN";
        public const string FW_MODE_DAT = "DAT";
        public const string FW_MODE_EXE = "EXE";
        #endregion
        #region Private Variable
        /// <summary>
        /// Updated repeatedly while the broadcast search runs, then copied into gwSearchDeviceNum
        /// once module info has been read.
        /// </summary>
        UInt16 gwTotalSearchDeviceNum;
        UInt16 gwSearchDeviceNum;
        /// <summary>
        /// Device count from the last scan; every button handler loops only over indices below it.
        /// </summary>
        UInt16 wGetDeviceNum = 0;

        private ObservableCollection<DeviceItem> memberData = new ObservableCollection<DeviceItem>();
        /// <summary>
        /// Filled by index during a scan; a device that matches no name rule keeps whatever mode
        /// the same index had before, or null.
        /// </summary>
        string[] gsFW_MODE = new string[MAXDEVICENUM];

        private DEVICE_INFO[] devInfo = new DEVICE_INFO[MAXDEVICENUM];
        /// <summary>
        /// Filled 0-based by SearchDeviceEx; entries past the current count keep data from earlier
        /// scans.
        /// </summary>
        private USearch.MODULE_INFO[] sModuleInfo = new USearch.MODULE_INFO[MAXDEVICENUM];
        private string[] szIPBackup = new string[MAXDEVICENUM];
        private bool[,] tcpclntStatus = new bool[MAXDEVICENUM, MAXCONNECTION];
        private bool[] Connection = new bool[MAXCONNECTION];

        /// <summary>
        /// A new card is created at each index on every scan, so handlers are attached to fresh
        /// buttons each time and never twice to one button.
        /// </summary>
        Domain.DeviceCard[] dCards = new Domain.DeviceCard[MAXDEVICENUM];

        /// <summary>
        /// Milliseconds; ProcessExC uses it for each of its three waits.
        /// </summary>
        int timeout = 3000;

        #endregion

        public MassTool()
        {
            InitializeComponent();
            // The progress bar stays hidden and is shown only during a scan; it is indeterminate
            // because the search gives no progress value.
            this.lstPB.Visibility = Visibility.Collapsed;
            this.lstPB.IsIndeterminate = true;
        }

        /// <summary>
        /// 使畫面刷新
        /// </summary>
        public static void DoEvents()
        {
            // Synchronously invoking an empty action at Input priority makes the dispatcher first
            // run the higher-priority work already queued, such as layout and rendering. This lets
            // a visibility change show on screen before a blocking call.
            Action callback = () => { };
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Input, callback);
        }


        /// <summary>
        /// 搜尋網路上的設備
        /// </summary>
        /// <param name="wTotalDeviceNum"></param>
        /// <returns>回傳操作狀態</returns>
        public UInt16 SearchDeviceEx(ref UInt16 wTotalDeviceNum)
        {
            // The ref argument is not written on the failure returns, so the caller must zero it
            // first, as ScanButton_OnClick does.
            gwSearchDeviceNum = 0;
            gwTotalSearchDeviceNum = 0;
            // 初始化
            if (USearch.USearch_Init(54321) != 0)
                return RETURNCODE_NONESEARCHDEVICE;

            // Option values are passed to the library as they stand.
            USearch.USearch_SetOptions(3000, 0);

            //  多口搜索
            USearch.USearch_BroadcastStart("255.255.255.255", 57188, "LANNOTRA7188E,00\r");
            // Busy-polls on the calling thread until the library leaves the Search state. The
            // count kept is the last one read, so the UI is blocked for the whole search.
            while (USearch.USearch_GetState() == USearch.SearchState.Search)
            {
                this.gwTotalSearchDeviceNum = Convert.ToUInt16(USearch.USearch_GetCount());
            }

            // When nothing was found, the broadcast is stopped and the library closed before
            // returning, as on the success path.
            if (gwTotalSearchDeviceNum == 0)
            {
                USearch.USearch_BroadcastStop();
                USearch.USearch_Close();
                return RETURNCODE_NONESEARCHDEVICE;
            }

            // 取得當前網絡中搜索到的設備
            for (int i = 0; i < gwTotalSearchDeviceNum; i++)
            {
                // 紀錄下當前找到的固件資訊
                USearch.USearch_GetModuleInfoEx(i + 1, ref sModuleInfo[i]);
            }

            // 關閉
            USearch.USearch_BroadcastStop();
            // The library is closed after the loop has copied every module's info. USearch indices
            // are 1-based, so loop index 0 read module 1 and i read module i + 1.
            USearch.USearch_Close();

            this.gwSearchDeviceNum = gwTotalSearchDeviceNum;
            wTotalDeviceNum = gwSearchDeviceNum;
            if (this.gwSearchDeviceNum == 0)
                return RETURNCODE_NONESEARCHDEVICE;
            return RETURNCODE_NOERROR;
        }

        /// <summary>
        /// 反向監測
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Flipper_OnIsFlippedChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            // Only the flipper named "flip0" is handled; every other flipper does nothing here.
            var flipper = (Flipper)sender;
            if(flipper.Name == "flip0")
            {
                foreach (TextBlock item in LogicalTreeHelper.GetChildren(flipper))
                {
                    if (item != null)
                    {
                        // Shows one message box for each non-null child of the flipper.
                        MessageBox.Show(item.ToString());
                    }
                }

            }
        }

        /// <summary>
        /// 搜尋網路上的設備
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanButton_OnClick(object sender, RoutedEventArgs args)
        {
            // Reassigned in both DHCP branches for every card, so this start value is never shown.
            string sDHCP = "Off";
            // Zeroed before the search so that a failed search leaves the count at 0 and the loop
            // builds no cards.
            wGetDeviceNum = 0;

            lstPB.Visibility = Visibility.Visible;
            // Lets the progress bar render before SearchDeviceEx blocks the UI thread.
            DoEvents();

            // 搜尋網路上的設備
            SearchDeviceEx(ref wGetDeviceNum);
            // The return code of the search is not checked: wGetDeviceNum alone decides how many
            // cards are built, and the old cards are removed even when none are found.
            sp.Children.Clear();
            
            // The same i indexes dCards, sModuleInfo and gsFW_MODE, which is what lets the
            // handlers map a button back to its device.
            for (UInt16 i = 0; i < wGetDeviceNum; i++)
            {
                /*****新的Device Card******/
                dCards[i] = new Domain.DeviceCard(); 
                dCards[i].txtDeviceIP.Text = sModuleInfo[i].szIP;
                dCards[i].txtDeviceName.Text = sModuleInfo[i].szName;
                // The MAC is shown upper-cased here, in the tooltip and in the firmware dialog.
                dCards[i].txtDeviceMac.Text = sModuleInfo[i].szMac.ToUpper();
                // FindResource throws when the key is missing, so this resource key must exist.
                dCards[i].btnFWUpdate.Content = FindResource("MassTool_ButtonFirmwareUpdate").ToString();
                
                // 如果可以定位，啟用定位按鈕
                if(sModuleInfo[i].iPos == 1)
                {
                    // The locate button is enabled only when the module reports iPos as exactly 1.
                    dCards[i].btnLocate.IsEnabled = true;
                }
                else
                {
                    dCards[i].btnLocate.IsEnabled = false;
                }

                // 判斷DHCP功能
                if (sModuleInfo[i].iDhcp == 1)
                {
                    // iDhcp of 1 shows "ON"; any other value shows "OFF".
                    sDHCP = "ON";
                }
                else
                {
                    sDHCP = "OFF";
                }
                MassDevice.Delay(10);
                // IPv6 information
                if (sModuleInfo[i].szIPv6 != "")
                {
                    // When the module reports a non-empty IPv6 address, the tooltip adds IPv6,
                    // link-local and SLAAC lines, with labels padded so the values line up.
                    dCards[i].txtDeviceMac.ToolTip = "MAC       " + sModuleInfo[i].szMac.ToUpper() + "\n" +
                                          "IPv4      " + sModuleInfo[i].szIP + "\n" +
                                          "Alias     " + sModuleInfo[i].szAlias + "\n" +
                                          "Gateway   " + sModuleInfo[i].szGate + "\n" +
                                          "Mask      " + sModuleInfo[i].szMask + "\n" +
                                          "DHCP      " + sDHCP + "\n" +
                                          "IPv6      " + sModuleInfo[i].szIPv6 + "\n" +
                                          "LinkLocal " + sModuleInfo[i].sLinkLocal + "\n" +
                                          "SLAAC     " + sModuleInfo[i].sSLAAC + "\n" +
                                          "Firmware  " + sModuleInfo[i].szVer + "\n";
                }
                else
                {
                    // IPv4-only layout; its labels are padded one column narrower than the IPv6
                    // layout.
                    dCards[i].txtDeviceMac.ToolTip = "MAC      " + sModuleInfo[i].szMac.ToUpper() + "\n" +
                                            "IP       " + sModuleInfo[i].szIP + "\n" +
                                            "Alias    " + sModuleInfo[i].szAlias + "\n" +
                                            "Gateway  " + sModuleInfo[i].szGate + "\n" +
                                            "Mask     " + sModuleInfo[i].szMask + "\n" +
                                            "DHCP     " + sDHCP + "\n" +
                                            "Firmware " + sModuleInfo[i].szVer + "\n";
                }

                /*****判斷支援固件型號類型******/
                dCards[i].imgDevice.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[i].szName), UriKind.Relative));
   
                /********************* FW_DAT ******************/
                /* Firmvare File Format: *.Dat REV.A module: Xxx-XX-4R3 or tXx-XX-4R3
                 * Firmvare File Format: *.Dat REV.B module: Xxx-XX2-4R3 or tXx-XX2-4R3  
                 * Upgrade File is about this Xxx:GW, DS, SH, SP, SL, CN, ET, TL, LRA, RP, RS, SOE, tET, tSH, tSP, tSL, tPET, EIM, ETL,SG, XP7, IS, ECAN, PETL, PET, CPU, JC, XGW, XDS */
                if (sModuleInfo[i].szName.Contains("tGW") ||
                    sModuleInfo[i].szName.Contains("tDS") ||
                    sModuleInfo[i].szName.Contains("XGW") ||
                    sModuleInfo[i].szName.Contains("XDS") ||
                    sModuleInfo[i].szName.Contains("GW-2") ||
                    sModuleInfo[i].szName.Contains("DS-2") ||
                    sModuleInfo[i].szName.Contains("IS-MS3180") ||
                    sModuleInfo[i].szName.Contains("IS-DS5150") ||
                    sModuleInfo[i].szName.Contains("MLB-S4102") ||
                    sModuleInfo[i].szName.Contains("iWSN-") ||
                    sModuleInfo[i].szName.Contains("iSN-") ||
                    sModuleInfo[i].szName.Contains("iNS-3") ||
                    sModuleInfo[i].szName.Contains("RPS-4") ||
                    sModuleInfo[i].szName.Contains("RPS-8") ||
                    sModuleInfo[i].szName.Contains("ECAN-2") ||
                    sModuleInfo[i].szName.Contains("SOE-") ||
                    sModuleInfo[i].szName.Contains("LRA") ||
                    sModuleInfo[i].szName.Contains("tSH") ||
                    sModuleInfo[i].szName.Contains("tSP") ||
                    sModuleInfo[i].szName.Contains("tSL") ||
                    sModuleInfo[i].szName.Contains("tMS") ||
                    sModuleInfo[i].szName.Contains("EIM") ||
                    sModuleInfo[i].szName.Contains("ETL") ||
                    sModuleInfo[i].szName.Contains("tET") ||
                    sModuleInfo[i].szName.Contains("SL") ||
                    sModuleInfo[i].szName.Contains("XP7") ||
                    sModuleInfo[i].szName.Contains("76") ||
                    sModuleInfo[i].szName.Contains("HRT") ||
                    sModuleInfo[i].szName.Contains("JC-SG") ||
                    sModuleInfo[i].szName.Contains("SG-GW") ||
                    sModuleInfo[i].szName.Contains("GTM-2") ||
                    sModuleInfo[i].szName.Contains("DL-") ||
                    sModuleInfo[i].szName.Contains("DLW-1") ||
                    sModuleInfo[i].szName.Contains("I-75") ||
                    sModuleInfo[i].szName.Contains("PETL") ||
                    sModuleInfo[i].szName.Contains("tPET") ||
                    sModuleInfo[i].szName.Contains("t(P)ET") ||
                    sModuleInfo[i].szName.Contains("tM-75") ||
                    sModuleInfo[i].szName.Contains("BOOTP") ||
                    sModuleInfo[i].szName.Contains("ET-22") ||
                    sModuleInfo[i].szName.Contains("PET-22") ||
                    sModuleInfo[i].szName.Contains("P/ET-22") ||
                    sModuleInfo[i].szName.Contains("PM-213") ||
                    sModuleInfo[i].szName.Contains("Web LED") ||
                    sModuleInfo[i].szName.Contains("PIR") ||
                    sModuleInfo[i].szName.Contains("ETA-7") ||
                    sModuleInfo[i].szName.Contains("PETA-7") ||
                    sModuleInfo[i].szName.Contains("ALM") ||
                    sModuleInfo[i].szName.Contains("CL")
                   )
                {
                    // The name rules are tested in order and the first match wins, using
                    // case-sensitive substrings. For example, "ET-7617" contains "76" and so takes
                    // DAT mode, even though it also contains "ET-7". Short tokens such as "SL",
                    // "CL" and "76" match any name that contains them anywhere.
                    gsFW_MODE[i] = FW_MODE_DAT;
                    // DAT is the only mode that enables the update button, so btnFWUpdate_Click
                    // can only be reached for DAT devices.
                    dCards[i].btnFWUpdate.IsEnabled = true;
                }
                else if (sModuleInfo[i].szName.Contains("ET-7") ||
                         sModuleInfo[i].szName.Contains("MDC-7")
                        )
                {
                    // HEX mode is stored, but the button stays disabled.
                    gsFW_MODE[i] = FW_MODE_HEX;
                    dCards[i].btnFWUpdate.IsEnabled = false;
                }
                else if (sModuleInfo[i].szName.Contains("PDS") ||
                         sModuleInfo[i].szName.Contains("I-7188")
                        )
                {
                    gsFW_MODE[i] = FW_MODE_EXE;
                    dCards[i].btnFWUpdate.IsEnabled = false;
                }
                else
                {
                    // No mode is stored for other names, so gsFW_MODE[i] keeps its earlier value.
                    dCards[i].btnFWUpdate.IsEnabled = false;
                }

                // Cards are added in device order, so their position in sp matches the index i.
                sp.Children.Add(dCards[i]);
                
                /************將設備資訊 -----> GUI控件 */
                dCards[i].btnLocate.Click += new RoutedEventHandler(btnLocate_Click);   // 設定各個定位按鈕的動作                    
                // Each handler finds its own card again by comparing the sender with this same
                // button on every card.
                dCards[i].btnOpenWebPage.Click += new RoutedEventHandler(btnOpenWebPage_Click);
                dCards[i].btnFWUpdate.Click += new RoutedEventHandler(btnFWUpdate_Click);
                dCards[i].btnEditDevInfo.Click += new RoutedEventHandler(btnEditDevInfo_Click);
            }

            lstPB.Visibility = Visibility.Collapsed;

            // Add message
            MainWindow.Snackbar.Background = MainWindow.brNormal;
            // After a failed search gwSearchDeviceNum is still 0 from its reset, so the message
            // then reports 0 devices.
            MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Found").ToString() + " " + gwSearchDeviceNum.ToString() + " " + FindResource("Message_Devices").ToString());
        }


        private async void btnEditDevInfo_Click(object sender, RoutedEventArgs args)
        {
            // Walks every card and acts on the one whose edit button raised the event.
            UInt16 wIndex = 0;
            
            while (wIndex < wGetDeviceNum)
            {
                USearch.MODULE_INFO sUpdateInfo;
                if (dCards[wIndex].btnEditDevInfo == sender)
                {
                    // 傳送USearch改變該網路介面
                    sUpdateInfo = sModuleInfo[wIndex];

                    //按下按鈕後，彈出對話框
                    Domain.DeviceInfoEditDialog devInfoEditdiag = new Domain.DeviceInfoEditDialog(sModuleInfo[wIndex].szIP, sModuleInfo[wIndex].szAlias, sModuleInfo[wIndex].szGate, sModuleInfo[wIndex].szMask, sModuleInfo[wIndex].iDhcp);
                    // Waits until the dialog hosted in "RootDialog" closes, then reads the
                    // dialog's Result and new values.
                    await DialogHost.Show(devInfoEditdiag, "RootDialog");

                    if (devInfoEditdiag.Result == true)
                    {
                        /*****對話框輸入的值更新******/
                        sUpdateInfo.szIP = devInfoEditdiag.sNewDeviceIP;
                        sUpdateInfo.szAlias = devInfoEditdiag.sNewDeviceAlias;
                        sUpdateInfo.szGate = devInfoEditdiag.sNewDeviceGateway;
                        sUpdateInfo.szMask = devInfoEditdiag.sNewDeviceMask;
                        sUpdateInfo.iDhcp = devInfoEditdiag.iNewDhcp;
                        

                        // The non-short-circuit | evaluates all five comparisons. The module is
                        // reconfigured only if at least one field differs; saving unchanged values
                        // sends nothing.
                        if (sUpdateInfo.szIP != sModuleInfo[wIndex].szIP |
                            sUpdateInfo.szAlias != sModuleInfo[wIndex].szAlias |
                            sUpdateInfo.szGate != sModuleInfo[wIndex].szGate |
                            sUpdateInfo.szMask != sModuleInfo[wIndex].szMask |
                            sUpdateInfo.iDhcp != sModuleInfo[wIndex].iDhcp
                            )
                        {
                            // The module is addressed by its 1-based USearch index, the card index
                            // + 1.
                            USearch.USearch_ConfigModuleEx(wIndex + 1, sUpdateInfo);
                            // Re-runs the full scan so the cards show the settings the module now
                            // reports.
                            ScanButton_OnClick(sender, args);   // 刷新
                        }
                    }
                }
                wIndex++;
            }
        }
        private async void btnFWUpdate_Click(object sender, RoutedEventArgs args)
        {
            string sFwFullFileName = "";
            // File names below are appended straight to BaseDirectory, which relies on it ending
            // with a path separator.
            string sGetAPPCurrentPath = "";
            UInt16 wIndex = 0;

            
            // 檢查目前路徑
            sGetAPPCurrentPath = AppDomain.CurrentDomain.BaseDirectory;


            // 比較是哪一個按鈕被按下
            while (wIndex < wGetDeviceNum)
            {
                
                // Only the card whose update button raised the event is processed; the others are
                // skipped.
                if (dCards[wIndex].btnFWUpdate == sender)
                {
                    // The file dialog opens in the process's current directory, which can differ
                    // from the application's base directory used for the batch file.
                    var dialog = new MaterialDesignExtensions.Controls.OpenFileDialogArguments()
                    {
                        Width = 600,
                        Height = 400,
                        CurrentDirectory = Directory.GetCurrentDirectory()
                    };
                    //依據不同的型號載入對應的固件檔案
                    if (gsFW_MODE[wIndex] == FW_MODE_DAT)
                        dialog.Filters = "Firmware files|*.dat";
                    else if (gsFW_MODE[wIndex] == FW_MODE_HEX)
                        dialog.Filters = "Firmware files|*.hex";
                    else if (gsFW_MODE[wIndex] == FW_MODE_EXE)
                        dialog.Filters = "Firmware files|*.exe";
                    else
                        dialog.Filters = "Firmware files|*.bin";

                    // The file filter was chosen from the device's stored mode; an unknown or null
                    // mode falls back to *.bin.
                    var result = await MaterialDesignExtensions.Controls.OpenFileDialog.ShowDialogAsync("RootDialog", dialog);
                    // The selected path is stored, and a cancel stops the handler, only when
                    // DataContext is this view model; otherwise sFwFullFileName keeps its empty
                    // start value.
                    if (this.DataContext is MaterialDesignExtensionsDemo.ViewModel.FileSystemDialogViewModel vm)
                    {
                        if (!result.Canceled)
                        {
                            vm.SelectedAction = "Selected file: " + result.FileInfo.FullName;
                            sFwFullFileName = result.FileInfo.FullName;
                        }
                        else
                        {
                            vm.SelectedAction = "Cancel open file";
                            break;
                        }
                    }

                    /*確認固件更新是否匹配設備*/
                    if (!FirmwareFileCheck(sModuleInfo[wIndex].szName, sModuleInfo[wIndex].szVer, Path.GetFileName(sFwFullFileName)))
                    {
                        // The file name alone, without its folder, was checked against the device
                        // name and firmware version; on mismatch a warning is shown and nothing is
                        // run.
                        MainWindow.Snackbar.Background = MainWindow.brWarring;
                        MainWindow.Snackbar.MessageQueue.Enqueue(FindResource("Message_Invalid_file").ToString());
                        break;
                    }

                    // The confirmation dialog shows the target IP, upper-case MAC, model name and
                    // bare file name, and carries the full path in its tooltip.
                    Domain.FirmwareDialog updatefwdiag = new Domain.FirmwareDialog(
                                    sModuleInfo[wIndex].szIP, sModuleInfo[wIndex].szMac.ToUpper(), sModuleInfo[wIndex].szName, result.FileInfo.Name);
                    updatefwdiag.imgUpdate.Source = new BitmapImage(new Uri(MainWindow.GetProductImgResource(sModuleInfo[wIndex].szName), UriKind.Relative));
                    updatefwdiag.txtFileName.ToolTip = sFwFullFileName;
                    await DialogHost.Show(updatefwdiag, "RootDialog");

                    // A declined confirmation stops the update before any file is written.
                    if (updatefwdiag.Result == false)
                       break;
                    
                    // 清除檔案
                    if (File.Exists(sGetAPPCurrentPath + "update1.bat"))
                    {
                        // The previous batch file is removed so that a fresh one is written for
                        // this device.
                        File.Delete(sGetAPPCurrentPath + "update1.bat");
                    }

                    // Before writing, the IP must parse and the MAC text may contain only hex
                    // digits, colons and hyphens, because both values go straight into batch-file
                    // commands.
                    if (gsFW_MODE[wIndex] == FW_MODE_DAT)
                    {
                        // 只接受合法的IP與MAC寫入批次檔
                        if (!IsValidIp(sModuleInfo[wIndex].szIP) ||
                            !Regex.IsMatch(updatefwdiag.txtDevMAC.Text ?? "", "^[0-9A-Fa-f:-]+$"))
                            break;

                        // 開啟檔案
                        using (StreamWriter sw = new StreamWriter(sGetAPPCurrentPath + "update1.bat"))
                        {

                            // arp -d clears the ARP cache before flashing, and each command starts
                            // with @ so the batch does not echo it.
                            sw.WriteLine("@arp -d");
                            sw.WriteLine("@echo Waiting request from MAC " + updatefwdiag.txtDevMAC.Text + " (IP:" + sModuleInfo[wIndex].szIP + ")");
                            // Runs eflash from the application directory with the device IP (-i),
                            // the MAC taken from the dialog (-m) and the quoted firmware path.
                            sw.WriteLine("@\"" + sGetAPPCurrentPath + "eflash\" -i " + sModuleInfo[wIndex].szIP + " -m " + updatefwdiag.txtDevMAC.Text + " \"" + sFwFullFileName + "\"");
                            sw.WriteLine("@echo %%");
                            // pause keeps the console window open after eflash ends so its output
                            // can be read.
                            sw.WriteLine("@pause");

                        }

                        // 執行更新機制
                        Process updateProcess = new Process();
                        updateProcess.StartInfo.FileName = sGetAPPCurrentPath + "update1.bat";
                        updateProcess.StartInfo.Arguments = "";
                        updateProcess.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                        // The batch runs in a normal visible window, and the handler does not wait
                        // for it to finish.
                        updateProcess.Start();
                    }
                    // Firmware Update for ET-7000
                    else if (gsFW_MODE[wIndex] == FW_MODE_HEX)
                    {
                        // In HEX mode, paths longer than 64 characters stop the handler.
                        if (sFwFullFileName.Length > 64)
                            break;

                        MessageBox.Show("Unzip:"+ sFwFullFileName + "To " + sGetAPPCurrentPath + @"tmp\");
                        // The chosen file is treated as a zip archive and extracted into tmp under
                        // the application directory.
                        System.IO.Compression.ZipFile.ExtractToDirectory(sFwFullFileName, sGetAPPCurrentPath + @"tmp\");
                    }
                }
                wIndex++;
            }
        }
        /// <summary>
        /// Returns whether a firmware file name fits a device. If the version starts with "B", a
        /// file without "RevB" passes only when it names GW2, DS2, tGW2, tDS2, JCSG, SGGW or GTM2
        /// and the device name contains "tGW-7" or "tDS-7". Any other version accepts a "RevB" file
        /// only for GW-2, DS-2, tGW-2, tDS-2, JC-SG, SG-GW or GTM-2 devices. For example, version
        /// "B1.0", file "tGW2_x.dat" and device "tGW-715" pass. A null version throws, and an empty
        /// one takes the second path.
        /// </summary>
        public bool FirmwareFileCheck(string sDeviceName, string sDeviceFWVer, string sFileName)
        {
            // Old revision device FW_DAT ＆ Specific device upgrade firmware must add string "Rev.B"
            // Latest GW2/DS2 upgrade firmware must add string "Rev.B"

            // device rev.A
            if (sDeviceFWVer.IndexOf("B") == 0 )
            {
                // upgrade firmware rev.A
                if (sFileName.Contains("RevB") == false)
                {
                    // latest GW2/DS2
                    if (sFileName.Contains("GW2") == true ||
                        sFileName.Contains("DS2") == true ||
                        sFileName.Contains("tGW2") == true ||
                        sFileName.Contains("tDS2") == true ||
                        sFileName.Contains("JCSG") == true ||
                        sFileName.Contains("SGGW") == true ||
                        sFileName.Contains("GTM2") == true
                       )
                    {
                        // device name don't match
                        if (sDeviceName.Contains("tGW-7") == false &&
                            sDeviceName.Contains("tDS-7") == false
                           )
                        {
                            // Example: version "B2.1", file "GW2.dat" and device "ET-7026" fail
                            // here, because the device name lacks both tGW-7 and tDS-7.
                            return false;
                        }
                    }

                    // upgrade firmware error
                    else
                    {
                        // With a "B" version, a file holding neither "RevB" nor any listed token
                        // is refused.
                        return false;
                    }
                }
            }
            // device rev.B
            else
            {
                // not latest GW2/DS2
                if (sFileName.Contains("RevB") == true)
                {
                    // not latest device
                    if (sDeviceName.Contains("GW-2") == false &&
                        sDeviceName.Contains("DS-2") == false &&
                        sDeviceName.Contains("tGW-2") == false &&
                        sDeviceName.Contains("tDS-2") == false &&
                        sDeviceName.Contains("JC-SG") == false &&
                        sDeviceName.Contains("SG-GW") == false &&
                        sDeviceName.Contains("GTM-2") == false
                       )
                    {
                        // Example: version "1.5" with "XX_RevB.dat" on device "tET-P6" is refused,
                        // because the name contains none of the listed models.
                        return false;
                    }
                }
            }

            // Every case not refused above passes, including a "B" version with a "RevB" file and
            // a non-"B" version with a file lacking "RevB".
            return true;
        }
        /// <summary>
        /// Shell執行程式輸出
        /// </summary>
        /// <param name="fileName">執行檔名称</param>
        /// <param name="arguments">參數</param>    
        public void ProcessEx(string fileName, string arguments)
        {
            // Starts the program and returns at once; its stdout lines go to the console through
            // process_OutputDataReceived.
            Process p = new Process
            {
                StartInfo =
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    CreateNoWindow = true, //不產生程序視窗
                    RedirectStandardOutput = true, //重新輸出              
                    RedirectStandardError = true   //重新錯誤輸出  
                }
            };

            // The handler is attached before Start, and both asynchronous reads can only begin
            // after Start has succeeded.
            p.OutputDataReceived += process_OutputDataReceived;
            p.Start();//啟動執行外部應用程式

            p.BeginOutputReadLine();//開始非同步讀取輸出視窗
            // Error output is read so the pipe keeps draining, but no handler is attached, so its
            // lines are not shown.
            p.BeginErrorReadLine(); //開始非同步讀取錯誤視窗
           
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            string strOutput = e.Data;

            // A null line marks the end of the stream, and empty lines are dropped as well.
            if (string.IsNullOrEmpty(strOutput))
            {
                return;
            }
            Console.WriteLine(strOutput);
        }

        /// <summary>Shell執行程式沒有輸出</summary>
        /// <param name="fileName">執行檔名称</param>
        /// <param name="arguments">參數</param>    
        public void ProcessExB(string fileName, string arguments)
        {
            //use shell
            Process proc = new Process();              //实例化一个进程类
            // Runs the program hidden and gathers its stdout, blocking the caller until it exits.
            proc.StartInfo.FileName = fileName;        //设置要启动的exe程序文件名
            proc.StartInfo.Arguments = arguments;      //设置要启动的exe参数
            proc.StartInfo.UseShellExecute = false;    //是否使用操作系统shell启动
            proc.StartInfo.CreateNoWindow = true;      //不显示程序窗口
            proc.StartInfo.RedirectStandardOutput = true; //重新输出（1/2）
            proc.StartInfo.RedirectStandardError = true;  //错误输出（2/2）

            Console.WriteLine("Process Start");
            proc.Start();                              //启动程序
            proc.BeginErrorReadLine();                 //读走错误输出，以免管道满了卡住程序
            
            // Lets the UI process queued work between blocking steps.
            MassDevice.DoEvents();

            string output = "";                        //输出字符串
            while (!proc.HasExited)
            {
                Console.WriteLine("Process Exited");
                // ReadToEnd returns only when the child closes stdout, so the first pass usually
                // collects all of the output.
                output += proc.StandardOutput.ReadToEnd();
                MassDevice.DoEvents();
            }

            MassDevice.DoEvents();

            Console.WriteLine("Process Finish");
            // The collected output is written to the console only after the process has exited.
            Console.WriteLine(output);
        }
        /// <summary>
        /// Process ExC
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        public void ProcessExC(string fileName, string arguments)
        {
            // Collects stdout and stderr into builders, waiting at most about three timeouts: up
            // to 3000 ms for exit, then up to 3000 ms for end of stdout, then up to 3000 ms for
            // end of stderr, about 9 s in all.
            using (Process p = new Process())
            {

                p.StartInfo.FileName = fileName;
                p.StartInfo.Arguments = arguments;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;

                StringBuilder output = new StringBuilder();
                StringBuilder error = new StringBuilder();

                using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
                using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
                {
                    p.OutputDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            // A null Data value is the end-of-stream signal, so the wait handle is
                            // set only once all stdout has been delivered.
                            outputWaitHandle.Set();
                        }
                        else
                        {
                            output.AppendLine(e.Data);
                            Console.WriteLine("Output:" + e.Data);
                        }
                    };

                    p.ErrorDataReceived += (sender, e) =>
                    {
                        if (e.Data == null)
                        {
                            // Same end-of-stream signal for stderr.
                            errorWaitHandle.Set();
                        }
                        else
                        {
                            error.AppendLine(e.Data);
                            Console.WriteLine("Error Out:" + e.Data);
                        }
                    };

                    p.Start();

                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();

                    // && short-circuits: if the process has not exited within the timeout, neither
                    // end-of-stream wait runs.
                    if (p.WaitForExit(timeout) && outputWaitHandle.WaitOne(timeout))
                    {
                        errorWaitHandle.WaitOne(timeout);
                    }
                    // A child still running after the waits must not reach the handles once they
                    // are disposed, so its output is no longer read.
                    p.CancelOutputRead();
                    p.CancelErrorRead();
                }
            }
        }

        public void ProcessAsyncEx(string fileName, string arguments)
        {
            // Reads stdout line by line on the calling thread and sends stderr through an event,
            // writing both to the console.
            using (Process p = new Process())
            {
                p.StartInfo.FileName = fileName;

                #region 命令行方式啟動
                //以下幾個設置都是為了隱藏程式本身
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.ErrorDataReceived += (sender, e) =>
                {
                    Console.WriteLine(e.Data);
                };
                p.StartInfo.CreateNoWindow = true; //無窗口啟動
                p.StartInfo.Arguments = arguments; //命令行參數
                #endregion
                // A false return means no new process was started; it is logged and the method
                // returns.
                if (!p.Start())
                {
                    //啟動失敗
                    Console.WriteLine("未能啟動程式：" + fileName);
                    return;
                }
                // stderr is drained asynchronously so that a full error pipe cannot stall the
                // synchronous stdout loop below.
                p.BeginErrorReadLine();
                // Blocks until the child closes stdout, which usually happens when it exits.
                while (!p.StandardOutput.EndOfStream)//當輸出流沒有達到末尾時
                {
                    Console.WriteLine(p.StandardOutput.ReadLine());
                }
                p.StandardOutput.Close();
                // Waiting only after stdout has been drained lets the child finish writing before
                // the wait.
                p.WaitForExit();
                p.Close();
            }
        }


        /// <summary>
        /// Starts the program hidden, decodes both output streams as code page 850, and returns
        /// without waiting.
        /// </summary>
        public void Process_Ex(string fileName, string arguments)
        {
            //建立程式執行資訊
            ProcessStartInfo updateProcessInfo = new ProcessStartInfo(fileName, arguments);

            updateProcessInfo.UseShellExecute = false;
            updateProcessInfo.ErrorDialog = false;
            updateProcessInfo.CreateNoWindow = true;

            //更改輸出編碼
            Encoding cp850 = Encoding.GetEncoding(850);
            updateProcessInfo.StandardOutputEncoding = cp850;
            updateProcessInfo.StandardErrorEncoding = cp850;
            //註冊導向輸出
            updateProcessInfo.RedirectStandardError = true;
            // stdin is redirected along with the two output streams.
            updateProcessInfo.RedirectStandardInput = true;
            updateProcessInfo.RedirectStandardOutput = true;

            //建立新執行程式
            Process updateProcess = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = updateProcessInfo
            };

            //Handler
            updateProcess.OutputDataReceived += new DataReceivedEventHandler(SortOutputHandler);

            //Start
            updateProcess.Start();
            updateProcess.BeginOutputReadLine();//開始非同步讀取輸出視窗
            // Only stdout has a handler, SortOutputHandler; stderr is read but discarded.
            updateProcess.BeginErrorReadLine(); //開始非同步讀取錯誤視窗
        }

        private void SortOutputHandler(object sender, DataReceivedEventArgs e)
        {
            // Runs on a reader thread; the Trace write happens there directly.
            System.Diagnostics.Trace.WriteLine(e.Data);
            // The console write is queued onto this control's dispatcher, so it runs on the UI
            // thread in arrival order. The final null Data value prints a blank line.
            this.Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
            {
                Console.WriteLine(Environment.NewLine + e.Data);
            }));
        }

        /// <summary>
        /// 設定各個定位按鈕的動作 USearch.USearch_SetPos( wIndex, 6 );呼叫定位函式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void btnLocate_Click(object sender, RoutedEventArgs args)
        {
            // Finds the card whose locate button was clicked.
            UInt16 wIndex = 0;
            // 找出需要執行定位按鈕的哪一個，找到是哪一個index的按鈕後，呼叫該按鈕的動作 
            while (wIndex < wGetDeviceNum)
            {
                if (dCards[wIndex].btnLocate == sender)
                {
                    // Calls the module at its 1-based USearch index, card index + 1, with the
                    // value 6 passed as it stands.
                    USearch.USearch_SetPos(wIndex + 1, 6);
                }
                wIndex++;
            }
        }
        /// <summary>
        /// 設定各個開啟連結按鈕的動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpenWebPage_Click(object sender, RoutedEventArgs args)
        {
            UInt16 wIndex = 0;
            // 找出是哪一個index的按鈕後，呼叫該按鈕的動作
            while (wIndex < wGetDeviceNum)
            {
                if (dCards[wIndex].btnOpenWebPage == sender)
                {
                    // The http URL built from the module's IPv4 address is handed to the shell,
                    // which opens it with the registered web handler.
                    System.Diagnostics.Process.Start("http://" + sModuleInfo[wIndex].szIP);
                }
                wIndex++;
            }
        }
        /// <summary>判斷是否為IP</summary>
        /// <param name="addr">string value</param>
        public bool IsValidIp(string addr)
        {
            // Null or empty input is rejected before parsing.
            if (string.IsNullOrEmpty(addr))
            {
                //no address provided so return false
                return false;
            }
            else
            {
                return IPAddress.TryParse(addr, out _);
            }
        }

        /// <summary>
        /// Row model for one device, with one property per INDEX_ column plus a status text.
        /// </summary>
        public class DeviceItem
        {
            public bool Dhcp { get; set; }
            public string IP { get; set; }
            public string Name { get; set; }
            public string Alias { get; set; }
            public string Gateway { get; set; }
            public string Mask { get; set; }
            public string Mac { get; set; }
            public string Status { get; set; }
        }
    }
}
