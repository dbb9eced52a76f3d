// Stand-in for the LibUsbDotNet USB library: the device registry is empty (no USB device attached), so finding or opening a device yields nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using LibUsbDotNet.Descriptors;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public abstract class UsbDevice
    {
        /// <summary>All registered USB devices; none here.</summary>
        public static UsbRegDeviceList AllDevices
        {
            get { return new UsbRegDeviceList(); }
        }

        /// <summary>The first registered device whose serial string matches the finder, or null.</summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            // AllDevices is a new empty list in this stub, so the loop body never runs and every
            // finder gets null.
            foreach (UsbRegistry registry in AllDevices)
            {
                if (registry.Open(out UsbDevice device))
                {
                    // Only the serial number is compared here, whereas the library's
                    // UsbDeviceFinder can also match vendor ID, product ID, revision and device
                    // interface GUID.
                    if (device.Info.SerialString == finder.SerialNumber)
                    {
                        return device;
                    }
                    device.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing in this stub, while the library's Exit frees its resources at the end of
        /// the program.
        /// </summary>
        public static void Exit()
        {
        }

        public abstract bool IsOpen { get; }
        public abstract UsbDeviceInfo Info { get; }
        public abstract bool Close();
        public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID);
        public abstract UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID);
    }

    /// <summary>A whole device that can be configured (libusb-1.0 devices).</summary>
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool SetAltInterface(int alternateID);
        bool ReleaseInterface(int interfaceID);
        bool Close();
    }

    public abstract class UsbEndpointBase : IDisposable
    {
        public abstract UsbEndpointInfo EndpointInfo { get; }
        public abstract void Dispose();
    }

    public abstract class UsbEndpointReader : UsbEndpointBase
    {
        public abstract event EventHandler<EndpointDataEventArgs> DataReceived;
        public abstract bool DataReceivedEnabled { get; set; }
        public abstract int ReadBufferSize { get; set; }
    }

    public abstract class UsbEndpointWriter : UsbEndpointBase
    {
        public abstract ErrorCode Write(byte[] buffer, int timeout, out int transferLength);
        public abstract ErrorCode Write(byte[] buffer, int offset, int count, int timeout, out int transferLength);
    }
}

namespace LibUsbDotNet.Main
{
    public class UsbDeviceFinder
    {
        public UsbDeviceFinder(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; }
    }

    public abstract class UsbRegistry
    {
        public abstract bool Open(out UsbDevice usbDevice);
    }

    public class UsbRegDeviceList : IEnumerable<UsbRegistry>
    {
        private readonly List<UsbRegistry> registries = new List<UsbRegistry>();

        public IEnumerator<UsbRegistry> GetEnumerator()
        {
            return registries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UsbEndpointInfo
    {
        public UsbEndpointDescriptor Descriptor { get; set; }
    }

    public class EndpointDataEventArgs : EventArgs
    {
        public byte[] Buffer { get; set; }
        public int Count { get; set; }
    }

    public enum ErrorCode
    {
        /// <summary>
        /// Only None is defined here, while the library's ErrorCode holds many failure values.
        /// </summary>
        None = 0
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81
    }

    public enum WriteEndpointID : byte
    {
        Ep02 = 0x02
    }
}

namespace LibUsbDotNet.Info
{
    public class UsbDeviceInfo
    {
        public string SerialString { get; set; }
        public string ProductString { get; set; }
        public UsbDeviceDescriptor Descriptor { get; set; }
    }
}

namespace LibUsbDotNet.Descriptors
{
    public class UsbDeviceDescriptor
    {
        public short VendorID { get; set; }
        public short ProductID { get; set; }
    }

    public class UsbEndpointDescriptor
    {
        public short MaxPacketSize { get; set; }
    }
}

namespace LibUsbDotNet.LibUsb
{
    /// <summary>A device opened through libusb-1.0; it also makes this namespace visible to other assemblies.</summary>
    public abstract class LibUsbDevice : UsbDevice
    {
    }
}
