/*
 * Moves four records across a Thrift protocol. Three of them carry only scalar and enum fields.
 * The fourth carries a string-to-string map plus three nested records that serialize themselves.
 * Each record pairs its private fields with a public Isset struct: every property setter raises
 * the matching flag, and Write and ToString emit only flagged fields. Read walks the incoming
 * field stream by numeric id, assigns through the setters so the flags follow what was actually
 * received, and skips ids or wire types it does not expect. A Read followed by Write therefore
 * sends back the same fields, minus any unknown or mistyped ones.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace ThriftDataServer
{
    #region DeviceSettings
    /// <summary>
    /// Two enum values at ids 1 and 2, sent as I32, and ten booleans at ids 3 to 12, sent as Bool.
    /// Each one counts as present only through its flag in __isset.
    /// </summary>
    [Serializable]
    public class DeviceSettings : Thrift.Protocol.TBase
    {
        /// <summary>
        /// Backing fields start at the enum's zero value or false. An unassigned field and an
        /// explicit false or zero look the same here; only __isset tells them apart.
        /// </summary>
        private DeviceName _DeviceName;
        private DeviceType _DeviceType;
        private bool _IsPip;
        private bool _IsMultistat;
        private bool _IsBiStat;
        private bool _IsFra;
        private bool _HasLinScan;
        private bool _HasCoulometer;
        private bool _HasHiSens;
        private bool _Has20V;
        private bool _HasXR;
        private bool _ApplyRealValues;

        /// <summary>
        /// The flags are public and mutable. A caller can clear a flag to drop a field from Write
        /// and ToString without touching its value, or set one directly to send the current
        /// default.
        /// </summary>
        public Isset __isset;
        /// <summary>
        /// Holds one flag per field, using the same names. All flags start false, so a new instance
        /// serializes as an empty struct holding only the Stop marker.
        /// </summary>
        [Serializable]
        public struct Isset
        {
            public bool DeviceName;
            public bool DeviceType;
            public bool IsPip;
            public bool IsMultistat;
            public bool IsBiStat;
            public bool IsFra;
            public bool HasLinScan;
            public bool HasCoulometer;
            public bool HasHiSens;
            public bool Has20V;
            public bool HasXR;
            public bool ApplyRealValues;
        }

        /// <summary>
        /// Leaves every field at its default and every flag false. Values must be assigned through
        /// the properties before Write will send them.
        /// </summary>
        public DeviceSettings()
        {
        }

        /// <summary>
        /// Every setter in these records follows one rule: assigning any value, including the
        /// default, marks the field present. For example, IsPip = false still sets __isset.IsPip,
        /// so Write emits field 3 with value false.
        /// </summary>
        public DeviceName DeviceName
        {
            get
            {
                return _DeviceName;
            }
            set
            {
                // The flag is raised before the value is stored. Both happen on every assignment,
                // even when the new value equals the old one.
                __isset.DeviceName = true;
                this._DeviceName = value;
            }
        }

        public DeviceType DeviceType
        {
            get
            {
                return _DeviceType;
            }
            set
            {
                __isset.DeviceType = true;
                this._DeviceType = value;
            }
        }

        /// <summary>
        /// The ten Bool properties below all behave like this one. Only their wire ids, 3 through
        /// 12 in declaration order, tell them apart on the wire.
        /// </summary>
        public bool IsPip
        {
            get
            {
                return _IsPip;
            }
            set
            {
                __isset.IsPip = true;
                this._IsPip = value;
            }
        }

        public bool IsMultistat
        {
            get
            {
                return _IsMultistat;
            }
            set
            {
                __isset.IsMultistat = true;
                this._IsMultistat = value;
            }
        }

        public bool IsBiStat
        {
            get
            {
                return _IsBiStat;
            }
            set
            {
                __isset.IsBiStat = true;
                this._IsBiStat = value;
            }
        }

        public bool IsFra
        {
            get
            {
                return _IsFra;
            }
            set
            {
                __isset.IsFra = true;
                this._IsFra = value;
            }
        }

        public bool HasLinScan
        {
            get
            {
                return _HasLinScan;
            }
            set
            {
                __isset.HasLinScan = true;
                this._HasLinScan = value;
            }
        }

        public bool HasCoulometer
        {
            get
            {
                return _HasCoulometer;
            }
            set
            {
                __isset.HasCoulometer = true;
                this._HasCoulometer = value;
            }
        }

        public bool HasHiSens
        {
            get
            {
                return _HasHiSens;
            }
            set
            {
                __isset.HasHiSens = true;
                this._HasHiSens = value;
            }
        }

        public bool Has20V
        {
            get
            {
                return _Has20V;
            }
            set
            {
                __isset.Has20V = true;
                this._Has20V = value;
            }
        }

        public bool HasXR
        {
            get
            {
                return _HasXR;
            }
            set
            {
                __isset.HasXR = true;
                this._HasXR = value;
            }
        }

        public bool ApplyRealValues
        {
            get
            {
                return _ApplyRealValues;
            }
            set
            {
                __isset.ApplyRealValues = true;
                this._ApplyRealValues = value;
            }
        }

        /// <summary>
        /// Fills this instance by looping over field headers until the Stop marker arrives. A known
        /// id is accepted only with its expected wire type: I32 for ids 1 and 2, Bool for ids 3 to
        /// 12. Any other combination is skipped. Read does not reset state first, so fields absent
        /// from the stream keep the value and flag this object already had.
        /// </summary>
        public void Read(Thrift.Protocol.TProtocol iprot)
        {
            // Paired with the decrement in the finally block, so the protocol's depth counter is
            // restored even if a read throws partway through the struct.
            iprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TField field;
                iprot.ReadStructBegin();
                // The loop has no field count. It ends only when a Stop header arrives, and the
                // sending Write provides one through WriteFieldStop.
                while (true)
                {
                    field = iprot.ReadFieldBegin();
                    if (field.Type == Thrift.Protocol.TType.Stop)
                    {
                        break;
                    }
                    // Dispatch uses only the numeric id; field.Name is never consulted. A peer
                    // with different field names interoperates as long as its ids and wire types
                    // match.
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == Thrift.Protocol.TType.I32)
                            {
                                // The I32 is cast straight to the enum. C# does not range-check
                                // such casts, so a number with no declared member is stored as is,
                                // and ToString later prints it as a number.
                                DeviceName = (ThriftDataServer.DeviceName)iprot.ReadI32();
                            }
                            else
                            {
                                // A known id arrived with an unexpected wire type. The payload is
                                // consumed so the stream stays aligned for the next header, and
                                // the property and its flag are left untouched.
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == Thrift.Protocol.TType.I32)
                            {
                                DeviceType = (ThriftDataServer.DeviceType)iprot.ReadI32();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                // Assigning through the setter rather than the backing field
                                // raises __isset.IsPip, which is what lets a later Write send this
                                // field back.
                                IsPip = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 4:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                IsMultistat = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 5:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                IsBiStat = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 6:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                IsFra = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 7:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                HasLinScan = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 8:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                HasCoulometer = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 9:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                HasHiSens = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 10:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                Has20V = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 11:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                HasXR = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 12:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                ApplyRealValues = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;

                        // Ids outside 1 to 12 are skipped whole. Extra fields from a peer are
                        // tolerated, but they are not kept, so a later Write does not reproduce
                        // them.
                        default:
                            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    // Called after every field, including skipped ones, so begin and end calls
                    // stay paired as the protocol expects.
                    iprot.ReadFieldEnd();
                }
                // Reached only after the Stop header has broken the loop, which closes this struct
                // before the caller reads the next item.
                iprot.ReadStructEnd();
            }
            finally
            {
                // Runs on normal exit and on exceptions alike, undoing the increment made on
                // entry.
                iprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Writes only flagged fields, in ascending id order, then a Stop marker. For example,
        /// after setting only DeviceType and HasXR, the output holds field 2 (I32), then field 11
        /// (Bool), then Stop. A receiving Read then leaves IsPip and the rest false with their
        /// flags unset.
        /// </summary>
        public void Write(Thrift.Protocol.TProtocol oprot)
        {
            // Increments the depth counter on the output side as well, and the finally block
            // undoes it even if a write throws.
            oprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DeviceSettings");
                oprot.WriteStructBegin(struc);
                // One TField is reused for every field. Its Name, Type and ID are all reassigned
                // before each WriteFieldBegin, so nothing carries over from the previous field.
                Thrift.Protocol.TField field = new Thrift.Protocol.TField();
                // Flags decide presence, not values. A false bool or zero enum that was assigned
                // is still written, while an unassigned one is omitted even if its value is the
                // same.
                if (__isset.DeviceName)
                {
                    field.Name = "DeviceName";
                    field.Type = Thrift.Protocol.TType.I32;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    // The enum goes out as its underlying integer, matching the I32 cast on the
                    // read side. An undeclared numeric value is sent unchanged.
                    oprot.WriteI32((int)DeviceName);
                    oprot.WriteFieldEnd();
                }
                if (__isset.DeviceType)
                {
                    field.Name = "DeviceType";
                    field.Type = Thrift.Protocol.TType.I32;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteI32((int)DeviceType);
                    oprot.WriteFieldEnd();
                }
                if (__isset.IsPip)
                {
                    field.Name = "IsPip";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    // WriteBool sends the stored value. For the ten Bool fields, the flag tested
                    // just above is the only thing that decides whether the field appears at all.
                    oprot.WriteBool(IsPip);
                    oprot.WriteFieldEnd();
                }
                if (__isset.IsMultistat)
                {
                    field.Name = "IsMultistat";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 4;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(IsMultistat);
                    oprot.WriteFieldEnd();
                }
                if (__isset.IsBiStat)
                {
                    field.Name = "IsBiStat";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 5;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(IsBiStat);
                    oprot.WriteFieldEnd();
                }
                if (__isset.IsFra)
                {
                    field.Name = "IsFra";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 6;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(IsFra);
                    oprot.WriteFieldEnd();
                }
                if (__isset.HasLinScan)
                {
                    field.Name = "HasLinScan";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 7;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(HasLinScan);
                    oprot.WriteFieldEnd();
                }
                if (__isset.HasCoulometer)
                {
                    field.Name = "HasCoulometer";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 8;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(HasCoulometer);
                    oprot.WriteFieldEnd();
                }
                if (__isset.HasHiSens)
                {
                    field.Name = "HasHiSens";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 9;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(HasHiSens);
                    oprot.WriteFieldEnd();
                }
                if (__isset.Has20V)
                {
                    field.Name = "Has20V";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 10;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(Has20V);
                    oprot.WriteFieldEnd();
                }
                if (__isset.HasXR)
                {
                    field.Name = "HasXR";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 11;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(HasXR);
                    oprot.WriteFieldEnd();
                }
                if (__isset.ApplyRealValues)
                {
                    field.Name = "ApplyRealValues";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 12;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(ApplyRealValues);
                    oprot.WriteFieldEnd();
                }
                // This Stop marker is what ends the receiving Read loop at the struct boundary. It
                // is written even when no field is flagged.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Builds a debug string that lists only flagged fields as "Name: value", separated by
        /// commas. For example, with IsFra = true and HasXR = false assigned and nothing else, the
        /// result is DeviceSettings(IsFra: True, HasXR: False). With nothing set, it is
        /// DeviceSettings().
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder __sb = new System.Text.StringBuilder("DeviceSettings(");
            // __first suppresses the separator before the first printed field, because any subset
            // of fields may be present and the first one can be any of them.
            bool __first = true;
            if (__isset.DeviceName)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("DeviceName: ");
                // Appending an enum uses its ToString, which gives the member name, or the number
                // for an undeclared value.
                __sb.Append(DeviceName);
            }
            if (__isset.DeviceType)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("DeviceType: ");
                __sb.Append(DeviceType);
            }
            if (__isset.IsPip)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("IsPip: ");
                // StringBuilder.Append with a bool writes True or False with capital letters.
                __sb.Append(IsPip);
            }
            if (__isset.IsMultistat)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("IsMultistat: ");
                __sb.Append(IsMultistat);
            }
            if (__isset.IsBiStat)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("IsBiStat: ");
                __sb.Append(IsBiStat);
            }
            if (__isset.IsFra)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("IsFra: ");
                __sb.Append(IsFra);
            }
            if (__isset.HasLinScan)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("HasLinScan: ");
                __sb.Append(HasLinScan);
            }
            if (__isset.HasCoulometer)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("HasCoulometer: ");
                __sb.Append(HasCoulometer);
            }
            if (__isset.HasHiSens)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("HasHiSens: ");
                __sb.Append(HasHiSens);
            }
            if (__isset.Has20V)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("Has20V: ");
                __sb.Append(Has20V);
            }
            if (__isset.HasXR)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("HasXR: ");
                __sb.Append(HasXR);
            }
            if (__isset.ApplyRealValues)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("ApplyRealValues: ");
                __sb.Append(ApplyRealValues);
            }
            // The closing parenthesis is added even when no field was printed.
            __sb.Append(")");
            return __sb.ToString();
        }
    }
    #endregion

    #region DeviceTempLogInfo
    /// <summary>
    /// Follows the same pattern for three fields: two booleans at ids 1 and 2, and an enum from the
    /// Shared namespace at id 3, sent as I32.
    /// </summary>
    [Serializable]
    public class DeviceTempLogInfo : Thrift.Protocol.TBase
    {
        private bool _TempControl;
        private bool _TempExternal;
        /// <summary>
        /// Starts at the enum's zero value. Until it is set or read, __isset.TempSource stays false
        /// and the field is neither written nor printed.
        /// </summary>
        private Shared.TDeviceTempSource _TempSource;

        /// <summary>
        /// Public and mutable like the other records' flags. Clearing a flag here hides the field
        /// from Write and ToString.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset
        {
            public bool TempControl;
            public bool TempExternal;
            public bool TempSource;
        }

        /// <summary>
        /// Creates an instance with all three flags false, so Write would emit only the Stop
        /// marker.
        /// </summary>
        public DeviceTempLogInfo()
        {
        }

        public bool TempControl
        {
            get
            {
                return _TempControl;
            }
            set
            {
                __isset.TempControl = true;
                this._TempControl = value;
            }
        }

        public bool TempExternal
        {
            get
            {
                return _TempExternal;
            }
            set
            {
                __isset.TempExternal = true;
                this._TempExternal = value;
            }
        }

        public Shared.TDeviceTempSource TempSource
        {
            get
            {
                return _TempSource;
            }
            // As elsewhere, assigning even the zero enum member marks the field present.
            set
            {
                __isset.TempSource = true;
                this._TempSource = value;
            }
        }

        /// <summary>
        /// Accepts Bool for ids 1 and 2 and I32 for id 3. Anything else, including a known id with
        /// another wire type, is skipped without touching the object. Fields missing from the
        /// stream keep their previous state.
        /// </summary>
        public void Read(Thrift.Protocol.TProtocol iprot)
        {
            iprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TField field;
                iprot.ReadStructBegin();
                while (true)
                {
                    // Each header names an id and a wire type. The Stop check comes first because
                    // a Stop header carries no id to dispatch on.
                    field = iprot.ReadFieldBegin();
                    if (field.Type == Thrift.Protocol.TType.Stop)
                    {
                        break;
                    }
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                TempControl = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == Thrift.Protocol.TType.Bool)
                            {
                                TempExternal = iprot.ReadBool();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == Thrift.Protocol.TType.I32)
                            {
                                // An unchecked enum cast, the same as in DeviceSettings: any
                                // 32-bit value is accepted and stored.
                                TempSource = (Shared.TDeviceTempSource)iprot.ReadI32();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;

                        // Unknown ids are consumed and dropped, so they do not survive a later
                        // Write.
                        default:
                            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }
            finally
            {
                iprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// With TempExternal = true and TempSource assigned, the output is field 2, then field 3,
        /// then Stop. Field 1 is absent, and a receiving Read leaves TempControl false with its
        /// flag unset.
        /// </summary>
        public void Write(Thrift.Protocol.TProtocol oprot)
        {
            oprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DeviceTempLogInfo");
                oprot.WriteStructBegin(struc);
                // The single reused TField gets a fresh name, type and id inside each flagged
                // branch before being written.
                Thrift.Protocol.TField field = new Thrift.Protocol.TField();
                if (__isset.TempControl)
                {
                    field.Name = "TempControl";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(TempControl);
                    oprot.WriteFieldEnd();
                }
                if (__isset.TempExternal)
                {
                    field.Name = "TempExternal";
                    field.Type = Thrift.Protocol.TType.Bool;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(TempExternal);
                    oprot.WriteFieldEnd();
                }
                if (__isset.TempSource)
                {
                    field.Name = "TempSource";
                    field.Type = Thrift.Protocol.TType.I32;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    // Sent as the underlying integer, mirroring the cast in Read.
                    oprot.WriteI32((int)TempSource);
                    oprot.WriteFieldEnd();
                }
                // Always written, so the reader's loop ends even when no flag is set.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Prints only flagged fields. For example, with only TempControl = true, the result is
        /// DeviceTempLogInfo(TempControl: True).
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder __sb = new System.Text.StringBuilder("DeviceTempLogInfo(");
            bool __first = true;
            if (__isset.TempControl)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("TempControl: ");
                __sb.Append(TempControl);
            }
            if (__isset.TempExternal)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("TempExternal: ");
                __sb.Append(TempExternal);
            }
            if (__isset.TempSource)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("TempSource: ");
                __sb.Append(TempSource);
            }
            __sb.Append(")");
            return __sb.ToString();
        }
    }
    #endregion

    #region EISEntry

    /// <summary>
    /// Holds four signed bytes at ids 1 to 4 and a double at id 5. The Isset flags and wire names
    /// use the lower-case forms k1 to k4 and value, while the properties are capitalized. Write
    /// sends the lower-case names, and ToString prints the capitalized ones.
    /// </summary>
    [Serializable]
    public class EISEntry : Thrift.Protocol.TBase
    {
        /// <summary>
        /// The sbyte range is -128 to 127. The Byte wire type carries one signed byte, so every
        /// value in that range comes back unchanged after a round trip.
        /// </summary>
        private sbyte _k1;
        private sbyte _k2;
        private sbyte _k3;
        private sbyte _k4;
        private double _value;

        /// <summary>
        /// Flag names follow the lower-case wire names, not the property names. Code that tests
        /// presence must use __isset.k1 and so on.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset
        {
            public bool k1;
            public bool k2;
            public bool k3;
            public bool k4;
            /// <summary>
            /// Named value to match the wire field. Inside the Value setter, __isset.value means
            /// this flag, while the bare word value is the setter's argument.
            /// </summary>
            public bool value;
        }

        /// <summary>
        /// All five flags start false, so an unassigned entry serializes as an empty struct.
        /// </summary>
        public EISEntry()
        {
        }

        public sbyte K1
        {
            get
            {
                return _k1;
            }
            set
            {
                __isset.k1 = true;
                this._k1 = value;
            }
        }

        public sbyte K2
        {
            get
            {
                return _k2;
            }
            set
            {
                __isset.k2 = true;
                this._k2 = value;
            }
        }

        public sbyte K3
        {
            get
            {
                return _k3;
            }
            set
            {
                __isset.k3 = true;
                this._k3 = value;
            }
        }

        public sbyte K4
        {
            get
            {
                return _k4;
            }
            set
            {
                __isset.k4 = true;
                this._k4 = value;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // __isset.value is the flag, and the right-hand value is the incoming argument
                // being stored. The two share a name but not a meaning.
                __isset.value = true;
                this._value = value;
            }
        }

        /// <summary>
        /// Accepts Byte for ids 1 to 4 and Double for id 5, and skips any other id or type. Fields
        /// not in the stream keep their earlier values and flags.
        /// </summary>
        public void Read(Thrift.Protocol.TProtocol iprot)
        {
            iprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TField field;
                iprot.ReadStructBegin();
                while (true)
                {
                    field = iprot.ReadFieldBegin();
                    if (field.Type == Thrift.Protocol.TType.Stop)
                    {
                        break;
                    }
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == Thrift.Protocol.TType.Byte)
                            {
                                // ReadByte's result is assigned with no cast, so it is already a
                                // signed byte.
                                K1 = iprot.ReadByte();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == Thrift.Protocol.TType.Byte)
                            {
                                K2 = iprot.ReadByte();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == Thrift.Protocol.TType.Byte)
                            {
                                K3 = iprot.ReadByte();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 4:
                            if (field.Type == Thrift.Protocol.TType.Byte)
                            {
                                K4 = iprot.ReadByte();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 5:
                            if (field.Type == Thrift.Protocol.TType.Double)
                            {
                                // The double is stored as read, with no range or NaN check, and
                                // the setter raises __isset.value.
                                Value = iprot.ReadDouble();
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;

                        // Unknown ids are skipped, and the entry keeps only the five fields it
                        // knows.
                        default:
                            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }
            finally
            {
                iprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Writes each flagged field in id order, then Stop. For example, with K2 = -5 and Value =
        /// 1.25 set, the output holds field 2 (Byte, -5), then field 5 (Double, 1.25), then Stop.
        /// </summary>
        public void Write(Thrift.Protocol.TProtocol oprot)
        {
            oprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("EISEntry");
                oprot.WriteStructBegin(struc);
                Thrift.Protocol.TField field = new Thrift.Protocol.TField();
                if (__isset.k1)
                {
                    field.Name = "k1";
                    field.Type = Thrift.Protocol.TType.Byte;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    // The signed byte goes out as is, matching the Byte type declared in the field
                    // header just above.
                    oprot.WriteByte(K1);
                    oprot.WriteFieldEnd();
                }
                if (__isset.k2)
                {
                    field.Name = "k2";
                    field.Type = Thrift.Protocol.TType.Byte;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteByte(K2);
                    oprot.WriteFieldEnd();
                }
                if (__isset.k3)
                {
                    field.Name = "k3";
                    field.Type = Thrift.Protocol.TType.Byte;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteByte(K3);
                    oprot.WriteFieldEnd();
                }
                if (__isset.k4)
                {
                    field.Name = "k4";
                    field.Type = Thrift.Protocol.TType.Byte;
                    field.ID = 4;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteByte(K4);
                    oprot.WriteFieldEnd();
                }
                if (__isset.value)
                {
                    field.Name = "value";
                    field.Type = Thrift.Protocol.TType.Double;
                    field.ID = 5;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteDouble(Value);
                    oprot.WriteFieldEnd();
                }
                // The Stop marker closes the struct even when none of the five flags is set.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Prints flagged fields under their capitalized names. StringBuilder.Append for numbers
        /// uses the current culture, so with K1 = 3 and Value = 0.5 the result is EISEntry(K1: 3,
        /// Value: 0.5) under an invariant-style culture, but shows 0,5 under cultures with a comma
        /// decimal separator.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder __sb = new System.Text.StringBuilder("EISEntry(");
            bool __first = true;
            if (__isset.k1)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("K1: ");
                __sb.Append(K1);
            }
            if (__isset.k2)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("K2: ");
                __sb.Append(K2);
            }
            if (__isset.k3)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("K3: ");
                __sb.Append(K3);
            }
            if (__isset.k4)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("K4: ");
                __sb.Append(K4);
            }
            if (__isset.value)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("Value: ");
                __sb.Append(Value);
            }
            __sb.Append(")");
            return __sb.ToString();
        }
    }
    #endregion

    #region Method

    /// <summary>
    /// Bundles a string-to-string map at id 1 with three nested records at ids 2 to 4. Its fields
    /// are references, so both Write and ToString require a raised flag and a non-null value before
    /// they include a field.
    /// </summary>
    [Serializable]
    public class Method : Thrift.Protocol.TBase
    {
        /// <summary>
        /// The setter stores the caller's dictionary reference, not a copy, so later changes the
        /// caller makes to that dictionary appear in the next Write.
        /// </summary>
        private Dictionary<string, string> _Parameters;
        private CalibrationData _CalibrationData;
        private ThriftDataServer.DeviceRecord _DeviceRecord;
        private PublicVariables _PublicVariables;

        /// <summary>
        /// A flag here records only that a setter ran. Because a reference may have been set to
        /// null, the flag alone does not guarantee there is something to write.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset
        {
            public bool Parameters;
            public bool CalibrationData;
            public bool DeviceRecord;
            public bool PublicVariables;
        }

        /// <summary>
        /// Leaves all four references null and all flags false.
        /// </summary>
        public Method()
        {
        }

        public Dictionary<string, string> Parameters
        {
            get
            {
                return _Parameters;
            }
            // Assigning null still raises the flag. Write and ToString skip the field because of
            // their null check, so a flagged null behaves as absent.
            set
            {
                __isset.Parameters = true;
                this._Parameters = value;
            }
        }

        public CalibrationData CalibrationData
        {
            get
            {
                return _CalibrationData;
            }
            set
            {
                __isset.CalibrationData = true;
                this._CalibrationData = value;
            }
        }

        public ThriftDataServer.DeviceRecord DeviceRecord
        {
            get
            {
                return _DeviceRecord;
            }
            // The nested record is stored by reference, so changes made to it after assignment are
            // what a later Write will send.
            set
            {
                __isset.DeviceRecord = true;
                this._DeviceRecord = value;
            }
        }

        public ThriftDataServer.PublicVariables PublicVariables
        {
            get
            {
                return _PublicVariables;
            }
            set
            {
                __isset.PublicVariables = true;
                this._PublicVariables = value;
            }
        }

        /// <summary>
        /// Reads a Map at id 1 and Struct values at ids 2 to 4, and skips everything else. Each
        /// accepted field replaces the current value with a newly built one, so nothing from a
        /// previous value is merged in.
        /// </summary>
        public void Read(Thrift.Protocol.TProtocol iprot)
        {
            iprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TField field;
                iprot.ReadStructBegin();
                while (true)
                {
                    field = iprot.ReadFieldBegin();
                    if (field.Type == Thrift.Protocol.TType.Stop)
                    {
                        break;
                    }
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == Thrift.Protocol.TType.Map)
                            {
                                {
                                    // The new dictionary replaces any existing one, so earlier
                                    // entries are discarded once id 1 arrives with Map type. The
                                    // setter raises the flag before any entry is read.
                                    Parameters = new Dictionary<string, string>();
                                    // Only the entry count from the map header drives the loop.
                                    // Each entry is then read as a string key followed by a string
                                    // value.
                                    Thrift.Protocol.TMap _map2 = iprot.ReadMapBegin();
                                    // A count of zero leaves an empty dictionary that is still
                                    // flagged present, so a later Write emits an empty map rather
                                    // than omitting field 1.
                                    for (int _i3 = 0; _i3 < _map2.Count; ++_i3)
                                    {
                                        string _key4;
                                        string _val5;
                                        _key4 = iprot.ReadString();
                                        _val5 = iprot.ReadString();
                                        // Uses indexer assignment rather than Add, so a repeated
                                        // key overwrites the earlier value instead of throwing.
                                        // For example, entries (a,1), (b,2), (a,3) give two keys:
                                        // a=3 and b=2.
                                        Parameters[_key4] = _val5;
                                    }
                                    // Closes the map before the shared ReadFieldEnd call that
                                    // follows the switch.
                                    iprot.ReadMapEnd();
                                }
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == Thrift.Protocol.TType.Struct)
                            {
                                // A fresh instance is created and filled by its own Read from the
                                // same protocol while this struct's depth increment is still in
                                // effect. Any previous instance is replaced, not updated.
                                CalibrationData = new CalibrationData();
                                CalibrationData.Read(iprot);
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == Thrift.Protocol.TType.Struct)
                            {
                                // The same replace-then-read step as for id 2. The property is
                                // assigned before the nested Read, so the flag is already set even
                                // if that Read throws.
                                DeviceRecord = new ThriftDataServer.DeviceRecord();
                                DeviceRecord.Read(iprot);
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 4:
                            if (field.Type == Thrift.Protocol.TType.Struct)
                            {
                                PublicVariables = new ThriftDataServer.PublicVariables();
                                PublicVariables.Read(iprot);
                            }
                            else
                            {
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;

                        // Skipping unknown ids, whatever their type, keeps the stream aligned for
                        // the next field header.
                        default:
                            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }
            finally
            {
                iprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Writes fields in id order, each only when it is non-null and flagged, then Stop. For
        /// example, with Parameters = {x: 1} and DeviceRecord assigned, the output is field 1 as a
        /// one-entry String-to-String map, then field 3 as a nested struct, then Stop.
        /// </summary>
        public void Write(Thrift.Protocol.TProtocol oprot)
        {
            oprot.IncrementRecursionDepth();
            try
            {
                Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Method");
                oprot.WriteStructBegin(struc);
                Thrift.Protocol.TField field = new Thrift.Protocol.TField();
                // Both tests are needed. The flag alone could be set by assigning null, and a
                // non-null value alone might be one that was assigned before the caller cleared
                // the flag.
                if (Parameters != null && __isset.Parameters)
                {
                    field.Name = "Parameters";
                    field.Type = Thrift.Protocol.TType.Map;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    {
                        // The header declares String keys, String values and the current Count,
                        // which must match the number of pairs written below. Modifying the
                        // dictionary while this loop runs makes enumeration throw.
                        oprot.WriteMapBegin(new Thrift.Protocol.TMap(Thrift.Protocol.TType.String, Thrift.Protocol.TType.String, Parameters.Count));
                        // Pairs go out in the dictionary's enumeration order. The reading side
                        // rebuilds a dictionary, so it does not depend on that order.
                        foreach (string _iter6 in Parameters.Keys)
                        {
                            oprot.WriteString(_iter6);
                            oprot.WriteString(Parameters[_iter6]);
                        }
                        oprot.WriteMapEnd();
                    }
                    oprot.WriteFieldEnd();
                }
                if (CalibrationData != null && __isset.CalibrationData)
                {
                    field.Name = "CalibrationData";
                    field.Type = Thrift.Protocol.TType.Struct;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    // The nested record writes itself between this field's begin and end calls, on
                    // the same protocol.
                    CalibrationData.Write(oprot);
                    oprot.WriteFieldEnd();
                }
                if (DeviceRecord != null && __isset.DeviceRecord)
                {
                    field.Name = "DeviceRecord";
                    field.Type = Thrift.Protocol.TType.Struct;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    DeviceRecord.Write(oprot);
                    oprot.WriteFieldEnd();
                }
                // The same null-and-flag test as the other reference fields. A flagged null here
                // leaves field 4 out of the output.
                if (PublicVariables != null && __isset.PublicVariables)
                {
                    field.Name = "PublicVariables";
                    field.Type = Thrift.Protocol.TType.Struct;
                    field.ID = 4;
                    oprot.WriteFieldBegin(field);
                    PublicVariables.Write(oprot);
                    oprot.WriteFieldEnd();
                }
                // The Stop marker is written after the last optional field, whichever fields were
                // present.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Uses the same null-and-flag test as Write, so the printed fields match the ones that
        /// would be serialized. The nested values are appended through their own ToString.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder __sb = new System.Text.StringBuilder("Method(");
            bool __first = true;
            if (Parameters != null && __isset.Parameters)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("Parameters: ");
                __sb.Append(Parameters);
            }
            if (CalibrationData != null && __isset.CalibrationData)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("CalibrationData: ");
                __sb.Append(CalibrationData);
            }
            if (DeviceRecord != null && __isset.DeviceRecord)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("DeviceRecord: ");
                __sb.Append(DeviceRecord);
            }
            if (PublicVariables != null && __isset.PublicVariables)
            {
                if (!__first) { __sb.Append(", "); }
                __first = false;
                __sb.Append("PublicVariables: ");
                __sb.Append(PublicVariables);
            }
            __sb.Append(")");
            // Returns "Method()" when no reference field is both flagged and non-null.
            return __sb.ToString();
        }
    }
    #endregion
}
