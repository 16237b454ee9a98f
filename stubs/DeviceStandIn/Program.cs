// Stand-in for the devices on the LAN. It plays the devices of a text file (one a line: name, IP,
// MAC, alias, gateway, mask, firmware version, DHCP, locatable, port count, DIO, DO, DI) for the
// search replacement in stubs/USearch: it answers the search command with each device, applies a
// config request to the device with that MAC, and prints each locate and config request.
// Usage: dotnet run --project stubs/DeviceStandIn -- <devices file> [UDP port, 57188 by default]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: DeviceStandIn <devices file> [UDP port]");
    return 1;
}
List<string[]> devices = File.ReadAllLines(args[0])
    .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
    .Select(line => line.Split(',').Select(field => field.Trim()).ToArray())
    .ToList();
int port = args.Length > 1 ? int.Parse(args[1]) : 57188;
using var socket = new UdpClient(new IPEndPoint(IPAddress.Any, port));
Console.WriteLine($"Playing {devices.Count} devices on UDP port {port}");
while (true)
{
    IPEndPoint from = null;
    string[] request = Encoding.ASCII.GetString(socket.Receive(ref from)).TrimEnd('\r', '\n').Split(',');
    string[] device = request.Length > 1
        ? devices.FirstOrDefault(d => string.Equals(d[2], request[1], StringComparison.OrdinalIgnoreCase))
        : null;
    if (request[0].StartsWith("LANNOTRA"))
    {
        foreach (string[] d in devices)
        {
            byte[] reply = Encoding.ASCII.GetBytes("DEVICE," + string.Join(",", d) + "\r");
            socket.Send(reply, reply.Length, from);
        }
    }
    else if (request[0] == "LOCATE" && device != null)
    {
        Console.WriteLine($"Locate {device[0]} ({device[2]}) for {request[2]} s");
    }
    else if (request[0] == "CONFIG" && device != null && request.Length == 7)
    {
        // IP, mask, gateway, alias, DHCP into the file's IP, mask, gateway, alias, DHCP fields.
        device[1] = request[2];
        device[5] = request[3];
        device[4] = request[4];
        device[3] = request[5];
        device[7] = request[6];
        Console.WriteLine($"Config {device[0]} ({device[2]}): IP {device[1]}, mask {device[5]}, gateway {device[4]}, alias {device[3]}, DHCP {device[7]}");
    }
}
