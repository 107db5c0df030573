/*
 * Lists serial ports that can currently be opened, ordered by the number at the end of their
 * names, and adds async line-based reading and writing on a port's base stream. SendCommandAsync
 * chains the two, writing one line and then awaiting the next line received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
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

                // Each port is briefly opened as a probe; any port whose open throws is left out.
                // The returned objects are closed, so callers must open them again.
                try
                {
                    port.Open();
                    Task.Delay(50).Wait(); // Wait a bit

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
            // Parses the digits that end the name (as in "COM12" or "/dev/ttyS0") as a number, so
            // COM12 ranks above COM3 rather than below it; a name with none counts as 0.
            double.TryParse(Regex.Match(x.PortName, @"\d+$").Value, out double a);
            double.TryParse(Regex.Match(y.PortName, @"\d+$").Value, out double b);
            // The sort therefore comes out in descending order.
            if (a < b)
            {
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
            // The decoder keeps state between calls, so a multi-byte character split across
            // single-byte reads is still assembled. Meanwhile GetChars returns 0 and nothing is
            // appended.
            char[] chars = new char[port.Encoding.GetMaxCharCount(1)];
            Decoder decoder = port.Encoding.GetDecoder();
            string ret = String.Empty;

            while (true)
            {
                if (await port.BaseStream.ReadAsync(buffer, 0, 1) == 0)
                    throw new EndOfStreamException();
                ret += new string(chars, 0, decoder.GetChars(buffer, 0, 1, chars, 0));

                // The returned text excludes the NewLine sequence.
                if (ret.EndsWith(port.NewLine))
                    return ret[..^(port.NewLine.Length)];
            }
        }

        public static async Task WriteLineAsync(
            this SerialPort port,
            string str)
        {
            // Encoding text and terminator together sends them in a single write.
            byte[] encodedStr = port.Encoding.GetBytes(str + port.NewLine);
            await port.BaseStream.WriteAsync(encodedStr, 0, encodedStr.Length);
            await port.BaseStream.FlushAsync();
        }

        public static async Task<string> SendCommandAsync(this SerialPort serialPort, string command)
        {
            await WriteLineAsync(serialPort, command);

            // The reply is whatever next line arrives, including any earlier unread data.
            return await ReadLineAsync(serialPort);
        }
    }
}
