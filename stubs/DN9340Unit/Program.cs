// Stand-in for the equaliser units on the network: starts the simulated units.
// Usage: DN9340Unit.exe [ip] [port] [address:name | address:type:name ...]
// Defaults: 127.0.0.1, port 10001, one unit "1:DN9340 Unit 1" of type 0 (DN9340).
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace DN9340Unit
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            IPAddress address = IPAddress.Loopback;
            int port = 10001;
            List<UnitState> units = new List<UnitState>();
            int next = 0;
            if (next < args.Length && IPAddress.TryParse(args[next], out address))
                next++;
            else
                address = IPAddress.Loopback;
            if (next < args.Length && int.TryParse(args[next], out port))
                next++;
            else
                port = 10001;
            for (; next < args.Length; next++)
            {
                string[] parts = args[next].Split(new char[] { ':' }, 3);
                byte unitAddress, type = 0;
                if (parts.Length < 2 || !byte.TryParse(parts[0], out unitAddress)
                    || (parts.Length == 3 && !byte.TryParse(parts[1], out type)))
                {
                    Console.Error.WriteLine("Bad unit '" + args[next] + "': use address:name or address:type:name");
                    return 1;
                }
                units.Add(new UnitState(unitAddress, type, parts[parts.Length - 1]));
            }
            if (units.Count == 0)
                units.Add(new UnitState(1, 0, "DN9340 Unit 1"));

            UnitServer server = new UnitServer(address, port, units);
            server.Start();
            Console.WriteLine("DN9340Unit: " + units.Count + " unit(s) on " + address + ":" + server.Port);
            foreach (UnitState unit in units)
                Console.WriteLine("  unit " + unit.Address + " type " + unit.DeviceType + " \"" + unit.Name + "\"");
            StsConsole sts = new StsConsole(address, server.Port + 1, server);
            RapideRemote rapide = new RapideRemote(address, server.Port + 2, server);
            Console.WriteLine("  STS console on port " + sts.Port + ", Rapide (address 33) on port " + rapide.Port);
            RapideRemote.ReadCommands(Console.In, sts, rapide);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
