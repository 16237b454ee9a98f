// Replacement for the device search library (a wrapper of the maker's native library, which can't
// be had). It searches over UDP: the search command goes from the local port to address:port and
// every device's reply is gathered until the timeout; locate and config requests go the same way,
// addressed by the device's MAC. The environment variable USEARCH_ADDRESS, where set, replaces the
// address the caller gives, so that a search on one machine reaches the device stand-in there.
//
// A reply is one line of comma-separated fields: DEVICE,name,IP,MAC,alias,gateway,mask,firmware,
// DHCP,locatable,port count,DIO,DO,DI. Requests: LOCATE,MAC,seconds and
// CONFIG,MAC,IP,mask,gateway,alias,DHCP.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace USearch_Ns
{
    public static class USearch
    {
        public enum SearchState
        {
            Idle,
            Search,
            Done
        }

        public struct MODULE_INFO
        {
            public string szName;
            public string szIP;
            public string szMask;
            public string szGate;
            public string szMac;
            public string szAlias;
            public string szVer;
            public string szIPv6;
            public string sLinkLocal;
            public string sSLAAC;
            /// <summary>1 = DHCP on.</summary>
            public int iDhcp;
            /// <summary>1 = the device can show where it is.</summary>
            public int iPos;
            public int iPortNum;
            public int iDIONum;
            public int iDONum;
            public int iDINum;
        }

        private static readonly object Sync = new object();
        private static readonly List<MODULE_INFO> Modules = new List<MODULE_INFO>();
        private static UdpClient client;
        private static IPEndPoint target;
        private static int timeoutMs = 3000;
        private static DateTime deadline = DateTime.MinValue;

        /// <summary>Opens the search socket on localPort; 0 when ready, -1 when the port can't be had.</summary>
        public static int USearch_Init(int localPort)
        {
            USearch_Close();
            try
            {
                client = new UdpClient(new IPEndPoint(IPAddress.Any, localPort)) { EnableBroadcast = true };
                return 0;
            }
            catch (SocketException)
            {
                return -1;
            }
        }

        /// <summary>How long a search gathers replies; the second value is not used here.</summary>
        public static void USearch_SetOptions(int timeout, int reserved)
        {
            timeoutMs = timeout;
        }

        public static void USearch_BroadcastStart(string address, int port, string command)
        {
            lock (Sync)
                Modules.Clear();
            target = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("USEARCH_ADDRESS") ?? address), port);
            UdpClient searchClient = client;
            deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            byte[] data = Encoding.ASCII.GetBytes(command);
            searchClient.Send(data, data.Length, target);
            new Thread(() => Gather(searchClient)) { IsBackground = true }.Start();
        }

        private static void Gather(UdpClient searchClient)
        {
            try
            {
                for (TimeSpan left = deadline - DateTime.UtcNow; left > TimeSpan.Zero; left = deadline - DateTime.UtcNow)
                {
                    searchClient.Client.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                    IPEndPoint from = null;
                    string[] f = Encoding.ASCII.GetString(searchClient.Receive(ref from)).TrimEnd('\r', '\n').Split(',');
                    if (f.Length < 14 || f[0] != "DEVICE")
                        continue;
                    var module = new MODULE_INFO
                    {
                        szName = f[1], szIP = f[2], szMac = f[3], szAlias = f[4], szGate = f[5], szMask = f[6], szVer = f[7],
                        iDhcp = int.Parse(f[8]), iPos = int.Parse(f[9]),
                        iPortNum = int.Parse(f[10]), iDIONum = int.Parse(f[11]), iDONum = int.Parse(f[12]), iDINum = int.Parse(f[13]),
                        szIPv6 = "", sLinkLocal = "", sSLAAC = ""
                    };
                    lock (Sync)
                        Modules.Add(module);
                }
            }
            catch (SocketException)
            {
                // The receive timed out at the deadline.
            }
            catch (ObjectDisposedException)
            {
                // The search was stopped.
            }
        }

        public static SearchState USearch_GetState()
        {
            if (deadline == DateTime.MinValue)
                return SearchState.Idle;
            return DateTime.UtcNow < deadline ? SearchState.Search : SearchState.Done;
        }

        public static int USearch_GetCount()
        {
            lock (Sync)
                return Modules.Count;
        }

        /// <summary>The number-th device found, numbered from 1; -1 when there is none.</summary>
        public static int USearch_GetModuleInfoEx(int number, ref MODULE_INFO info)
        {
            lock (Sync)
            {
                if (number < 1 || number > Modules.Count)
                    return -1;
                info = Modules[number - 1];
                return 0;
            }
        }

        public static void USearch_BroadcastStop()
        {
            deadline = DateTime.UtcNow;
        }

        public static void USearch_Close()
        {
            client?.Close();
            client = null;
        }

        /// <summary>Asks the number-th device found to show where it is for the given seconds.</summary>
        public static int USearch_SetPos(int number, int seconds)
        {
            MODULE_INFO module = new MODULE_INFO();
            if (USearch_GetModuleInfoEx(number, ref module) != 0)
                return -1;
            return Request("LOCATE," + module.szMac + "," + seconds);
        }

        /// <summary>Sends the new IP, mask, gateway, alias and DHCP to the number-th device found.</summary>
        public static int USearch_ConfigModuleEx(int number, MODULE_INFO newSettings)
        {
            MODULE_INFO module = new MODULE_INFO();
            if (USearch_GetModuleInfoEx(number, ref module) != 0)
                return -1;
            return Request("CONFIG," + module.szMac + "," + newSettings.szIP + "," + newSettings.szMask + "," +
                newSettings.szGate + "," + newSettings.szAlias + "," + newSettings.iDhcp);
        }

        private static int Request(string request)
        {
            using (var sender = new UdpClient { EnableBroadcast = true })
            {
                byte[] data = Encoding.ASCII.GetBytes(request + "\r");
                sender.Send(data, data.Length, target);
            }
            return 0;
        }
    }
}
