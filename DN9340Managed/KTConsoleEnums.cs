using System;

namespace DN9340Managed
{
    /// <summary>
    /// From PelneVio
    /// </summary>
    public enum eDeviceStatus
    {
        Offline = 0,
        /// <summary>
        /// The Rapide's name for a link that is not online; zero like Offline, the status a
        /// messaging object starts with.
        /// </summary>
        NotAvailable = 0,
        Online = 1,
        Unavailable = 2
    }

    /// <summary>
    /// Type of DN9340 object
    /// </summary>
    public enum eDeviceType
    {
        /// <summary>
        /// Counted from zero in the order listed, so the order must not change.
        /// </summary>
        DEVICE_DN9340 = 0,
        DEVICE_DN9344,
        DEVICE_DN9848,
        DEVICE_H1000,
        DEVICE_DN9848_PLUS,
        DEVICE_DN9340_PLUS,
        DEVICE_DN9344_PLUS,
        /// <summary>
        /// Stays one past the last real model, so new models go before it.
        /// </summary>
        NoOfDeviceTypes,
        /// <summary>
        /// Caps the type at the one-byte maximum, 255.
        /// </summary>
        MaxNoOfDeviceTypes = 0xFF
    };
}
