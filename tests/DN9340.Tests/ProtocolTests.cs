/*
 * Exercises the DN9340 comms protocol over TCP loopback, against either the simulated UnitServer
 * or Peer, a scripted listener that records every decoded request and answers with whatever its
 * Reply delegate builds. Client stands in for a unit's messaging object: it records replies and
 * errors and sets Done on each. Connect registers a protocol for a socket with the shared
 * CPelneVioManager, opens it and waits for the port to open. Every test unregisters its socket and
 * disposes the manager in finally. The tests cover detection, frame sync and CRC checks, retries,
 * queue replacement and per-port sharing in the manager.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DN9340Unit;
using EthernetCommsAddIn;
using KTMidas;
using KTMidas.Comms;
using PelneVio;
using Xunit;

namespace DN9340.Tests
{
    public class ProtocolTests
    {
        // A unit's messaging object as the protocol sees it.
        private sealed class Client : CKT_MessagingObjectBase
        {
            public readonly List<string> Replies = new List<string>();
            public readonly List<short> Errors = new List<short>();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public Client()
            {
                // Callbacks can arrive on another thread, hence the locks; a reply is recorded as
                // address/function/hex data, for example "4/15/07-08".
                m_MessageReceived = (addr, func, data) => { lock (Replies) Replies.Add(addr + "/" + func + "/" + BitConverter.ToString(data)); Done.Set(); };
                // An error keeps only the function code of the failed request.
                m_MessageError = func => { lock (Errors) Errors.Add(func); Done.Set(); };
            }
        }

        // A unit that the test scripts: it records each request and writes back what Reply gives.
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, read back through Port.
            /// </summary>
            private readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly UnitLink m_Link = new UnitLink();
            public readonly List<StackHeaderBlock> Requests = new List<StackHeaderBlock>();
            public readonly AutoResetEvent Received = new AutoResetEvent(false);
            /// <summary>
            /// The default answers nothing, so every request goes unanswered.
            /// </summary>
            public Func<StackHeaderBlock, byte[]> Reply = r => null;
            /// <summary>
            /// When positive, only the reply to the first request is held back this long, keeping
            /// it in flight while the test queues more.
            /// </summary>
            public int DelayFirstMs;

            public Peer()
            {
                m_Listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

            public byte[] Frame(StackHeaderBlock request, byte[] data)
            {
                // The reply frame takes its function code and unit address from the request it
                // answers.
                return m_Link.Frame((byte)request.wFunctionCode, 0xFF, 0xFF, data, 0, (byte)request.wDestAddress, 0);
            }

            /// <summary>
            /// Serves one connection; each read may hold several frames, which Unpack takes out one
            /// by one, advancing pos until it returns null.
            /// </summary>
            private void Serve()
            {
                try
                {
                    using (TcpClient client = m_Listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        byte[] buffer = new byte[4096];
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            int pos = 0;
                            StackHeaderBlock request;
                            while ((request = m_Link.Unpack(buffer, ref pos, count)) != null)
                            {
                                int n;
                                // The count is taken under the same lock as the add, so only the
                                // first request is delayed.
                                lock (Requests) { Requests.Add(request); n = Requests.Count; }
                                // Signalled before any delay, so a test can act while the first
                                // reply is still held.
                                Received.Set();
                                if (n == 1 && DelayFirstMs > 0)
                                    Thread.Sleep(DelayFirstMs);
                                byte[] reply = Reply(request);
                                if (reply != null)
                                    stream.Write(reply, 0, reply.Length);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            /// <summary>
            /// Stopping the listener makes a pending AcceptTcpClient throw, which Serve swallows.
            /// </summary>
            public void Dispose() { m_Listener.Stop(); }
        }

        private static CPelneVio Connect(CPelneVioManager manager, CKT_Socket socket)
        {
            CPelneVio protocol = manager.Register(enProtocolType.DN9340, socket);
            protocol.Open();
            // Polls up to 100 times at 20 ms, about two seconds, for the port to report open.
            for (int i = 0; i < 100 && protocol.PortStatus != enPortStatus.PORT_OPEN; i++)
                Thread.Sleep(20);
            Assert.Equal(enPortStatus.PORT_OPEN, protocol.PortStatus);
            return protocol;
        }

        [Fact]
        public void DetectionAndRepliesComeFromTheAddressedUnitsOnly()
        {
            // Two units answer, at addresses 3 and 5; their second arguments, 2 and 0, are what
            // detection reports after the address.
            UnitServer server = new UnitServer(IPAddress.Loopback, 0,
                new[] { new UnitState(3, 2, "Left EQ"), new UnitState(5, 0, "Right EQ") });
            server.Start();
            CPelneVioManager manager = CPelneVioManager.GetInstance();
            CKT_Socket socket = TestUnits.Socket(server.Port);
            try
            {
                CPelneVio protocol = Connect(manager, socket);
                List<string> detected = new List<string>();
                // Detection data holds one byte followed by the unit name in ASCII, read from
                // index 1.
                protocol.OnDetectReceived += (addr, func, data) =>
                    detected.Add(addr + ":" + data[0] + ":" + System.Text.Encoding.ASCII.GetString(data, 1, data.Length - 1));
                Client unit3 = new Client();
                // Only address 3 has a messaging object, so only its reply also reaches a
                // callback.
                protocol.RegisterMessageCallBack(3, unit3);

                // Addresses 1 to 6 are asked in turn; 1, 2, 4 and 6 have no unit and must produce
                // no detection.
                for (short address = 1; address <= 6; address++)
                    Assert.True(protocol.Send(127, -1, -1, 25, address, 255, 100, true, false));
                // A fixed wait for the answering units' replies and for the silent addresses to
                // run out.
                Thread.Sleep(1200);

                Assert.Equal(new[] { "3:2:Left EQ", "5:0:Right EQ" }, detected);
                // Unit 3's callback gets the same bytes that detection reported: 2, then the name.
                Assert.Equal(new[] { "3/127/02-4C-65-66-74-20-45-51" }, unit3.Replies);
            }
            finally
            {
                manager.UnRegister(socket);
                manager.Dispose();
                server.Stop();
            }
        }

        // A reply is taken only with a good CRC, and is found after leading garbage, even a
        // false sync pattern.
        [Theory]
        [InlineData("corrupt", false)]
        [InlineData("garbage", true)]
        public void ReplyIsFoundByItsSyncPatternAndChecked(string mode, bool taken)
        {
            using (Peer peer = new Peer())
            {
                peer.Reply = r =>
                {
                    // The reply carries two data bytes, so a taken reply is recognisable as 07-08.
                    byte[] frame = peer.Frame(r, new byte[] { 7, 8 });
                    if (mode == "corrupt")
                    {
                        // Flipping one bit after framing breaks the CRC, so the reply must be
                        // refused.
                        frame[10] ^= 0x01;
                        return frame;
                    }
                    // Bytes ahead of the real frame, which the reader must skip to find the frame
                    // behind them.
                    byte[] noise = { 1, 0xA5, 0x5A, 4, 0, 3, 3, 0, 0, 2, 9, 9, 9, 9 };
                    byte[] all = new byte[noise.Length + frame.Length];
                    noise.CopyTo(all, 0);
                    frame.CopyTo(all, noise.Length);
                    return all;
                };
                CPelneVioManager manager = CPelneVioManager.GetInstance();
                CKT_Socket socket = TestUnits.Socket(peer.Port);
                try
                {
                    CPelneVio protocol = Connect(manager, socket);
                    Client unit = new Client();
                    protocol.RegisterMessageCallBack(4, unit);
                    protocol.Send(15, -1, -1, 14, 4, 0, 200, false, false);
                    // Done fires on the first reply or error.
                    Assert.True(unit.Done.WaitOne(2000));
                    // The extra wait lets a second callback arrive, so a refused frame that was
                    // also passed on as a reply would show.
                    Thread.Sleep(100);
                    Assert.Equal(taken ? new[] { "4/15/07-08" } : new string[0], unit.Replies);
                    // A refused reply leaves the request unanswered, and it ends as an error for
                    // function 15.
                    Assert.Equal(taken ? new short[0] : new short[] { 15 }, unit.Errors);
                }
                finally
                {
                    manager.UnRegister(socket);
                    manager.Dispose();
                }
            }
        }

        // A request with no reply is sent again up to the retry count (3), then reported.
        [Theory]
        [InlineData(true, 4)]
        [InlineData(false, 1)]
        public void UnansweredRequestIsRetriedThenReportedAsFailed(bool retry, int sends)
        {
            using (Peer peer = new Peer())
            {
                CPelneVioManager manager = CPelneVioManager.GetInstance();
                CKT_Socket socket = TestUnits.Socket(peer.Port);
                try
                {
                    CPelneVio protocol = Connect(manager, socket);
                    Client unit = new Client();
                    protocol.RegisterMessageCallBack(9, unit);
                    // The last argument is the retry flag; the peer never answers because Reply
                    // keeps its default.
                    protocol.Send(113, -1, -1, 32, 9, 0, 100, false, retry);
                    Assert.True(unit.Done.WaitOne(3000));
                    Assert.Equal(new short[] { 113 }, unit.Errors);
                    // With retry on, one send plus three retries makes four; with it off, a single
                    // send.
                    Assert.Equal(sends, peer.Requests.Count);
                }
                finally
                {
                    manager.UnRegister(socket);
                    manager.Dispose();
                }
            }
        }

        // While the head is in flight, a newer unsent duplicate (same unit, code, channel) takes
        // the older one's place; one that waits for its ack is not replaced.
        [Fact]
        public void QueuedDuplicateIsReplacedInPlace()
        {
            using (Peer peer = new Peer())
            {
                // Holds the first reply 300 ms, so function 15 stays in flight while the next five
                // requests queue behind it.
                peer.DelayFirstMs = 300;
                // Every request is answered with an empty data frame, so the queue drains.
                peer.Reply = r => peer.Frame(r, null);
                CPelneVioManager manager = CPelneVioManager.GetInstance();
                CKT_Socket socket = TestUnits.Socket(peer.Port);
                try
                {
                    CPelneVio protocol = Connect(manager, socket);
                    protocol.Send(15, -1, -1, 12, 1, 0, 1000, false, false);
                    // Waits until function 15 has been sent, so it is the head and cannot be
                    // replaced.
                    Assert.True(peer.Received.WaitOne(1000));
                    protocol.Send(160, 0, -1, 12, new byte[] { 0, 0, 1 }, 1, 3, 0, 500, false, false);
                    protocol.Send(160, 1, -1, 12, new byte[] { 1, 0, 2 }, 1, 3, 0, 500, false, false);
                    // Same unit, code 160 and channel 0 as the first queued 160, so its data 3
                    // takes that entry's place, ahead of channel 1.
                    protocol.Send(160, 0, -1, 12, new byte[] { 0, 0, 3 }, 1, 3, 0, 500, false, false);
                    // These two set the flag that the 160 sends leave false, so the second 161 is
                    // queued after the first rather than replacing it.
                    protocol.Send(161, 0, -1, 12, new byte[] { 0, 0, 4 }, 1, 3, 0, 500, true, false);
                    protocol.Send(161, 0, -1, 12, new byte[] { 0, 0, 5 }, 1, 3, 0, 500, true, false);
                    // A fixed wait for the held reply and the remaining sends to complete.
                    Thread.Sleep(800);

                    List<string> sent = new List<string>();
                    lock (peer.Requests)
                        foreach (StackHeaderBlock r in peer.Requests)
                            sent.Add(r.wFunctionCode + ":" + BitConverter.ToString(r.pData));
                    // Expected order: the head, the replaced channel-0 entry in its original
                    // place, channel 1, then both 161 requests.
                    Assert.Equal(new[] { "15:", "160:00-00-03", "160:01-00-02", "161:00-00-04", "161:00-00-05" }, sent);
                }
                finally
                {
                    manager.UnRegister(socket);
                    manager.Dispose();
                }
            }
        }

        [Fact]
        public void ManagerSharesOneProtocolPerPortUntilTheLastUnRegister()
        {
            CPelneVioManager manager = CPelneVioManager.GetInstance();
            // Three separate sockets with the same port number are three ports to the manager;
            // none is opened here.
            CKT_Socket port = TestUnits.Socket(1), other = TestUnits.Socket(1), rapide = TestUnits.Socket(1);
            try
            {
                CPelneVio first = manager.Register(enProtocolType.MIDI, port);
                // Registering the same socket again returns the same protocol and counts one more
                // registration.
                Assert.Same(first, manager.Register(enProtocolType.MIDI, port));
                Assert.NotSame(first, manager.Register(enProtocolType.MIDI, other));
                // The Rapide protocol type gets a multi-master protocol object.
                Assert.IsType<CKT_MultiMasterProtocol>(manager.Register(enProtocolType.ptMMRapide, rapide));

                Assert.True(manager.UnRegister(port));
                // After one of two unregisters, the protocol still accepts requests.
                Assert.True(first.Send(15, -1, -1, 25, 1, 0, 100, false, false));
                Assert.True(manager.UnRegister(port));
                // The last unregister releases the protocol: Send now refuses, and a further
                // unregister finds nothing.
                Assert.False(first.Send(15, -1, -1, 25, 1, 0, 100, false, false));
                Assert.False(manager.UnRegister(port));
            }
            finally
            {
                manager.UnRegister(other);
                manager.UnRegister(rapide);
                manager.Dispose();
            }
        }
    }
}
