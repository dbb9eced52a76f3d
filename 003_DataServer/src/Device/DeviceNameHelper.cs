/*
 * Decodes the identifier fields of a DeviceRecord into a DeviceName value. GetDeviceName converts
 * the fields and then picks one of three lookup tables: pip type when the caller flags the record
 * as Atmel, PLD id when that is below 15, and device id otherwise. The private helpers narrow a
 * family down to a variant using revision numbers, a serial number prefix or bits of Config15. A
 * helper that meets an unmapped value throws ArgumentOutOfRangeException, which GetDeviceName logs
 * and turns into DeviceName.Unknown. The class holds no state apart from its static logger.
 */
using System;
using System.Collections;
using NLog;
using ThriftDataServer;

namespace DataServer.Device
{
    internal class DeviceNameHelper
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns DeviceName.Unknown instead of throwing when a lookup has no entry. Other
        /// exceptions are not caught and reach the caller, such as an OverflowException from
        /// Convert.ToInt16 for a value outside the Int16 range, or a NullReferenceException from a
        /// null serial number on the StartsWith paths.
        /// </summary>
        internal DeviceName GetDeviceName(DeviceRecord deviceRecord, bool isAtmel)
        {
            var deviceId = Convert.ToInt16(deviceRecord.DeviceID);
            var pipId = deviceRecord.PipID;
            var pldId = Convert.ToInt16(deviceRecord.PldID);
            var pipType = deviceRecord.PipType;
            var pipRevision = Convert.ToInt16(deviceRecord.PipRevision);
            var revisionId = Convert.ToInt16(deviceRecord.RevisionID);
            var serialNumber = deviceRecord.SerialNumber;
            // Config15 is cast to short, which keeps only the low 16 bits under default unchecked
            // arithmetic, and is then split into bits. On a little-endian machine index 0 is the
            // least significant bit, so Config15 = 5 (binary 101) makes Get(0) and Get(2) true.
            var config15 = new BitArray(BitConverter.GetBytes((short)deviceRecord.Config15));

            try
            {
                // Atmel records are decided by pip type alone: 1 to 3 go on to the pip id table, 4
                // to 9 name a device directly, and any other value, including 0, ends as Unknown.
                if (isAtmel)
                {
                    switch (pipType)
                    {
                        case 1:
                        case 2:
                        case 3:
                            return DetermineDeviceNameUsingPipId(pipId, pipRevision, revisionId, config15);
                        case 4:
                            return DeviceName.DemoStat;
                        case 5:
                            return DeviceName.QuadChannelDemoStat;
                        case 6:
                            return DeviceName.IviCycleD1000;
                        case 7:
                            return DeviceName.PocketStatDC;
                        case 8:
                            return DeviceName.OctoStat200DC;
                        case 9:
                            return DeviceName.IviCycleD3000;
                        default:
                            throw new ArgumentOutOfRangeException(pipType.ToString(), "Could not determine device name based on pip type");
                    }
                }
                // Negative pldIds also take this branch, and they hit the default case there, as
                // do 1 and 3. A pldId of 15 or more goes to the device id table instead.
                if (pldId < 15)
                {
                    return DetermineDeviceNameUsingPldId(pldId, serialNumber, config15);
                }
                return DetermineDeviceUsingDeviceId(deviceId, pipId, pipRevision, revisionId, serialNumber, config15);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // The unmapped value was passed as the exception's parameter name, so it shows up
                // in the logged exception next to the record text.
                logger.Fatal(ex, $"Could not map device to a device name: {deviceRecord}", deviceRecord.ToString());
            }

            // Reached only after a caught lookup failure, because every successful branch returns
            // inside the try.
            return DeviceName.Unknown;
        }

        /// <summary>
        /// Ids 2, 4, 5, 6, 15 and 20 are forwarded to DetermineSModulePip, which has a case for
        /// each of them, so its default never fires from here. Elsewhere bit 0 picks between two
        /// sizes of one family: for example, pipId 10 with bit 0 set gives XP10, and with bit 0
        /// clear gives XP40.
        /// </summary>
        private DeviceName DetermineDeviceNameUsingPipId(int pipId, int pipRevision, int revisionId, BitArray config15)
        {
            switch (pipId)
            {
                case 0:
                    return config15.Get(0) ? DeviceName.OctoStat200 : DeviceName.OctoStat30;
                case 1:
                    return DetermineVertexOneOrC(pipRevision);
                case 2:
                case 4:
                case 5:
                case 6:
                case 15:
                case 20:
                    return DetermineSModulePip(pipId, config15);
                case 3:
                    return DetermineDModulePip(revisionId, pipRevision, config15);
                case 7:
                    return DeviceName.OctoStat5000;
                case 8:
                    return DeviceName.QModule;
                case 9:
                    return DeviceName.Vertex1A;
                case 10:
                    return config15.Get(0) ? DeviceName.XP10 : DeviceName.XP40;
                case 11:
                    return DeviceName.XP20;
                case 12:
                    return DeviceName.PocketStat2;
                case 13:
                    return config15.Get(0) ? DeviceName.IviCyle200 : DeviceName.IviCyle30;
                case 14:
                    return config15.Get(0) ? DeviceName.IviCycleC1000 : DeviceName.IviCycleC3000;
                case 16:
                    return DeviceName.GarteniaStat2;
                case 17:
                    return DeviceName.CompactStat2;
                case 18:
                    return DeviceName.RegenCycler;
                case 19:
                    return DeviceName.HE80;
                default:
                    throw new ArgumentOutOfRangeException(pipId.ToString(), "Could not determine device name based on pipId");
            }
        }

        /// <summary>
        /// Ids 1 and 3 have no case here and throw.
        /// </summary>
        private DeviceName DetermineDeviceNameUsingPldId(int pldId, string serialNumber, BitArray config15)
        {
            switch (pldId)
            {
                case 2:
                case 4:
                case 6:
                case 9:
                case 12:
                case 14:
                    return DeviceName.GarteniaStat;
                case 0:
                case 13:
                    return DeviceName.CompactStat;
                case 5:
                    // Both cases of B are accepted here, unlike the uppercase-only V test in the
                    // device id table. Serial "b123" gives CompactStat and "A123" gives
                    // GarteniaStat.
                    return serialNumber.StartsWith("B") || serialNumber.StartsWith("b") ? DeviceName.CompactStat : DeviceName.GarteniaStat;
                case 7:
                case 8:
                case 10:
                    return DeviceName.GarteniaStatXR;
                case 11:
                    return config15.Get(0) ? DeviceName.SModule10V5A : DeviceName.SModule10V2_5A;
                default:
                    throw new ArgumentOutOfRangeException(pldId.ToString(), "Could not determine device name based on pldId");
            }
        }

        /// <summary>
        /// Ids 18 to 20, ids above 24 and negative ids have no case. Ids 10 to 15 resolve exactly
        /// as pip ids 0, 1, 8, 7, 10 and 11 do in DetermineDeviceNameUsingPipId.
        /// </summary>
        private DeviceName DetermineDeviceUsingDeviceId(int deviceId, int pipId, int pipRevision, int revisionId, string serialNumber, BitArray config15)
        {
            switch (deviceId)
            {
                case 0:
                    return DeviceName.GarteniaStat;
                case 1:
                    return DeviceName.GarteniaStat20V;
                case 2:
                    return DeviceName.CompactStat;
                case 3:
                    // A serial starting with uppercase V selects the Vertex variants. Otherwise
                    // pipId -1 selects the revision-based table and any other pip id selects the
                    // pip-based one. For example, serial "S1" with pipId 5 gives SModule20V2A.
                    return serialNumber.StartsWith("V")
                        ? DetermineVertexWithSModuleBase(pipId, revisionId, config15)
                        : pipId == -1 ? DetermineSModule(revisionId, config15) : DetermineSModulePip(pipId, config15);
                case 4:
                    return DeviceName.GarteniaStatXRE;
                case 5:
                    return DetermineVertex(revisionId, config15);
                case 6:
                    return DeviceName.PocketStat;
                case 7:
                    // With pipId -1 only bit 0 decides: clear gives DModule2_5A and set gives
                    // DModule500mA10. Other pip ids go through DetermineDModulePip.
                    return pipId == -1
                        ? (config15.Get(0) == false ? DeviceName.DModule2_5A : DeviceName.DModule500mA10)
                        : DetermineDModulePip(revisionId, pipRevision, config15);
                case 8:
                    return DeviceName.Vertex10A;
                case 9:
                    return DeviceName.PipTestBoard;
                case 10:
                    return config15.Get(0) ? DeviceName.OctoStat200 : DeviceName.OctoStat30;
                case 11:
                    return DetermineVertexOneOrC(pipRevision);
                case 12:
                    return DeviceName.QModule;
                case 13:
                    return DeviceName.OctoStat5000;
                case 14:
                    return config15.Get(0) ? DeviceName.XP10 : DeviceName.XP40;
                case 15:
                    return DeviceName.XP20;
                case 16:
                    return DeviceName.SModule20A;
                case 17:
                    return DeviceName.DemoStat;
                case 21:
                    return DeviceName.IviCycleD1000;
                case 22:
                    return DeviceName.PocketStatDC;
                case 23:
                    return DeviceName.IviCycleD3000;
                case 24:
                    return DeviceName.OctoStat200DC;
                default:
                    throw new ArgumentOutOfRangeException(deviceId.ToString(), "Could not determine device name based on deviceId");
            }
        }

        /// <summary>
        /// Only revisions 3, 5 and 7 give VertexC; every other value, including 0 and negatives,
        /// gives VertexOne.
        /// </summary>
        private DeviceName DetermineVertexOneOrC(int pipRevision)
        {
            switch (pipRevision)
            {
                case 3:
                case 5:
                case 7:
                    return DeviceName.VertexC;
                default:
                    return DeviceName.VertexOne;
            }
        }

        /// <summary>
        /// Bit 0 is tested before bit 2, so a record with both bits set is Vertex100mA. By the last
        /// line bit 0 is known to be clear, so revisionId alone decides: 3 gives VertexNo10nA and 4
        /// gives Vertex1A.
        /// </summary>
        private DeviceName DetermineVertex(int revisionId, BitArray config15)
        {
            if (config15.Get(0)) return DeviceName.Vertex100mA;
            if (config15.Get(2)) return DeviceName.VertexIO;
            return (revisionId < 4 && config15.Get(0) == false) ? DeviceName.VertexNo10nA : DeviceName.Vertex1A;
        }

        /// <summary>
        /// revisionId 2 wins regardless of the bits. Revision 0 with bit 0 set gives DModule2_5A.
        /// Everything else is decided by pipRevision: 0 gives DModule500mA10 and any other value
        /// gives DModule500mA1.
        /// </summary>
        private DeviceName DetermineDModulePip(int revisionId, int pipRevision, BitArray config15)
        {
            if (revisionId == 2) return DeviceName.DModule20V;
            if (revisionId == 0 && config15.Get(0))
            {
                return DeviceName.DModule2_5A;
            }

            return pipRevision == 0 ? DeviceName.DModule500mA10 : DeviceName.DModule500mA1;
        }

        /// <summary>
        /// Called only on the device id 3 path with pipId -1. Revisions 0 to 4 share one bit-0
        /// choice, and revision 7 or higher, or a negative revision, throws and so ends as Unknown.
        /// </summary>
        private DeviceName DetermineSModule(int revisionId, BitArray config15)
        {
            switch (revisionId)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return config15.Get(0) ? DeviceName.SModule10V5A : DeviceName.SModule10V2_5A;
                case 5:
                    return DeviceName.SModule20V2A;
                case 6:
                    return DeviceName.SModule10A;
                default:
                    throw new ArgumentOutOfRangeException(revisionId.ToString(), "Could not determine sModule based on revision id");
            }
        }

        /// <summary>
        /// Covers exactly the six pip ids that DetermineDeviceNameUsingPipId forwards. From the
        /// device id 3 path any other pip id can reach the default and throw.
        /// </summary>
        private DeviceName DetermineSModulePip(int pipId, BitArray config15)
        {
            switch (pipId)
            {
                case 2:
                    return DeviceName.SModule10A;
                case 4:
                    return DeviceName.SModule50V1A;
                case 5:
                    return DeviceName.SModule20V2A;
                case 6:
                    return config15.Get(0) ? DeviceName.SModule10V5A : DeviceName.SModule10V2_5A;
                case 15:
                    return DeviceName.SModule20A;
                case 20:
                    return DeviceName.SModule30V2A;
                default:
                    throw new ArgumentOutOfRangeException(pipId.ToString(), "Could not determine sModule based on pip id");
            }
        }

        /// <summary>
        /// Accepts the same revision and pip id keys as DetermineSModule and DetermineSModulePip,
        /// but bit 0 also splits the 50 V, 20 V and 30 V parts into 1 A variants. For example,
        /// pipId 20 with bit 0 set gives Vertex30V1A.
        /// </summary>
        private DeviceName DetermineVertexWithSModuleBase(int pipId, int revisionId, BitArray config15)
        {
            if (pipId == -1)
            {
                switch (revisionId)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        return DeviceName.Vertex5A;
                    case 5:
                        return config15.Get(0) ? DeviceName.Vertex20V1A : DeviceName.Vertex20V;
                    case 6:
                        return DeviceName.Vertex10A;
                    default:
                        throw new ArgumentOutOfRangeException(revisionId.ToString(), "Could not determine sModule based on revision id");
                }
            }

            switch (pipId)
            {
                case 2:
                    return DeviceName.Vertex10A;
                case 4:
                    return config15.Get(0) ? DeviceName.Vertex50V1A : DeviceName.Vertex50V;
                case 5:
                    return config15.Get(0) ? DeviceName.Vertex20V1A : DeviceName.Vertex20V;
                case 6:
                    return DeviceName.Vertex5A;
                case 15:
                    return DeviceName.Vertex20A;
                case 20:
                    return config15.Get(0) ? DeviceName.Vertex30V1A : DeviceName.Vertex30V;
                default:
                    throw new ArgumentOutOfRangeException(pipId.ToString(), "Could not determine sModule based on pip id");
            }
        }
    }
}
