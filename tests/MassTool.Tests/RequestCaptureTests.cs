using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NetCut;
using Xunit;

namespace MassTool.Tests
{
    public class RequestCaptureTests
    {
        [Fact]
        public void EightRequestsToTheWebPortComeOutAsTheirPathsInOrderAndAShortPayloadIsPassedOver()
        {
            // Needs root (or the capture capability) and the machine's libpcap, as CI has.
            var listener = new TcpListener(IPAddress.Loopback, 80);
            listener.Start();
            var paths = new List<string>();
            var capture = new RequestCapture(80);
            capture.RequestCaptured += path => { lock (paths) paths.Add(path); };
            capture.Install();
            try
            {
                // A payload shorter than any method word, such as a body sent in its own segment, is passed over.
                Exchange(listener, new byte[] { (byte)'o', (byte)'k' });
                string[] sent = Enumerable.Range(1, 8).Select(i => "/pair.cgi?out=" + i + "&mode=2").ToArray();
                foreach (string path in sent)
                    Exchange(listener, Encoding.ASCII.GetBytes("GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));
                for (int waited = 0; waited < 5000 && paths.Count < sent.Length; waited += 50)
                    Thread.Sleep(50);
                lock (paths)
                    Assert.Equal(sent, paths);
                Assert.True(capture.Installed);
            }
            finally
            {
                capture.Uninstall();
                listener.Stop();
            }
            Assert.False(capture.Installed);
        }

        /// <summary>Sends the payload to the listener over a new connection, as a browser would, and answers it.</summary>
        private static void Exchange(TcpListener listener, byte[] payload)
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, 80);
                client.GetStream().Write(payload, 0, payload.Length);
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    server.GetStream().ReadExactly(new byte[payload.Length]);
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
                    server.GetStream().Write(reply, 0, reply.Length);
                }
            }
        }
    }
}
