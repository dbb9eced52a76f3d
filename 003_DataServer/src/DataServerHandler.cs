/*
 * Event-argument types for three device events: a status change with its serial number, a new
 * measurement's serial, file name and Id, and a pExe end result with its temperature source.
 */
using System;

namespace DataServer {
    public class DeviceStatusEventArgs : EventArgs {
        public string SerialNumber { get; set; }
        public ThriftDataServerManager.DeviceStatus DeviceStatus { get; set; }
    }

    public class MeasurementAddedEventArgs : EventArgs {
        public string SerialNumber;
        public string FileName;
        public int Id;
    }

    public class PexeEndedEventArgs : EventArgs {
        public int pExeEndResult { get; set; }
        public Shared.TDeviceTempSource TempSource { get; set; }
    }
}
