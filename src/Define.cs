/*
 * Plain device records: DEVICE_INFO holds a device's address and name strings and an array of
 * DEVICE_CLIENT entries, each a TcpClient with its status flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;

namespace MaterialDesignDemo
{
    public struct DEVICE_CLIENT
    {
        public TcpClient TCPConnection;
        public bool bTCPStatus;  /*TCP連線狀態  true = on  false = off*/
    };

    public struct DEVICE_INFO
    {
        public UInt16 wDeviceNum;
        public String strData;
        public String strIP;
        public String strDevicelName;
        public String strMAC;
        public String strGATEWAY;
        public String strMASK;
        public String strALIAS;
        public UInt16 wDeviceNameLen;
        /// <summary>
        /// Sizes the array at 32 entries only when marshaled; the managed field starts null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public DEVICE_CLIENT[] deviceClient;
        public byte bDHCP;  /*Dynamic IP*/
    };
}
