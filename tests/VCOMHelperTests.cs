/*
 * Tests port sorting and the command exchange over a serial port. The exchange tests launch a
 * Python script, take the port name from its first output line and talk to it through that port.
 * Each test instance kills the process it started when xUnit disposes it. Every awaited call is
 * capped at five seconds, so a silent device fails the test instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading.Tasks;
using Xunit;

namespace VCOMHelpers.Tests
{
    public class VCOMHelperTests : IDisposable
    {
        private static readonly TimeSpan Limit = TimeSpan.FromSeconds(5);
        private Process device;

        // Starts the device's stand-in and opens the port it prints.
        private SerialPort OpenDevice()
        {
            ProcessStartInfo info = new ProcessStartInfo("python3", "device.py");
            // Running from the build output folder lets the relative script name resolve there.
            info.WorkingDirectory = AppContext.BaseDirectory;
            info.RedirectStandardOutput = true;
            device = Process.Start(info);

            SerialPort port = new SerialPort(device.StandardOutput.ReadLine());
            port.Open();
            return port;
        }

        public void Dispose()
        {
            // The field stays null in tests that never call OpenDevice, hence the null check.
            device?.Kill();
        }

        [Fact]
        public void SortPortsPutsHighestNumberFirst()
        {
            // COM12 is expected before COM3, so the order is by number, highest first, not by
            // text.
            List<SerialPort> ports = new() { new SerialPort("COM3"), new SerialPort("COM12"), new SerialPort("COM1") };
            ports.Sort(VCOMHelper.SortPorts);
            Assert.Equal(new[] { "COM12", "COM3", "COM1" }, ports.ConvertAll(p => p.PortName));

            ports = new() { new SerialPort("/dev/ttyS0"), new SerialPort("/dev/ttyUSB1") };
            ports.Sort(VCOMHelper.SortPorts);
            Assert.Equal(new[] { "/dev/ttyUSB1", "/dev/ttyS0" }, ports.ConvertAll(p => p.PortName));
        }

        [Fact]
        public async Task SendCommandReturnsReply()
        {
            SerialPort port = OpenDevice();
            Assert.Equal("PING", await port.SendCommandAsync("ping").WaitAsync(Limit));
        }

        [Fact]
        public async Task ReadLineTakesOneLineAtATime()
        {
            SerialPort port = OpenDevice();
            // The test expects the two writes to come back as two separate lines, in the order
            // they were sent.
            port.NewLine = "\r\n";
            await port.WriteLineAsync("a").WaitAsync(Limit);
            await port.WriteLineAsync("b").WaitAsync(Limit);
            Assert.Equal("A", await port.ReadLineAsync().WaitAsync(Limit));
            Assert.Equal("B", await port.ReadLineAsync().WaitAsync(Limit));
        }
    }
}
