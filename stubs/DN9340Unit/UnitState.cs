// Stand-in for the equaliser unit itself (the hardware): what one simulated unit holds and how
// it answers each request that reaches its address. It keeps a working memory, 32 user memories
// and 32 preset slots; each memory holds the two channels in the layout of the GetChannel reply
// (which the model parses), the two channel texts, the link, the active channel and its name.
// Set messages write into the working memory and Get messages read it back; meters are worked
// out from the working memory and a simulated input level.
using System;
using System.Text;

namespace DN9340Unit
{
    public class UnitState
    {
        public readonly byte Address;
        public byte DeviceType;
        public string Name;

        /// <summary>The auto-solo channel reported in byte 12 of every meter reply.</summary>
        public byte SoloChannel;
        /// <summary>Simulated input level of each channel in dB (meters swing 3 dB around it).</summary>
        public readonly double[] InputLevel = { -12.0, -18.0 };

        public const int ChannelSize = 210;     // GetChannel reply
        public const int TextSize = 26;         // SetChannelText / GetChannelText
        public const int NameSize = 20;         // unit and memory names

        public class Memory
        {
            public byte[][] Channel = { new byte[ChannelSize], new byte[ChannelSize] };
            public byte[][] Text = { new byte[TextSize], new byte[TextSize] };
            public bool Linked;
            public byte ActiveChannel;          // 0 = A, 1 = B
            public string Name = "";

            public Memory Copy()
            {
                Memory copy = (Memory)MemberwiseClone();
                copy.Channel = new byte[][] { (byte[])Channel[0].Clone(), (byte[])Channel[1].Clone() };
                copy.Text = new byte[][] { (byte[])Text[0].Clone(), (byte[])Text[1].Clone() };
                return copy;
            }
        }

        public Memory Working;
        public readonly Memory[] User = new Memory[32];
        public readonly Memory[] Preset = new Memory[32];     // null: erased
        public byte[] FunctionLocks = new byte[11];           // password[8], 0, lock bits, panel lock

        public UnitState(byte address, byte deviceType, string name)
        {
            Address = address;
            DeviceType = deviceType;
            Name = name;
            Working = NewMemory("DEFAULT");
            for (int i = 0; i < 32; i++)
            {
                User[i] = NewMemory("USER " + (i + 1).ToString("00"));
                Preset[i] = NewMemory("PRESET " + (i + 1).ToString("00"));
            }
        }

        /// <summary>Number of preset slots that hold a memory.</summary>
        public int PresetCount
        {
            get
            {
                int count = 0;
                foreach (Memory preset in Preset)
                    if (preset != null)
                        count++;
                return count;
            }
        }

        /// <summary>
        /// The reply data for a request (function code and its data), or null for no reply.
        /// </summary>
        public byte[] Answer(byte functionCode, byte[] payload)
        {
            byte[] p = payload ?? new byte[0];
            switch (functionCode)
            {
                case 127:   // detection: [device type][unit name]
                    byte[] name = Encoding.ASCII.GetBytes(Name);
                    byte[] reply = new byte[1 + name.Length];
                    reply[0] = DeviceType;
                    name.CopyTo(reply, 1);
                    return reply;

                // ---- requests that carry data back
                case 15:    // GetMeters
                    return Meters();
                case 17:    // GetChannelLink
                    return new byte[] { (byte)(Working.Linked ? 1 : 0) };
                case 24:    // GetChannelText [ch]
                    return (byte[])Working.Text[Ch(p, 0)].Clone();
                case 27:    // GetChannel [ch]
                    return (byte[])Working.Channel[Ch(p, 0)].Clone();
                case 112:   // GetMemoryNameMsg
                    return PaddedName(Working.Name);
                case 113:   // GetUnitName
                    return PaddedName(Name);
                case 120:   // MsgNumPresets: [high, low] and six spare bytes
                    int count = PresetCount;
                    return new byte[] { (byte)(count >> 8), (byte)count, 0, 0, 0, 0, 0, 0 };

                // ---- memories
                case 114:   // MsgReadUserMemory [n-1]
                    if (p[0] < 32)
                        Working = User[p[0]].Copy();
                    return Ack();
                case 115:   // MsgReadPresetMemory [n-1]
                    if (p[0] < 32 && Preset[p[0]] != null)
                        Working = Preset[p[0]].Copy();
                    return Ack();
                case 242:   // MsgWriteUserMemory [n-1]
                    if (p[0] < 32)
                        User[p[0]] = Working.Copy();
                    return Ack();
                case 243:   // MsgWritePresetMemory [n-1]
                    if (p[0] < 32)
                        Preset[p[0]] = Working.Copy();
                    return Ack();
                case 244:   // MsgEraseFlash [sector]: each sector holds 16 presets
                    for (int i = 16 * p[0]; i < 16 * p[0] + 16 && i < 32; i++)
                        Preset[i] = null;
                    return Ack();

                // ---- unit-wide settings
                case 240:   // SetMemoryName, 20 bytes
                    Working.Name = Text(p, 0, NameSize);
                    return Ack();
                case 241:   // SetUnitName, 20 bytes
                    Name = Text(p, 0, NameSize);
                    return Ack();
                case 140:   // MsgSetFunctionLocks
                    FunctionLocks = (byte[])p.Clone();
                    return Ack();
                case 145:   // SetChannelLink [active channel, linked]
                    Working.ActiveChannel = (byte)Math.Min((int)p[0], 1);
                    Working.Linked = p[1] != 0;
                    if (Working.Linked)
                        Follow(Working.ActiveChannel);     // the active channel is copied over
                    return Ack();
                case 151:   // SetActiveChannel [ch]
                case 157:   // SetRapideActiveChannel [ch, 1]
                    Working.ActiveChannel = (byte)Math.Min((int)p[0], 1);
                    return Ack();
                case 156:   // SetConsoleSelection [type]
                case 185:   // SetGlobalMode [on]
                    return Ack();

                // ---- whole channel and channel text
                case 155:   // SetChannel: [ch] and the channel; its frame keeps a spare byte
                            // (10) between markers 4 and 5 that the GetChannel reply does not
                    {
                        byte[] c = Working.Channel[Ch(p, 0)];
                        Array.Copy(p, 1, c, 0, 9);             // gain, delay, markers 0-4
                        Array.Copy(p, 11, c, 9, 3);            // markers 5-7
                        c[12] = 0;
                        Array.Copy(p, 14, c, 13, ChannelSize - 13);
                        Follow(Ch(p, 0));
                    }
                    return Ack();
                case 152:   // SetChannelText, 26 bytes, [0] = ch (2: deactivate)
                    if (p[0] < 2)
                        Working.Text[p[0]] = Fit(p, TextSize);
                    return Ack();

                // ---- channel settings: [ch, value...]
                case 160: return Set(p, 0, 2);         // SetChannelGain [ch, hi, lo], 0 = mute
                case 161: return Set(p, 2, 2);         // SetChannelDelay [ch, hi, lo]
                case 146: return Set(p, 207, 1);       // SetChannelBypass
                case 148: return Set(p, 204, 1);       // SetParametricBypass
                case 149: return Set(p, 205, 1);       // SetDynamicBypass
                case 150: return Set(p, 206, 1);       // SetFilterBypass
                case 226: return Set(p, 203, 1);       // SetFilterDisplay
                case 198: return Set(p, 149, 1);       // SetParametricDisplay
                case 216: return Set(p, 177, 1);       // SetDynamicDisplay
                case 197: return Set(p, 148, 1);       // SetParametricType
                case 215: return Set(p, 176, 1);       // SetDynamicType
                case 199: return Set(p, 150, 1);       // MsgAddParametric [ch, new count]
                case 200:   // MsgRemoveParametric [ch, band]: later bands move down one
                    {
                        byte[] c = Working.Channel[Ch(p, 0)];
                        int used = c[150];
                        if (used > 0)
                        {
                            for (int b = p[1]; b < used - 1; b++)
                                Array.Copy(c, 100 + 4 * (b + 1), c, 100 + 4 * b, 4);
                            SetDefaultParametric(c, used - 1);
                            c[150] = (byte)(used - 1);
                        }
                        Follow(Ch(p, 0));
                    }
                    return Ack();
                case 224:   // SetAllFilters [ch, filter bypass, count, 4 x {type, bypass, f1-f4}]
                    {
                        byte[] c = Working.Channel[Ch(p, 0)];
                        c[206] = p[1];
                        c[202] = p[2];
                        Array.Copy(p, 3, c, 178, 24);
                        Follow(Ch(p, 0));
                    }
                    return Ack();

                // ---- parametric band: [ch, band, value]
                case 193: return SetBand(p, 103, 4);   // SetParametricInOut
                case 194: return SetBand(p, 100, 4);   // SetParametricFrequency
                case 195: return SetBand(p, 101, 4);   // SetParametricLevel
                case 196: return SetBand(p, 102, 4);   // SetParametricQ

                // ---- dynamic band: [ch, band, values...]
                case 209: return SetBand(p, 162, 12);  // SetDynamicInOut (1 = bypassed)
                case 210: return SetBand(p, 156, 12);  // SetDynamicFreq
                case 211:   // SetDynamicLevel [ch, band, lo, hi]
                    return SetBand(p, 157, 12, 2);
                case 212:   // SetDynamicThreshold [ch, band, loH, loL, hiH, hiL]
                    return SetBand(p, 152, 12, 4);
                case 213: return SetBand(p, 159, 12);  // SetDynamicQ
                case 214:   // SetDynamicAttackRelease [ch, band, attack, release]
                    {
                        byte[] c = Working.Channel[Ch(p, 0)];
                        c[161 + 12 * p[1]] = p[2];
                        c[160 + 12 * p[1]] = p[3];
                        Follow(Ch(p, 0));
                    }
                    return Ack();

                // ---- graphic
                case 178: return SetBand(p, 33, 1);    // SetGraphicLevel [ch, band, level]
                case 177: return SetBand(p, 64, 1);    // SetGraphicInOut [ch, band, 1 = out]
                case 179: return Set(p, 95, 2);        // SetGraphicTypeAndEQ [ch, type, Q]
                case 180: return Set(p, 97, 1);        // SetGraphicDisplay
                case 181: return Set(p, 98, 1);        // SetAutoGainInOut
                case 182: return Set(p, 208, 1);       // SetAutoGainLevel
                case 183: return Set(p, 99, 1);        // SetAutoEQInOut
                case 147: return Set(p, 32, 1);        // SetGraphicBypass
                case 184: return Set(p, 33, 62);       // SetAllGraphic [ch, 31 levels, 31 out flags]
                case 176:   // SetGraphicChannel [ch, bypass, 31 levels, 31 out flags, type, Q,
                            // display, AG, AEQ, AG level]
                    {
                        byte[] c = Working.Channel[Ch(p, 0)];
                        Array.Copy(p, 1, c, 32, 68);
                        c[208] = p[69];
                        Follow(Ch(p, 0));
                    }
                    return Ack();
            }
            return null;
        }

        /// <summary>
        /// Meter reply: per channel input level, input clip, output level, output clip and the two
        /// dynamic bands' activity, then the auto-solo channel.
        /// </summary>
        byte[] Meters()
        {
            byte[] m = new byte[13];
            double swing = 3.0 * Math.Sin(Environment.TickCount / 1000.0);
            for (int ch = 0; ch < 2; ch++)
            {
                byte[] c = Working.Channel[ch];
                double input = InputLevel[ch] + swing;
                int gain = (c[0] << 8) | c[1];
                bool silent = gain == 0 || c[207] != 0;
                double output = silent ? -100.0 : input + (gain - 401) / 10.0;
                m[6 * ch + 0] = MeterByte(input);
                m[6 * ch + 1] = (byte)(input >= 0.0 ? 1 : 0);
                m[6 * ch + 2] = MeterByte(output);
                m[6 * ch + 3] = (byte)(output >= 0.0 ? 1 : 0);
                for (int band = 0; band < 2; band++)
                {
                    int o = 152 + 12 * band;
                    double loThreshold = (((c[o] << 8) | c[o + 1]) / 10.0) - 20.0;
                    double hiThreshold = (((c[o + 2] << 8) | c[o + 3]) / 10.0) - 20.0;
                    double activity = 0.0;
                    if (c[205] == 0 && c[o + 10] == 0 && hiThreshold > loThreshold)
                        activity = Math.Max(0.0, Math.Min(1.0, (input - loThreshold) / (hiThreshold - loThreshold)));
                    m[6 * ch + 4 + band] = (byte)Math.Round(activity * 0x0B);
                }
            }
            m[12] = SoloChannel;
            return m;
        }

        static readonly double[] s_MeterSteps = { 0, -3, -6, -9, -12, -15, -18, -21, -24, -27, -40 };
        static readonly byte[] s_MeterCodes = { 0x00, 0xFE, 0xFA, 0xF4, 0xEE, 0xE8, 0xE2, 0xDC, 0xD6, 0xD0, 0xB0 };

        /// <summary>The meter code of the highest step at or below the level.</summary>
        static byte MeterByte(double level)
        {
            for (int i = 0; i < s_MeterSteps.Length; i++)
                if (level >= s_MeterSteps[i])
                    return s_MeterCodes[i];
            return s_MeterCodes[s_MeterCodes.Length - 1];
        }

        static byte[] Ack()
        {
            return new byte[0];
        }

        static int Ch(byte[] p, int index)
        {
            return p.Length > index && p[index] == 1 ? 1 : 0;
        }

        /// <summary>Channel setting: the bytes after [ch] go to the channel at offset.</summary>
        byte[] Set(byte[] p, int offset, int length)
        {
            int ch = Ch(p, 0);
            Array.Copy(p, 1, Working.Channel[ch], offset, length);
            Follow(ch);
            return Ack();
        }

        /// <summary>Band setting: the bytes after [ch, band] go to band's block at offset.</summary>
        byte[] SetBand(byte[] p, int offset, int stride, int length = 1)
        {
            int ch = Ch(p, 0);
            Array.Copy(p, 2, Working.Channel[ch], offset + stride * p[1], length);
            Follow(ch);
            return Ack();
        }

        /// <summary>Linked channels are one stereo channel: the other channel follows.</summary>
        void Follow(int ch)
        {
            if (Working.Linked)
                Working.Channel[1 - ch] = (byte[])Working.Channel[ch].Clone();
        }

        static byte[] Fit(byte[] p, int size)
        {
            byte[] b = new byte[size];
            Array.Copy(p, b, Math.Min(p.Length, size));
            return b;
        }

        static string Text(byte[] p, int offset, int length)
        {
            return Encoding.ASCII.GetString(p, offset, Math.Min(length, p.Length - offset)).TrimEnd(' ', '\0');
        }

        static byte[] PaddedName(string name)
        {
            byte[] b = Encoding.ASCII.GetBytes(name.PadRight(NameSize));
            return Fit(b, NameSize);
        }

        /// <summary>A memory with both channels at the unit's defaults, under this name.</summary>
        Memory NewMemory(string name)
        {
            Memory memory = new Memory();
            memory.Name = name;
            for (int ch = 0; ch < 2; ch++)
            {
                byte[] c = memory.Channel[ch];
                c[0] = 401 >> 8; c[1] = 401 & 0xFF;            // gain 0 dB
                for (int i = 4; i < 12; i++)
                    c[i] = 119;                                 // markers at 1 kHz
                for (int i = 0; i < 31; i++)
                    c[33 + i] = 120;                            // graphic flat
                c[95] = 3;                                      // DN360 graphic
                c[96] = 74;                                     // Q 7.8
                for (int b = 0; b < 12; b++)
                    SetDefaultParametric(c, b);
                for (int b = 0; b < 2; b++)
                {
                    int o = 152 + 12 * b;
                    c[o + 2] = 410 >> 8; c[o + 3] = 410 & 0xFF; // thresholds -20 and 21 dB
                    c[o + 4] = 119;                             // 1 kHz
                    c[o + 5] = 120; c[o + 6] = 120;             // levels 0 dB
                    c[o + 8] = 24;                              // release 250 ms
                }
                c[177] = 1;                                     // dynamic display: active
                for (int f = 0; f < 4; f++)
                    c[178 + 6 * f + 3] = 80;                    // notch filters
                c[203] = 2;                                     // filter display: individual
                c[208] = 120;                                   // auto gain 0 dB
                memory.Text[ch] = ChannelText(ch, "default", "DEF");
            }
            return memory;
        }

        static void SetDefaultParametric(byte[] c, int band)
        {
            c[100 + 4 * band] = 119;    // 1 kHz
            c[101 + 4 * band] = 120;    // 0 dB
            c[102 + 4 * band] = 74;     // Q 7.8
            c[103 + 4 * band] = 0;
        }

        /// <summary>Channel text: [ch] "Chan NNA:" long name (10-20), 0, short name (22-24), 0.</summary>
        byte[] ChannelText(int ch, string longName, string shortName)
        {
            byte[] t = new byte[TextSize];
            t[0] = (byte)ch;
            string prefix = "Chan " + Address.ToString().PadLeft(2) + (ch == 0 ? "A:" : "B:");
            Encoding.ASCII.GetBytes(prefix + longName.PadRight(11).Substring(0, 11), 0, 20, t, 1);
            Encoding.ASCII.GetBytes(shortName.PadRight(3).Substring(0, 3), 0, 3, t, 22);
            return t;
        }
    }
}
