using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Navigation;
using NetCut;
using USearch_Ns;

namespace MaterialDesignDemo
{
    /// <summary>
    /// The clone page's main part: the state that scan, import, export and clone share, the waits
    /// that keep the window working, and the two browsers that read and write the devices' pages.
    /// </summary>
    public partial class MassDevice : UserControl
    {
        /// <summary>Slots for the CGI commands of one device: Login is 0, the rest follow in page order.</summary>
        public const UInt16 MAXCGISETTING = 64;

        public struct DEV_IO_INFO
        {
            public UInt16 wDIO_Num;
            public UInt16 wDO_Num;
            public UInt16 wDI_Num;
        }

        private USearch.MODULE_INFO[] sModuleInfo = new USearch.MODULE_INFO[MassTool.MAXDEVICENUM];
        private int[] iDevicePortNum = new int[MassTool.MAXDEVICENUM];
        private DEV_IO_INFO[] sDevIOInfo = new DEV_IO_INFO[MassTool.MAXDEVICENUM];
        private TcpClient[,] tcpclnt = new TcpClient[MassTool.MAXDEVICENUM, MassTool.MAXCONNECTION];
        private bool[,] tcpclntStatus = new bool[MassTool.MAXDEVICENUM, MassTool.MAXCONNECTION];
        private bool[] Connection = new bool[MassTool.MAXCONNECTION];

        // The settings read from the source, imported from a file, and read back from a target.
        private string[] szSrcCGISetting = new string[MAXCGISETTING];
        private string[] szImportCGISetting = new string[MAXCGISETTING];
        private string[] szChkCGISetting = new string[MAXCGISETTING];
        private string szSrcCGIAPSetting = "";
        private string szImportCGIAPSetting = "";
        private string szChkCGIAPSetting = "";
        private Int16 iGetCGIMaxNum;
        private Int16 iGetNetInfoCGIIndex;
        private Int16 iGetIOSetCGIIndex = -1;

        private UInt16 gwGetMaxPortNum;
        private UInt16 gwGetDIOMaxNum;
        private UInt16 gwGetDOMaxNum;
        private UInt16 gwGetDIMaxNum;
        private UInt16 gwGetMode;
        private UInt16 wPortIndex;
        private UInt16 wRtn;
        private UInt16 wChkRtn;
        /// <summary>0 = nothing to clone from, 1 = the online source device, 2 = the imported file.</summary>
        private Int16 iCloneMode;
        private string sGetUserPassword = "";
        private string szDeviceIP = "";
        /// <summary>The page each browser loaded last, and whether a navigation or click still waits for it.</summary>
        private string szUri = "";
        private string szChkUri = "";
        private bool bProcessing;
        /// <summary>How long a port's settings page is given before its Submit is clicked.</summary>
        private int gi32_SubmitDelayMs = 500;

        // The requests of the output-pair pages, which the browser doesn't report.
        private RequestCapture ncRequest = new RequestCapture(80);
        private string[] szNetCutUri = new string[8];
        private UInt16 u16NetCutGetCGIIndex;
        private UInt16 u16NetCutGetCGICount;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public MassDevice()
        {
            InitializeComponent();
            ncRequest.RequestCaptured += path => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (u16NetCutGetCGIIndex < u16NetCutGetCGICount)
                    szNetCutUri[u16NetCutGetCGIIndex++] = path;
            }));
        }

        /// <summary>True from ncRequest.Install until u16NetCutGetCGICount requests are stored.</summary>
        private bool bNetCutProcessing
        {
            get { return ncRequest.Installed && u16NetCutGetCGIIndex < u16NetCutGetCGICount; }
        }

        /// <summary>Keeps the window working while the code waits.</summary>
        public static void DoEvents()
        {
            MassTool.DoEvents();
        }

        /// <summary>Waits milliSecond ms, keeping the window working.</summary>
        public static void Delay(int milliSecond)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliSecond);
            while (DateTime.Now < end)
            {
                DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        public void WbSrcNavigate(string url, uint timeoutMs)
        {
            Navigate(WbDevicePage, url, timeoutMs);
        }

        public void WbDesNavigate(string url, uint timeoutMs)
        {
            Navigate(WbDesDevicePage, url, timeoutMs);
        }

        /// <summary>Navigates the browser and waits until its page has loaded or the time is up.</summary>
        private void Navigate(WebBrowser browser, string url, uint timeoutMs)
        {
            bProcessing = true;
            browser.Navigate(url);
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (bProcessing && DateTime.Now < end)
            {
                DoEvents();
            }
        }

        private void WbDevicePage_LoadCompleted(object sender, NavigationEventArgs e)
        {
            szUri = e.Uri.AbsoluteUri;
            bProcessing = false;
        }

        private void WbDesDevicePage_LoadCompleted(object sender, NavigationEventArgs e)
        {
            szChkUri = e.Uri.AbsoluteUri;
            bProcessing = false;
        }

        /// <summary>
        /// Searches the LAN as MassTool.SearchDeviceEx does and lists every device found as a source
        /// and as a target; 0 when devices were found.
        /// </summary>
        public UInt16 SearchDeviceToList(ref UInt16 wTotalDeviceNum)
        {
            UInt16 wCount = 0;
            if (USearch.USearch_Init(54321) != 0)
                return MassTool.RETURNCODE_NONESEARCHDEVICE;
            USearch.USearch_SetOptions(3000, 0);
            USearch.USearch_BroadcastStart("255.255.255.255", 57188, "LANNOTRA7188E,00\r");
            while (USearch.USearch_GetState() == USearch.SearchState.Search)
            {
                wCount = Convert.ToUInt16(USearch.USearch_GetCount());
                DoEvents();
            }

            lstSrcDevice.Items.Clear();
            lstDesDevice.Items.Clear();
            for (int i = 0; i < wCount; i++)
            {
                USearch.USearch_GetModuleInfoEx(i + 1, ref sModuleInfo[i]);
                iDevicePortNum[i] = sModuleInfo[i].iPortNum;
                sDevIOInfo[i].wDIO_Num = (UInt16)sModuleInfo[i].iDIONum;
                sDevIOInfo[i].wDO_Num = (UInt16)sModuleInfo[i].iDONum;
                sDevIOInfo[i].wDI_Num = (UInt16)sModuleInfo[i].iDINum;
                var item = new MassTool.DeviceItem
                {
                    Dhcp = sModuleInfo[i].iDhcp == 1,
                    IP = sModuleInfo[i].szIP,
                    Name = sModuleInfo[i].szName,
                    Alias = sModuleInfo[i].szAlias,
                    Gateway = sModuleInfo[i].szGate,
                    Mask = sModuleInfo[i].szMask,
                    Mac = sModuleInfo[i].szMac.ToUpper()
                };
                lstSrcDevice.Items.Add(item);
                lstDesDevice.Items.Add(item);
            }
            USearch.USearch_BroadcastStop();
            USearch.USearch_Close();

            wTotalDeviceNum = wCount;
            return wCount == 0 ? MassTool.RETURNCODE_NONESEARCHDEVICE : MassTool.RETURNCODE_NOERROR;
        }
    }
}
