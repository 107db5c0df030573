/*
 * Lists the available serial ports, then, if a port name is given as the first argument, opens
 * that port and prints the reply to each further argument sent as a command.
 */
using System;
using System.IO.Ports;
using System.Threading.Tasks;

namespace VCOMHelpers.Example
{
    public static class Program
    {
        static async Task Main(string[] args)
        {
            foreach (SerialPort p in VCOMHelper.GetAvailPorts())
            {
                Console.WriteLine(p.PortName);
            }

            if (args.Length == 0)
                return;

            SerialPort port = new SerialPort(args[0]);
            port.Open();

            // The range skips the port name; with only a port name given, the port opens and
            // closes without sending anything.
            foreach (string command in args[1..])
            {
                Console.WriteLine(await port.SendCommandAsync(command));
            }

            port.Close();
        }
    }
}
