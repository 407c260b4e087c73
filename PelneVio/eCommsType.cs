namespace PelneVio {
    // ======================================================================
    /* This enum defines the methods used for communication with the H1 board */
    public enum eCommsType
    {
        SerialPort = 0,
        EthernetSocket = 1,
        FirewireChannel = 2,
        /// <summary>
        /// Upper bound for comms type values. It is not a real link type.
        /// </summary>
        MaxNoOfCommsTypes = 256,
        /// <summary>
        /// Count of real link types, 0 to 2.
        /// </summary>
        NoOfCommsTypes = 3
    };
    }
