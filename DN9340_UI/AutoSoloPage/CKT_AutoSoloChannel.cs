/*
 * Holds the auto-solo settings for one channel: its address, its A or B side, its names, the
 * chosen solo source and value, and the byte codes built from them. The caller picks a source with
 * UpdateSoloSource and then a value with UpdateValue. Both look up per-console tables in
 * CKT_AutoSolo_Common, indexed by the current console type. From these they derive a packed unit
 * code, a source byte, a value byte and a console code array. Setting ConsoleType maps the stored
 * source and value onto the new console's tables. AutoSoloData packs everything into a fixed
 * 28-byte record, and WriteXML and ReadXML store and restore the state as one "AS" element.
 */
using System;
using System.Xml;
using KTMidas;

namespace DN9340_UI.AutoSoloPage
{
    public class CKT_AutoSoloChannel : IKT_XMLPersist
    {
        #region constructor
        /// <summary>
        /// Written as the "Ver" attribute. ReadXML rejects a file whose version is higher than
        /// this.
        /// </summary>
        private const int m_ClassVersion = 1;

        /// <summary>
        /// Contructor
        /// </summary>
        public CKT_AutoSoloChannel(short Address, short Channel)
        {
            m_Address = Address;
            m_Channel = Channel;
            // Three bytes, filled in by CKT_AutoSolo_Common.GenerateSendArray whenever the source
            // or value changes.
            m_ConsoleCode = new byte[3];
        }
        #endregion
        /// <summary>
        /// Together these give the channel label: the address number and a side, where m_Channel 1
        /// is side A and any other value is side B.
        /// </summary>
        private short m_Address;
        private short m_Channel;

        /// <summary>
        /// Accessor for Address.
        /// Used to populate Met:Enc:Addr
        /// </summary>
        public string Address
        {
            get
            {
                string temp = "";

                // Addresses below 10 get a leading space so the label keeps a width of three.
                // Address 5 on channel 1 gives " 5A", and address 12 on channel 2 gives "12B".
                if (10 > m_Address) { temp = " "; }

                temp += m_Address.ToString() + Channel;

                return temp;

            }
        }

        /// <summary>
        /// Accessor of channel
        /// Used to populate the Met:Enc:Addr
        /// </summary>
        public string Channel
        {
            get
            {
                string temp = "A";

                if (m_Channel != 1) { temp = "B"; }

                return temp;

            }
        }

        private byte[] m_ConsoleCode;

        /// <summary>
        /// Console type flags
        /// </summary>

        private CKT_AUTOSOLOCONSOLETYPES m_LastConsoleType = CKT_AUTOSOLOCONSOLETYPES.ID_H1000;
        private CKT_AUTOSOLOCONSOLETYPES m_CurrentConsoleType = CKT_AUTOSOLOCONSOLETYPES.ID_H1000;

        /// <summary>
        /// Private Attributes
        /// </summary>

        private int m_iCurrentSoloSource = 0;
        /// <summary>
        /// The high byte of the packed unit code. m_iCurrentSoloSource holds the source number from
        /// the console's table, while m_SoloSource holds the list index into that table. Index -1
        /// means no source is chosen.
        /// </summary>
        private byte m_byCurrentSoloSoure = 0;
        private string[] m_SoloSourceText = CKT_AutoSolo_Common.H1000SoloSourceStrings;

        private string m_LongName = "";
        private string m_ShortName = "";
        private int m_SoloSource = 0;
        private string m_Value = "";
        private int m_iValue = -1;
        private byte m_byValue = (byte)0;
        /// <summary>
        /// The packed source and value code: the high byte is the source byte and the low byte is
        /// the value byte.
        /// </summary>
        private short m_UnitCode = 0;
        private bool m_bValidEntry = true;
        /// <summary>
        /// Set false by UpdateValue while it calls back into UpdateSoloSource, so the source byte
        /// it just took from the unit code is not overwritten from the source table.
        /// </summary>
        private bool m_bUpdateSourceByte = true;
        /// <summary>
        /// True only while ConsoleChanged runs ValidateValueInRange. It makes that method recompute
        /// the value index and codes for the new console.
        /// </summary>
        private bool m_bConsoleChanged = false;

        private string m_sDisplayedSourceString = "None";
        private string m_sDisplayedValueString = "";
        private DN9340NavBar m_NavBar = null;

        /// <summary>
        /// Accessor for the DN9340 NavBar interface
        /// </summary>
        public DN9340NavBar NavBar
        {
            set
            {
                m_NavBar = value;

                if (null != value)
                {
                    // Attaching a nav bar loads the names from its target channel. Detaching it
                    // clears both names.
                    m_LongName = m_NavBar.TargetChannel.LongName;
                    m_ShortName = m_NavBar.TargetChannel.ShortName;
                }
                else
                {
                    m_LongName = "";
                    m_ShortName = "";
                }
            }
        }

        /// <summary>
        /// Address already carries the side, so address 5 on channel 1 named "Vocal" gives "Chan
        /// 5A:Vocal".
        /// </summary>
        public string FullLongName { get { return "Chan " + Address + ":" + m_LongName; } }
        /// <summary>
        /// Accessor for the AutoSolo Data string
        /// </summary>
        public byte[] AutoSoloData
        {
            get
            {
                // Starts as 28 spaces, so unused name positions are padded with blanks.
                byte[] temp = new byte[]{(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' '
                          ,(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ' 
                          ,(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' '
                          ,(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' ',(byte)' '};

                // Each address has two logical channels. Channel 2 maps to 2*address-1 and any
                // other channel to 2*address-2, so address 3 gives 5 for side B and 4 for side A.
                short LogicalChannel = (short)(m_Address * 2);

                if (2 == m_Channel)
                {
                    LogicalChannel -= 1;
                }
                else
                {
                    LogicalChannel -= 2;
                }

                temp[0] = (byte)LogicalChannel;

                // The full long name is written from byte 1 on and cut at byte 21.
                char[] TempLongName = FullLongName.ToCharArray();
                for (int i = 0; i < TempLongName.Length && i < 21; ++i)
                {
                    // Each char is cast to a byte, which keeps only its low 8 bits.
                    temp[i + 1] = (byte)TempLongName[i];
                }

                // The short name is written from byte 22 on and cut at byte 25.
                char[] TempShortName = ShortName.ToCharArray();
                for (int i = 0; i < TempShortName.Length && i < 4; ++i)
                {
                    temp[i + 22] = (byte)TempShortName[i];
                }

                // Bytes 26 and 27 carry the source byte and value byte, the two halves of the unit
                // code.
                temp[26] = m_byCurrentSoloSoure;
                temp[27] = m_byValue;

                return temp;
            }
            set
            {

            }
        }

        public string LongName
        {
            set
            {
                if (value != m_LongName)
                {
                    m_LongName = value;

                    // A change is pushed back to the nav bar's channel, the form's name text boxes
                    // are refreshed, and Deactivate is called on the channel. An unchanged name
                    // does none of this.
                    if (null != m_NavBar)
                    {
                        m_NavBar.TargetChannel.LongName = value;

                        m_NavBar.TargetForm.UpdateChannelNameTextBoxes();

                        m_NavBar.TargetChannel.Deactivate();
                    }
                }
            }
            get
            {
                return m_LongName;
            }
        }

        public string ShortName
        {
            set
            {
                if (value != m_ShortName)
                {
                    m_ShortName = value;

                    if (null != m_NavBar)
                    {
                        m_NavBar.TargetChannel.ShortName = value;

                        m_NavBar.TargetForm.UpdateChannelNameTextBoxes();

                        m_NavBar.TargetChannel.Deactivate();
                    }
                }
            }
            get
            {
                return m_ShortName;
            }
        }

        public string SoloSource
        {
            get { return m_sDisplayedSourceString; }
        }

        public void UpdateSoloSource(int theSoloSource)
        {
            // Any exception from a table lookup ends the update at that point without a message,
            // so fields set before the failing line keep their new values.
            try
            {
                m_SoloSource = theSoloSource;

                // The index -1 means no source. Only m_SoloSource is recorded and everything else
                // is left as it was.
                if (-1 != theSoloSource)
                {
                    m_bValidEntry = true;

                    m_iCurrentSoloSource = ((Int32[])CKT_AutoSolo_Common.SoloSourceNumbers[(int)m_CurrentConsoleType])[theSoloSource];

                    if (true == m_bUpdateSourceByte)
                    {
                        m_byCurrentSoloSoure = ((Byte[])CKT_AutoSolo_Common.ByteSoloSourceNumbers[(int)m_CurrentConsoleType])[theSoloSource];
                        m_UnitCode = (short)((Int32[])CKT_AutoSolo_Common.SoloSourceNumbers[(int)m_CurrentConsoleType])[theSoloSource];
                    }

                    m_SoloSourceText = (string[])CKT_AutoSolo_Common.SoloSourceStrings[(int)m_CurrentConsoleType];

                    m_sDisplayedSourceString = m_SoloSourceText[m_SoloSource];

                    // Sources at index 2 and above take a value, which is checked against the
                    // current console's value list. Indexes 0 and 1 take no value, so the value
                    // text is cleared and the value index is set to -1.
                    if (2 <= m_SoloSource)
                    {
                        if (ValidateValueInRange())
                        {
                            m_bValidEntry = true;
                        }
                        else
                        {
                            m_bValidEntry = false;
                        }
                    }
                    else if (2 > m_SoloSource)
                    {

                        m_sDisplayedValueString = "";
                        m_iValue = -1;
                    }

                    // The source byte decides this step, not the index. Byte 4 forces value byte 1
                    // and builds the console code with arguments 1 and 0. Byte 0 forces value byte
                    // 0 and builds it with 0 and 0. This also runs when called from UpdateValue,
                    // so these two bytes override the value byte taken from the unit code.
                    if (4 == m_byCurrentSoloSoure)
                    {
                        m_byValue = 1;
                        try
                        {
                            CKT_AutoSolo_Common.GenerateSendArray((int)m_CurrentConsoleType, 1, 0, ref m_ConsoleCode);
                        }
                        catch (Exception excep)
                        {
                            System.Windows.Forms.MessageBox.Show(excep.Message, "Error Generating Console Code");
                        }
                    }
                    else if (0 == m_byCurrentSoloSoure)
                    {
                        m_byValue = 0;
                        try
                        {
                            CKT_AutoSolo_Common.GenerateSendArray((int)m_CurrentConsoleType, 0, 0, ref m_ConsoleCode);
                        }
                        catch (Exception excep)
                        {
                            System.Windows.Forms.MessageBox.Show(excep.Message, "Error Generating Console Code");
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public void ValidateSourceAndValue()
        {
            UpdateSoloSource(m_SoloSource);
        }

        /// <summary>
        /// Order matters here. The table's unit code is looked up for the current source and
        /// ListIndex, then the console code is built. The source and value bytes are split from the
        /// unit code before UpdateSoloSource revalidates with the source-byte update turned off. An
        /// out-of-range ListIndex throws out of this method.
        /// </summary>
        public void UpdateValue(int ListIndex, string sValue)
        {
            m_iValue = ListIndex;
            m_Value = sValue;
            m_sDisplayedValueString = m_Value;

            m_bUpdateSourceByte = false;

            m_UnitCode = ((Int16[])((object[])CKT_AutoSolo_Common.ShortSourceValueList[(int)m_CurrentConsoleType])[m_SoloSource])[ListIndex];

            try
            {
                CKT_AutoSolo_Common.GenerateSendArray((int)m_CurrentConsoleType, m_SoloSource, m_iValue, ref m_ConsoleCode);
            }
            catch (Exception excep)
            {
                System.Windows.Forms.MessageBox.Show(excep.Message, "Error Generating Console Code");
            }

            // A unit code of 0x0305 gives source byte 3 and value byte 5.
            m_byCurrentSoloSoure = (byte)((m_UnitCode & 0xFF00) >> 8);
            m_byValue = (byte)(m_UnitCode & (0x00FF));

            ValidateSourceAndValue();

            m_bUpdateSourceByte = true;
        }

        public string Value
        {
            get
            {
                // Indexes 0 and 1 have no value, so they always show an empty value.
                if ((1 == m_SoloSource) | (0 == m_SoloSource))
                {
                    return "";
                }
                else
                {
                    return m_sDisplayedValueString;
                }
            }
        }

        public int SoloSourceCode
        {
            get { return m_iCurrentSoloSource; }
        }

        public int AutoSoloCode
        {
            // The source number plus the value index. With no value chosen the index is -1, so
            // source number 40 gives 39.
            get { return m_iCurrentSoloSource + m_iValue; }
        }

        public int IndexValue { get { return m_iValue; } }

        public string ValidEntry
        {
            get
            {
                // Returns "*" for an entry that failed validation, as a marker for display.
                if (true != m_bValidEntry)
                {
                    return "*";
                }
                else
                {
                    return "";
                }
            }
        }

        public bool Valid
        {
            set
            {
                m_bValidEntry = value;
            }
            get
            {
                return m_bValidEntry;
            }
        }

        public CKT_AUTOSOLOCONSOLETYPES ConsoleType
        {
            set
            {
                // Each assignment runs ConsoleChanged, even when the type is the same as before.
                m_LastConsoleType = m_CurrentConsoleType;
                m_CurrentConsoleType = value;

                ConsoleChanged();

            }
            get
            {
                return m_CurrentConsoleType;
            }
        }

        private void ConsoleChanged()
        {
            try
            {
                Valid = true;

                // Only a source that takes a value, or no source at all, is remapped. Indexes 0
                // and 1 are kept unchanged on the new console.
                if ((2 <= m_SoloSource) | (-1 == m_SoloSource))
                {
                    m_SoloSourceText = (string[])CKT_AutoSolo_Common.SoloSourceStrings[(int)m_CurrentConsoleType];

                    // The stored source number is searched in the new console's number table,
                    // which gives the new list index. If it is not found the index becomes -1 and
                    // the entry is marked invalid.
                    m_SoloSource = CKT_AutoSolo_Common.ExistsInTheIntArray((int[])CKT_AutoSolo_Common.SoloSourceNumbers[(int)m_CurrentConsoleType], m_iCurrentSoloSource);

                    if (-1 == m_SoloSource)
                    {
                        Valid = false;
                    }
                    else
                    {
                        m_bConsoleChanged = true;
                        ValidateValueInRange();
                        m_bConsoleChanged = false;
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("ConsoleChanged()", "woo");
            }

        }

        private bool ValidateValueInRange()
        {
            bool bRetVal = false;

            try
            {
                // Checks the value's text, not its index, against the value list for the current
                // console and source index.
                if (CKT_AutoSolo_Common.ValueExistsInValueList(m_CurrentConsoleType, m_SoloSource, m_Value))
                {
                    m_sDisplayedValueString = m_Value;

                    if (m_bConsoleChanged)
                    {
                        // This runs only on a console change. The value text is found in the new
                        // console's list, and its index, unit code, bytes and console code are
                        // rebuilt from that position.
                        int ListIndex = CKT_AutoSolo_Common.ExistsInTheStringArray((string[])((object[])CKT_AutoSolo_Common.ValueList[(int)m_CurrentConsoleType])[m_SoloSource], m_Value);

                        if (-1 != ListIndex)
                        {
                            m_UnitCode = ((Int16[])((object[])CKT_AutoSolo_Common.ShortSourceValueList[(int)m_CurrentConsoleType])[m_SoloSource])[ListIndex];
                            // The value index follows the value to its place on the new console.
                            m_iValue = ListIndex;

                            try
                            {
                                CKT_AutoSolo_Common.GenerateSendArray((int)m_CurrentConsoleType, m_SoloSource, m_iValue, ref m_ConsoleCode);
                            }
                            catch (Exception excep)
                            {
                                System.Windows.Forms.MessageBox.Show(excep.Message, "Error Generating Console Code");
                            }


                            m_byCurrentSoloSoure = (byte)((m_UnitCode & 0xFF00) >> 8);
                            m_byValue = (byte)(m_UnitCode & (0x00FF));
                        }
                    }

                    bRetVal = true;
                }
                else
                {
                    // If the value is missing from the list, "?" is shown and the entry is marked
                    // invalid. An exception shows a message and returns false without changing the
                    // validity flag.
                    m_sDisplayedValueString = "?";
                    m_bValidEntry = false;
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "woo");
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns the channel to no source and no value with H1000 source text. The console type
        /// and the names are left unchanged.
        /// </summary>
        public void InitialiseChannel()
        {
            m_iCurrentSoloSource = 0;
            m_byCurrentSoloSoure = (byte)0;
            m_SoloSourceText = CKT_AutoSolo_Common.H1000SoloSourceStrings;
            m_SoloSource = 0;
            m_Value = " ";
            m_iValue = -1;
            m_byValue = (byte)0;
            m_bValidEntry = true;
            m_bUpdateSourceByte = true;

            m_sDisplayedSourceString = "None";
            m_sDisplayedValueString = "";
            m_ConsoleCode = null;
            // A new array replaces the old one. ConsoleCode hands out the array itself, so a
            // caller still holding the previous array does not see the reset.
            m_ConsoleCode = new byte[3];
        }

        public byte[] ConsoleCode
        {
            get { return m_ConsoleCode; }
        }

        #region IKT_XMLPersist Members

        public bool WriteXML(XmlWriter xmlFileWriter)
        {
            bool bRetVal = true;

            xmlFileWriter.WriteStartElement("AS");

            xmlFileWriter.WriteAttributeString("Ver", m_ClassVersion.ToString());
            xmlFileWriter.WriteAttributeString("Lng", this.m_LongName);
            xmlFileWriter.WriteAttributeString("Sht", this.m_ShortName);
            // Both the list index and the source number are stored. ReadXML restores each
            // directly, and ConsoleChanged uses the number to remap.
            xmlFileWriter.WriteAttributeString("Src", this.m_SoloSource.ToString());
            xmlFileWriter.WriteAttributeString("SrcCode", this.m_iCurrentSoloSource.ToString());
            xmlFileWriter.WriteAttributeString("ASSrc", this.m_sDisplayedSourceString);
            xmlFileWriter.WriteAttributeString("Val", this.m_iValue.ToString());
            xmlFileWriter.WriteAttributeString("ASVal", this.m_Value);

            // The two bytes are packed back into one unit code, so source byte 3 and value byte 5
            // give 773. In the default unchecked context, a source byte of 128 or more gives a
            // negative number, and ReadXML's masks still split it back into the same two bytes.
            short sCode = (short)(((short)m_byCurrentSoloSoure) << 8);
            sCode += (short)m_byValue;

            xmlFileWriter.WriteAttributeString("UCode", sCode.ToString());
            xmlFileWriter.WriteEndElement();

            return bRetVal;
        }

        public bool ReadXML(XmlReader xmlFileReader)
        {
            bool bRetVal = true;

            // Attributes are read by position, not by name, so they must come in the exact order
            // WriteXML writes them. A non-numeric Ver, Src, SrcCode, Val or UCode makes int.Parse
            // or short.Parse throw out of this method.
            if (("AS" == xmlFileReader.LocalName) & (true == xmlFileReader.HasAttributes))
            {
                xmlFileReader.MoveToNextAttribute();

                int iClassVersion = int.Parse(xmlFileReader.Value);
                if (iClassVersion > m_ClassVersion)
                {
                    KTMidas.CKT_ErrorObject.AddError(0,(ushort)KT_ErrorCode.INVALID_APPFILE, "Invalid Class Version.  Download a more recent version of software please.", "AutoSoloPage.ReadXML", "DN9340 UI");
                    bRetVal = false;
                }
                else
                {
                    xmlFileReader.MoveToNextAttribute();
                    this.m_LongName = xmlFileReader.Value;

                    xmlFileReader.MoveToNextAttribute();
                    this.m_ShortName = xmlFileReader.Value;

                    xmlFileReader.MoveToNextAttribute();
                    this.m_SoloSource = int.Parse(xmlFileReader.Value);

                    xmlFileReader.MoveToNextAttribute();
                    this.m_iCurrentSoloSource = int.Parse(xmlFileReader.Value);

                    xmlFileReader.MoveToNextAttribute();
                    this.m_sDisplayedSourceString = xmlFileReader.Value;

                    xmlFileReader.MoveToNextAttribute();
                    this.m_iValue = int.Parse(xmlFileReader.Value);

                    xmlFileReader.MoveToNextAttribute();
                    this.m_Value = xmlFileReader.Value;

                    xmlFileReader.MoveToNextAttribute();
                    this.m_UnitCode = short.Parse(xmlFileReader.Value);

                    m_byCurrentSoloSoure = (byte)((m_UnitCode & 0xFF00) >> 8);
                    m_byValue = (byte)(m_UnitCode & (0x00FF));

                    // The console code is rebuilt from the restored source and value, as
                    // UpdateSoloSource and UpdateValue build it. A source without a value uses
                    // value index 0.
                    try
                    {
                        // The console type used here is whatever is current at the time of the
                        // call, so it should be set before loading if the code must match the
                        // saved console. A value index of -1 is raised to 0.
                        CKT_AutoSolo_Common.GenerateSendArray((int)m_CurrentConsoleType, m_SoloSource, Math.Max(m_iValue, 0), ref m_ConsoleCode);
                    }
                    catch (Exception excep)
                    {
                        System.Windows.Forms.MessageBox.Show(excep.Message, "Error Generating Console Code");
                    }
                }

                // Advances the reader past this element, even when the version was rejected. The
                // displayed value is then taken from the stored value text, or from the old value
                // if reading stopped at the version.
                xmlFileReader.Read();

                m_sDisplayedValueString = m_Value;
            }

            return bRetVal;
        }

        #endregion
    }
}
