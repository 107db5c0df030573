using System.Collections.Generic;
using System.IO.Ports;
using Xunit;

namespace VCOMHelpers.Tests
{
    public class VCOMHelperTests
    {
        [Fact]
        public void SortPortsPutsHighestNumberFirst()
        {
            List<SerialPort> ports = new() { new SerialPort("COM3"), new SerialPort("COM12"), new SerialPort("COM1") };
            ports.Sort(VCOMHelper.SortPorts);
            Assert.Equal(new[] { "COM12", "COM3", "COM1" }, ports.ConvertAll(p => p.PortName));
        }
    }
}
