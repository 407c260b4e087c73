using System;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;

using KTMidas;
using KTMidas.Comms;

namespace DN9340Managed
{
    /// <summary>
    /// Summary description for CDN9340.
    /// </summary>
    public class CDN9340: IDN9340, IPersistStream
    {
        #region constructor
        public CDN9340()
        {
            // Generate initial unit name
            m_UnitName="Lornelix Ixtenex DN9340";
            // Default to metering off
            m_Metering=false;
            // Initial address = 1
            m_Data.m_Address=1;
            // Init memory to 1
            m_Data.nActiveMemoryNumber=1;

            // New DN9340s are not masterunits by default
            m_Data.m_MasterUnit=false;
            // No function locks come ex-factory
            m_Data.m_LockFlags=0;

            // init timer response event
            m_hWaitReplyEventEraseFlash =  new System.Threading.AutoResetEvent(false);
            // Init the locking password
            m_PassWord="PASSWORD";

            // Get max available DN9340 address
            if(null!=m_UnitNumberGenerator)
            {
                // With a generator present, the default address of 1 is replaced by the next free
                // number before the messaging object is created with it.
                m_Data.m_Address=m_UnitNumberGenerator.GetNextFreeUnitNumber();
            }
            // create messaging object
            m_MsgObj=new COBRINOMessagingObject(eDeviceType.DEVICE_DN9340,m_Data.m_Address);
            // Hook up message events
            m_MsgObj.OnUnitNameReceived+=new COBRINOMessagingObject.MessageReceivedDelegate (UpdateUnitName);
            m_MsgObj.OnMeterPacketReceived+=new COBRINOMessagingObject.MessageReceivedDelegate(UpdateMeters);
            // Erase flash acknowledge
            m_MsgObj.OnEraseFlashAck+=new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnEraseFlashAck);
            // Device status change &ck offline
            m_MsgObj.OnDeviceStatusChanged +=new COBRINOMessagingObject.DeviceStatusDelegate(m_MsgObj_OnDeviceStatusChanged);

            // Create active memory
            m_ActiveMemory= new CDN9340Memory(m_MsgObj);
            // Hook messaging object into memory resync
            if(null!=m_ActiveMemory)
            {
                // The messaging object gets the active memory as its resync target, so a resync
                // can refresh the memory.
                m_MsgObj.ResyncObject=m_ActiveMemory;
            }

            // Get the timer to test offline
            m_MeterTimer = CKT_MeterTimer.GetInstance();
            if(null!=m_MeterTimer)
            {
                m_MeterTimer.Interval=200;
                m_MeterTimer.Elapsed += new CKT_MeterTimer.TimerDelagate(m_MeterTimer_Elapsed);
            }

            // Create 64 memories
            m_UnitMemories = new CKT_UCOMISTREAMImpl[COBRINOConstants.MAX_MEMORIES];
            // Save each active memory to the memories
            if(null!=m_UnitMemories)
            {
                // Every slot is seeded with a copy of the default active memory, so each of the 64
                // slots can be loaded before any real data is stored in it.
                IPersistStream myMemory = m_ActiveMemory;
                for(int i=0;i<COBRINOConstants.MAX_MEMORIES;i++)
                {
                    m_UnitMemories[i]= new CKT_UCOMISTREAMImpl();
                    if(null!=m_UnitMemories[i])
                    {
                        myMemory.Save(m_UnitMemories[i],0);
                    }
                }
            }
            #region Device Port Configuration
            m_PortConfig.DeviceType="Helix EQ";
            m_PortConfig.UnitName=m_UnitName;
            // can be assigned ethernet or generic serial port
            m_PortConfig.CommsDeviceTypes.Add("Ethernet Port");
            // The unit can be assigned either an Ethernet port or a serial port.
            m_PortConfig.CommsDeviceTypes.Add("Helix Serial Port");   // configure as generic if wanted
            m_PortConfig.UnitAddress=m_Data.m_Address;
            #endregion
        }
        #endregion
        #region public methods

        public bool Initialise()
        {
            bool bResult=false;
            if(null!=m_ActiveMemory)
            {
                m_ActiveMemory.Unit=this;
                bResult=true;
            }
            return bResult;
        }
        public void Dispose()
        {
            // Turn metering off
            m_Metering=false;

            // Remove memory
            if(null!=m_ActiveMemory)
            {
                m_ActiveMemory=null;
            }

            // clean up timer
            if(null!=m_MeterTimer)
            {
                m_MeterTimer.Elapsed -= new CKT_MeterTimer.TimerDelagate (m_MeterTimer_Elapsed);
                m_MeterTimer.Close();
                m_MeterTimer.Dispose();
                m_MeterTimer=null;
            }
            if(null!=m_MsgObj)
            {
                // set to offline, shutdown packet handling threads
                m_MsgObj.Status=eDeviceStatus.Offline;
                // Close the messaging object
                m_MsgObj.Close();
                // unhook from comms device
                m_MsgObj.CommsDevice=null;
                m_MsgObj.OnUnitNameReceived-=new COBRINOMessagingObject.MessageReceivedDelegate(UpdateUnitName);
                m_MsgObj.OnMeterPacketReceived-=new COBRINOMessagingObject.MessageReceivedDelegate(UpdateMeters);
                m_MsgObj.OnEraseFlashAck-=new COBRINOMessagingObject.MessagAcknowledgedDelegate(m_MsgObj_OnEraseFlashAck);
                // Dispose of ths message object
                m_MsgObj.Dispose();
                m_MsgObj=null;
            }

            // dispose of port config
            if(null!=m_PortConfig)
            {
                ((IDisposable)m_PortConfig).Dispose();
                m_PortConfig=null;
            }
            if(null!=m_UnitNumberGenerator)
            {
                // The address is returned to the generator so another unit can use it.
                m_UnitNumberGenerator.ReturnUnitNumber=m_Data.m_Address;
                m_UnitNumberGenerator=null;
            }
        }

        #region set/get address
        // <summary>
        // Change the internal DN9340 address
        // </summary>
        public short Address
        {
            get
            {
                return m_Data.m_Address;
            }
            set
            {
                // Only a changed address updates the port config and messaging object and raises
                // OnUnitAddressChanged, but the dirty flag is set either way.
                if(value!=m_Data.m_Address)
                {
                    Monitor.Enter(m_DataLock);
                    m_Data.m_Address=value;
                    // change port config address
                    this.m_PortConfig.UnitAddress=m_Data.m_Address;
                    this.m_MsgObj.Address=m_Data.m_Address;
                    Monitor.Exit(m_DataLock);
                    if (null != OnUnitAddressChanged)
                        OnUnitAddressChanged(m_Data.m_Address);
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }
        #endregion

        public bool IsDirty
        {
            get
            {
                return DirtyFlag.g_bIsDirty;
            }
            set
            {
                DirtyFlag.g_bIsDirty=value;
            }
        }


        #region Online Status
        // <summary>
        // Turn messaging off and on with single call
        // Test online with message to device
        // </summary>
        public eDeviceStatus Online
        {
            get
            {
                Monitor.Enter(this.m_MsgObj);
                eDeviceStatus Result=this.m_MsgObj.Status;
                Monitor.Exit(this.m_MsgObj);
                return Result;
            }
            set
            {
                Monitor.Enter(this.m_MsgObj);
                m_MsgObj.Status=value;
                // assigned to a port? could be trying to set online outside of blue book
                if(eDeviceStatus.Online==value )
                {
                    if(enPortStatus.PORT_OPEN!=m_MsgObj.PortStatus)
                    {
                        // After opening, the port gets 300 ms to become assigned. If it is still
                        // not assigned, the status goes back to Offline and the user is told, so
                        // the unit never stays Online without a port.
                        m_MsgObj.Open();
                        // mini pause to allow port to come online
                        System.Threading.Thread.Sleep(300);
                        if(enPortStatus.PORT_OPEN!=m_MsgObj.PortStatus)
                        {
                            m_MsgObj.Status=eDeviceStatus.Offline;
                            CKT_ZMessageBox myMBox=new CKT_ZMessageBox(KT_ErrorSeverity.Information,"Failed to Open Port.\r\nPlease ensure a port has been assigned to this unit.","Online");
                            myMBox.ShowDialog();
                            myMBox.Dispose();
                            myMBox=null;
                        }

                    }
                }
                Monitor.Exit(this.m_MsgObj);
            }
        }
        #endregion

        #region unit name management
        // <summary>
        // Name the unit, does not allow name changes from blue book
        // </summary>
        // <value>Unit Name</value>
        // <returns>Unit Name</returns>
        public string UnitName
        {
            get
            {
                return m_UnitName;
            }
            set
            {
                int myStringLength=0;

                if( value !=m_UnitName )
                {
                    // Copy to class variable
                    Monitor.Enter(m_UnitNameLock);
                    m_UnitName=value;
                    myStringLength=m_UnitName.Length;
                    // Copy to data to be sent to DN9340
                    byte[] myString= new byte[COBRINOConstants.UNIT_NAME_LENGTH];
                    System.Text.Encoding myAscii=System.Text.Encoding.ASCII;
                    Byte[] myBytes=myAscii.GetBytes(m_UnitName);
                    System.Buffer.BlockCopy(myBytes, 0, myString, 0, Math.Min(myBytes.Length, myString.Length));
                    // Fill rest of data with spaces
                    if(myStringLength<COBRINOConstants.UNIT_NAME_LENGTH)
                    {
                        for(int i=myStringLength;i<COBRINOConstants.UNIT_NAME_LENGTH ;i++)
                        {
                            myString[i]=0x20;
                        }
                    }
                    // send unit name to DN9340
                    if(null!=m_MsgObj)
                    {
                        m_MsgObj.SendMessage(DN9340Message.SetUnitName,myString,false,true);
                        if (null != OnUnitNameChanged)
                            OnUnitNameChanged(m_UnitName);
                    }
                    // Set the device properties, no changing unit name from blue book
                    m_PortConfig.UnitName=m_UnitName;
                    Monitor.Exit(m_UnitNameLock);
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }

        // <summary>
        // Called from DN9340MessagingObject when change of unit name packet is received from DN9340
        // </summary>
        public void UpdateUnitName(DN9340Message FuncCode,byte[] pbtMessage)
        {
            if(null!=pbtMessage)
            {
                Encoding ascii = Encoding.ASCII;
                // Trailing spaces are trimmed before trailing zeros, so any spaces that sit before
                // the zeros are kept. For example, "AB  \0\0" becomes "AB  ".
                String unitName = ascii.GetString(pbtMessage, 0, pbtMessage.Length);
                unitName = unitName.TrimEnd(' ');
                unitName = unitName.TrimEnd('\0');
                m_UnitName = unitName;
                if (null != OnUnitNameChanged)
                    OnUnitNameChanged(unitName);
                DirtyFlag.g_bIsDirty = true;
                m_PortConfig.UnitName=unitName;
            }
        }
        #endregion

        #region metering
        // <summary>
        // Meter control
        // </summary>
        // <value>Metering on or off</value>
        // <returns>Metering on or off</returns>
        public bool Metering
        {
            get
            {
                return m_Metering;
            }
            set
            {
                if(value!=m_Metering)
                {
                    // set private variable
                    m_Metering=value;
                }
            }
        }
        #endregion

        #region metering update
        // <summary>
        // Called from DN9340MessagingObject when a message is received
        // </summary>
        public void UpdateMeters(DN9340Message FuncCode,byte[] Message)
        {
            if(null!=Message)
            {
                if(null!=OnMeterPacketReceived)
                {
                    OnMeterPacketReceived(m_Data.m_Address,Message);
                }
                // Send the new auto solo state
                if((m_LastSoloChannel!=Message[(int)MeterData.AutoSolo]))
                {
                    if(null!=this.OnAutoSoloReceived)
                    {
                        this.OnAutoSoloReceived(Message[(int)MeterData.AutoSolo],KT_STSModeOption.ID_HELIX_EQ);
                    }
                    m_LastSoloChannel=Message[(int)MeterData.AutoSolo];
                }
            }
        }
        #endregion
        #region Flash erasure
        // <summary>
        // Erase a sending a message
        // </summary>
        public void EraseFlash(short Sector)
        {
            byte[] Data = new byte[1];
            Data[0] = (System.Byte)Sector;
            // The sector is cast to a byte, so only values from 0 to 255 reach the unit. The reply
            // is waited for for up to 2000 ms.
            m_MsgObj.SendMessage(DN9340Message.MsgEraseFlash, Data, true,true);
            bool bResult = m_hWaitReplyEventEraseFlash.WaitOne(COBRINOConstants.MSG_ACK_SPECIAL_TIMEOUT,false);
            int numberOfPresets= m_ActiveMemory.NumberOfPresets;
        }
        #endregion
        #region Unit Memory

        // <summary>
        // loads a memory into current memory from a file
        // </summary>
        public void LoadMemory(short Index)
        {
            if(Index>0 && Index <=COBRINOConstants.MAX_MEMORIES)	// 64 memories
            {
                Monitor.Enter(m_UnitMemories);
                if(null!=m_UnitMemories[Index-1] )
                {
                    if(null!=m_ActiveMemory)
                    {
                        long LargeZero=0;
                        IPersistStream myMemory = m_ActiveMemory;
                        // Save active memory
                        m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(LargeZero,System.IO.SeekOrigin.Begin);
                        myMemory.Save(m_UnitMemories[m_Data.nActiveMemoryNumber-1],1);
                        // Load next memory
                        m_UnitMemories[Index-1].MS_Seek(LargeZero,System.IO.SeekOrigin.Begin);
                        myMemory.Load(m_UnitMemories[Index-1]);
                    }
                }
                // The active number is updated even when the target slot is null, but only for an
                // index from 1 to 64. Any other index is ignored.
                m_Data.nActiveMemoryNumber=Index;
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_UnitMemories);
            }
        }

        #endregion
        #region Active memory
        // <summary>
        // Select active memory as recalled
        // </summary>
        // <value>Recalled memory</value>
        // <returns>Recalled memory</returns>
        public short ActiveMemoryNumber
        {
            get
            {
                Monitor.Enter(m_DataLock);
                short Result=m_Data.nActiveMemoryNumber;
                Monitor.Exit(m_DataLock);
                return Result;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Values outside 1 to 64, and values equal to the current number, are ignored
                // without any error.
                if(value!=m_Data.nActiveMemoryNumber && value >=1 && value <=COBRINOConstants.MAX_MEMORIES)
                {
                    m_Data.nActiveMemoryNumber=value;
                }
                Monitor.Exit(m_DataLock);
            }
        }
        #endregion
        #region Helper methods for units
        // <summary>
        // Called from the GUI to convert frequency from timer value to a frequency value
        // Used when parameter control are not within the device
        // </summary>
        public float ConvertValueToFrequency(int Val)
        {
            return CKT_Frequency.ConvertValueToFrequency(Val);
        }
        // <summary>
        // Called from the GUI to convert frequency value to a timer value value
        // Used when parameter control are not within the device
        // </summary>
        public long ConvertFrequencyToValue(float Frequency)
        {
            return CKT_Frequency.ConvertFrequencyToValue(Frequency);
        }
        #endregion
        #region device status
        // <summary>
        // Get the status of the DN9340 using online/offline methodology
        // </summary>
        // <value>Device status</value>
        // <returns>Device status</returns>
        public eDeviceStatus DeviceStatus
        {
            get
            {
                return m_MsgObj.Status;
            }
            set
            {
                m_MsgObj.Status=value;
            }
        }
        #endregion
        #region helpers

        // <summary>
        // Blocks calling thread until handle reset,
        // or a timeout occurs
        // </summary>
        // <returns>
        // true if handle reset
        // false if timeout occurred
        // </returns>
        public bool WaitForAck(System.Threading.AutoResetEvent hAckToWaitFor,short dwTimeout)
        {
            bool bResult=false;
            // Returns false straight away when the unit is offline or no handle is given, without
            // waiting.
            if(eDeviceStatus.Offline!=m_MsgObj.Status)
            {
                if(null!=	hAckToWaitFor)
                {
                    bResult=hAckToWaitFor.WaitOne(dwTimeout,false);
                }
            }
            return bResult;
        }

        // <summary>
        // Method returns the current DN9340 memory name
        // </summary>
        // <returns>
        // Current DN9340 memory name
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        public string GetMemoryName(short Index)
        {
            string MemoryName="";
            byte[] myMemName = new byte[21];
            if(Index>0 && Index<=COBRINOConstants.MAX_MEMORIES && null!=m_UnitMemories[Index-1])
            {
                //get back to correct file postion
                long LargeOne=1;
                // Reading starts at offset 1, so the first byte of the stored memory is skipped.
                // The next 20 bytes are read as the name, zero bytes are dropped and trailing
                // spaces are trimmed.
                m_UnitMemories[Index-1].MS_Seek(LargeOne,System.IO.SeekOrigin.Begin);
                m_UnitMemories[Index-1].MS_Read(myMemName,0,20);
                int myMemNameCounter=0;
                byte tempByte;
                StringBuilder myStringBuilder = new StringBuilder();
                for(int i=0;i<20;i++)
                {
                    tempByte=myMemName[myMemNameCounter++];
                    if(0!=tempByte)
                    {
                        myStringBuilder.Append((Char)tempByte);
                    }
                }
                MemoryName = myStringBuilder.ToString().TrimEnd(' ');

            }
            return MemoryName;

        }

        // <summary>
        // Method returns reference to DN9340 memory
        // </summary>
        // <returns>
        // Current DN9340 memory
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        public CDN9340Memory Memory
        {
            get
            {
                return m_ActiveMemory;
            }
        }

        // <summary>
        // method to save out the active memory to it's memory position
        // </summary>
        // <value>NONE</value>
        // <returns>NONE</returns>
        public void SaveMemory()
        {
            Monitor.Enter(m_UnitMemories);
            if(null!=m_UnitMemories[m_Data.nActiveMemoryNumber-1] )
            {
                if(null!=m_ActiveMemory)
                {
                    long LargeZero=0;
                    IPersistStream myMemory = m_ActiveMemory;
                    // Save active memory
                    m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(LargeZero,System.IO.SeekOrigin.Begin);
                    myMemory.Save(m_UnitMemories[m_Data.nActiveMemoryNumber-1],1);
                }
            }
            Monitor.Exit(m_UnitMemories);
        }
        #endregion
        #region Function Functions

        #region Passowrds
        // <summary>
        // Get / Set Password
        // </summary>
        // <value>Password, no validation performed</value>
        // <returns>Password</returns>
        public string Password
        {
            get
            {
                return m_PassWord;
            }
            set
            {
                Monitor.Enter(m_PassWordLock);
                if(value!=m_PassWord)
                {
                    m_PassWord=value;
                    // A changed password is sent to the unit straight away together with the
                    // current locks.
                    this.SetLocks();
                }
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_PassWordLock);
            }
        }
        #endregion

        #region function locking
        // <summary>
        // Set the current function locks
        // </summary>
        // <value>Bitfield of settings</value>
        // <returns>Bitfield of settings</returns>
        public byte FunctionLocks
        {
            get
            {
                Monitor.Enter(m_DataLock);
                byte Result=m_Data.m_LockFlags;
                Monitor.Exit(m_DataLock);
                return Result;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                if(value!=m_Data.m_LockFlags)
                {
                    m_Data.m_LockFlags=value;
                    // New lock flags are sent to the unit immediately, using the current password.
                    this.SetLocks();
                    DirtyFlag.g_bIsDirty = true;
                }
                Monitor.Exit(m_DataLock);
            }
        }
        #endregion
        #region master unit
        // <summary>
        // Is this unit a master unit
        // </summary>
        // <value>True, False</value>
        // <returns>True, False</returns>
        public bool MasterUnit
        {
            get
            {
                Monitor.Enter(m_DataLock);
                bool Result=m_Data.m_MasterUnit;
                Monitor.Exit(m_DataLock);
                return Result;
            }
            set
            {
                Monitor.Enter(m_DataLock);
                // Don't need to validate flag
                // boolean value
                m_Data.m_MasterUnit=value;
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }
        #endregion

        // <summary>
        // Method sends password and locking options to DN9340
        // </summary>
        // <param name="">
        // NONE
        // </param>
        // <returns>
        // NONE
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        private void SetLocks()
        {
            // The layout is 11 bytes: bytes 0 to 7 hold the password, left-justified and padded
            // with spaces, and byte 8 stays 0. Byte 9 holds the lock bitfield and byte 10 the
            // panel lock, which is 0 or 3.
            byte[] myLockBuffer = new byte[11];
            Monitor.Enter(m_DataLock);
            try
            {
                int PassWordLength=m_PassWord.Length;
                byte[] myBuffer = new byte[PassWordLength];
                Encoding ascii = Encoding.ASCII;
                myBuffer = ascii.GetBytes(m_PassWord);
                // A password longer than 8 characters is not copied, so bytes 0 to 7 are sent as
                // zeros.
                if(PassWordLength<=COBRINOConstants.PASSWORDLENGTH )
                {
                    int myBufferSize=myBuffer.Length;
                    // Left justify password
                    for(int i=0;i<COBRINOConstants.PASSWORDLENGTH ;i++)
                    {
                        if(i<myBufferSize)
                        {
                            myLockBuffer[i]=myBuffer[i];
                        }
                        else
                        {
                            myLockBuffer[i]=0x20;
                        }
                    }
                }
                myLockBuffer[9]=m_Data.m_LockFlags;
                // Any lock bit that is set also locks the panel buttons, using the value 3. Panel
                // buttons are unlocked only when all the flags are zero.
                if(0==m_Data.m_LockFlags)
                {
                    // nothing locked so unlock panel buttons
                    myLockBuffer[10]=0;
                }
                else
                {
                    // something locked, so lock panel buttons
                    myLockBuffer[10]=3;
                }
                m_MsgObj.SendMessage(DN9340Message.MsgSetFunctionLocks,myLockBuffer,false,true);
            }
            catch(Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error,ex.Message,"Set Locks");
            }
            finally
            {
                DirtyFlag.g_bIsDirty = true;
                Monitor.Exit(m_DataLock);
            }
        }

        public void SetFunctionLocks()
        {
            this.SetLocks();
        }
        #endregion

        #region Auto solo
        // <summary>
        // Number of console type we are connected to
        // </summary>
        public short AutoSoloConsoleType
        {
            get
            {
                // The getter always returns 99. The value that was set is only sent to the unit
                // and is not stored.
                return 99;
            }
            set
            {
                byte[] myValue = new byte[1];
                myValue[0]=(Byte)value;
                DirtyFlag.g_bIsDirty = true;
                if(null!=m_MsgObj)
                {
                    m_MsgObj.SendMessage(DN9340Message.SetConsoleSelection,myValue,false,true);
                }
            }
        }
        #endregion

        // <summary>
        // Send a message
        // </summary>
        // <param name="FuncCode">
        // Function to handle
        // </param>
        // <param name="ChannelID">
        // Channel ID for function
        // </param>
        // <param name="Data">
        // Message data
        // </param>
        // <param name="WaitForAck">
        // Block until response received
        // </param>
        // <param name="Retry">
        // Resend message on timeout
        // </param>
        // <returns>
        // NONE
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        public void SendMessage(DN9340Message FuncCode,short ChannelID,byte[] Data,bool WaitForAck,bool Retry)
        {
            if(null!=m_MsgObj)
            {
                m_MsgObj.SendMessage(FuncCode,ChannelID,Data,WaitForAck,Retry);
            }
        }
        public string PortName
        {
            get
            {
                return m_PortConfig.AssignedPort;
            }
        }

        public IKT_DevicePortConfiguration2 DevicePortConfiguration
        {
            get
            {
                return m_PortConfig;
            }
            set
            {
                m_PortConfig=value;
                // A new comms device is always attached. The same device is attached again only
                // while the unit is offline, so an online link is left as it is.
                if(this.m_MsgObj.CommsDevice!=value.CommsDevice)
                {
                    this.m_MsgObj.CommsDevice=value.CommsDevice;
                }
                else
                {
                    if(eDeviceStatus.Offline==this.m_MsgObj.Status)
                    {
                        this.m_MsgObj.CommsDevice=value.CommsDevice;
                    }

                }

                // Update the port configuration details
                DirtyFlag.g_bIsDirty = true;
                if (null!=OnPortNameChange)
                    OnPortNameChange(m_PortConfig.AssignedPort);
            }
        }
        // <summary>
        // Inject a unit number generator into the unit
        // Address is unique if a generator is used
        // Don't like this function at all but can't think of another way
        // of preventing zero address'es or address'es already in use
        // </summary>
        public IKT_UnitNumberGenerator UnitNumberGenerator
        {
            set
            {
                // if we set with the same value then nothing will happen
                // otherwise try and set a valid address
                if(value!=m_UnitNumberGenerator)
                {
                    // A null generator is ignored, so the unit keeps its current address.
                    if(null!=value)
                    {
                        m_UnitNumberGenerator=value;
                        // Taking a generator immediately moves the unit to a free address and
                        // updates the messaging object and port config to match.
                        this.m_Data.m_Address=m_UnitNumberGenerator.GetNextFreeUnitNumber();
                        this.m_MsgObj.Address=m_Data.m_Address;
                        this.m_PortConfig.UnitAddress=m_Data.m_Address;
                    }
                }
            }
        }

        // <summary>
        // Move to next unused unit address
        // </summary>
        public void NextUnitNumber()
        {
            short OldValue=m_Data.m_Address;
            if (null != m_UnitNumberGenerator)
            {
                // The old number is handed back to the generator only when the address actually
                // moved, so the generator can reuse it.
                this.Address = m_UnitNumberGenerator.GetNextFreeUnitNumber(OldValue);
                if (OldValue != m_Data.m_Address)
                {
                    m_UnitNumberGenerator.ReturnUnitNumber = OldValue;
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }

        // <summary>
        // Move to previous unused unit address
        // </summary>
        public void PreviousUnitNumber()
        {
            short OldValue=m_Data.m_Address;
            if(null!=m_UnitNumberGenerator)
            {
                // Does the same as NextUnitNumber but searches downward from the current address.
                this.Address=m_UnitNumberGenerator.GetPreviousFreeUnitNumber(OldValue);
                if(OldValue!=m_Data.m_Address)
                {
                    m_UnitNumberGenerator.ReturnUnitNumber=OldValue;
                }
                DirtyFlag.g_bIsDirty = true;
            }
        }
        #endregion

        #region callbacks
        private void m_MsgObj_OnEraseFlashAck(DN9340Message FuncCode)
        {
            m_hWaitReplyEventEraseFlash.Set();
        }

        private void m_MsgObj_OnDeviceStatusChanged(eDeviceStatus Status)
        {
            if(eDeviceStatus.Online==Status)
            {
                this.m_PortConfig.UnitOffLine=false;
            }
            else if(eDeviceStatus.Offline==Status)
            {
                this.m_PortConfig.UnitOffLine=true;
            }
            if (null != OnOnlineChanged)
                OnOnlineChanged(Status);
        }

        private void m_MeterTimer_Elapsed()
        {
            // No meter requests are made while the unit is offline, and the counter is frozen
            // during that time.
            if(eDeviceStatus.Offline!=m_MsgObj.Status)
            {
                m_TimerCounter++;
                // take a meter update because metering is on or every 10 timer ticks
                if(m_Metering || m_TimerCounter==10)
                {
                    if(null!=m_MsgObj)
                    {

                        m_MsgObj.SendMessage(DN9340Message.GetMeters,false,false);
                        m_TimerCounter=0;
                    }
                }
            }
        }
        #endregion

        #region IPersistStream methods

        // <summary>
        // IPersistStream methods
        // </summary>
        // <value>Instance of IPersistStream implemented on class CDN9340</value>
        // <returns>IPersistStream</returns>
        // <exception cref="NONE"> NONE</exception>
        public void GetSizeMax(long pcbSize)
        {
        }

        public void GetClassID(ref Guid pClassID)
        {
        }

        // <summary>
        // Load the data from file into memory
        // </summary>
        // <param name="pstm">
        // Stream containing load data
        // </param>
        // <returns>
        // NONE
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        void IPersistStream.Load(System.Runtime.InteropServices.UCOMIStream pstm)
        {
            try
            {
                IntPtr myIntPtr= new IntPtr(0);
                byte[] myVersion = new byte[1];
                pstm.Read( myVersion, myVersion.Length, myIntPtr);
                // A version byte below FILE_VERSION (3) means an older layout, which is read by
                // LoadOldCOMFileFormat instead. The rest of this branch reads the fields in the
                // same order that Save writes them.
                if( FILE_VERSION > myVersion[0])
                {
                    this.LoadOldCOMFileFormat(myVersion[0],pstm);
                }
                else
                {
                    int myPosition=0;
                    byte[] myData = new byte[21];
                    pstm.Read( myData, myData.Length, myIntPtr);
                    Monitor.Enter(m_UnitNameLock);
                    m_UnitName="";
                    StringBuilder myStringBuilder = new StringBuilder();
                    byte tempByte;
                    for(int i=0;i<COBRINOConstants.UNIT_NAME_LENGTH;i++)
                    {
                        tempByte=myData[myPosition++];
                        if(0!=tempByte)
                        {
                            myStringBuilder.Append((Char)tempByte);
                        }
                    }
                    m_UnitName = myStringBuilder.ToString().TrimEnd(' ');
                    Monitor.Exit(m_UnitNameLock);
                    // overwrite unit name in variouse places
                    this.m_PortConfig.UnitName=myStringBuilder.ToString().TrimEnd(' ');

                    myData=null;
                    myPosition=0;
                    myData = new byte[9];
                    pstm.Read( myData, myData.Length, myIntPtr);
                    Monitor.Enter(m_PassWordLock);
                    m_PassWord="";
                    Monitor.Exit(m_PassWordLock);
                    myStringBuilder = new StringBuilder();
                    for(int i=0;i<COBRINOConstants.PASSWORDLENGTH;i++)
                    {
                        tempByte=myData[myPosition++];
                        if(0!=tempByte)
                        {
                            myStringBuilder.Append((Char)tempByte);
                        }
                    }

                    Monitor.Enter(m_PassWordLock);
                    m_PassWord = myStringBuilder.ToString().TrimEnd(' ');
                    Monitor.Exit(m_PassWordLock);
                    int myIndex=0;
                    byte[] myPasswordData;
                    if(1==myVersion[0])
                    {
                        // Loading only first part of stream containing password
                        myPasswordData = new byte[8];
                        pstm.Read( myPasswordData, myPasswordData.Length, myIntPtr);
                    }
                    else
                    {
                        Monitor.Enter(m_DataLock);
                        // The size of this block is taken from the marshalled size of m_Data,
                        // which matches what Save writes for the same build.
                        myPasswordData = new byte[System.Runtime.InteropServices.Marshal.SizeOf(m_Data)];
                        Monitor.Exit(m_DataLock);
                        pstm.Read( myPasswordData, myPasswordData.Length, myIntPtr);
                    }

                    Monitor.Enter(m_DataLock);
                    short OldAddress=m_Data.m_Address;
                    m_Data.Load(ref myIndex,myPasswordData);
                    if(null!=m_UnitNumberGenerator)
                    {
                        // The generator is told that the old address is being replaced by the
                        // loaded one, so the address it tracks follows the file.
                        m_UnitNumberGenerator.SwapUnitNumber(OldAddress,m_Data.m_Address);
                    }
                    m_Data.m_Address=m_Data.m_Address;
                    m_MsgObj.Address=m_Data.m_Address;
                    m_PortConfig.UnitAddress=m_Data.m_Address;
                    Monitor.Exit(m_DataLock);


                    IPersistStream myMemory = m_ActiveMemory;
                    // The file holds 64 memories in slot order. Each one is loaded into the active
                    // memory and then copied into its slot, so the active memory ends up holding
                    // slot 64 until the reload below.
                    for(int i=0;i<COBRINOConstants.MAX_MEMORIES;i++)
                    {
                        if(null!=m_ActiveMemory)
                        {
                            myMemory.Load(pstm);
                        }
                        if(null!=m_UnitMemories[i] && null!=pstm)
                        {
                            m_UnitMemories[i].MS_Seek(0,System.IO.SeekOrigin.Begin);
                            myMemory.Save(m_UnitMemories[i],0);
                        }
                    }
                    Monitor.Enter(m_DataLock);
                    // Recalls the memory whose number was read from the file, so the active memory
                    // matches nActiveMemoryNumber.
                    m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(0,System.IO.SeekOrigin.Begin);
                    myMemory.Load(m_UnitMemories[m_Data.nActiveMemoryNumber-1]);
                    Monitor.Exit(m_DataLock);

                    #region load assigned port
                    myData=null;
                    myPosition=0;
                    myData=null;
                    myData = new byte[13];
                    // The port name is read last, after all 64 memories, which matches its
                    // position in Save.
                    pstm.Read(myData, myData.Length, myIntPtr);
                    // Read the port name directly out
                    String myPortName="";
                    myStringBuilder = new StringBuilder();
                    for(int i=0;i<COBRINOConstants.PORTNAMELENGTH;i++)
                    {
                        tempByte=myData[myPosition++];
                        if(0!=tempByte)
                        {
                            myStringBuilder.Append((Char)tempByte);
                        }
                    }
                    myPortName = myStringBuilder.ToString().TrimEnd(' ');
                    m_PortConfig.AssignedPort= myPortName;

                    if (null != OnPortNameChange)
                        OnPortNameChange(myPortName);
                    #endregion

                }
            }
            catch(Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error,ex.Message,"Error Loading Helix EQ Unit");
            }
            finally
            {
                // These events are raised even when loading fails, so the display shows whatever
                // address and name the unit ended up with.
                if (null != OnUnitAddressChanged)
                    OnUnitAddressChanged(m_Data.m_Address);
                if (null != OnUnitNameChanged)
                    OnUnitNameChanged(m_UnitName);
            }
        }

        // <summary>
        // Loading old storages
        // Version 1 - password file was 8 bytes
        // Version 2 - unit name was separated from file with by four extra bytes
        // </summary>
        public void LoadOldCOMFileFormat(byte Version,System.Runtime.InteropServices.UCOMIStream pstm)
        {
            try
            {
                // Only versions 1 and 2 are read here. Any other version leaves the settings as
                // they are.
                if(2>=Version)
                {
                    IntPtr myIntPtr= new IntPtr(0);
                    // Both old formats have 4 bytes before the name, and these are skipped.
                    byte[] ExtraBytes = new byte[4];
                    pstm.Read( ExtraBytes, ExtraBytes.Length, myIntPtr);
                    byte[] myDeviceRead = new byte[1];
                    byte myDeviceReadRef = new byte();
                    // Read DN9340 name
                    m_UnitName="";
                    pstm.Read( myDeviceRead, myDeviceRead.Length, myIntPtr);
                    short myDeviceNullCounter =0;
                    // The loop reads one byte at a time until it sees two zero bytes in a row. A
                    // single zero between characters is dropped and the count is reset. For
                    // example, the bytes A 0 B 0 0 give the name "AB".
                    do
                    {
                        // look for terminating zero
                        if(myDeviceReadRef==myDeviceRead[0])
                        {
                            myDeviceNullCounter++;
                        }
                        else
                        {
                            m_UnitName=m_UnitName + System.Convert.ToChar(myDeviceRead[0]);
                            myDeviceNullCounter=0;
                        }
                        pstm.Read(myDeviceRead, myDeviceRead.Length, myIntPtr);

                    } while(2!= myDeviceNullCounter);


                    // Only Version 2 has a password
                    if(2==Version)
                    {
                        ExtraBytes = new byte[4];
                        pstm.Read( ExtraBytes, ExtraBytes.Length, myIntPtr);
                        myDeviceRead = new byte[1];
                        // Read password
                        m_PassWord="";
                        pstm.Read( myDeviceRead, myDeviceRead.Length, myIntPtr);
                        myDeviceNullCounter =0;
                        do
                        {
                            // look for terminating zero
                            if(myDeviceReadRef==myDeviceRead[0])
                            {
                                myDeviceNullCounter++;
                            }
                            else
                            {
                                // Bytes below 0x20 are dropped from the version 2 password, and
                                // they also reset the zero count.
                                if(0x20>myDeviceRead[0])
                                {
                                    // Throw it away if it is control character
                                    myDeviceNullCounter=0;
                                }
                                else
                                {
                                    m_PassWord=m_PassWord + System.Convert.ToChar(myDeviceRead[0]);
                                    myDeviceNullCounter=0;
                                }
                            }
                            pstm.Read(myDeviceRead, myDeviceRead.Length, myIntPtr);

                        } while(2!= myDeviceNullCounter);
                    }
                    Monitor.Enter(m_DataLock);
                    short OldAddress=m_Data.m_Address;
                    Monitor.Exit(m_DataLock);
                    int Index=0;
                    byte[] MyBuffer=null;
                    // Version 1 stores 8 bytes of unit data with no lock or master information.
                    // Version 2 stores 12 bytes.
                    if(1==Version)
                    {
                        // DN9340 data did not contain locking information or master unit information
                        // Version 1
                        MyBuffer = new byte[COBRINOConstants.UNIT_VERSION_1_m_Data];
                        pstm.Read( MyBuffer, MyBuffer.Length, myIntPtr);
                        m_Data.LoadVersion1(ref Index,MyBuffer);
                    }
                    else
                    {
                        // DN9340  added locks and master unit info
                        // Version 2
                        MyBuffer = new byte[COBRINOConstants.UNIT_VERSION_2_m_Data];
                        pstm.Read( MyBuffer, MyBuffer.Length, myIntPtr);
                        m_Data.LoadVersion2(ref Index,MyBuffer);
                    }
                    Monitor.Enter(m_DataLock);
                    if(null!=m_UnitNumberGenerator)
                    {
                        m_UnitNumberGenerator.SwapUnitNumber(OldAddress,m_Data.m_Address);
                    }
                    m_Data.m_Address=m_Data.m_Address;
                    m_MsgObj.Address=m_Data.m_Address;
                    m_PortConfig.UnitAddress=m_Data.m_Address;
                    Monitor.Exit(m_DataLock);

                    IPersistStream myMemory = m_ActiveMemory;
                    for(int i=0;i<COBRINOConstants.MAX_MEMORIES;i++)
                    {
                        if(null!=m_ActiveMemory)
                        {
                            // Old device storages, will call version 1 memory load
                            // unless version indicates otherwise
                            m_ActiveMemory.LoadCOMVersion(pstm);
                        }
                        if(null!=m_UnitMemories[i] && null!=pstm)
                        {
                            m_UnitMemories[i].MS_Seek(0,System.IO.SeekOrigin.Begin);
                            myMemory.Save(m_UnitMemories[i],0);
                        }
                    }
                    Monitor.Enter(m_DataLock);
                    m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(0,System.IO.SeekOrigin.Begin);
                    myMemory.Load(m_UnitMemories[m_Data.nActiveMemoryNumber-1]);
                    Monitor.Exit(m_DataLock);
                }
            }
            catch(Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error,ex.Message,"Error Loading Helix EQ Unit");
            }
        }

        // <summary>
        // Tells you if data is dirty and needs to be saved.  Always dirty, always saved.
        // </summary>
        // <param name="">
        // NONE
        // </param>
        // <returns>
        // NONE
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        int IPersistStream.IsDirty()
        {
            // In the IPersistStream convention, returning 0 (S_OK) means there are unsaved changes
            // and returning 1 (S_FALSE) means there are none.
            if(m_Dirty)
            {
                return 0;
            }
            return 1;
        }

        // <summary>
        // Save all data to stream
        // </summary>
        // <param name="pstm">
        // Stream to be saved to
        // </param>
        // <returns>
        // NONE
        // </returns>
        // <exception cref="">
        // NONE
        // </exception>
        void IPersistStream.Save(System.Runtime.InteropServices.UCOMIStream pstm, int fClearDirty)
        {
            try
            {
                IntPtr myIntPtr= new IntPtr(0);
                byte[] myVersion = new byte[1];
                // Overwrite version to current version
                myVersion[0]=FILE_VERSION;

                // SizeOf a byte is 1, so exactly the single version byte is written.
                int myVersionSize=Marshal.SizeOf(FILE_VERSION);
                pstm.Write(myVersion,myVersionSize,myIntPtr);

                int myPosition=0;
                // The name is written as 21 bytes: 20 characters padded with spaces, then a zero.
                // Each char is cast to a byte, which keeps only its low 8 bits, and names longer
                // than 20 characters are cut.
                byte[] myDN9340Name = new byte[21];
                int myDN9340NameLength=this.m_UnitName.Length;
                int i;
                for(i=0;i<COBRINOConstants.UNIT_NAME_LENGTH;i++)
                {
                    if(i<myDN9340NameLength)
                    {
                        myDN9340Name[myPosition++]=(byte)this.m_UnitName[i] ;
                    }
                    else
                    {
                        myDN9340Name[myPosition++]=0x20;
                    }
                }
                // Add NULL terminator
                myPosition++;
                pstm.Write( myDN9340Name, myDN9340Name.Length, myIntPtr);
                // Write out remote password
                myPosition=0;
                // The password is written as 9 bytes: 8 characters padded with spaces, then a
                // zero. A longer password is cut to 8 characters.
                byte[] myPassword = new byte[9];
                int myPasswordLength=this.m_PassWord.Length;
                int z;
                for(z=0;z<COBRINOConstants.PASSWORDLENGTH;z++)
                {
                    if(z<myPasswordLength)
                    {
                        myPassword[myPosition++]=(byte)this.m_PassWord[z] ;
                    }
                    else
                    {
                        myPassword[myPosition++]=0x20;
                    }
                }
                // Add NULL terminator
                myPosition++;
                // Write 
                pstm.Write( myPassword, myPassword.Length, myIntPtr);
                // Save local password and locking data
                Monitor.Enter(m_DataLock);
                byte[] MyBuffer = new byte[System.Runtime.InteropServices.Marshal.SizeOf(this.m_Data)];
                Monitor.Exit(m_DataLock);
                int MyIndex=0;
                Monitor.Enter(m_DataLock);
                m_Data.Save(ref MyIndex,MyBuffer);
                Monitor.Exit(m_DataLock);
                pstm.Write( MyBuffer, MyBuffer.Length, myIntPtr);


                IPersistStream myMemory = m_ActiveMemory;
                Monitor.Enter(m_DataLock);
                // The active memory is saved back to its own slot first, so that unsaved edits to
                // it are included in the file.
                m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(0,System.IO.SeekOrigin.Begin);
                myMemory.Save(m_UnitMemories[m_Data.nActiveMemoryNumber-1],0);
                Monitor.Exit(m_DataLock);

                // Each stored slot is loaded into the active memory and then written to the file,
                // so the file holds all 64 memories in slot order. A null slot writes the active
                // memory's current contents in its place, which keeps the file at 64 entries.
                for(i=0;i<COBRINOConstants.MAX_MEMORIES;i++)
                {
                    if(null!=m_UnitMemories[i] )
                    {
                        ((CDN9340Memory)myMemory).SavingToFile=true;
                        m_UnitMemories[i].MS_Seek(0,System.IO.SeekOrigin.Begin);
                        myMemory.Load(m_UnitMemories[i]);
                    }
                    myMemory.Save(pstm,0);
                    ((CDN9340Memory)myMemory).SavingToFile=false;
                }
                // Reloads the active slot so the active memory shows the recalled memory again
                // after the save loop has loaded every slot into it.
                Monitor.Enter(m_DataLock);
                ((CDN9340Memory)myMemory).SavingToFile=true;
                m_UnitMemories[m_Data.nActiveMemoryNumber-1].MS_Seek(0,System.IO.SeekOrigin.Begin);
                myMemory.Load(m_UnitMemories[m_Data.nActiveMemoryNumber-1]);
                ((CDN9340Memory)myMemory).SavingToFile=false;
                Monitor.Exit(m_DataLock);
                m_ActiveMemory=(CDN9340Memory)myMemory;
                myMemory=null;

                #region Save assigned port
                myPosition=0;
                // The port name is written as 13 bytes: 12 characters padded with spaces, then a
                // zero. Load reads back the same 13 bytes after the 64 memories.
                byte[] myData = new byte[13];
                // allow port name to be 12 bytes long + null terminator
                string myPortName = m_PortConfig.AssignedPort;
                int myPortNameLength=myPortName.Length;
                for(int y=0;y<COBRINOConstants.PORTNAMELENGTH;y++)
                {
                    if(y<myPortNameLength)
                    {
                        myData[myPosition++]=(byte)myPortName[y] ;
                    }
                    else
                    {
                        myData[myPosition++]=0x20;
                    }
                }
                // Add NULL terminator
                myPosition++;
                pstm.Write( myData, myData.Length, myIntPtr);
                #endregion
            }
            catch(Exception ex)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error,ex.Message,"Error Saving Helix EQ Unit");
            }
        }
        #endregion

        #region Event handlers
        // <summary>
        // Event handler to notify display that the unit address has changed
        // </summary>

        public delegate void UnitAddressChanged(short Address);
        public event UnitAddressChanged OnUnitAddressChanged = null;

        // <summary>
        // Event handler to notify display that the unit name has changed
        // </summary>
        public delegate void UnitNameChanged(string UnitName);
        public event UnitNameChanged OnUnitNameChanged = null;

        // <summary>
        // Event handler to notify display that the unit has problem talking with display
        // </summary>
        public delegate void OnlineChanged(eDeviceStatus UnitName);
        public event OnlineChanged OnOnlineChanged = null;

        // <summary>
        // Event handler to notify display that the port ame has been changed
        // </summary>
        public delegate void PortNameChange(string NewPort);
        public event PortNameChange OnPortNameChange =null;

        // Solo input selected event
        public event AutoSoloReceived OnAutoSoloReceived = null;
        // Meter packet event handler
        public event MeterPacket OnMeterPacketReceived = null;

        #endregion
        #region private properties
        // <summary>
        // Current file format version
        // </summary>
        private const byte FILE_VERSION=3;
        // <summary>
        // Erase flash acknowledge event
        // </summary>
        private System.Threading.AutoResetEvent m_hWaitReplyEventEraseFlash;
        private string m_UnitName;
        private bool m_Metering;
        private UnitData m_Data;
        private readonly object m_DataLock=new object();
        private readonly object m_UnitNameLock=new object();
        private readonly object m_PassWordLock=new object();
        private COBRINOMessagingObject m_MsgObj;
        private string m_PassWord;
        private CDN9340Memory m_ActiveMemory;
        // <summary>
        // Array of 64 user memories
        // </summary>
        private CKT_UCOMISTREAMImpl[] m_UnitMemories=null;
        /// <summary>
        /// 255 means no solo channel has been seen yet, so the first meter packet is reported.
        /// </summary>
        private byte m_LastSoloChannel=255;

        // <summary>
        // Timer object
        // </summary>
        private CKT_MeterTimer m_MeterTimer=null;
        // <summary>
        // Timer callback counter
        // Wait 10 timer ticks between meter requests when metering is off
        // </summary>
        private short m_TimerCounter=0;
        private bool m_Dirty=true;
        private IKT_DevicePortConfiguration2 m_PortConfig=new CKT_DevicePortConfiguration2();
        private IKT_UnitNumberGenerator m_UnitNumberGenerator=null;
        #endregion
    }
}
