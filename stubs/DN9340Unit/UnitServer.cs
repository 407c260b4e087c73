// Stand-in for the units on the network (the hardware's Ethernet side): a TCP server that takes
// several connections at once, reads request frames and gives each to the unit it is addressed
// to; the unit's answer goes back framed as the reply, from that unit to the computer (0).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DN9340Unit
{
    public class UnitServer
    {
        readonly TcpListener m_Listener;
        readonly Dictionary<byte, UnitState> m_Units = new Dictionary<byte, UnitState>();
        readonly List<TcpClient> m_Clients = new List<TcpClient>();
        readonly UnitLink m_Link = new UnitLink();
        volatile bool m_Stopped;

        public UnitServer(IPAddress address, int port, IEnumerable<UnitState> units)
        {
            m_Listener = new TcpListener(address, port);
            foreach (UnitState unit in units)
                m_Units[unit.Address] = unit;
        }

        public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

        public UnitState this[byte address] { get { return m_Units[address]; } }

        public void Start()
        {
            m_Listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        public void Stop()
        {
            m_Stopped = true;
            m_Listener.Stop();
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                    client.Close();
                m_Clients.Clear();
            }
        }

        void AcceptLoop()
        {
            while (!m_Stopped)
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
                Thread serve = new Thread(() => Serve(client));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                m_Link.Serve(client.GetStream(), Answer, () => !m_Stopped);
            }
            finally
            {
                lock (m_Clients)
                    m_Clients.Remove(client);
                client.Close();
            }
        }

        byte[] Answer(PelneVio.StackHeaderBlock request)
        {
            UnitState unit;
            if (!m_Units.TryGetValue((byte)request.wDestAddress, out unit))
                return null;
            byte[] data;
            lock (unit)
                data = unit.Answer((byte)request.wFunctionCode, request.pData);
            if (data == null)
                return null;
            return m_Link.Frame((byte)request.wFunctionCode, (byte)request.wChannelID, (byte)request.wItemIndex,
                data, unit.DeviceType, unit.Address, 0);
        }
    }
}
