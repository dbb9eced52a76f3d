/*
 * Defines four serializable wire structs for batch data: a batch of lines, one line, a progress
 * report and one loop counter within that report. Each property setter marks a matching flag in
 * the public __isset struct. Write emits only fields whose flag is set and, for reference types,
 * whose value is not null, in field-id order, and ends with a Stop marker. Read walks fields until
 * that Stop marker, assigns known ids through the properties so the flags get set, and skips
 * unknown ids or mismatched wire types. BatchMethod nests BatchLine entries and BatchProgress
 * nests BatchLoopProgress entries, each reading and writing itself on the same protocol.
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
  /// A batch on the wire: field 1 is a string-to-string Properties map and field 2 is the Lines
  /// list.
  /// </summary>
  [Serializable]
  public class BatchMethod : TBase
  {
    /// <summary>
    /// Assign these only through the properties. Setting a backing field directly leaves its
    /// __isset flag false, and Write then omits the value.
    /// </summary>
    private Dictionary<string, string> _Properties;
    private List<BatchLine> _Lines;

    public Dictionary<string, string> Properties
    {
      get
      {
        return _Properties;
      }
      set
      {
        // The flag is set even when the value is null. Write still checks for null, so a null
        // value with the flag set sends nothing.
        __isset.Properties = true;
        this._Properties = value;
      }
    }

    public List<BatchLine> Lines
    {
      get
      {
        return _Lines;
      }
      set
      {
        __isset.Lines = true;
        this._Lines = value;
      }
    }


    /// <summary>
    /// Because Isset is a value type, every flag starts false. A new BatchMethod therefore writes
    /// only the struct header and the Stop marker.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Properties;
      public bool Lines;
    }

    public BatchMethod() {
    }

    /// <summary>
    /// Fields may arrive in any order. An id that appears twice is read twice, and the later value
    /// replaces the earlier one.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // The depth counter is lowered in the finally block, so an exception in a nested BatchLine
      // read does not leave the protocol's depth raised.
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
              if (field.Type == TType.Map) {
                {
                  // A fresh dictionary replaces any earlier one. Because entries are stored with
                  // the indexer, a repeated key keeps its last value: pairs "a"→"1" then "a"→"2"
                  // leave "a"→"2".
                  Properties = new Dictionary<string, string>();
                  TMap _map0 = iprot.ReadMapBegin();
                  for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                  {
                    string _key2;
                    string _val3;
                    _key2 = iprot.ReadString();
                    _val3 = iprot.ReadString();
                    Properties[_key2] = _val3;
                  }
                  iprot.ReadMapEnd();
                }
              } else { 
                // A wrong wire type for a known id is consumed and discarded, not reported, so
                // Properties keeps whatever value it had before.
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.List) {
                {
                  // Each element reads itself from the same protocol, so this nested read shares
                  // the depth count raised above.
                  Lines = new List<BatchLine>();
                  TList _list4 = iprot.ReadListBegin();
                  for( int _i5 = 0; _i5 < _list4.Count; ++_i5)
                  {
                    BatchLine _elem6;
                    _elem6 = new BatchLine();
                    _elem6.Read(iprot);
                    Lines.Add(_elem6);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          // ReadFieldEnd runs after every field, skipped ones included, to keep the protocol
          // aligned on field boundaries.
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
    /// Properties is written before Lines, in id order. The Stop marker written at the end is what
    /// ends the loop in Read.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("BatchMethod");
        oprot.WriteStructBegin(struc);
        // One TField object is reused for every field, and its Name, Type and ID are overwritten
        // before each WriteFieldBegin.
        TField field = new TField();
        if (Properties != null && __isset.Properties) {
          field.Name = "Properties";
          field.Type = TType.Map;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          {
            // The map header records the entry count before the entries. Changing the dictionary
            // during the foreach throws InvalidOperationException and leaves the output half
            // written.
            oprot.WriteMapBegin(new TMap(TType.String, TType.String, Properties.Count));
            foreach (string _iter7 in Properties.Keys)
            {
              oprot.WriteString(_iter7);
              oprot.WriteString(Properties[_iter7]);
            }
            oprot.WriteMapEnd();
          }
          oprot.WriteFieldEnd();
        }
        if (Lines != null && __isset.Lines) {
          field.Name = "Lines";
          field.Type = TType.List;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteListBegin(new TList(TType.Struct, Lines.Count));
            foreach (BatchLine _iter8 in Lines)
            {
              _iter8.Write(oprot);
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
    /// Only set, non-null fields are listed. Appending the dictionary or list prints its type name,
    /// not its contents.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchMethod(");
      bool __first = true;
      if (Properties != null && __isset.Properties) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Properties: ");
        __sb.Append(Properties);
      }
      if (Lines != null && __isset.Lines) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Lines: ");
        __sb.Append(Lines);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// One batch line: field 1 is Action as an i32, field 2 is the LineActive bool and field 3 is a
  /// Properties map.
  /// </summary>
  [Serializable]
  public class BatchLine : TBase
  {
    private BatchLineAction _Action;
    /// <summary>
    /// A bool defaults to false. Without its flag, Write omits the field, and a reader of that
    /// output keeps false, the same as an explicit false.
    /// </summary>
    private bool _LineActive;
    private Dictionary<string, string> _Properties;

    public BatchLineAction Action
    {
      get
      {
        return _Action;
      }
      set
      {
        __isset.Action = true;
        this._Action = value;
      }
    }

    public bool LineActive
    {
      get
      {
        return _LineActive;
      }
      set
      {
        __isset.LineActive = true;
        this._LineActive = value;
      }
    }

    public Dictionary<string, string> Properties
    {
      get
      {
        return _Properties;
      }
      set
      {
        __isset.Properties = true;
        this._Properties = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Action;
      public bool LineActive;
      public bool Properties;
    }

    public BatchLine() {
    }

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
              if (field.Type == TType.I32) {
                // The i32 is cast to BatchLineAction without a range check, so a number with no
                // named member is stored as it is.
                Action = (BatchLineAction)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.Bool) {
                LineActive = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.Map) {
                {
                  Properties = new Dictionary<string, string>();
                  TMap _map9 = iprot.ReadMapBegin();
                  for( int _i10 = 0; _i10 < _map9.Count; ++_i10)
                  {
                    string _key11;
                    string _val12;
                    _key11 = iprot.ReadString();
                    _val12 = iprot.ReadString();
                    Properties[_key11] = _val12;
                  }
                  iprot.ReadMapEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("BatchLine");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Action and LineActive are value types, so only the flag decides whether they are
        // written. Properties is also checked for null.
        if (__isset.Action) {
          field.Name = "Action";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)Action);
          oprot.WriteFieldEnd();
        }
        if (__isset.LineActive) {
          field.Name = "LineActive";
          field.Type = TType.Bool;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(LineActive);
          oprot.WriteFieldEnd();
        }
        if (Properties != null && __isset.Properties) {
          field.Name = "Properties";
          field.Type = TType.Map;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          {
            oprot.WriteMapBegin(new TMap(TType.String, TType.String, Properties.Count));
            foreach (string _iter13 in Properties.Keys)
            {
              oprot.WriteString(_iter13);
              oprot.WriteString(Properties[_iter13]);
            }
            oprot.WriteMapEnd();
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
    /// For example, with only LineActive set to true, this prints "BatchLine(LineActive: True)".
    /// The __first flag keeps a comma from leading the list.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchLine(");
      bool __first = true;
      if (__isset.Action) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Action: ");
        __sb.Append(Action);
      }
      if (__isset.LineActive) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LineActive: ");
        __sb.Append(LineActive);
      }
      if (Properties != null && __isset.Properties) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Properties: ");
        __sb.Append(Properties);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// A progress report: field 1 is LineNumber, field 2 is Action, field 3 is DateTime as a string
  /// and field 4 is Loop, a list of BatchLoopProgress.
  /// </summary>
  [Serializable]
  public class BatchProgress : TBase
  {
    private int _LineNumber;
    private BatchLineAction _Action;
    private string _DateTime;
    private List<BatchLoopProgress> _Loop;

    public int LineNumber
    {
      get
      {
        return _LineNumber;
      }
      set
      {
        __isset.LineNumber = true;
        this._LineNumber = value;
      }
    }

    public BatchLineAction Action
    {
      get
      {
        return _Action;
      }
      set
      {
        __isset.Action = true;
        this._Action = value;
      }
    }

    /// <summary>
    /// Inside this class the simple name DateTime refers to this string property, so
    /// System.DateTime must be written with its namespace here.
    /// </summary>
    public string DateTime
    {
      get
      {
        return _DateTime;
      }
      set
      {
        __isset.DateTime = true;
        this._DateTime = value;
      }
    }

    public List<BatchLoopProgress> Loop
    {
      get
      {
        return _Loop;
      }
      set
      {
        __isset.Loop = true;
        this._Loop = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool LineNumber;
      public bool Action;
      public bool DateTime;
      public bool Loop;
    }

    public BatchProgress() {
    }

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
              if (field.Type == TType.I32) {
                LineNumber = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I32) {
                Action = (BatchLineAction)iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.String) {
                // The text is stored exactly as received, with no parsing into a date.
                DateTime = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.List) {
                {
                  // The previous Loop list is discarded. Each BatchLoopProgress entry is read in
                  // list order.
                  Loop = new List<BatchLoopProgress>();
                  TList _list14 = iprot.ReadListBegin();
                  for( int _i15 = 0; _i15 < _list14.Count; ++_i15)
                  {
                    BatchLoopProgress _elem16;
                    _elem16 = new BatchLoopProgress();
                    _elem16.Read(iprot);
                    Loop.Add(_elem16);
                  }
                  iprot.ReadListEnd();
                }
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("BatchProgress");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (__isset.LineNumber) {
          field.Name = "LineNumber";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LineNumber);
          oprot.WriteFieldEnd();
        }
        if (__isset.Action) {
          field.Name = "Action";
          field.Type = TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)Action);
          oprot.WriteFieldEnd();
        }
        // A null DateTime is skipped even when its flag is set. A reader then keeps its own
        // earlier value, or null on a new object.
        if (DateTime != null && __isset.DateTime) {
          field.Name = "DateTime";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(DateTime);
          oprot.WriteFieldEnd();
        }
        if (Loop != null && __isset.Loop) {
          field.Name = "Loop";
          field.Type = TType.List;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          {
            // The list header carries Loop.Count, and the elements follow in list order, each
            // written as a nested struct.
            oprot.WriteListBegin(new TList(TType.Struct, Loop.Count));
            foreach (BatchLoopProgress _iter17 in Loop)
            {
              _iter17.Write(oprot);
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

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchProgress(");
      bool __first = true;
      if (__isset.LineNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LineNumber: ");
        __sb.Append(LineNumber);
      }
      if (__isset.Action) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Action: ");
        __sb.Append(Action);
      }
      if (DateTime != null && __isset.DateTime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DateTime: ");
        __sb.Append(DateTime);
      }
      if (Loop != null && __isset.Loop) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Loop: ");
        __sb.Append(Loop);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// One loop counter: field 1 is Index and field 2 is LoopCycles, both i32.
  /// </summary>
  [Serializable]
  public class BatchLoopProgress : TBase
  {
    private int _Index;
    private int _LoopCycles;

    public int Index
    {
      get
      {
        return _Index;
      }
      set
      {
        __isset.Index = true;
        this._Index = value;
      }
    }

    public int LoopCycles
    {
      get
      {
        return _LoopCycles;
      }
      set
      {
        __isset.LoopCycles = true;
        this._LoopCycles = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool Index;
      public bool LoopCycles;
    }

    public BatchLoopProgress() {
    }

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
              if (field.Type == TType.I32) {
                // Assigning through the property sets __isset.Index, so a round-tripped object
                // writes this field again.
                Index = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.I32) {
                LoopCycles = iprot.ReadI32();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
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

    public void Write(TProtocol oprot) {
      oprot.IncrementRecursionDepth();
      try
      {
        TStruct struc = new TStruct("BatchLoopProgress");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Zero is a valid value here. Whether the field is written depends only on the flag, so a
        // set Index of 0 is still sent.
        if (__isset.Index) {
          field.Name = "Index";
          field.Type = TType.I32;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(Index);
          oprot.WriteFieldEnd();
        }
        if (__isset.LoopCycles) {
          field.Name = "LoopCycles";
          field.Type = TType.I32;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32(LoopCycles);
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
    /// With Index 2 and LoopCycles 5 set, this returns "BatchLoopProgress(Index: 2, LoopCycles:
    /// 5)". With only LoopCycles set, it returns "BatchLoopProgress(LoopCycles: 5)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchLoopProgress(");
      bool __first = true;
      if (__isset.Index) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Index: ");
        __sb.Append(Index);
      }
      if (__isset.LoopCycles) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LoopCycles: ");
        __sb.Append(LoopCycles);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
