// Stand-in for a mixing console's solo output on the network (the STS console): a TCP server that
// the STS listener connects to. On a command it sends every connected listener a 3-byte solo
// packet [b0, b1, 255-((b0+b1)&0xFF)], or one with a wrong checksum. Through a Helix unit the
// console's solo shows instead in the unit's meter replies (its solo channel).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DN9340Unit
{
    public class StsConsole
    {
        readonly TcpListener m_Listener;
        readonly List<TcpClient> m_Clients = new List<TcpClient>();
        readonly UnitServer m_Units;

        public StsConsole(IPAddress address, int port, UnitServer units)
        {
            m_Units = units;
            m_Listener = new TcpListener(address, port);
            m_Listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                lock (m_Clients)
                    m_Clients.Add(client);
                Console.WriteLine("STS console: listener connected");
            }
        }

        /// <summary>The solo packet for b0, b1; with a bad checksum when good is false.</summary>
        public static byte[] Packet(byte b0, byte b1, bool good)
        {
            byte check = (byte)(255 - ((b0 + b1) & 0xFF));
            return new byte[] { b0, b1, good ? check : (byte)(check + 1) };
        }

        /// <summary>Sends the packet to every connected listener; returns how many got it.</summary>
        public int Send(byte[] packet)
        {
            int sent = 0;
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients.ToArray())
                {
                    try
                    {
                        client.GetStream().Write(packet, 0, packet.Length);
                        sent++;
                    }
                    catch (Exception)
                    {
                        m_Clients.Remove(client);
                        client.Close();
                    }
                }
            }
            return sent;
        }

        /// <summary>"sts B0 B1 [bad]": sends the solo packet for source byte B0, value byte B1.</summary>
        public void Command(string[] words)
        {
            byte b0, b1;
            if (words.Length < 3 || !byte.TryParse(words[1], out b0) || !byte.TryParse(words[2], out b1))
            {
                Console.WriteLine("usage: sts B0 B1 [bad]");
                return;
            }
            byte[] packet = Packet(b0, b1, !(words.Length > 3 && words[3] == "bad"));
            Console.WriteLine("STS console: sent [" + packet[0] + ", " + packet[1] + ", " + packet[2] + "] to "
                + Send(packet) + " listener(s)");
        }

        /// <summary>
        /// "solo UNIT ID": the console solos channel ID ((unit-1)*2 + channel-1, +128 allowed),
        /// which the unit reports in its meter replies as a Helix unit does.
        /// </summary>
        public void Solo(string[] words)
        {
            byte unit, id;
            if (words.Length < 3 || !byte.TryParse(words[1], out unit) || !byte.TryParse(words[2], out id))
            {
                Console.WriteLine("usage: solo UNIT ID");
                return;
            }
            try
            {
                UnitState state = m_Units[unit];
                lock (state)
                    state.SoloChannel = id;
                Console.WriteLine("Unit " + unit + ": solo channel " + id);
            }
            catch (KeyNotFoundException)
            {
                Console.WriteLine("no unit " + unit);
            }
        }
    }
}
