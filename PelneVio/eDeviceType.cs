using PelneVio;

// ======================================================================

// enum defining the various types of devices that can use the protocol
namespace PelneVio {
    public enum eDeviceType
    {
        DEVICE_DN9340 = 0,
        DEVICE_DN9344 = 1,
        DEVICE_DN9848 = 2,
        DEVICE_H1000 = 3,
        DEVICE_DN9848_PLUS = 4,
        DEVICE_DN9340_PLUS = 5,
        DEVICE_DN9344_PLUS = 6,
        /// <summary>
        /// Upper bound for device values. It is not a device.
        /// </summary>
        MaxNoOfDeviceTypes = 256,
        /// <summary>
        /// Count of real device types, 0 to 6. Update it when a device is added.
        /// </summary>
        NoOfDeviceTypes = 7
    } ;
};
