/*
 * Defines a nested configuration message for Thrift. PublicVariables holds a short size, an
 * integer id and two optional sub-structs: RFraPublicVar, with three short and eight double
 * settings, and RScanPublicVar, with ten short settings. Every class follows the same pattern.
 * Setters record presence in an __isset flag set, and Write emits only flagged fields under fixed
 * numeric IDs; the two sub-struct fields must also be non-null. Read walks incoming fields by ID
 * and assigns through the setters. Reading PublicVariables builds each sub-struct and hands it the
 * same protocol, so the nested parse shares the stream position and the recursion depth count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ThriftDataServer
{
  /// <summary>
  /// Top-level container. Its fields 3 and 4 are whole structs, so its encoding nests the encodings
  /// of the two classes below.
  /// </summary>
  [Serializable]
  public class PublicVariables : TBase
  {
    /// <summary>
    /// Backing fields default to 0 and null. Without the matching flag those defaults are not
    /// written, which lets a receiver tell an unset field from an explicit 0.
    /// </summary>
    private short _RSize;
    private int _R_id;
    private RFraPublicVar _AC;
    private RScanPublicVar _DC;

    public short RSize
    {
      get
      {
        return _RSize;
      }
      set
      {
        __isset.RSize = true;
        this._RSize = value;
      }
    }

    public int R_id
    {
      get
      {
        return _R_id;
      }
      set
      {
        __isset.R_id = true;
        this._R_id = value;
      }
    }

    /// <summary>
    /// Setting AC stores the reference itself, so later changes made through that object appear in
    /// the next Write.
    /// </summary>
    public RFraPublicVar AC
    {
      get
      {
        return _AC;
      }
      set
      {
        __isset.AC = true;
        this._AC = value;
      }
    }

    public RScanPublicVar DC
    {
      get
      {
        return _DC;
      }
      set
      {
        __isset.DC = true;
        this._DC = value;
      }
    }


    /// <summary>
    /// Write and ToString use these flags to decide which fields to include. The flags are public,
    /// so they can also be changed without going through the setters.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool RSize;
      public bool R_id;
      public bool AC;
      public bool DC;
    }

    /// <summary>
    /// Leaves every flag false and AC and DC null, so a new instance writes as an empty struct.
    /// </summary>
    public PublicVariables() {
    }

    /// <summary>
    /// Each field ID expects one type. A match assigns through the setter. A type mismatch or an
    /// unknown ID goes to TProtocolUtil.Skip, which consumes one value of that type so the next
    /// ReadFieldBegin lands on a field header.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I16) {
                RSize = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I32) {
                R_id = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.Struct) {
                // A new RFraPublicVar is built before reading, so a second field 3 in the same
                // stream replaces the first object rather than merging into it. Its Read consumes
                // the nested struct up to that struct's own Stop marker.
                AC = new RFraPublicVar();
                AC.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.Struct) {
                // The nested Read raises the recursion depth one more level, so any depth limit on
                // the protocol also counts this nesting.
                DC = new RScanPublicVar();
                DC.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Every non-Stop field is closed here, including skipped ones, which keeps begin and end
          // calls paired.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }
      finally
      {
        // Restores the depth count whether the loop finished or threw. Fields read before an
        // exception stay assigned and flagged.
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Fields go out in ID order 1 to 4. Read dispatches by ID, so the order is not required, but
    /// the IDs and types must match what the peer expects.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("PublicVariables");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Value fields depend only on their flag. An RSize explicitly set to 0 is written, while
        // one never set is not.
        if (__isset.RSize) {
          field.Name = "RSize";
          field.Type = TType.I16;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(RSize);
          oprot.WriteFieldEnd();
        }
        if (__isset.R_id) {
          field.Name = "R_id";
          field.Type = TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R_id);
          oprot.WriteFieldEnd();
        }
        // AC needs both a non-null reference and its flag. A null assigned through the setter
        // raises the flag but writes nothing.
        if (AC != null && __isset.AC) {
          field.Name = "AC";
          field.Type = TType.Struct;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          // The sub-struct writes its own struct begin, fields, Stop marker and struct end inside
          // this field's begin/end pair.
          AC.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (DC != null && __isset.DC) {
          field.Name = "DC";
          field.Type = TType.Struct;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          DC.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Sub-structs are appended through their own ToString, which gives nested text. Example: RSize
    /// 2 and DC holding only Options 1 yields PublicVariables(RSize: 2, DC: RScanPublicVar(Options:
    /// 1)).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PublicVariables(");
      bool __first = true;
      if (__isset.RSize) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RSize: ");
        __sb.Append(RSize);
      }
      if (__isset.R_id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R_id: ");
        __sb.Append(R_id);
      }
      // The same non-null-and-flag test as in Write, so ToString lists exactly the fields that
      // Write would send.
      if (AC != null && __isset.AC) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AC: ");
        __sb.Append(AC);
      }
      if (DC != null && __isset.DC) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DC: ");
        __sb.Append(DC);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Settings struct with eleven fields. IDs 1 to 3 are 16-bit integers and IDs 4 to 11 are
  /// doubles. No field is a reference, so presence rests entirely on the flags.
  /// </summary>
  [Serializable]
  public class RFraPublicVar : TBase
  {
    private short _Options;
    private short _Max_repeat;
    private short _Max_gainrepeat;
    private double _Max_ampE;
    private double _Stab_time;
    private double _Stab_mincls;
    private double _Dc_acqtime;
    private double _Premeas_time;
    private double _Premeas_mincls;
    private double _Meas_time;
    private double _Meas_mincls;

    public short Options
    {
      get
      {
        return _Options;
      }
      set
      {
        __isset.Options = true;
        this._Options = value;
      }
    }

    public short Max_repeat
    {
      get
      {
        return _Max_repeat;
      }
      set
      {
        __isset.Max_repeat = true;
        this._Max_repeat = value;
      }
    }

    public short Max_gainrepeat
    {
      get
      {
        return _Max_gainrepeat;
      }
      set
      {
        __isset.Max_gainrepeat = true;
        this._Max_gainrepeat = value;
      }
    }

    public double Max_ampE
    {
      get
      {
        return _Max_ampE;
      }
      set
      {
        __isset.Max_ampE = true;
        this._Max_ampE = value;
      }
    }

    public double Stab_time
    {
      get
      {
        return _Stab_time;
      }
      set
      {
        __isset.Stab_time = true;
        this._Stab_time = value;
      }
    }

    public double Stab_mincls
    {
      get
      {
        return _Stab_mincls;
      }
      set
      {
        __isset.Stab_mincls = true;
        this._Stab_mincls = value;
      }
    }

    public double Dc_acqtime
    {
      get
      {
        return _Dc_acqtime;
      }
      set
      {
        __isset.Dc_acqtime = true;
        this._Dc_acqtime = value;
      }
    }

    public double Premeas_time
    {
      get
      {
        return _Premeas_time;
      }
      set
      {
        __isset.Premeas_time = true;
        this._Premeas_time = value;
      }
    }

    public double Premeas_mincls
    {
      get
      {
        return _Premeas_mincls;
      }
      set
      {
        __isset.Premeas_mincls = true;
        this._Premeas_mincls = value;
      }
    }

    public double Meas_time
    {
      get
      {
        return _Meas_time;
      }
      set
      {
        __isset.Meas_time = true;
        this._Meas_time = value;
      }
    }

    public double Meas_mincls
    {
      get
      {
        return _Meas_mincls;
      }
      set
      {
        __isset.Meas_mincls = true;
        this._Meas_mincls = value;
      }
    }


    /// <summary>
    /// One flag per field, in ID order. A value set to 0 through its setter is still flagged and
    /// written.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Options;
      public bool Max_repeat;
      public bool Max_gainrepeat;
      public bool Max_ampE;
      public bool Stab_time;
      public bool Stab_mincls;
      public bool Dc_acqtime;
      public bool Premeas_time;
      public bool Premeas_mincls;
      public bool Meas_time;
      public bool Meas_mincls;
    }

    /// <summary>
    /// Starts with every flag false, so an untouched instance writes only the struct markers and
    /// the Stop marker.
    /// </summary>
    public RFraPublicVar() {
    }

    /// <summary>
    /// A field that arrives with an unexpected type, for instance a double ID sent as an integer,
    /// is skipped rather than converted. The property then keeps its previous value and flag.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          // Cases 1 to 3 accept only I16 and cases 4 to 11 accept only Double, matching the type
          // codes Write uses for the same IDs.
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I16) {
                Options = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I16) {
                Max_repeat = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.I16) {
                Max_gainrepeat = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.Double) {
                Max_ampE = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.Double) {
                Stab_time = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.Double) {
                Stab_mincls = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.Double) {
                Dc_acqtime = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.Double) {
                Premeas_time = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.Double) {
                Premeas_mincls = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.Double) {
                Meas_time = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == TType.Double) {
                Meas_mincls = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // IDs outside 1 to 11 land here and are discarded after being consumed.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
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
    /// Every field is a value type, so each block tests only its flag. The single TField instance
    /// is refilled for each field before WriteFieldBegin.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("RFraPublicVar");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.Options) {
          field.Name = "Options";
          field.Type = TType.I16;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Options);
          oprot.WriteFieldEnd();
        }
        if (__isset.Max_repeat) {
          field.Name = "Max_repeat";
          field.Type = TType.I16;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Max_repeat);
          oprot.WriteFieldEnd();
        }
        if (__isset.Max_gainrepeat) {
          field.Name = "Max_gainrepeat";
          field.Type = TType.I16;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Max_gainrepeat);
          oprot.WriteFieldEnd();
        }
        // From this field on the type code is Double. Read skips a field whose type code differs,
        // so the type here and the type checked in Read must change together.
        if (__isset.Max_ampE) {
          field.Name = "Max_ampE";
          field.Type = TType.Double;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Max_ampE);
          oprot.WriteFieldEnd();
        }
        if (__isset.Stab_time) {
          field.Name = "Stab_time";
          field.Type = TType.Double;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Stab_time);
          oprot.WriteFieldEnd();
        }
        if (__isset.Stab_mincls) {
          field.Name = "Stab_mincls";
          field.Type = TType.Double;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Stab_mincls);
          oprot.WriteFieldEnd();
        }
        if (__isset.Dc_acqtime) {
          field.Name = "Dc_acqtime";
          field.Type = TType.Double;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Dc_acqtime);
          oprot.WriteFieldEnd();
        }
        if (__isset.Premeas_time) {
          field.Name = "Premeas_time";
          field.Type = TType.Double;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Premeas_time);
          oprot.WriteFieldEnd();
        }
        if (__isset.Premeas_mincls) {
          field.Name = "Premeas_mincls";
          field.Type = TType.Double;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Premeas_mincls);
          oprot.WriteFieldEnd();
        }
        if (__isset.Meas_time) {
          field.Name = "Meas_time";
          field.Type = TType.Double;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Meas_time);
          oprot.WriteFieldEnd();
        }
        if (__isset.Meas_mincls) {
          field.Name = "Meas_mincls";
          field.Type = TType.Double;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Meas_mincls);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Doubles go through StringBuilder.Append(double), which formats with the current culture, so
    /// 2.5 may appear as 2,5. Example: Options 4 and Meas_time 2.5 give RFraPublicVar(Options: 4,
    /// Meas_time: 2.5) under a culture that uses a dot.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RFraPublicVar(");
      bool __first = true;
      if (__isset.Options) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Options: ");
        __sb.Append(Options);
      }
      if (__isset.Max_repeat) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Max_repeat: ");
        __sb.Append(Max_repeat);
      }
      if (__isset.Max_gainrepeat) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Max_gainrepeat: ");
        __sb.Append(Max_gainrepeat);
      }
      if (__isset.Max_ampE) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Max_ampE: ");
        __sb.Append(Max_ampE);
      }
      if (__isset.Stab_time) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Stab_time: ");
        __sb.Append(Stab_time);
      }
      if (__isset.Stab_mincls) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Stab_mincls: ");
        __sb.Append(Stab_mincls);
      }
      if (__isset.Dc_acqtime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Dc_acqtime: ");
        __sb.Append(Dc_acqtime);
      }
      if (__isset.Premeas_time) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Premeas_time: ");
        __sb.Append(Premeas_time);
      }
      if (__isset.Premeas_mincls) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Premeas_mincls: ");
        __sb.Append(Premeas_mincls);
      }
      if (__isset.Meas_time) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Meas_time: ");
        __sb.Append(Meas_time);
      }
      if (__isset.Meas_mincls) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Meas_mincls: ");
        __sb.Append(Meas_mincls);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Struct of ten 16-bit fields with IDs 1 to 10, each limited by the short type to the range
  /// -32768 through 32767.
  /// </summary>
  [Serializable]
  public class RScanPublicVar : TBase
  {
    /// <summary>
    /// All backing fields start at 0. Only the flags tell an explicit 0 apart from a field never
    /// set.
    /// </summary>
    private short _Options;
    private short _UserOptions;
    private short _ICEclamp;
    private short _Iunl;
    private short _Emaxclamp;
    private short _ECEmax;
    private short _IWEmax;
    private short _Ext1max;
    private short _ExtraOptions;
    private short _AlarmDisconnect;

    public short Options
    {
      get
      {
        return _Options;
      }
      set
      {
        __isset.Options = true;
        this._Options = value;
      }
    }

    public short UserOptions
    {
      get
      {
        return _UserOptions;
      }
      set
      {
        __isset.UserOptions = true;
        this._UserOptions = value;
      }
    }

    public short ICEclamp
    {
      get
      {
        return _ICEclamp;
      }
      set
      {
        __isset.ICEclamp = true;
        this._ICEclamp = value;
      }
    }

    public short Iunl
    {
      get
      {
        return _Iunl;
      }
      set
      {
        __isset.Iunl = true;
        this._Iunl = value;
      }
    }

    public short Emaxclamp
    {
      get
      {
        return _Emaxclamp;
      }
      set
      {
        __isset.Emaxclamp = true;
        this._Emaxclamp = value;
      }
    }

    public short ECEmax
    {
      get
      {
        return _ECEmax;
      }
      set
      {
        __isset.ECEmax = true;
        this._ECEmax = value;
      }
    }

    public short IWEmax
    {
      get
      {
        return _IWEmax;
      }
      set
      {
        __isset.IWEmax = true;
        this._IWEmax = value;
      }
    }

    public short Ext1max
    {
      get
      {
        return _Ext1max;
      }
      set
      {
        __isset.Ext1max = true;
        this._Ext1max = value;
      }
    }

    public short ExtraOptions
    {
      get
      {
        return _ExtraOptions;
      }
      set
      {
        __isset.ExtraOptions = true;
        this._ExtraOptions = value;
      }
    }

    public short AlarmDisconnect
    {
      get
      {
        return _AlarmDisconnect;
      }
      set
      {
        __isset.AlarmDisconnect = true;
        this._AlarmDisconnect = value;
      }
    }


    /// <summary>
    /// One flag per property, in ID order. Write, ToString and Read's setters all work through
    /// these flags.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Options;
      public bool UserOptions;
      public bool ICEclamp;
      public bool Iunl;
      public bool Emaxclamp;
      public bool ECEmax;
      public bool IWEmax;
      public bool Ext1max;
      public bool ExtraOptions;
      public bool AlarmDisconnect;
    }

    /// <summary>
    /// A new instance has no flags raised and writes as an empty struct.
    /// </summary>
    public RScanPublicVar() {
    }

    /// <summary>
    /// Loops until the Stop marker. If reading throws midway, fields already read stay assigned and
    /// flagged, and the finally block still restores the recursion depth.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          // A field ID repeated in the stream simply overwrites the earlier value through the
          // setter.
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.I16) {
                Options = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I16) {
                UserOptions = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.I16) {
                ICEclamp = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.I16) {
                Iunl = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.I16) {
                Emaxclamp = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.I16) {
                ECEmax = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.I16) {
                IWEmax = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.I16) {
                Ext1max = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.I16) {
                ExtraOptions = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.I16) {
                AlarmDisconnect = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Any ID above 10 or below 1, whatever its type, is skipped.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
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
    /// Writes flagged fields in ID order 1 to 10, then the Stop marker. With no flag raised the
    /// output is only struct begin, Stop and struct end, which Read turns back into an instance
    /// with every flag false.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("RScanPublicVar");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // This Options has the same name and ID 1 as the one in RFraPublicVar, but the two live in
        // different structs and are read and written only through their own class.
        if (__isset.Options) {
          field.Name = "Options";
          field.Type = TType.I16;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Options);
          oprot.WriteFieldEnd();
        }
        if (__isset.UserOptions) {
          field.Name = "UserOptions";
          field.Type = TType.I16;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(UserOptions);
          oprot.WriteFieldEnd();
        }
        if (__isset.ICEclamp) {
          field.Name = "ICEclamp";
          field.Type = TType.I16;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(ICEclamp);
          oprot.WriteFieldEnd();
        }
        if (__isset.Iunl) {
          field.Name = "Iunl";
          field.Type = TType.I16;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Iunl);
          oprot.WriteFieldEnd();
        }
        if (__isset.Emaxclamp) {
          field.Name = "Emaxclamp";
          field.Type = TType.I16;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Emaxclamp);
          oprot.WriteFieldEnd();
        }
        if (__isset.ECEmax) {
          field.Name = "ECEmax";
          field.Type = TType.I16;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(ECEmax);
          oprot.WriteFieldEnd();
        }
        if (__isset.IWEmax) {
          field.Name = "IWEmax";
          field.Type = TType.I16;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(IWEmax);
          oprot.WriteFieldEnd();
        }
        if (__isset.Ext1max) {
          field.Name = "Ext1max";
          field.Type = TType.I16;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Ext1max);
          oprot.WriteFieldEnd();
        }
        if (__isset.ExtraOptions) {
          field.Name = "ExtraOptions";
          field.Type = TType.I16;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(ExtraOptions);
          oprot.WriteFieldEnd();
        }
        if (__isset.AlarmDisconnect) {
          field.Name = "AlarmDisconnect";
          field.Type = TType.I16;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(AlarmDisconnect);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Example: Options 3 and Iunl 7 with nothing else set give RScanPublicVar(Options: 3, Iunl:
    /// 7). With no flags set the result is RScanPublicVar().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RScanPublicVar(");
      bool __first = true;
      if (__isset.Options) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Options: ");
        __sb.Append(Options);
      }
      if (__isset.UserOptions) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("UserOptions: ");
        __sb.Append(UserOptions);
      }
      if (__isset.ICEclamp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ICEclamp: ");
        __sb.Append(ICEclamp);
      }
      if (__isset.Iunl) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Iunl: ");
        __sb.Append(Iunl);
      }
      if (__isset.Emaxclamp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Emaxclamp: ");
        __sb.Append(Emaxclamp);
      }
      if (__isset.ECEmax) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ECEmax: ");
        __sb.Append(ECEmax);
      }
      if (__isset.IWEmax) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IWEmax: ");
        __sb.Append(IWEmax);
      }
      if (__isset.Ext1max) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ext1max: ");
        __sb.Append(Ext1max);
      }
      if (__isset.ExtraOptions) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ExtraOptions: ");
        __sb.Append(ExtraOptions);
      }
      // The __first check adds a separator only before the second and later entries, so the last
      // flagged field never leaves a trailing comma.
      if (__isset.AlarmDisconnect) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AlarmDisconnect: ");
        __sb.Append(AlarmDisconnect);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
