/*
 * Holds a set of calibration values as a Thrift struct and converts it to and from a TProtocol
 * stream. Each public property wraps a private field, and its setter raises the matching flag in
 * the shared __isset struct. Read fills the properties through those setters, so every field it
 * decodes is also flagged. Write sends only flagged fields, and for lists and nested structs only
 * non-null ones, each under a fixed numeric ID that Read maps back. ToString follows the same flag
 * rules to print a summary. Nested RPGAdata, TArray and EISEntry values go through their own Read
 * and Write calls inside this struct's recursion-depth bracket.
 */
namespace ThriftDataServer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Dynamic;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  using Thrift.Transport;

  /// <summary>
  /// Both the class and its Isset struct carry [Serializable], so binary serialization stores the
  /// values and their set flags together. An object restored that way writes to Thrift the same
  /// fields as before it was saved.
  /// </summary>
  [Serializable]
  public class CalibrationData : TBase
  {
    /// <summary>
    /// Backing fields start at the CLR defaults: false for bool, zero for numbers, null for
    /// RPGAdata and list references. Only the property setters flag a value as present. Assigning a
    /// backing field directly changes the value without raising its __isset flag, so Write and
    /// ToString would still skip it.
    /// </summary>
    private bool _HasData;
    /// <summary>
    /// Rsize and the other short fields travel as Thrift I16, so any value in -32768..32767
    /// survives a round trip unchanged. R_id below is an int and travels as I32.
    /// </summary>
    private short _Rsize;
    private int _R_id;
    private short _config1;
    private short _config2;
    /// <summary>
    /// PGAx and PGAy hold nested structs. Read replaces each with a new RPGAdata instance rather
    /// than filling an existing one. Write sends one only when it is both non-null and flagged.
    /// </summary>
    private RPGAdata _PGAx;
    private RPGAdata _PGAy;
    private short _Pdac_offset_code;
    private double _Pdac_gain;
    private double _electrometer_offset;
    private double _electrometer_gain;
    private double _CA_offset;
    private double _CA_gain;
    /// <summary>
    /// The double lists stay null until a setter or Read assigns them. Read always assigns a new
    /// list, even for an empty incoming list, so after decoding such a field the property is a
    /// non-null list of length zero.
    /// </summary>
    private List<double> _CR_offset;
    private List<double> _CR_gain;
    private List<double> _E_offset;
    private List<double> _E_gain;
    private List<double> _Bistat_offset;
    private List<double> _Bistat_gain;
    private double _Cfb;
    private double _Cp;
    private double _Ls10;
    private double _Ls_1;
    private double _Rfb;
    private short _lcd_dac;
    private double _C10;
    private double _Cel;
    private double _bistat_dacgain;
    private double _ac_dacgain;
    private double _Bstr_offset;
    private short _ac_dac;
    private short _ac_dacAC;
    private short _calstatus;
    private short _dac_fine;
    private short _adc1a;
    private short _adc1b;
    private short _adc2a;
    private short _adc2b;
    private short _bistat_dac;
    /// <summary>
    /// Trimdacs and Wdata1 are lists of short and are encoded element by element as I16. A list of
    /// any length, including zero, is written with its count first so Read knows how many elements
    /// follow.
    /// </summary>
    private List<short> _trimdacs;
    private short _fs_dac_offset;
    private short _fs_dac_gain;
    private short _pi_id;
    private List<short> _wdata1;
    /// <summary>
    /// Hdacoffset and B1 are sbyte and use the Thrift Byte type, whose read and write calls here
    /// take and return sbyte, so values in -128..127 round-trip unchanged.
    /// </summary>
    private sbyte _hdacoffset;
    private sbyte _b1;
    private double _fs_adc_Xoffset;
    private double _fs_adc_Xgain;
    private double _fs_adc_Yoffset;
    private double _fs_adc_Ygain;
    private List<double> _fdata1;
    private short _calavail;
    /// <summary>
    /// PGAresiduals and CR_Cf are lists of TArray structs, and EIS is a list of EISEntry structs.
    /// Each element is decoded and encoded through that element type's own Read and Write methods.
    /// </summary>
    private List<TArray> _PGAresiduals;
    private List<TArray> _CR_Cf;
    private List<EISEntry> _EIS;
    private double _anoutoffset;
    private double _anoutgain;
    private double _an1gain;
    private double _an2gain;
    private double _an1offset;
    private double _an2offset;

    /// <summary>
    /// Every property follows this shape: the getter returns the backing field, and the setter
    /// raises the flag before storing the value. Any assignment counts as set, even false or zero,
    /// so Write will then emit the field. The only way to unflag a field is to clear its __isset
    /// member directly.
    /// </summary>
    public bool HasData
    {
      get
      {
        return _HasData;
      }
      set
      {
        __isset.HasData = true;
        this._HasData = value;
      }
    }

    /// <summary>
    /// Example: setting Rsize to 0 on a fresh instance leaves the stored value unchanged but flips
    /// __isset.Rsize to true. A following Write then emits field 2 with value 0, where before it
    /// emitted nothing for that ID.
    /// </summary>
    public short Rsize
    {
      get
      {
        return _Rsize;
      }
      set
      {
        __isset.Rsize = true;
        this._Rsize = value;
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

    public short Config1
    {
      get
      {
        return _config1;
      }
      set
      {
        __isset.config1 = true;
        this._config1 = value;
      }
    }

    public short Config2
    {
      get
      {
        return _config2;
      }
      set
      {
        __isset.config2 = true;
        this._config2 = value;
      }
    }

    /// <summary>
    /// Assigning null here still raises __isset.PGAx. Write and ToString also check for null, so a
    /// flagged null PGAx is omitted rather than dereferenced.
    /// </summary>
    public RPGAdata PGAx
    {
      get
      {
        return _PGAx;
      }
      set
      {
        __isset.PGAx = true;
        this._PGAx = value;
      }
    }

    public RPGAdata PGAy
    {
      get
      {
        return _PGAy;
      }
      set
      {
        __isset.PGAy = true;
        this._PGAy = value;
      }
    }

    public short Pdac_offset_code
    {
      get
      {
        return _Pdac_offset_code;
      }
      set
      {
        __isset.Pdac_offset_code = true;
        this._Pdac_offset_code = value;
      }
    }

    public double Pdac_gain
    {
      get
      {
        return _Pdac_gain;
      }
      set
      {
        __isset.Pdac_gain = true;
        this._Pdac_gain = value;
      }
    }

    public double Electrometer_offset
    {
      get
      {
        return _electrometer_offset;
      }
      set
      {
        __isset.electrometer_offset = true;
        this._electrometer_offset = value;
      }
    }

    public double Electrometer_gain
    {
      get
      {
        return _electrometer_gain;
      }
      set
      {
        __isset.electrometer_gain = true;
        this._electrometer_gain = value;
      }
    }

    public double CA_offset
    {
      get
      {
        return _CA_offset;
      }
      set
      {
        __isset.CA_offset = true;
        this._CA_offset = value;
      }
    }

    public double CA_gain
    {
      get
      {
        return _CA_gain;
      }
      set
      {
        __isset.CA_gain = true;
        this._CA_gain = value;
      }
    }

    /// <summary>
    /// The setter stores the caller's list reference itself. Later changes the caller makes to that
    /// list show up in what Write sends, and the same holds for the getter's returned reference.
    /// </summary>
    public List<double> CR_offset
    {
      get
      {
        return _CR_offset;
      }
      set
      {
        __isset.CR_offset = true;
        this._CR_offset = value;
      }
    }

    public List<double> CR_gain
    {
      get
      {
        return _CR_gain;
      }
      set
      {
        __isset.CR_gain = true;
        this._CR_gain = value;
      }
    }

    public List<double> E_offset
    {
      get
      {
        return _E_offset;
      }
      set
      {
        __isset.E_offset = true;
        this._E_offset = value;
      }
    }

    public List<double> E_gain
    {
      get
      {
        return _E_gain;
      }
      set
      {
        __isset.E_gain = true;
        this._E_gain = value;
      }
    }

    public List<double> Bistat_offset
    {
      get
      {
        return _Bistat_offset;
      }
      set
      {
        __isset.Bistat_offset = true;
        this._Bistat_offset = value;
      }
    }

    public List<double> Bistat_gain
    {
      get
      {
        return _Bistat_gain;
      }
      set
      {
        __isset.Bistat_gain = true;
        this._Bistat_gain = value;
      }
    }

    public double Cfb
    {
      get
      {
        return _Cfb;
      }
      set
      {
        __isset.Cfb = true;
        this._Cfb = value;
      }
    }

    public double Cp
    {
      get
      {
        return _Cp;
      }
      set
      {
        __isset.Cp = true;
        this._Cp = value;
      }
    }

    public double Ls10
    {
      get
      {
        return _Ls10;
      }
      set
      {
        __isset.Ls10 = true;
        this._Ls10 = value;
      }
    }

    public double Ls_1
    {
      get
      {
        return _Ls_1;
      }
      set
      {
        __isset.Ls_1 = true;
        this._Ls_1 = value;
      }
    }

    public double Rfb
    {
      get
      {
        return _Rfb;
      }
      set
      {
        __isset.Rfb = true;
        this._Rfb = value;
      }
    }

    /// <summary>
    /// The __isset member names follow the lower-case spelling of the field (lcd_dac), while the
    /// property is capitalised (Lcd_dac). Code that reads or clears flags directly must use the
    /// member name as it appears in Isset.
    /// </summary>
    public short Lcd_dac
    {
      get
      {
        return _lcd_dac;
      }
      set
      {
        __isset.lcd_dac = true;
        this._lcd_dac = value;
      }
    }

    public double C10
    {
      get
      {
        return _C10;
      }
      set
      {
        __isset.C10 = true;
        this._C10 = value;
      }
    }

    public double Cel
    {
      get
      {
        return _Cel;
      }
      set
      {
        __isset.Cel = true;
        this._Cel = value;
      }
    }

    public double Bistat_dacgain
    {
      get
      {
        return _bistat_dacgain;
      }
      set
      {
        __isset.bistat_dacgain = true;
        this._bistat_dacgain = value;
      }
    }

    public double Ac_dacgain
    {
      get
      {
        return _ac_dacgain;
      }
      set
      {
        __isset.ac_dacgain = true;
        this._ac_dacgain = value;
      }
    }

    public double Bstr_offset
    {
      get
      {
        return _Bstr_offset;
      }
      set
      {
        __isset.Bstr_offset = true;
        this._Bstr_offset = value;
      }
    }

    public short Ac_dac
    {
      get
      {
        return _ac_dac;
      }
      set
      {
        __isset.ac_dac = true;
        this._ac_dac = value;
      }
    }

    public short Ac_dacAC
    {
      get
      {
        return _ac_dacAC;
      }
      set
      {
        __isset.ac_dacAC = true;
        this._ac_dacAC = value;
      }
    }

    public short Calstatus
    {
      get
      {
        return _calstatus;
      }
      set
      {
        __isset.calstatus = true;
        this._calstatus = value;
      }
    }

    public short Dac_fine
    {
      get
      {
        return _dac_fine;
      }
      set
      {
        __isset.dac_fine = true;
        this._dac_fine = value;
      }
    }

    public short Adc1a
    {
      get
      {
        return _adc1a;
      }
      set
      {
        __isset.adc1a = true;
        this._adc1a = value;
      }
    }

    public short Adc1b
    {
      get
      {
        return _adc1b;
      }
      set
      {
        __isset.adc1b = true;
        this._adc1b = value;
      }
    }

    public short Adc2a
    {
      get
      {
        return _adc2a;
      }
      set
      {
        __isset.adc2a = true;
        this._adc2a = value;
      }
    }

    public short Adc2b
    {
      get
      {
        return _adc2b;
      }
      set
      {
        __isset.adc2b = true;
        this._adc2b = value;
      }
    }

    public short Bistat_dac
    {
      get
      {
        return _bistat_dac;
      }
      set
      {
        __isset.bistat_dac = true;
        this._bistat_dac = value;
      }
    }

    /// <summary>
    /// Like the other list properties, Trimdacs is written only when non-null and flagged. Setting
    /// it to null is a way to omit field 40 without touching __isset.trimdacs.
    /// </summary>
    public List<short> Trimdacs
    {
      get
      {
        return _trimdacs;
      }
      set
      {
        __isset.trimdacs = true;
        this._trimdacs = value;
      }
    }

    public short Fs_dac_offset
    {
      get
      {
        return _fs_dac_offset;
      }
      set
      {
        __isset.fs_dac_offset = true;
        this._fs_dac_offset = value;
      }
    }

    public short Fs_dac_gain
    {
      get
      {
        return _fs_dac_gain;
      }
      set
      {
        __isset.fs_dac_gain = true;
        this._fs_dac_gain = value;
      }
    }

    public short Pi_id
    {
      get
      {
        return _pi_id;
      }
      set
      {
        __isset.pi_id = true;
        this._pi_id = value;
      }
    }

    public List<short> Wdata1
    {
      get
      {
        return _wdata1;
      }
      set
      {
        __isset.wdata1 = true;
        this._wdata1 = value;
      }
    }

    /// <summary>
    /// Hdacoffset uses the same flag rule as the other properties. Because its type is sbyte,
    /// callers holding a byte value must convert it, and values above 127 wrap to negatives.
    /// </summary>
    public sbyte Hdacoffset
    {
      get
      {
        return _hdacoffset;
      }
      set
      {
        __isset.hdacoffset = true;
        this._hdacoffset = value;
      }
    }

    public sbyte B1
    {
      get
      {
        return _b1;
      }
      set
      {
        __isset.b1 = true;
        this._b1 = value;
      }
    }

    public double Fs_adc_Xoffset
    {
      get
      {
        return _fs_adc_Xoffset;
      }
      set
      {
        __isset.fs_adc_Xoffset = true;
        this._fs_adc_Xoffset = value;
      }
    }

    public double Fs_adc_Xgain
    {
      get
      {
        return _fs_adc_Xgain;
      }
      set
      {
        __isset.fs_adc_Xgain = true;
        this._fs_adc_Xgain = value;
      }
    }

    public double Fs_adc_Yoffset
    {
      get
      {
        return _fs_adc_Yoffset;
      }
      set
      {
        __isset.fs_adc_Yoffset = true;
        this._fs_adc_Yoffset = value;
      }
    }

    public double Fs_adc_Ygain
    {
      get
      {
        return _fs_adc_Ygain;
      }
      set
      {
        __isset.fs_adc_Ygain = true;
        this._fs_adc_Ygain = value;
      }
    }

    public List<double> Fdata1
    {
      get
      {
        return _fdata1;
      }
      set
      {
        __isset.fdata1 = true;
        this._fdata1 = value;
      }
    }

    public short Calavail
    {
      get
      {
        return _calavail;
      }
      set
      {
        __isset.calavail = true;
        this._calavail = value;
      }
    }

    /// <summary>
    /// Replacing PGAresiduals swaps the whole list reference. Elements are not copied, so TArray
    /// instances shared with other objects stay shared after assignment.
    /// </summary>
    public List<TArray> PGAresiduals
    {
      get
      {
        return _PGAresiduals;
      }
      set
      {
        __isset.PGAresiduals = true;
        this._PGAresiduals = value;
      }
    }

    public List<TArray> CR_Cf
    {
      get
      {
        return _CR_Cf;
      }
      set
      {
        __isset.CR_Cf = true;
        this._CR_Cf = value;
      }
    }

    /// <summary>
    /// EIS receives a newly built list of fresh EISEntry instances from Read, one per element
    /// announced in the incoming list header.
    /// </summary>
    public List<EISEntry> EIS
    {
      get
      {
        return _EIS;
      }
      set
      {
        __isset.EIS = true;
        this._EIS = value;
      }
    }

    public double Anoutoffset
    {
      get
      {
        return _anoutoffset;
      }
      set
      {
        __isset.anoutoffset = true;
        this._anoutoffset = value;
      }
    }

    public double Anoutgain
    {
      get
      {
        return _anoutgain;
      }
      set
      {
        __isset.anoutgain = true;
        this._anoutgain = value;
      }
    }

    public double An1gain
    {
      get
      {
        return _an1gain;
      }
      set
      {
        __isset.an1gain = true;
        this._an1gain = value;
      }
    }

    public double An2gain
    {
      get
      {
        return _an2gain;
      }
      set
      {
        __isset.an2gain = true;
        this._an2gain = value;
      }
    }

    public double An1offset
    {
      get
      {
        return _an1offset;
      }
      set
      {
        __isset.an1offset = true;
        this._an1offset = value;
      }
    }

    /// <summary>
    /// An2offset is the last property and maps to field ID 61, the highest ID that Read recognises.
    /// Any higher ID from a peer lands in the default case and is skipped.
    /// </summary>
    public double An2offset
    {
      get
      {
        return _an2offset;
      }
      set
      {
        __isset.an2offset = true;
        this._an2offset = value;
      }
    }


    /// <summary>
    /// Public mutable struct of presence flags, one per field, all false on a new instance. It is a
    /// value type stored directly in the object, so it is copied whenever it is passed by value.
    /// Changes must go through this field, not through a copy.
    /// </summary>
    public Isset __isset;
    /// <summary>
    /// The flag set mirrors the property list member for member. Write and ToString consult these
    /// flags in the same field order as the properties and the Read switch. Adding a field means
    /// adding a flag, a property, a Read case, a Write block and a ToString block together.
    /// </summary>
    [Serializable]
    public struct Isset
    {
      public bool HasData;
      public bool Rsize;
      public bool R_id;
      public bool config1;
      public bool config2;
      public bool PGAx;
      public bool PGAy;
      public bool Pdac_offset_code;
      public bool Pdac_gain;
      public bool electrometer_offset;
      public bool electrometer_gain;
      public bool CA_offset;
      public bool CA_gain;
      public bool CR_offset;
      public bool CR_gain;
      public bool E_offset;
      public bool E_gain;
      public bool Bistat_offset;
      public bool Bistat_gain;
      public bool Cfb;
      public bool Cp;
      public bool Ls10;
      public bool Ls_1;
      public bool Rfb;
      public bool lcd_dac;
      public bool C10;
      public bool Cel;
      public bool bistat_dacgain;
      public bool ac_dacgain;
      public bool Bstr_offset;
      public bool ac_dac;
      public bool ac_dacAC;
      public bool calstatus;
      public bool dac_fine;
      public bool adc1a;
      public bool adc1b;
      public bool adc2a;
      public bool adc2b;
      public bool bistat_dac;
      public bool trimdacs;
      public bool fs_dac_offset;
      public bool fs_dac_gain;
      public bool pi_id;
      public bool wdata1;
      public bool hdacoffset;
      public bool b1;
      public bool fs_adc_Xoffset;
      public bool fs_adc_Xgain;
      public bool fs_adc_Yoffset;
      public bool fs_adc_Ygain;
      public bool fdata1;
      public bool calavail;
      public bool PGAresiduals;
      public bool CR_Cf;
      public bool EIS;
      public bool anoutoffset;
      public bool anoutgain;
      public bool an1gain;
      public bool an2gain;
      public bool an1offset;
      public bool an2offset;
    }

    /// <summary>
    /// A new instance has every flag false and every list and nested struct null. Writing it
    /// straight away produces only the struct begin, the field stop and the struct end.
    /// </summary>
    public CalibrationData() {
    }

    /// <summary>
    /// Decodes one struct from iprot into this instance by looping over field headers until the
    /// Stop marker. Fields that are absent from the stream keep their earlier values and flags,
    /// because nothing is reset before the loop. Reading into a reused object can therefore mix old
    /// and new data.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // The depth counter is raised before any nested struct is read and lowered in the finally
      // block. Every exit, including an exception thrown by the protocol or a nested Read, leaves
      // the counter as it found it.
      iprot.IncrementRecursionDepth();
      try
      {
        TField field;
        // ReadStructBegin and the matching ReadStructEnd after the loop bracket the field
        // sequence. Protocols that track nesting rely on these calls being paired.
        iprot.ReadStructBegin();
        // The loop has no count. It ends only when ReadFieldBegin returns a field of type Stop,
        // which Write emits last through WriteFieldStop.
        while (true)
        {
          field = iprot.ReadFieldBegin();
          // The Stop marker carries no field ID or value, so the loop breaks before the switch and
          // before ReadFieldEnd.
          if (field.Type == TType.Stop) { 
            break;
          }
          // Dispatch is by numeric ID, not by name, so these IDs must stay equal to the IDs Write
          // assigns. Field names are never consulted when reading.
          switch (field.ID)
          {
            case 1:
              // Each case first checks that the incoming type matches the expected one. For
              // example, a field 1 sent as I32 instead of Bool is skipped whole and HasData keeps
              // its previous value and flag.
              if (field.Type == TType.Bool) {
                HasData = iprot.ReadBool();
              } else { 
                // Skip consumes the mismatched value, nested containers included, so the stream
                // stays aligned on the next field header.
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I16) {
                // Assigning through the property rather than the backing field raises
                // __isset.Rsize. Re-sending the struct with Write then reproduces this field.
                Rsize = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.I32) {
                R_id = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.I16) {
                Config1 = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == TType.I16) {
                Config2 = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == TType.Struct) {
                // A new RPGAdata is created before its own Read runs. If field 6 appears twice in
                // one stream, the second occurrence replaces the first object rather than merging
                // into it.
                PGAx = new RPGAdata();
                PGAx.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == TType.Struct) {
                PGAy = new RPGAdata();
                PGAy.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == TType.I16) {
                Pdac_offset_code = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == TType.Double) {
                Pdac_gain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == TType.Double) {
                Electrometer_offset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == TType.Double) {
                Electrometer_gain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 12:
              if (field.Type == TType.Double) {
                CA_offset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 13:
              if (field.Type == TType.Double) {
                CA_gain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 14:
              if (field.Type == TType.List) {
                {
                  // The list is replaced before any element is read. If ReadListBegin or an
                  // element read throws, CR_offset is left holding the partial list, and
                  // __isset.CR_offset is already true.
                  CR_offset = new List<double>();
                  // The list header supplies the element count. It is read here without checking
                  // that the element type is Double; each element is read with ReadDouble
                  // regardless.
                  TList _list72 = iprot.ReadListBegin();
                  // Example: a header with Count 3 runs the loop for indices 0, 1 and 2, reading
                  // three doubles in stream order and appending them, so CR_offset[0] is the first
                  // value sent.
                  for( int _i73 = 0; _i73 < _list72.Count; ++_i73)
                  {
                    double _elem74;
                    _elem74 = iprot.ReadDouble();
                    CR_offset.Add(_elem74);
                  }
                  // ReadListEnd closes the container opened by ReadListBegin. The outer
                  // ReadFieldEnd follows after the switch.
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 15:
              if (field.Type == TType.List) {
                {
                  CR_gain = new List<double>();
                  TList _list75 = iprot.ReadListBegin();
                  for( int _i76 = 0; _i76 < _list75.Count; ++_i76)
                  {
                    double _elem77;
                    _elem77 = iprot.ReadDouble();
                    CR_gain.Add(_elem77);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 16:
              if (field.Type == TType.List) {
                {
                  E_offset = new List<double>();
                  TList _list78 = iprot.ReadListBegin();
                  for( int _i79 = 0; _i79 < _list78.Count; ++_i79)
                  {
                    double _elem80;
                    _elem80 = iprot.ReadDouble();
                    E_offset.Add(_elem80);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 17:
              if (field.Type == TType.List) {
                {
                  E_gain = new List<double>();
                  TList _list81 = iprot.ReadListBegin();
                  for( int _i82 = 0; _i82 < _list81.Count; ++_i82)
                  {
                    double _elem83;
                    _elem83 = iprot.ReadDouble();
                    E_gain.Add(_elem83);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 18:
              if (field.Type == TType.List) {
                {
                  Bistat_offset = new List<double>();
                  TList _list84 = iprot.ReadListBegin();
                  for( int _i85 = 0; _i85 < _list84.Count; ++_i85)
                  {
                    double _elem86;
                    _elem86 = iprot.ReadDouble();
                    Bistat_offset.Add(_elem86);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 19:
              if (field.Type == TType.List) {
                {
                  Bistat_gain = new List<double>();
                  TList _list87 = iprot.ReadListBegin();
                  for( int _i88 = 0; _i88 < _list87.Count; ++_i88)
                  {
                    double _elem89;
                    _elem89 = iprot.ReadDouble();
                    Bistat_gain.Add(_elem89);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 20:
              if (field.Type == TType.Double) {
                Cfb = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 21:
              if (field.Type == TType.Double) {
                Cp = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 22:
              if (field.Type == TType.Double) {
                Ls10 = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 23:
              if (field.Type == TType.Double) {
                Ls_1 = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 24:
              if (field.Type == TType.Double) {
                Rfb = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 25:
              if (field.Type == TType.I16) {
                Lcd_dac = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 26:
              if (field.Type == TType.Double) {
                C10 = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 27:
              if (field.Type == TType.Double) {
                Cel = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 28:
              if (field.Type == TType.Double) {
                Bistat_dacgain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 29:
              if (field.Type == TType.Double) {
                Ac_dacgain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 30:
              if (field.Type == TType.Double) {
                Bstr_offset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 31:
              if (field.Type == TType.I16) {
                Ac_dac = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 32:
              if (field.Type == TType.I16) {
                Ac_dacAC = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 33:
              if (field.Type == TType.I16) {
                Calstatus = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 34:
              if (field.Type == TType.I16) {
                Dac_fine = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 35:
              if (field.Type == TType.I16) {
                Adc1a = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 36:
              if (field.Type == TType.I16) {
                Adc1b = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 37:
              if (field.Type == TType.I16) {
                Adc2a = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 38:
              if (field.Type == TType.I16) {
                Adc2b = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 39:
              if (field.Type == TType.I16) {
                Bistat_dac = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 40:
              if (field.Type == TType.List) {
                {
                  // Trimdacs is filled with I16 elements in the same way as the double lists. A
                  // Count of zero yields an empty, non-null list with the flag raised.
                  Trimdacs = new List<short>();
                  TList _list90 = iprot.ReadListBegin();
                  for( int _i91 = 0; _i91 < _list90.Count; ++_i91)
                  {
                    short _elem92;
                    _elem92 = iprot.ReadI16();
                    Trimdacs.Add(_elem92);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 41:
              if (field.Type == TType.I16) {
                Fs_dac_offset = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 42:
              if (field.Type == TType.I16) {
                Fs_dac_gain = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 43:
              if (field.Type == TType.I16) {
                Pi_id = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 44:
              if (field.Type == TType.List) {
                {
                  Wdata1 = new List<short>();
                  TList _list93 = iprot.ReadListBegin();
                  for( int _i94 = 0; _i94 < _list93.Count; ++_i94)
                  {
                    short _elem95;
                    _elem95 = iprot.ReadI16();
                    Wdata1.Add(_elem95);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 45:
              if (field.Type == TType.Byte) {
                // ReadByte yields an sbyte, which matches the property type directly, so no
                // conversion happens here.
                Hdacoffset = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 46:
              if (field.Type == TType.Byte) {
                B1 = iprot.ReadByte();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 47:
              if (field.Type == TType.Double) {
                Fs_adc_Xoffset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 48:
              if (field.Type == TType.Double) {
                Fs_adc_Xgain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 49:
              if (field.Type == TType.Double) {
                Fs_adc_Yoffset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 50:
              if (field.Type == TType.Double) {
                Fs_adc_Ygain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 51:
              if (field.Type == TType.List) {
                {
                  Fdata1 = new List<double>();
                  TList _list96 = iprot.ReadListBegin();
                  for( int _i97 = 0; _i97 < _list96.Count; ++_i97)
                  {
                    double _elem98;
                    _elem98 = iprot.ReadDouble();
                    Fdata1.Add(_elem98);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 52:
              if (field.Type == TType.I16) {
                Calavail = iprot.ReadI16();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 53:
              if (field.Type == TType.List) {
                {
                  // For struct lists, each element is built and then asked to decode itself. Its
                  // Read raises the shared recursion depth again while the element is parsed.
                  PGAresiduals = new List<TArray>();
                  TList _list99 = iprot.ReadListBegin();
                  for( int _i100 = 0; _i100 < _list99.Count; ++_i100)
                  {
                    // Each element is a separate new TArray whose own Read consumes exactly one
                    // struct from the stream before the next iteration.
                    TArray _elem101 = new TArray();
                    _elem101 = new TArray();
                    _elem101.Read(iprot);
                    PGAresiduals.Add(_elem101);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 54:
              if (field.Type == TType.List) {
                {
                  CR_Cf = new List<TArray>();
                  TList _list102 = iprot.ReadListBegin();
                  for( int _i103 = 0; _i103 < _list102.Count; ++_i103)
                  {
                    TArray _elem104 = new TArray();
                    _elem104 = new TArray();
                    _elem104.Read(iprot);
                    CR_Cf.Add(_elem104);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 55:
              if (field.Type == TType.List) {
                {
                  // EIS entries are decoded the same way as the TArray lists: new list, then one
                  // fresh EISEntry per counted element, each filled by EISEntry.Read.
                  EIS = new List<EISEntry>();
                  TList _list105 = iprot.ReadListBegin();
                  for( int _i106 = 0; _i106 < _list105.Count; ++_i106)
                  {
                    EISEntry _elem107 = new EISEntry();
                    _elem107 = new EISEntry();
                    _elem107.Read(iprot);
                    EIS.Add(_elem107);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 56:
              if (field.Type == TType.Double) {
                Anoutoffset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 57:
              if (field.Type == TType.Double) {
                Anoutgain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 58:
              if (field.Type == TType.Double) {
                An1gain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 59:
              if (field.Type == TType.Double) {
                An2gain = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 60:
              if (field.Type == TType.Double) {
                An1offset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 61:
              if (field.Type == TType.Double) {
                An2offset = iprot.ReadDouble();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Any field ID outside 1..61 is skipped whatever its type, so a stream holding extra
            // fields still decodes the known ones.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Called once per field after the switch, whether the value was stored, skipped for a
          // type mismatch, or skipped as unknown.
          iprot.ReadFieldEnd();
        }
        // Reached only after the Stop marker breaks the loop. An exception inside the loop skips
        // this call but still runs the finally block.
        iprot.ReadStructEnd();
      }
      finally
      {
        // Runs on both normal and exceptional exit, keeping the protocol's depth count balanced
        // for the caller.
        iprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Encodes this instance to oprot in ascending field-ID order, emitting a field only when its
    /// __isset flag is true. List and nested-struct fields also need a non-null value. Unflagged
    /// values are left out entirely rather than written as defaults.
    /// </summary>
    public void Write(TProtocol oprot) {
      // The depth bracket matches Read's. Nested Write calls on RPGAdata, TArray and EISEntry run
      // inside it, and the finally block restores the count even on failure.
      oprot.IncrementRecursionDepth();
      try
      {
        // The struct name is passed to WriteStructBegin. Read never checks this name.
        TStruct struc = new TStruct("CalibrationData");
        oprot.WriteStructBegin(struc);
        // One TField instance is reused for every field. Name, Type and ID are overwritten before
        // each WriteFieldBegin, so all three must be assigned in every block or stale values from
        // the previous field would be sent.
        TField field = new TField();
        // A false flag skips the whole block. For example, an instance with only Rsize and Cfb set
        // emits fields 2 and 20 and nothing else between struct begin and the stop marker.
        if (__isset.HasData) {
          field.Name = "HasData";
          field.Type = TType.Bool;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          // The getter is used instead of the backing field, so the value written is whatever the
          // property returns.
          oprot.WriteBool(HasData);
          oprot.WriteFieldEnd();
        }
        if (__isset.Rsize) {
          field.Name = "Rsize";
          field.Type = TType.I16;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Rsize);
          oprot.WriteFieldEnd();
        }
        if (__isset.R_id) {
          field.Name = "R_id";
          field.Type = TType.I32;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(R_id);
          oprot.WriteFieldEnd();
        }
        if (__isset.config1) {
          field.Name = "config1";
          field.Type = TType.I16;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Config1);
          oprot.WriteFieldEnd();
        }
        if (__isset.config2) {
          field.Name = "config2";
          field.Type = TType.I16;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Config2);
          oprot.WriteFieldEnd();
        }
        // Both conditions must hold. A flagged null PGAx is omitted instead of calling Write on
        // null, and a non-null but unflagged PGAx is omitted too.
        if (PGAx != null && __isset.PGAx) {
          field.Name = "PGAx";
          field.Type = TType.Struct;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          // The nested struct writes its own begin, fields, stop and end inside this field's begin
          // and end pair.
          PGAx.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (PGAy != null && __isset.PGAy) {
          field.Name = "PGAy";
          field.Type = TType.Struct;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          PGAy.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (__isset.Pdac_offset_code) {
          field.Name = "Pdac_offset_code";
          field.Type = TType.I16;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Pdac_offset_code);
          oprot.WriteFieldEnd();
        }
        if (__isset.Pdac_gain) {
          field.Name = "Pdac_gain";
          field.Type = TType.Double;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Pdac_gain);
          oprot.WriteFieldEnd();
        }
        if (__isset.electrometer_offset) {
          field.Name = "electrometer_offset";
          field.Type = TType.Double;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Electrometer_offset);
          oprot.WriteFieldEnd();
        }
        if (__isset.electrometer_gain) {
          field.Name = "electrometer_gain";
          field.Type = TType.Double;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Electrometer_gain);
          oprot.WriteFieldEnd();
        }
        if (__isset.CA_offset) {
          field.Name = "CA_offset";
          field.Type = TType.Double;
          field.ID = 12;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(CA_offset);
          oprot.WriteFieldEnd();
        }
        if (__isset.CA_gain) {
          field.Name = "CA_gain";
          field.Type = TType.Double;
          field.ID = 13;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(CA_gain);
          oprot.WriteFieldEnd();
        }
        // The same null-and-flag guard applies to every list field. An empty but non-null list is
        // still written, as a header with count 0 and no elements.
        if (CR_offset != null && __isset.CR_offset) {
          field.Name = "CR_offset";
          field.Type = TType.List;
          field.ID = 14;
          oprot.WriteFieldBegin(field);
          {
            // The header records element type Double and the current Count. The foreach below must
            // produce exactly that many values, so the list must not be modified while Write runs.
            oprot.WriteListBegin(new TList(TType.Double, CR_offset.Count));
            // Elements are written in list order, which is the order Read appends them, so indexes
            // are preserved across a round trip.
            foreach (double _iter108 in CR_offset)
            {
              oprot.WriteDouble(_iter108);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (CR_gain != null && __isset.CR_gain) {
          field.Name = "CR_gain";
          field.Type = TType.List;
          field.ID = 15;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, CR_gain.Count));
            foreach (double _iter109 in CR_gain)
            {
              oprot.WriteDouble(_iter109);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (E_offset != null && __isset.E_offset) {
          field.Name = "E_offset";
          field.Type = TType.List;
          field.ID = 16;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, E_offset.Count));
            foreach (double _iter110 in E_offset)
            {
              oprot.WriteDouble(_iter110);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (E_gain != null && __isset.E_gain) {
          field.Name = "E_gain";
          field.Type = TType.List;
          field.ID = 17;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, E_gain.Count));
            foreach (double _iter111 in E_gain)
            {
              oprot.WriteDouble(_iter111);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (Bistat_offset != null && __isset.Bistat_offset) {
          field.Name = "Bistat_offset";
          field.Type = TType.List;
          field.ID = 18;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, Bistat_offset.Count));
            foreach (double _iter112 in Bistat_offset)
            {
              oprot.WriteDouble(_iter112);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (Bistat_gain != null && __isset.Bistat_gain) {
          field.Name = "Bistat_gain";
          field.Type = TType.List;
          field.ID = 19;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, Bistat_gain.Count));
            foreach (double _iter113 in Bistat_gain)
            {
              oprot.WriteDouble(_iter113);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.Cfb) {
          field.Name = "Cfb";
          field.Type = TType.Double;
          field.ID = 20;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Cfb);
          oprot.WriteFieldEnd();
        }
        if (__isset.Cp) {
          field.Name = "Cp";
          field.Type = TType.Double;
          field.ID = 21;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Cp);
          oprot.WriteFieldEnd();
        }
        if (__isset.Ls10) {
          field.Name = "Ls10";
          field.Type = TType.Double;
          field.ID = 22;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Ls10);
          oprot.WriteFieldEnd();
        }
        if (__isset.Ls_1) {
          field.Name = "Ls_1";
          field.Type = TType.Double;
          field.ID = 23;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Ls_1);
          oprot.WriteFieldEnd();
        }
        if (__isset.Rfb) {
          field.Name = "Rfb";
          field.Type = TType.Double;
          field.ID = 24;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Rfb);
          oprot.WriteFieldEnd();
        }
        if (__isset.lcd_dac) {
          field.Name = "lcd_dac";
          field.Type = TType.I16;
          field.ID = 25;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Lcd_dac);
          oprot.WriteFieldEnd();
        }
        if (__isset.C10) {
          field.Name = "C10";
          field.Type = TType.Double;
          field.ID = 26;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(C10);
          oprot.WriteFieldEnd();
        }
        if (__isset.Cel) {
          field.Name = "Cel";
          field.Type = TType.Double;
          field.ID = 27;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Cel);
          oprot.WriteFieldEnd();
        }
        if (__isset.bistat_dacgain) {
          field.Name = "bistat_dacgain";
          field.Type = TType.Double;
          field.ID = 28;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Bistat_dacgain);
          oprot.WriteFieldEnd();
        }
        if (__isset.ac_dacgain) {
          field.Name = "ac_dacgain";
          field.Type = TType.Double;
          field.ID = 29;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Ac_dacgain);
          oprot.WriteFieldEnd();
        }
        if (__isset.Bstr_offset) {
          field.Name = "Bstr_offset";
          field.Type = TType.Double;
          field.ID = 30;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Bstr_offset);
          oprot.WriteFieldEnd();
        }
        if (__isset.ac_dac) {
          field.Name = "ac_dac";
          field.Type = TType.I16;
          field.ID = 31;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Ac_dac);
          oprot.WriteFieldEnd();
        }
        if (__isset.ac_dacAC) {
          field.Name = "ac_dacAC";
          field.Type = TType.I16;
          field.ID = 32;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Ac_dacAC);
          oprot.WriteFieldEnd();
        }
        if (__isset.calstatus) {
          field.Name = "calstatus";
          field.Type = TType.I16;
          field.ID = 33;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Calstatus);
          oprot.WriteFieldEnd();
        }
        if (__isset.dac_fine) {
          field.Name = "dac_fine";
          field.Type = TType.I16;
          field.ID = 34;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Dac_fine);
          oprot.WriteFieldEnd();
        }
        if (__isset.adc1a) {
          field.Name = "adc1a";
          field.Type = TType.I16;
          field.ID = 35;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Adc1a);
          oprot.WriteFieldEnd();
        }
        if (__isset.adc1b) {
          field.Name = "adc1b";
          field.Type = TType.I16;
          field.ID = 36;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Adc1b);
          oprot.WriteFieldEnd();
        }
        if (__isset.adc2a) {
          field.Name = "adc2a";
          field.Type = TType.I16;
          field.ID = 37;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Adc2a);
          oprot.WriteFieldEnd();
        }
        if (__isset.adc2b) {
          field.Name = "adc2b";
          field.Type = TType.I16;
          field.ID = 38;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Adc2b);
          oprot.WriteFieldEnd();
        }
        if (__isset.bistat_dac) {
          field.Name = "bistat_dac";
          field.Type = TType.I16;
          field.ID = 39;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Bistat_dac);
          oprot.WriteFieldEnd();
        }
        // Trimdacs uses I16 as its element type in the list header. Read checks only that field 40
        // is a List and then reads each element with ReadI16.
        if (Trimdacs != null && __isset.trimdacs) {
          field.Name = "trimdacs";
          field.Type = TType.List;
          field.ID = 40;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.I16, Trimdacs.Count));
            foreach (short _iter114 in Trimdacs)
            {
              oprot.WriteI16(_iter114);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_dac_offset) {
          field.Name = "fs_dac_offset";
          field.Type = TType.I16;
          field.ID = 41;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Fs_dac_offset);
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_dac_gain) {
          field.Name = "fs_dac_gain";
          field.Type = TType.I16;
          field.ID = 42;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Fs_dac_gain);
          oprot.WriteFieldEnd();
        }
        if (__isset.pi_id) {
          field.Name = "pi_id";
          field.Type = TType.I16;
          field.ID = 43;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Pi_id);
          oprot.WriteFieldEnd();
        }
        if (Wdata1 != null && __isset.wdata1) {
          field.Name = "wdata1";
          field.Type = TType.List;
          field.ID = 44;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.I16, Wdata1.Count));
            foreach (short _iter115 in Wdata1)
            {
              oprot.WriteI16(_iter115);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.hdacoffset) {
          field.Name = "hdacoffset";
          field.Type = TType.Byte;
          field.ID = 45;
          oprot.WriteFieldBegin(field);
          // WriteByte takes the sbyte directly. A value of -1 is written as a single signed byte
          // and read back as -1.
          oprot.WriteByte(Hdacoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.b1) {
          field.Name = "b1";
          field.Type = TType.Byte;
          field.ID = 46;
          oprot.WriteFieldBegin(field);
          oprot.WriteByte(B1);
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_adc_Xoffset) {
          field.Name = "fs_adc_Xoffset";
          field.Type = TType.Double;
          field.ID = 47;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Fs_adc_Xoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_adc_Xgain) {
          field.Name = "fs_adc_Xgain";
          field.Type = TType.Double;
          field.ID = 48;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Fs_adc_Xgain);
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_adc_Yoffset) {
          field.Name = "fs_adc_Yoffset";
          field.Type = TType.Double;
          field.ID = 49;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Fs_adc_Yoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.fs_adc_Ygain) {
          field.Name = "fs_adc_Ygain";
          field.Type = TType.Double;
          field.ID = 50;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Fs_adc_Ygain);
          oprot.WriteFieldEnd();
        }
        if (Fdata1 != null && __isset.fdata1) {
          field.Name = "fdata1";
          field.Type = TType.List;
          field.ID = 51;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Double, Fdata1.Count));
            foreach (double _iter116 in Fdata1)
            {
              oprot.WriteDouble(_iter116);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.calavail) {
          field.Name = "calavail";
          field.Type = TType.I16;
          field.ID = 52;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(Calavail);
          oprot.WriteFieldEnd();
        }
        if (PGAresiduals != null && __isset.PGAresiduals) {
          field.Name = "PGAresiduals";
          field.Type = TType.List;
          field.ID = 53;
          oprot.WriteFieldBegin(field);
          {
            // Struct lists announce element type Struct and their count. Each element then writes
            // itself with its own struct framing.
            oprot.WriteListBegin(new TList(TType.Struct, PGAresiduals.Count));
            foreach (TArray _iter117 in PGAresiduals)
            {
              // A null element inside PGAresiduals is not checked here, so the list must contain
              // only non-null TArray instances when written.
              _iter117.Write(oprot);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (CR_Cf != null && __isset.CR_Cf) {
          field.Name = "CR_Cf";
          field.Type = TType.List;
          field.ID = 54;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Struct, CR_Cf.Count));
            foreach (TArray _iter118 in CR_Cf)
            {
              _iter118.Write(oprot);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        // EIS follows the same pattern as the TArray lists, calling EISEntry.Write once per
        // element in list order.
        if (EIS != null && __isset.EIS) {
          field.Name = "EIS";
          field.Type = TType.List;
          field.ID = 55;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Struct, EIS.Count));
            foreach (EISEntry _iter119 in EIS)
            {
              _iter119.Write(oprot);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.anoutoffset) {
          field.Name = "anoutoffset";
          field.Type = TType.Double;
          field.ID = 56;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Anoutoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.anoutgain) {
          field.Name = "anoutgain";
          field.Type = TType.Double;
          field.ID = 57;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(Anoutgain);
          oprot.WriteFieldEnd();
        }
        if (__isset.an1gain) {
          field.Name = "an1gain";
          field.Type = TType.Double;
          field.ID = 58;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(An1gain);
          oprot.WriteFieldEnd();
        }
        if (__isset.an2gain) {
          field.Name = "an2gain";
          field.Type = TType.Double;
          field.ID = 59;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(An2gain);
          oprot.WriteFieldEnd();
        }
        if (__isset.an1offset) {
          field.Name = "an1offset";
          field.Type = TType.Double;
          field.ID = 60;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(An1offset);
          oprot.WriteFieldEnd();
        }
        if (__isset.an2offset) {
          field.Name = "an2offset";
          field.Type = TType.Double;
          field.ID = 61;
          oprot.WriteFieldBegin(field);
          // An2offset is written last, and its block needs no special handling since the stop
          // marker follows unconditionally.
          oprot.WriteDouble(An2offset);
          oprot.WriteFieldEnd();
        }
        // The stop marker is written even when no field was emitted. It is the terminator Read's
        // loop waits for, and without it a reader would run into whatever bytes follow.
        oprot.WriteFieldStop();
        // WriteStructEnd pairs with WriteStructBegin above. It comes after the stop marker,
        // matching the order in which Read calls ReadStructEnd.
        oprot.WriteStructEnd();
      }
      finally
      {
        // Lowers the depth counter raised at entry, on both normal return and exception.
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Builds a one-line summary listing only flagged fields, using the same null guards as Write
    /// for lists and nested structs. Labels are the property names, so they can differ in case from
    /// the field names written to the protocol.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CalibrationData(");
      // __first suppresses the separator before the first printed field. For example, with only
      // Rsize = 3 and Cfb = 1.5 set, the result is CalibrationData(Rsize: 3, Cfb: 1.5).
      bool __first = true;
      if (__isset.HasData) {
        // Each flagged field adds ", " only when some earlier field was printed, so no leading or
        // trailing separator appears. An instance with no flags prints CalibrationData().
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("HasData: ");
        // StringBuilder.Append(bool) writes True or False with a capital letter, so a flagged
        // HasData prints as HasData: True.
        __sb.Append(HasData);
      }
      if (__isset.Rsize) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rsize: ");
        __sb.Append(Rsize);
      }
      if (__isset.R_id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("R_id: ");
        __sb.Append(R_id);
      }
      if (__isset.config1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Config1: ");
        __sb.Append(Config1);
      }
      if (__isset.config2) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Config2: ");
        __sb.Append(Config2);
      }
      if (PGAx != null && __isset.PGAx) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PGAx: ");
        // Nested structs contribute their own ToString text, so their formatting depends on the
        // RPGAdata implementation.
        __sb.Append(PGAx== null ? "<null>" : PGAx.ToString());
      }
      if (PGAy != null && __isset.PGAy) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PGAy: ");
        __sb.Append(PGAy== null ? "<null>" : PGAy.ToString());
      }
      if (__isset.Pdac_offset_code) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Pdac_offset_code: ");
        __sb.Append(Pdac_offset_code);
      }
      if (__isset.Pdac_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Pdac_gain: ");
        // Append(double) formats with the current culture, so a value like 1.5 may print as 1,5
        // under some cultures. The output is for display and is not meant to be parsed back.
        __sb.Append(Pdac_gain);
      }
      if (__isset.electrometer_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Electrometer_offset: ");
        __sb.Append(Electrometer_offset);
      }
      if (__isset.electrometer_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Electrometer_gain: ");
        __sb.Append(Electrometer_gain);
      }
      if (__isset.CA_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CA_offset: ");
        __sb.Append(CA_offset);
      }
      if (__isset.CA_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CA_gain: ");
        __sb.Append(CA_gain);
      }
      if (CR_offset != null && __isset.CR_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CR_offset: ");
        // Lists are passed to Append(object), which calls the list's ToString. For List<T>, that
        // returns the type name, not the elements, so element values do not appear in this
        // summary.
        __sb.Append(CR_offset);
      }
      if (CR_gain != null && __isset.CR_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CR_gain: ");
        __sb.Append(CR_gain);
      }
      if (E_offset != null && __isset.E_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("E_offset: ");
        __sb.Append(E_offset);
      }
      if (E_gain != null && __isset.E_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("E_gain: ");
        __sb.Append(E_gain);
      }
      if (Bistat_offset != null && __isset.Bistat_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Bistat_offset: ");
        __sb.Append(Bistat_offset);
      }
      if (Bistat_gain != null && __isset.Bistat_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Bistat_gain: ");
        __sb.Append(Bistat_gain);
      }
      if (__isset.Cfb) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cfb: ");
        __sb.Append(Cfb);
      }
      if (__isset.Cp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cp: ");
        __sb.Append(Cp);
      }
      if (__isset.Ls10) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ls10: ");
        __sb.Append(Ls10);
      }
      if (__isset.Ls_1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ls_1: ");
        __sb.Append(Ls_1);
      }
      if (__isset.Rfb) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rfb: ");
        __sb.Append(Rfb);
      }
      if (__isset.lcd_dac) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lcd_dac: ");
        __sb.Append(Lcd_dac);
      }
      if (__isset.C10) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("C10: ");
        __sb.Append(C10);
      }
      if (__isset.Cel) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cel: ");
        __sb.Append(Cel);
      }
      if (__isset.bistat_dacgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Bistat_dacgain: ");
        __sb.Append(Bistat_dacgain);
      }
      if (__isset.ac_dacgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ac_dacgain: ");
        __sb.Append(Ac_dacgain);
      }
      if (__isset.Bstr_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Bstr_offset: ");
        __sb.Append(Bstr_offset);
      }
      if (__isset.ac_dac) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ac_dac: ");
        __sb.Append(Ac_dac);
      }
      if (__isset.ac_dacAC) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Ac_dacAC: ");
        __sb.Append(Ac_dacAC);
      }
      if (__isset.calstatus) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Calstatus: ");
        __sb.Append(Calstatus);
      }
      if (__isset.dac_fine) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Dac_fine: ");
        __sb.Append(Dac_fine);
      }
      if (__isset.adc1a) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Adc1a: ");
        __sb.Append(Adc1a);
      }
      if (__isset.adc1b) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Adc1b: ");
        __sb.Append(Adc1b);
      }
      if (__isset.adc2a) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Adc2a: ");
        __sb.Append(Adc2a);
      }
      if (__isset.adc2b) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Adc2b: ");
        __sb.Append(Adc2b);
      }
      if (__isset.bistat_dac) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Bistat_dac: ");
        __sb.Append(Bistat_dac);
      }
      if (Trimdacs != null && __isset.trimdacs) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Trimdacs: ");
        // Trimdacs and Wdata1 print the same way as the double lists: the label followed by the
        // list's ToString text.
        __sb.Append(Trimdacs);
      }
      if (__isset.fs_dac_offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_dac_offset: ");
        __sb.Append(Fs_dac_offset);
      }
      if (__isset.fs_dac_gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_dac_gain: ");
        __sb.Append(Fs_dac_gain);
      }
      if (__isset.pi_id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Pi_id: ");
        __sb.Append(Pi_id);
      }
      if (Wdata1 != null && __isset.wdata1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Wdata1: ");
        __sb.Append(Wdata1);
      }
      if (__isset.hdacoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Hdacoffset: ");
        // An sbyte prints as a signed decimal number, for example -5, matching what WriteByte
        // sends.
        __sb.Append(Hdacoffset);
      }
      if (__isset.b1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("B1: ");
        __sb.Append(B1);
      }
      if (__isset.fs_adc_Xoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_adc_Xoffset: ");
        __sb.Append(Fs_adc_Xoffset);
      }
      if (__isset.fs_adc_Xgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_adc_Xgain: ");
        __sb.Append(Fs_adc_Xgain);
      }
      if (__isset.fs_adc_Yoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_adc_Yoffset: ");
        __sb.Append(Fs_adc_Yoffset);
      }
      if (__isset.fs_adc_Ygain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fs_adc_Ygain: ");
        __sb.Append(Fs_adc_Ygain);
      }
      if (Fdata1 != null && __isset.fdata1) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fdata1: ");
        __sb.Append(Fdata1);
      }
      if (__isset.calavail) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Calavail: ");
        __sb.Append(Calavail);
      }
      if (PGAresiduals != null && __isset.PGAresiduals) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PGAresiduals: ");
        // The struct lists PGAresiduals, CR_Cf and EIS are also appended as whole List objects, so
        // their elements' own ToString methods are not called here.
        __sb.Append(PGAresiduals);
      }
      if (CR_Cf != null && __isset.CR_Cf) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CR_Cf: ");
        __sb.Append(CR_Cf);
      }
      if (EIS != null && __isset.EIS) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("EIS: ");
        __sb.Append(EIS);
      }
      if (__isset.anoutoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Anoutoffset: ");
        __sb.Append(Anoutoffset);
      }
      if (__isset.anoutgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Anoutgain: ");
        __sb.Append(Anoutgain);
      }
      if (__isset.an1gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("An1gain: ");
        __sb.Append(An1gain);
      }
      if (__isset.an2gain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("An2gain: ");
        __sb.Append(An2gain);
      }
      if (__isset.an1offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("An1offset: ");
        __sb.Append(An1offset);
      }
      if (__isset.an2offset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("An2offset: ");
        __sb.Append(An2offset);
      }
      // The closing parenthesis is always appended, whether or not any field was printed.
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
