using System;
using System.Collections.Generic;
using System.Text;
using PacketDotNet;
using SharpPcap;

namespace NetCut
{
    /// <summary>
    /// Catches the HTTP requests that this machine sends to a web port, which the browser control
    /// doesn't report: after Install, the path of each request line ("/pair.cgi?...") sent over TCP
    /// to that port on any of the machine's capture devices is handed on, in order, through
    /// RequestCaptured. It needs the machine's packet capture library (libpcap, or Npcap on
    /// Windows).
    /// </summary>
    public class RequestCapture
    {
        private static readonly string[] Methods = { "GET ", "POST ", "HEAD ", "PUT ", "DELETE " };
        private readonly int port;
        private readonly List<ILiveDevice> devices = new List<ILiveDevice>();

        public RequestCapture(int port)
        {
            this.port = port;
        }

        /// <summary>Raised on a capture thread with each request's path.</summary>
        public event Action<string> RequestCaptured;

        public bool Installed
        {
            get { return devices.Count > 0; }
        }

        public void Install()
        {
            Uninstall();
            foreach (ILiveDevice device in CaptureDeviceList.New())
            {
                // Linux's "any" device sees every other device's packets again.
                if (device.Name == "any")
                    continue;
                try
                {
                    device.Open(DeviceModes.None, 100);
                    device.Filter = "tcp dst port " + port;
                }
                catch (PcapException)
                {
                    // A device that can't capture TCP, such as a USB or D-Bus monitor.
                    device.Close();
                    continue;
                }
                device.OnPacketArrival += OnPacketArrival;
                device.StartCapture();
                devices.Add(device);
            }
        }

        public void Uninstall()
        {
            foreach (ILiveDevice device in devices)
            {
                device.StopCapture();
                device.Close();
            }
            devices.Clear();
        }

        private void OnPacketArrival(object sender, PacketCapture e)
        {
            RawCapture raw = e.GetPacket();
            TcpPacket tcp = Packet.ParsePacket(raw.LinkLayerType, raw.Data).Extract<TcpPacket>();
            if (tcp == null || tcp.PayloadData == null || tcp.PayloadData.Length == 0)
                return;
            string payload = Encoding.ASCII.GetString(tcp.PayloadData);
            foreach (string method in Methods)
            {
                if (!payload.StartsWith(method))
                    continue;
                int end = payload.IndexOf(' ', method.Length);
                if (end > method.Length)
                    RequestCaptured?.Invoke(payload.Substring(method.Length, end - method.Length));
                return;
            }
        }
    }
}
