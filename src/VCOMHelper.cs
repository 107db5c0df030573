using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading.Tasks;

namespace VCOMHelpers
{
    public static class VCOMHelper
    {
        public static List<SerialPort> GetAvailPorts()
        {
            List<SerialPort> r = new();
            string[] s = SerialPort.GetPortNames();

            foreach (string p in s)
            {
                SerialPort port = new SerialPort(p);
                port.ReadTimeout = 500;
                port.WriteTimeout = 500;

                try
                {
                    port.Open();
                    Task.Delay(50).Wait(); // Wait a bit

                    // Ports are returned closed, so callers must call Open before using them.
                    port.Close();
                    r.Add(port);
                }
                catch (Exception)
                {
                    if (port.IsOpen) port.Close();
                }

            }

            r.Sort(SortPorts);
            return r;
        }

        public static int SortPorts(SerialPort x, SerialPort y)
        {
            // Drops the first three characters (the "COM" in names like "COM12") and parses the
            // rest as a number, so COM12 ranks above COM3 rather than below it.
            if (Convert.ToDouble(x.PortName[3..]) < Convert.ToDouble(y.PortName[3..]))
            {
                // Returning 1 when x has the lower number puts higher port numbers first.
                return 1;
            }
            else
            {
                return -1;
            }
        }

        public static async Task<string> ReadLineAsync(
            this SerialPort port)
        {
            byte[] buffer = new byte[1];
            string ret = String.Empty;

            while (true)
            {
                // Reads one byte at a time so nothing past the newline is taken from the stream.
                await port.BaseStream.ReadAsync(buffer, 0, 1);
                ret += port.Encoding.GetString(buffer);

                if (ret.EndsWith(port.NewLine))
                    return ret[..^(port.NewLine.Length)];
            }
        }

        public static async Task WriteLineAsync(
            this SerialPort port,
            string str)
        {
            byte[] encodedStr = port.Encoding.GetBytes(str + port.NewLine);
            await port.BaseStream.WriteAsync(encodedStr, 0, encodedStr.Length);
            await port.BaseStream.FlushAsync();
        }

        public static async Task<string> SendCommandAsync(this SerialPort serialPort, string command)
        {
            await WriteLineAsync(serialPort, command);

            // The next line received is taken as the reply, so any unread earlier line is returned
            // instead.
            return await ReadLineAsync(serialPort);
        }
    }
}
