// Stand-in for the Rapide remote (address 33) and its Ethernet link: a TCP server that the
// Rapide's multi-master link connects to. It answers each frame from the computer as the remote
// does (from address 33 to the frame's destination, the same function code, the reply length the
// model expects) and logs what it is sent. On a command it sends the computer a channel change
// (SetRapideActiveChannel) or a band change (the GetGraphicChannel block of a unit channel, made
// from that unit's graphic with one band moved). It reads the units but never changes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DN9340Unit
{
    public class RapideRemote
    {
        public const byte Address = 33;
        const byte SetRapideActiveChannel = 157;
        const byte GetRapideState = 31;
        const byte GetGraphicChannel = 48;
        const byte SetGraphicLevel = 178;
        const int BlockSize = 69;       // GetGraphicChannel reply, 81 bytes less the 12 of the frame

        readonly TcpListener m_Listener;
        readonly UnitServer m_Units;
        readonly UnitLink m_Link = new UnitLink();
        readonly List<NetworkStream> m_Streams = new List<NetworkStream>();
        byte m_Channel;                 // the channel the remote has selected, 0 (A) or 1 (B)

        public RapideRemote(IPAddress address, int port, UnitServer units)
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
                Thread serve = new Thread(() => Serve(client));
                serve.IsBackground = true;
                serve.Start();
            }
        }

        void Serve(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            lock (m_Streams)
                m_Streams.Add(stream);
            Console.WriteLine("Rapide: link connected");
            try
            {
                m_Link.Serve(stream, request => Frame((byte)request.wFunctionCode, (byte)request.wChannelID,
                    (byte)request.wItemIndex, Answer(request), (byte)request.wDestAddress), () => true);
            }
            finally
            {
                lock (m_Streams)
                    m_Streams.Remove(stream);
                client.Close();
            }
        }

        byte[] Frame(byte functionCode, byte channel, byte item, byte[] data, byte dest)
        {
            lock (m_Link)
                return m_Link.Frame(functionCode, channel, item, data, 0, Address, dest);
        }

        /// <summary>
        /// The reply data: the band block for a GEQ request, the selected channel for the state
        /// poll, an empty acknowledgement otherwise.
        /// </summary>
        byte[] Answer(PelneVio.StackHeaderBlock request)
        {
            byte[] p = request.pData ?? new byte[0];
            if (request.wFunctionCode == SetGraphicLevel && p.Length >= 3)
                Console.WriteLine("Rapide: unit " + request.wDestAddress + " channel " + (p[0] == 0 ? "A" : "B")
                    + " band " + (p[1] + 1) + " level " + (p[2] / 10.0 - 12.0).ToString("+0.0;-0.0;0.0") + " dB");
            else if (request.wDestAddress != Address)
                Console.WriteLine("Rapide: unit " + request.wDestAddress + " function " + request.wFunctionCode
                    + " [" + BitConverter.ToString(p) + "]");
            if (request.wFunctionCode == GetGraphicChannel && p.Length >= 1)
                return Block((byte)request.wDestAddress, p[0]);
            if (request.wFunctionCode == SetRapideActiveChannel && p.Length >= 1)
                m_Channel = p[0];
            if (request.wFunctionCode == GetRapideState)
                return new byte[] { m_Channel };
            return new byte[0];
        }

        /// <summary>
        /// The remote's block of a unit channel: [0] channel, [1..31] levels, [41..51] long name,
        /// [53..55] short name, [57] type, [58] Q, [59] auto gain, [60] auto EQ.
        /// </summary>
        byte[] Block(byte unitAddress, byte ch)
        {
            byte[] block = new byte[BlockSize];
            UnitState unit = m_Units[unitAddress];
            lock (unit)
            {
                byte[] c = unit.Working.Channel[ch == 1 ? 1 : 0];
                byte[] text = unit.Working.Text[ch == 1 ? 1 : 0];
                block[0] = ch;
                Array.Copy(c, 33, block, 1, 31);
                Array.Copy(text, 10, block, 41, 11);
                Array.Copy(text, 22, block, 53, 3);
                block[57] = c[95];
                block[58] = c[96];
                block[59] = c[98];
                block[60] = c[99];
            }
            return block;
        }

        /// <summary>Sends an unsolicited frame from the remote to the computer.</summary>
        int Send(byte functionCode, byte ch, byte[] data, byte unitAddress)
        {
            byte[] frame = Frame(functionCode, ch, 0xFF, data, unitAddress);
            int sent = 0;
            lock (m_Streams)
            {
                foreach (NetworkStream stream in m_Streams)
                {
                    try
                    {
                        lock (stream)
                            stream.Write(frame, 0, frame.Length);
                        sent++;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return sent;
        }

        /// <summary>
        /// "rapide channel UNIT A|B" selects a channel; "rapide band UNIT A|B BAND DB" moves one
        /// graphic band (1..31) of that channel to DB (-12..12).
        /// </summary>
        public void Command(string[] words)
        {
            byte unit, band = 0;
            double level = 0.0;
            bool ok = words.Length >= 4 && byte.TryParse(words[2], out unit) && (words[3] == "A" || words[3] == "B");
            if (ok && words[1] == "band")
                ok = words.Length >= 6 && byte.TryParse(words[4], out band) && band >= 1 && band <= 31
                    && double.TryParse(words[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out level)
                    && level >= -12.0 && level <= 12.0;
            else
                ok = ok && words[1] == "channel";
            if (!ok)
            {
                Console.WriteLine("usage: rapide channel UNIT A|B | rapide band UNIT A|B BAND DB");
                return;
            }
            unit = byte.Parse(words[2]);
            byte ch = (byte)(words[3] == "A" ? 0 : 1);
            int sent;
            if (words[1] == "channel")
            {
                m_Channel = ch;
                sent = Send(SetRapideActiveChannel, ch, new byte[] { ch, 1 }, unit);
            }
            else
            {
                byte[] block;
                try
                {
                    block = Block(unit, ch);
                }
                catch (KeyNotFoundException)
                {
                    Console.WriteLine("Rapide: no unit " + unit);
                    return;
                }
                block[band] = (byte)Math.Round((level + 12.0) * 10.0);
                sent = Send(GetGraphicChannel, ch, block, unit);
            }
            Console.WriteLine("Rapide: sent " + words[1] + " for unit " + unit + " channel " + words[3] + " on " + sent + " link(s)");
        }

        /// <summary>
        /// Reads commands ("sts ...", "rapide ...") from the input on a background thread.
        /// </summary>
        public static void ReadCommands(TextReader input, StsConsole sts, RapideRemote rapide)
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    if (words[0] == "sts")
                        sts.Command(words);
                    else if (words[0] == "rapide")
                        rapide.Command(words);
                    else if (words[0] == "solo")
                        sts.Solo(words);
                    else
                        Console.WriteLine("commands: sts B0 B1 [bad] | rapide channel UNIT A|B | rapide band UNIT A|B BAND DB | solo UNIT ID");
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }
    }
}
