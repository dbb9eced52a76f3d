/*
 * Defines three serializable data records that move between processes using a Thrift protocol:
 * RPGAdata, a set of scalar and list-of-double values, and TArray, a list of TRow records that
 * each hold a list of doubles. Each class keeps an Isset struct whose flags are turned on by the
 * property setters. Read walks incoming fields until the stop marker, dispatches on field ID and
 * skips anything unexpected. Write emits only flagged fields, in ascending ID order, and ToString
 * prints only flagged fields. TArray reads and writes its rows by calling TRow.Read and TRow.Write
 * once per element.
 */
namespace ThriftDataServer
{
  [System.Serializable]
  public class RPGAdata : Thrift.Protocol.TBase, Thrift.Protocol.TAbstractBase
  {
    /// <summary>
    /// Backing fields hold 0 or null until assigned. Reading them directly bypasses the matching
    /// __isset flag, so code outside the properties should go through the properties.
    /// </summary>
    private short _BiasDAC;
    private double _ADCoffset;
    private double _ADCgain;
    private System.Collections.Generic.List<double> _PGAgain;
    private double _hADCoffset;
    private double _hADCgain;
    private double _ShortedGain;
    private double _HPF100;
    private double _HPF5;
    private System.Collections.Generic.List<double> _LPF;
    private double _LdacLpf;

    /// <summary>
    /// Nested Isset structure containing the whether or not a field is set on the structure
    /// </summary>
    [System.Serializable]
    public struct Isset {
      /// <summary>
      /// One flag per field, all false on a new instance. A flag set to true means "present". The
      /// flag says nothing about whether the value is non-zero or whether a list is non-null.
      /// </summary>
      public bool BiasDAC;
      public bool ADCoffset;
      public bool ADCgain;
      public bool PGAgain;
      public bool hADCoffset;
      public bool hADCgain;
      public bool ShortedGain;
      public bool HPF100;
      public bool HPF5;
      public bool LPF;
      public bool LdacLpf;
    }

    /// <summary>
    /// Public mutable field, so callers can clear a flag by hand. Clearing it hides the field from
    /// Write and ToString without resetting the stored value.
    /// </summary>
    public Isset __isset;


    /// <summary>
    /// Every property in this class follows the same pattern: the setter marks the field present
    /// even when the assigned value is 0 or null. Assigning null to a list property still sets its
    /// flag, but Write and ToString then skip that list because of their null check.
    /// </summary>
    public short BiasDAC
    {
      get
      {
        return _BiasDAC;
      }
      set
      {
        __isset.BiasDAC = true;
        this._BiasDAC = value;
      }
    }

    public double ADCoffset
    {
      get
      {
        return _ADCoffset;
      }
      set
      {
        __isset.ADCoffset = true;
        this._ADCoffset = value;
      }
    }

    public double ADCgain
    {
      get
      {
        return _ADCgain;
      }
      set
      {
        __isset.ADCgain = true;
        this._ADCgain = value;
      }
    }

    public System.Collections.Generic.List<double> PGAgain
    {
      get
      {
        return _PGAgain;
      }
      set
      {
        __isset.PGAgain = true;
        this._PGAgain = value;
      }
    }

    public double HADCoffset
    {
      get
      {
        return _hADCoffset;
      }
      set
      {
        __isset.hADCoffset = true;
        this._hADCoffset = value;
      }
    }

    public double HADCgain
    {
      get
      {
        return _hADCgain;
      }
      set
      {
        __isset.hADCgain = true;
        this._hADCgain = value;
      }
    }

    public double ShortedGain
    {
      get
      {
        return _ShortedGain;
      }
      set
      {
        __isset.ShortedGain = true;
        this._ShortedGain = value;
      }
    }

    public double HPF100
    {
      get
      {
        return _HPF100;
      }
      set
      {
        __isset.HPF100 = true;
        this._HPF100 = value;
      }
    }

    public double HPF5
    {
      get
      {
        return _HPF5;
      }
      set
      {
        __isset.HPF5 = true;
        this._HPF5 = value;
      }
    }

    public System.Collections.Generic.List<double> LPF
    {
      get
      {
        return _LPF;
      }
      set
      {
        __isset.LPF = true;
        this._LPF = value;
      }
    }

    public double LdacLpf
    {
      get
      {
        return _LdacLpf;
      }
      set
      {
        __isset.LdacLpf = true;
        this._LdacLpf = value;
      }
    }

    /// <summary>
    /// Deserializes in place by overwriting the properties that appear in the stream. Fields absent
    /// from the stream keep their current values and flags. If an ID repeats, the later occurrence
    /// wins.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // Depth is tracked so that nested reads (such as TRow inside TArray) count toward the
      // protocol's recursion limit. The finally block restores the depth even when reading throws.
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        // Loops once per field on the wire. Field order in the stream does not matter, because
        // each field is identified by its ID rather than its position.
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          // An ID that matches but arrives with the wrong wire type is skipped rather than
          // converted. For example, ID 2 sent as I32 leaves ADCoffset unchanged and its flag
          // false.
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.I16) {
                BiasDAC = iprot.ReadI16();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == Thrift.Protocol.TType.Double) {
                ADCoffset = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == Thrift.Protocol.TType.Double) {
                ADCgain = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  // A fresh list replaces any existing one, and its flag is set before any element
                  // is read. A list of zero elements therefore still counts as present and is
                  // written back out as an empty list.
                  PGAgain = new System.Collections.Generic.List<double>();
                  Thrift.Protocol.TList _list0 = iprot.ReadListBegin();
                  // Reads exactly the count announced by the list header, reading every element as
                  // a double.
                  for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                  {
                    double _elem2;
                    _elem2 = iprot.ReadDouble();
                    PGAgain.Add(_elem2);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 5:
              if (field.Type == Thrift.Protocol.TType.Double) {
                HADCoffset = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 6:
              if (field.Type == Thrift.Protocol.TType.Double) {
                HADCgain = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 7:
              if (field.Type == Thrift.Protocol.TType.Double) {
                ShortedGain = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 8:
              if (field.Type == Thrift.Protocol.TType.Double) {
                HPF100 = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 9:
              if (field.Type == Thrift.Protocol.TType.Double) {
                HPF5 = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 10:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  LPF = new System.Collections.Generic.List<double>();
                  Thrift.Protocol.TList _list3 = iprot.ReadListBegin();
                  for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                  {
                    double _elem5;
                    _elem5 = iprot.ReadDouble();
                    LPF.Add(_elem5);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 11:
              if (field.Type == Thrift.Protocol.TType.Double) {
                LdacLpf = iprot.ReadDouble();
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // IDs outside 1 to 11 are consumed and ignored, so a sender that knows more fields
            // than this class can still be read.
            default: 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // Must be paired with ReadFieldBegin for every field, including skipped ones, so the
          // protocol stays aligned with the next field header.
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
    /// Serializes only flagged fields, in ascending ID order from 1 to 11, and then writes the stop
    /// marker that ends Read's loop on the receiving side.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RPGAdata");
        oprot.WriteStructBegin(struc);
        // A single TField instance is reused for each field, with its name, type and ID
        // overwritten before every WriteFieldBegin.
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (__isset.BiasDAC) {
          field.Name = "BiasDAC";
          field.Type = Thrift.Protocol.TType.I16;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI16(BiasDAC);
          oprot.WriteFieldEnd();
        }
        if (__isset.ADCoffset) {
          field.Name = "ADCoffset";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(ADCoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.ADCgain) {
          field.Name = "ADCgain";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(ADCgain);
          oprot.WriteFieldEnd();
        }
        // Lists need both a non-null value and a set flag. For example, PGAgain = [1.5, 2.0]
        // writes a field with ID 4 whose list header says Double with count 2, followed by two
        // doubles.
        if (PGAgain != null && __isset.PGAgain) {
          field.Name = "PGAgain";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Double, PGAgain.Count));
            foreach (double _iter6 in PGAgain)
            {
              oprot.WriteDouble(_iter6);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.hADCoffset) {
          field.Name = "hADCoffset";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 5;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(HADCoffset);
          oprot.WriteFieldEnd();
        }
        if (__isset.hADCgain) {
          field.Name = "hADCgain";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 6;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(HADCgain);
          oprot.WriteFieldEnd();
        }
        if (__isset.ShortedGain) {
          field.Name = "ShortedGain";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 7;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(ShortedGain);
          oprot.WriteFieldEnd();
        }
        if (__isset.HPF100) {
          field.Name = "HPF100";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 8;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(HPF100);
          oprot.WriteFieldEnd();
        }
        if (__isset.HPF5) {
          field.Name = "HPF5";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 9;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(HPF5);
          oprot.WriteFieldEnd();
        }
        if (LPF != null && __isset.LPF) {
          field.Name = "LPF";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 10;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Double, LPF.Count));
            foreach (double _iter7 in LPF)
            {
              oprot.WriteDouble(_iter7);
            }
            oprot.WriteListEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (__isset.LdacLpf) {
          field.Name = "LdacLpf";
          field.Type = Thrift.Protocol.TType.Double;
          field.ID = 11;
          oprot.WriteFieldBegin(field);
          oprot.WriteDouble(LdacLpf);
          oprot.WriteFieldEnd();
        }
        // Without the stop field the reader would keep looking for another field header past the
        // end of this struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
      finally
      {
        oprot.DecrementRecursionDepth();
      }
    }

    /// <summary>
    /// Builds text such as "RPGAdata(BiasDAC: 3, HPF5: 0.5)", showing only flagged fields. The
    /// __first flag puts ", " between entries and never before the first one.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("RPGAdata(");
      bool __first = true;
      if (__isset.BiasDAC) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BiasDAC: ");
        __sb.Append(BiasDAC);
      }
      if (__isset.ADCoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ADCoffset: ");
        __sb.Append(ADCoffset);
      }
      if (__isset.ADCgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ADCgain: ");
        __sb.Append(ADCgain);
      }
      if (PGAgain != null && __isset.PGAgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PGAgain: ");
        // Appending a List<double> uses its ToString, which yields the list's type name, not its
        // elements.
        __sb.Append(PGAgain);
      }
      if (__isset.hADCoffset) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        // The label uses the property name HADCoffset, while Write uses the wire name hADCoffset;
        // the same holds for HADCgain.
        __sb.Append("HADCoffset: ");
        __sb.Append(HADCoffset);
      }
      if (__isset.hADCgain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("HADCgain: ");
        __sb.Append(HADCgain);
      }
      if (__isset.ShortedGain) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ShortedGain: ");
        __sb.Append(ShortedGain);
      }
      if (__isset.HPF100) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("HPF100: ");
        __sb.Append(HPF100);
      }
      if (__isset.HPF5) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("HPF5: ");
        __sb.Append(HPF5);
      }
      if (LPF != null && __isset.LPF) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LPF: ");
        __sb.Append(LPF);
      }
      if (__isset.LdacLpf) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LdacLpf: ");
        __sb.Append(LdacLpf);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Thrift struct with a single optional field, ID 1, holding a list of TRow structs. Nothing
  /// makes all rows the same length, so rows may have different numbers of columns.
  /// </summary>
  [System.Serializable]
  public class TArray : Thrift.Protocol.TBase, Thrift.Protocol.TAbstractBase
  {
    /// <summary>
    /// Each TRow in the list is owned by this instance in the sense that Read creates new TRow
    /// objects and never reuses existing ones.
    /// </summary>
    private System.Collections.Generic.List<TRow> _row;

    /// <summary>
    /// Nested Isset structure containing the whether or not a field is set on the structure
    /// </summary>
    [System.Serializable]
    public struct Isset {
      public bool row;
    }

    public Isset __isset;

    public System.Collections.Generic.List<TRow> Row
    {
      get
      {
        return _row;
      }
      set
      {
        __isset.row = true;
        this._row = value;
      }
    }

    /// <summary>
    /// Reads the row list in the same way RPGAdata.Read reads its fields. An unknown ID, or ID 1
    /// arriving as a non-list, is skipped.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  // Replacing the list means a second read into the same instance discards
                  // previously held rows, and the flag is set even for zero rows.
                  Row = new System.Collections.Generic.List<TRow>();
                  Thrift.Protocol.TList _list8 = iprot.ReadListBegin();
                  for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                  {
                    TRow _elem10;
                    // Each element gets a fresh TRow whose own Read consumes one nested struct and
                    // raises the recursion depth by one more level. With 2 rows of 3 columns, the
                    // result is Row.Count 2, each with Column.Count 3.
                    _elem10 = new TRow();
                    _elem10.Read(iprot);
                    Row.Add(_elem10);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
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
    /// Writes the row list and then the stop marker. A null or unflagged Row produces a struct
    /// holding only the stop marker.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("TArray");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (Row != null && __isset.row) {
          field.Name = "row";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // The header declares Struct elements and Row.Count, so the reader knows how many
            // nested TRow.Read calls to make.
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, Row.Count));
            foreach (TRow _iter11 in Row)
            {
              // A null entry in Row would throw here, because Write is called on each element.
              _iter11.Write(oprot);
            }
            oprot.WriteListEnd();
          }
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
    /// Prints "TArray()" when no rows are present, and otherwise the list's ToString rather than
    /// each row's own text.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("TArray(");
      bool __first = true;
      if (Row != null && __isset.row) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Row: ");
        __sb.Append(Row);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Thrift struct with one optional field, ID 1, holding a list of doubles. It is used as the
  /// element type of TArray.Row.
  /// </summary>
  [System.Serializable]
  public class TRow : Thrift.Protocol.TBase, Thrift.Protocol.TAbstractBase
  {
    private System.Collections.Generic.List<double> _column;

    /// <summary>
    /// Nested Isset structure containing the whether or not a field is set on the structure
    /// </summary>
    [System.Serializable]
    public struct Isset {
      public bool column;
    }

    public Isset __isset;

    public System.Collections.Generic.List<double> Column
    {
      get
      {
        return _column;
      }
      set
      {
        __isset.column = true;
        this._column = value;
      }
    }

    /// <summary>
    /// Reads only field ID 1 as a list of doubles. Every other field is skipped, and a missing
    /// field leaves Column and its flag unchanged.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      iprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          field = iprot.ReadFieldBegin();
          if (field.Type == Thrift.Protocol.TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == Thrift.Protocol.TType.List) {
                {
                  // The list is created and flagged before reading, so an empty list on the wire
                  // yields an empty, present Column.
                  Column = new System.Collections.Generic.List<double>();
                  Thrift.Protocol.TList _list12 = iprot.ReadListBegin();
                  for( int _i13 = 0; _i13 < _list12.Count; ++_i13)
                  {
                    double _elem14;
                    _elem14 = iprot.ReadDouble();
                    Column.Add(_elem14);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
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
    /// Writes the column list with a Double element header and its count, followed by each value in
    /// list order, then the stop marker.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("TRow");
        oprot.WriteStructBegin(struc);
        Thrift.Protocol.TField field = new Thrift.Protocol.TField();
        if (Column != null && __isset.column) {
          field.Name = "column";
          field.Type = Thrift.Protocol.TType.List;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Double, Column.Count));
            foreach (double _iter15 in Column)
            {
              oprot.WriteDouble(_iter15);
            }
            oprot.WriteListEnd();
          }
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
    /// Same formatting rule as the other ToString methods. Column is appended through
    /// List.ToString, so the individual values do not appear.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("TRow(");
      bool __first = true;
      if (Column != null && __isset.column) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Column: ");
        __sb.Append(Column);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
