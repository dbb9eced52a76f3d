/*
 * Defines the data shapes used while turning instrument packets into results. The main one is a
 * 16-byte raw measurement record whose bytes can be read as named fields, as 16-bit words or as
 * single bytes. Record structs hold IDF output: pre, point, OCP, analog, LSV, FRA and progress
 * data. Most IDF records carry a HasData flag that is false in a default-constructed value, so
 * such a record reads as empty until filled. The fi1_ constants name slot positions 0 to 31 of an
 * indexed array, and RPeripheralGroup is the one type with logic, deriving two line numbers from
 * its packed GroupNr.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ThriftDataServer;

namespace DataServer
{
    /// <summary>
    /// Serves only as a container for nested types and constants; it declares no instance fields or
    /// methods of its own.
    /// </summary>
    public class PacketProcessorData
    {
        #region PacketProcessorTypes
        /// <summary>
        /// Explicit layout with Size 16 makes the named fields, the ushort words D1 to D6, DCR and
        /// DFlags, and the bytes b0 to b15 all overlay the same 16 bytes, so writing through one
        /// view changes the others. For example, DCR at offset 6 spans CR (byte 6) and BCR (byte
        /// 7); on a little-endian machine CR is the low byte of DCR.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        public struct MeasurementDataStruct
        {
            [FieldOffset(0)]
            public ushort DataX;
            [FieldOffset(2)]
            public ushort DataY;
            [FieldOffset(4)]
            public byte GainX;
            [FieldOffset(5)]
            public byte GainY;
            [FieldOffset(6)]
            public byte CR;
            [FieldOffset(7)]
            public byte BCR;
            [FieldOffset(8)]
            public byte Status;
            [FieldOffset(9)]
            public byte Flags;
            [FieldOffset(10)]
            public byte Config1;
            [FieldOffset(11)]
            public byte Config2;
            /// <summary>
            /// Data1 shares offsets 12 and 13 with D4, b12 and b13, and Data2 shares offsets 14 and
            /// 15 with D5, b14 and b15.
            /// </summary>
            [FieldOffset(12)]
            public ushort Data1;
            [FieldOffset(14)]
            public ushort Data2;
            //additional
            [FieldOffset(0)]
            public ushort D1;
            [FieldOffset(2)]
            public ushort D2;
            /// <summary>
            /// D6 covers GainX at offset 4 and GainY at offset 5, so it reads or writes both gains
            /// as one word.
            /// </summary>
            [FieldOffset(4)]
            public ushort D6;
            [FieldOffset(6)]
            public ushort DCR;
            /// <summary>
            /// DFlags spans Status (offset 8) and Flags (offset 9).
            /// </summary>
            [FieldOffset(8)]
            public ushort DFlags;
            /// <summary>
            /// D3 spans Config1 and Config2 at offsets 10 and 11.
            /// </summary>
            [FieldOffset(10)]
            public ushort D3;
            [FieldOffset(12)]
            public ushort D4;
            [FieldOffset(14)]
            public ushort D5;
            /// <summary>
            /// The byte view maps b0 to b15 one to one onto offsets 0 to 15; b0 and b1 are the two
            /// bytes of DataX and D1.
            /// </summary>
            [FieldOffset(0)]
            public byte b0;
            [FieldOffset(1)]
            public byte b1;
            [FieldOffset(2)]
            public byte b2;
            [FieldOffset(3)]
            public byte b3;
            [FieldOffset(4)]
            public byte b4;
            [FieldOffset(5)]
            public byte b5;
            [FieldOffset(6)]
            public byte b6;
            [FieldOffset(7)]
            public byte b7;
            [FieldOffset(8)]
            public byte b8;
            [FieldOffset(9)]
            public byte b9;
            [FieldOffset(10)]
            public byte b10;
            [FieldOffset(11)]
            public byte b11;
            [FieldOffset(12)]
            public byte b12;
            [FieldOffset(13)]
            public byte b13;
            [FieldOffset(14)]
            public byte b14;
            [FieldOffset(15)]
            public byte b15;
        };

        /// <summary>
        /// Tags of processed records that have no type number of their own in PacketProcessorConfig.
        /// </summary>
        public enum ResultData : byte
        {
            /// <summary>
            /// The values are set explicitly and leave gaps, so they do not follow declaration
            /// order and a new member must not reuse 9, 10 or 12.
            /// </summary>
            EISingleData = 9,
            EIStatusFlags = 10,
            EndCycle = 12
        }

        public enum ProgressRecordState : int
        {
            New = 0,
            DefaultInserted = 1,
            RunningProgress = 2
        }

        /// <summary>
        /// The array reference is null in a default-constructed frame; the three counts are kept
        /// beside it and are not tied to its size by this struct.
        /// </summary>
        public struct Rfraframe
        {
            public ushort n_channels;
            public ushort np_in_frame;
            public ushort n_cycles;
            public double interval;
            public float[,] fradata;
        }

        public struct RmethodRecord
        {
            public byte[] TimeStampByteArray;
        }
        #endregion

        #region IdfTypes
        public struct IDFPreRecord
        {
            public bool HasData;

            public double T;
            public double Y;
            public double Z;
        }

        public struct IDFPointRecord
        {
            public double T;
            public double X;
            public double Y;
            public double Z;
            /// <summary>
            /// Nullable, so a point with no value has Q equal to null rather than zero.
            /// </summary>
            public double? Q;
            public uint Status;
            public int MeasurementPartID;
            public int WEXChannel;
        }

        public struct IDFOCPRecord
        {
            public bool HasData;

            public double T;
            public double E;
            public bool Replace;
        }

        public struct IDFAnalogRecord
        {
            public bool HasData;

            public int Channel1;
            public int Channel2;
            public double Y1;
            public double Y2;
        }

        public struct IDFLsvRecord
        {
            public bool HasData;

            /// <summary>
            /// Line is null in a default-constructed record, so code reading it depends on the list
            /// having been assigned.
            /// </summary>
            public System.Collections.Generic.List<System.Tuple<double, double>> Line;
        }

        public struct IDFFraRecord
        {
            public bool HasData;

            public System.Collections.Generic.List<ResultFraRecord> IDFFraData;
        }

        public struct IDFProgressList
        {
            public IDFProgressRecord[] ProgressRecord;
        }

        /// <summary>
        /// The timestamp is stored as separate byte fields from Cen down to Sec100 rather than as a
        /// single date value, and RecordState starts at New (0) in a default record.
        /// </summary>
        public struct IDFProgressRecord
        {
            public bool HasData;

            public ProgressRecordState RecordState;
            public int MeasurementPartID;
            public ushort Level;
            public ushort Cycle;
            public ushort TStep;
            public ushort SequenceIndex;
            public ushort SequenceDepth;
            public ushort UserCycle;
            public short MuxChannel;
            public short WEXChannel;
            public byte Cen;
            public byte Year;
            public byte Mon;
            public byte Day;
            public byte Hour;
            public byte Min;
            public byte Sec;
            public byte Sec100;
            public double MeasValue;
        }
        #endregion

        #region TGarteniaTestTypes
        public struct RealMeasurementDataStruct
        {
            public double DataX;
            public double DataY;
            public byte CR;
            public byte BCR;
            public byte Status;
            public byte Flags;
        }
        #endregion

        #region PacketProcessorData
        /// <summary>
        /// The constants are consecutive indices 0 to 31, so an array indexed by them needs at
        /// least 32 entries.
        /// </summary>
        public const int
          fi1_Freq = 0,
          fi1_Cr = 1,
          fi1_Status = 2,
          fi1_gainx = 3,
          fi1_gainy = 4,
          fi1_Config2 = 5,
          fi1_LastEdc = 6,
          fi1_LastIdc = 7,
          fi1_Ocp = 8,
          fi1_Date1 = 9,
          fi1_Date2 = 10,
          fi1_Bcr = 11,
          fi1_Z1 = 12,
          fi1_Z2 = 13,
          fi1_15 = 14,
          fi1_16 = 15,
          fi1_cosx = 16,
          fi1_sinx = 17,
          fi1_cosy = 18,
          fi1_siny = 19,
          fi1_Duration = 20,
          fi1_22 = 21,
          fi1_23 = 22,
          fi1_cos3x = 23,
          fi1_sin3x = 24,
          fi1_cos3y = 25,
          fi1_sin3y = 26,
          fi1_Data1 = 27,
          fi1_Data2 = 28,
          fi1_FraQual = 29,
          fi1_Ohr = 30,
          fi1_Dummy = 31;

        public struct RpreampDataStruct
        {
            public double X;
            public double Y;
        }

        /// <summary>
        /// Members have implicit values 0 to 25 in declaration order; inserting one in the middle
        /// shifts every later value, and ITD_Vertex (0) is what a default Rac_settings holds.
        /// </summary>
        public enum TGarteniaTestDeviceId
        {
            ITD_Vertex, ITD_MStat, ITD_IStat, ITD_CStatIcs50, ITD_IStat8MHz, ITD_CStat, ITD_CStatXre,
            ITD_PStat, ITD_MStatD, ITD_IStatXre, ITD_Vertex10A, ITD_Pip, ITD_SMod10A, ITD_Octo200, ITD_VertexOne,
            ITD_SMod10V5A, ITD_SMod20V25A, ITD_DModPip, ITD_QStat, ITD_VertexC, ITD_Octo5000, ITD_VtxOneAtmel, ITD_Octo30,
            ITD_XP40, ITD_XP20, ITD_PipAtmel
        }

        public struct Rac_settings
        {
            public double Xre;
            public double Yre;
            public double Xim;
            public double Yim;
            public double freq;
            public double gainx;
            public double gainy;
            public double Xre_cor;
            public double Xim_cor;
            public double Yre_cor;
            public double Yim_cor;
            public double z1cor;
            public double z2cor;
            public int fcontrol;
            public ushort fdetector;
            public ushort fdummy;
            public TGarteniaTestDeviceId deviceId;
            /// <summary>
            /// A is null until assigned.
            /// </summary>
            public byte[] A;
        }
        #endregion
        #region TGarteniaTestTypes

        /// <summary>
        /// Pairs a scale and an offset for each of X, Y, A1 and A2, alongside the range and gain
        /// bytes they apply to.
        /// </summary>
        public struct RDataScaleRecord
        {
            public double ScaleX;
            public double OffX;
            public double ScaleY;
            public double OffY;
            public double ScaleA1;
            public double OffA1;
            public double ScaleA2;
            public double OffA2;
            public byte CR;
            public byte BCR;
            public byte GainX;
            public byte GainY;
            public byte Booster;
            public byte XSetting;
            public byte Res1;
            public byte Res2;
        }

        public struct RPulserecord
        {
            public uint T;
            public ushort X1;
            public ushort Y1;
            public ushort X2;
            public ushort Y2;
            public ushort A1;
            public ushort A2;
        }

        public struct RScalerecord
        {
            public double OffX;
            public double OffY;
            public double ScaleX;
            public double ScaleY;
            public double OffA1;
            public double OffA2;
            public double ScaleA1;
            public double ScaleA2;
        }

        public struct ResultFraRecord
        {
            public int np;
            public double[,] fra_osc_data;
        }

        public struct ResultRecord
        {
            public double X;
            public double Y;
            public double Z;
        }

        public struct RBCmeasuredataStruct
        {
            public byte Packcode;
            /// <summary>
            /// T1 and DataQ are nullable, so records without a time or charge value carry null
            /// instead of zero.
            /// </summary>
            public uint? T1;
            public double DataX;
            public double DataY;
            public double? DataQ;
        }

        public struct FloatMeasurementDataStruct
        {
            public Byte DataType;
            public double DataX;
            public double DataY;
            public Byte CR;
            public Byte BCR;
            public Byte Status;
            public Byte PackFlags;
            public Byte Flags;
            public double Data1;
            public double Data2;
            public Byte Config1;
            public Byte Config2;
            public double DataQ;
            public uint Time;
        }

        public struct RWE32measuredata
        {
            public ushort[] data;
        }

        public struct RWE32measuredataFloat
        {
            public float[] data;
        }

        /// <summary>
        /// GroupNr packs a module number in bits 2 and up and a channel-pair selector in bits 0 and
        /// 1.
        /// </summary>
        public struct RPeripheralGroup
        {
            public Boolean Available;
            public byte GroupNr;
            public double X;
            public double Y1;
            public double Y2;

            private int GetChanNo()
            {
                // The low two bits select an odd channel: 0 gives 1, 1 gives 3, 2 gives 5 and 3
                // gives 7.
                return ((GroupNr & 0x03) * 2) + 1;
            }

            private int GetModNo()
            {
                // Dropping the two selector bits gives the module, so GroupNr 13 (binary 1101) is
                // module 3.
                return GroupNr >> 2;
            }

            public int GetLineNo1()
            {
                return (GetModNo() * 8) + GetChanNo();
            }

            public int GetLineNo2()
            {
                return (GetModNo() * 8) + GetChanNo() + 1;
            }
        }

        public struct RRsCsGroup
        {
            public bool Available;
            public bool ScanMode;
            public double X;
            public double Rs;
            public double Cs;
            public double Z2;
            public double Frequency;
            public int Level;
            public int PointNumber;
        }

        #endregion
    }
}
