// Plain stand-in for Microsoft SQL Server. It runs no SQL. It speaks enough of the TDS protocol
// for System.Data.SqlClient (prelogin without encryption, login, SQL batches, RPC calls of
// sp_executesql and of stored procedures, transaction manager requests, attention) and answers
// each request with what the calling test or example registered for it beforehand: the result
// sets, the rows-affected count and the output parameter values. A request for which nothing was
// registered gets no result set and 0 rows affected. Every request is recorded, with the values of
// its parameters, so the caller can check what was sent.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
  /// <summary>What the stand-in returns for the requests whose text or procedure name holds Key.</summary>
  public class SqlAnswer
  {
    public string Key { get; set; }
    public List<DataTable> ResultSets { get; } = new List<DataTable>();
    public int RowsAffected { get; set; }
    /// <summary>Values sent back for output parameters, by parameter name.</summary>
    public Dictionary<string, object> Outputs { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    /// <summary>Parameter values a request must carry for this answer to apply.</summary>
    public Dictionary<string, object> Conditions { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Applies this answer only to requests whose parameter Name has Value.</summary>
    public SqlAnswer When(string Name, object Value)
    {
      Conditions[Name] = Value;
      return this;
    }

    internal bool Fits(SqlRequest Request)
    {
      return Request.Text.IndexOf(Key, StringComparison.OrdinalIgnoreCase) >= 0
          && Conditions.All(_c => String.Equals(Text(Request[_c.Key]), Text(_c.Value)));
    }

    private static string Text(object Value)
    {
      return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  /// <summary>One request the stand-in received.</summary>
  public class SqlRequest
  {
    /// <summary>The SQL text, or the stored procedure name.</summary>
    public string Text { get; set; }
    public bool IsProcedure { get; set; }
    public List<KeyValuePair<string, object>> Parameters { get; } = new List<KeyValuePair<string, object>>();

    /// <summary>Value of the parameter of that name (the last one sent), or null.</summary>
    public object this[string Name]
    {
      get
      {
        foreach (KeyValuePair<string, object> _p in Parameters.AsEnumerable().Reverse())
        {
          if (String.Equals(_p.Key, Name, StringComparison.OrdinalIgnoreCase)) return _p.Value;
        }
        return null;
      }
    }

    public override string ToString()
    {
      return (IsProcedure ? "EXEC " : "") + Text.Trim() + " " + String.Join(", ", Parameters.Select(_p => _p.Key + "=" + Format(_p.Value)));
    }

    private static string Format(object Value)
    {
      return Value == null || Value is DBNull ? "NULL" : Value is string ? "'" + Value + "'" : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  public class SqlServerStandIn : IDisposable
  {
    private const int PACKET_SIZE = 4096;
    private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    private readonly TcpListener m_listener;
    private readonly List<SqlAnswer> m_answers = new List<SqlAnswer>();
    private readonly List<SqlRequest> m_requests = new List<SqlRequest>();
    private readonly List<TcpClient> m_clients = new List<TcpClient>();
    private long m_next_transaction;
    private volatile bool m_stopped;

    /// <summary>Listens on 127.0.0.1 at Port (0 takes a free port).</summary>
    public SqlServerStandIn(int Port = 0)
    {
      m_listener = new TcpListener(IPAddress.Loopback, Port);
      m_listener.Start();
      Thread _thread = new Thread(AcceptLoop) { IsBackground = true, Name = "SqlServerStandIn" };
      _thread.Start();
    }

    public int Port
    {
      get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
    }

    public string ConnectionString
    {
      get { return "Data Source=127.0.0.1," + Port + ";Initial Catalog=standin;User ID=standin;Password=standin;Encrypt=false;Pooling=false;Connect Timeout=10"; }
    }

    /// <summary>Requests received so far, in order.</summary>
    public List<SqlRequest> Requests
    {
      get { lock (m_requests) { return m_requests.ToList(); } }
    }

    /// <summary>Requests whose text or procedure name contains Fragment.</summary>
    public List<SqlRequest> RequestsWith(string Fragment)
    {
      return Requests.Where(_r => _r.Text.IndexOf(Fragment, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
    }

    /// <summary>
    /// Registers an answer. Of the answers whose key the request holds and whose conditions it meets,
    /// the one with most conditions wins, then the longest key, then the latest.
    /// </summary>
    public SqlAnswer Register(string Key, params DataTable[] ResultSets)
    {
      SqlAnswer _answer = new SqlAnswer { Key = Key };
      _answer.ResultSets.AddRange(ResultSets);
      lock (m_answers) { m_answers.Add(_answer); }
      return _answer;
    }

    /// <summary>Registers a rows-affected count for the requests that contain Key.</summary>
    public SqlAnswer RegisterRows(string Key, int RowsAffected)
    {
      SqlAnswer _answer = Register(Key);
      _answer.RowsAffected = RowsAffected;
      return _answer;
    }

    /// <summary>A result table built from column names and rows; column types come from the first row.</summary>
    public static DataTable Table(string[] Columns, params object[][] Rows)
    {
      DataTable _table = new DataTable();
      for (int _i = 0; _i < Columns.Length; _i++)
      {
        // Column types come from the registered values, not from a table schema as with SQL
        // Server: 42L goes out as bigint and 3 as int, so GetInt64 on a column registered with an
        // int throws.
        Type _type = Rows.Select(_r => _r[_i]).FirstOrDefault(_v => _v != null && !(_v is DBNull))?.GetType() ?? typeof(string);
        _table.Columns.Add(Columns[_i], _type);
      }
      foreach (object[] _row in Rows)
      {
        _table.Rows.Add(_row.Select(_v => _v ?? DBNull.Value).ToArray());
      }
      return _table;
    }

    public void Dispose()
    {
      m_stopped = true;
      m_listener.Stop();
      lock (m_clients)
      {
        foreach (TcpClient _client in m_clients) _client.Close();
      }
    }

    #region Connections

    private void AcceptLoop()
    {
      while (!m_stopped)
      {
        TcpClient _client;
        try
        {
          _client = m_listener.AcceptTcpClient();
        }
        catch (Exception)
        {
          return;
        }
        lock (m_clients) { m_clients.Add(_client); }
        Thread _thread = new Thread(() => Serve(_client)) { IsBackground = true, Name = "SqlServerStandIn client" };
        _thread.Start();
      }
    }

    private void Serve(TcpClient Client)
    {
      try
      {
        using (Client)
        {
          NetworkStream _stream = Client.GetStream();
          byte _type;
          byte[] _message;
          while (ReadMessage(_stream, out _type, out _message))
          {
            byte[] _reply = Answer(_type, _message);
            if (_reply != null)
            {
              WriteMessage(_stream, 0x04, _reply);
            }
          }
        }
      }
      catch (Exception _ex)
      {
        // The client went away.
        Console.Error.WriteLine("STANDIN " + _ex);
      }
    }

    private static bool ReadMessage(Stream Stream, out byte Type, out byte[] Message)
    {
      MemoryStream _message = new MemoryStream();
      byte[] _header = new byte[8];
      Type = 0;
      Message = null;
      while (true)
      {
        if (!ReadExactly(Stream, _header, 8)) return false;
        Type = _header[0];
        int _length = (_header[2] << 8) | _header[3];
        byte[] _body = new byte[_length - 8];
        if (!ReadExactly(Stream, _body, _body.Length)) return false;
        _message.Write(_body, 0, _body.Length);
        if ((_header[1] & 0x01) != 0) break;
      }
      Message = _message.ToArray();
      return true;
    }

    private static bool ReadExactly(Stream Stream, byte[] Buffer, int Count)
    {
      int _read = 0;
      while (_read < Count)
      {
        int _n = Stream.Read(Buffer, _read, Count - _read);
        if (_n <= 0) return false;
        _read += _n;
      }
      return true;
    }

    private static void WriteMessage(Stream Stream, byte Type, byte[] Message)
    {
      int _offset = 0;
      byte _packet_id = 1;
      do
      {
        int _chunk = Math.Min(PACKET_SIZE - 8, Message.Length - _offset);
        bool _last = _offset + _chunk >= Message.Length;
        byte[] _packet = new byte[_chunk + 8];
        _packet[0] = Type;
        _packet[1] = (byte)(_last ? 0x01 : 0x00);
        _packet[2] = (byte)(_packet.Length >> 8);
        _packet[3] = (byte)_packet.Length;
        // The SPID bytes stay 0, where SQL Server puts the session id.
        _packet[6] = _packet_id++;
        Array.Copy(Message, _offset, _packet, 8, _chunk);
        Stream.Write(_packet, 0, _packet.Length);
        _offset += _chunk;
      } while (_offset < Message.Length);
      Stream.Flush();
    }

    #endregion

    #region Requests

    private byte[] Answer(byte Type, byte[] Message)
    {
      switch (Type)
      {
        case 0x12: return PreLoginReply();
        case 0x10: return LoginReply();
        case 0x01: return BatchReply(Message);
        case 0x03: return RpcReply(Message);
        case 0x0E: return TransactionReply(Message);
        case 0x06: return Done(0xFD, 0x20, 0, 0);
        default: return Done(0xFD, 0x02, 0, 0);
      }
    }

    /// <summary>
    /// This answers that encryption is not supported, so SqlClient sends the login and all later
    /// traffic without TLS, unlike SQL Server, which leads at least the login through TLS.
    /// </summary>
    private static byte[] PreLoginReply()
    {
      // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS.
      byte[][] _options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0 }, new byte[] { 0 } };
      MemoryStream _ms = new MemoryStream();
      int _offset = _options.Length * 5 + 1;
      for (int _i = 0; _i < _options.Length; _i++)
      {
        _ms.WriteByte((byte)_i);
        _ms.WriteByte((byte)(_offset >> 8)); _ms.WriteByte((byte)_offset);
        _ms.WriteByte(0); _ms.WriteByte((byte)_options[_i].Length);
        _offset += _options[_i].Length;
      }
      _ms.WriteByte(0xFF);
      foreach (byte[] _option in _options) _ms.Write(_option, 0, _option.Length);
      return _ms.ToArray();
    }

    /// <summary>
    /// This accepts any login without reading it: the user, password and requested database are
    /// ignored and the database reported is always standin. SQL Server checks the credentials and
    /// fails a wrong login.
    /// </summary>
    private static byte[] LoginReply()
    {
      TdsWriter _w = new TdsWriter();
      _w.EnvChange(1, "standin", "master");
      _w.EnvChange(2, "us_english", "");
      // The packet size is fixed at 4096, whatever size the client asked for, and WriteMessage
      // splits replies at that size. SQL Server grants the requested size within its limits.
      _w.EnvChange(4, PACKET_SIZE.ToString(), PACKET_SIZE.ToString());
      // SQL collation.
      _w.Byte(0xE3); _w.UShort(1 + 1 + COLLATION.Length + 1); _w.Byte(7); _w.Byte((byte)COLLATION.Length); _w.Bytes(COLLATION); _w.Byte(0);
      // LOGINACK: interface, TDS 7.4, program name, version.
      byte[] _name = Encoding.Unicode.GetBytes("StandIn");
      _w.Byte(0xAD); _w.UShort(1 + 4 + 1 + _name.Length + 4); _w.Byte(1);
      _w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
      _w.Byte((byte)(_name.Length / 2)); _w.Bytes(_name);
      _w.Bytes(new byte[] { 16, 0, 0, 1 });
      _w.Bytes(Done(0xFD, 0, 0, 0));
      return _w.ToArray();
    }

    private byte[] BatchReply(byte[] Message)
    {
      TdsReader _r = new TdsReader(Message);
      _r.SkipAllHeaders();
      SqlRequest _request = new SqlRequest { Text = Encoding.Unicode.GetString(Message, _r.Position, Message.Length - _r.Position) };
      Record(_request);
      return Results(_request, false, null);
    }

    private byte[] RpcReply(byte[] Message)
    {
      TdsReader _r = new TdsReader(Message);
      _r.SkipAllHeaders();
      int _name_length = _r.UShort();
      string _procedure = _name_length == 0xFFFF ? ProcedureById(_r.UShort()) : _r.Unicode(_name_length);
      _r.UShort();

      List<RpcParameter> _parameters = new List<RpcParameter>();
      while (!_r.AtEnd && _r.Peek() != 0x80 && _r.Peek() != 0xFF)
      {
        _parameters.Add(_r.Parameter());
      }

      SqlRequest _request = new SqlRequest { Text = _procedure, IsProcedure = true };
      IEnumerable<RpcParameter> _values = _parameters;
      if (String.Equals(_procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase) && _parameters.Count > 0)
      {
        _request.Text = Convert.ToString(_parameters[0].Value);
        _request.IsProcedure = false;
        _values = _parameters.Skip(2);
      }
      foreach (RpcParameter _p in _values)
      {
        _request.Parameters.Add(new KeyValuePair<string, object>(_p.Name, _p.Value));
      }
      Record(_request);
      return Results(_request, true, _parameters);
    }

    private static string ProcedureById(int Id)
    {
      return Id == 10 ? "sp_executesql" : Id == 11 ? "sp_prepare" : Id == 13 ? "sp_execute" : "sp_" + Id;
    }

    private byte[] TransactionReply(byte[] Message)
    {
      TdsReader _r = new TdsReader(Message);
      byte[] _descriptor = _r.SkipAllHeaders();
      int _request_type = _r.UShort();
      TdsWriter _w = new TdsWriter();
      // Begin hands out ids from a counter, and commit and rollback only acknowledge, so nothing
      // is held or undone as in a SQL Server transaction. Any other request type gets a bare DONE.
      if (_request_type == 5)
      {
        long _id = Interlocked.Increment(ref m_next_transaction);
        _w.Byte(0xE3); _w.UShort(1 + 1 + 8 + 1); _w.Byte(8); _w.Byte(8); _w.Bytes(BitConverter.GetBytes(_id)); _w.Byte(0);
      }
      else if (_request_type == 7 || _request_type == 8)
      {
        _w.Byte(0xE3); _w.UShort(1 + 1 + 1 + 8); _w.Byte((byte)(_request_type == 7 ? 9 : 10)); _w.Byte(0); _w.Byte(8); _w.Bytes(_descriptor ?? new byte[8]);
      }
      Record(new SqlRequest { Text = _request_type == 5 ? "BEGIN TRANSACTION" : _request_type == 7 ? "COMMIT TRANSACTION" : _request_type == 8 ? "ROLLBACK TRANSACTION" : "TRANSACTION " + _request_type });
      _w.Bytes(Done(0xFD, 0, 0, 0));
      return _w.ToArray();
    }

    private void Record(SqlRequest Request)
    {
      lock (m_requests) { m_requests.Add(Request); }
    }

    private SqlAnswer Find(SqlRequest Request)
    {
      lock (m_answers)
      {
        SqlAnswer _best = null;
        foreach (SqlAnswer _answer in m_answers)
        {
          if (_answer.Fits(Request) && (_best == null || _answer.Conditions.Count > _best.Conditions.Count
                                        || (_answer.Conditions.Count == _best.Conditions.Count && _answer.Key.Length >= _best.Key.Length)))
          {
            _best = _answer;
          }
        }
        return _best;
      }
    }

    private byte[] Results(SqlRequest Request, bool Rpc, List<RpcParameter> Parameters)
    {
      // Nothing runs: the answer is chosen by text fragment and conditions, so the same rows come
      // back whatever the WHERE clause or the parameters say.
      SqlAnswer _answer = Find(Request) ?? new SqlAnswer();
      TdsWriter _w = new TdsWriter();
      byte _done = Rpc ? (byte)0xFF : (byte)0xFD;
      foreach (DataTable _table in _answer.ResultSets)
      {
        _w.Table(_table);
        _w.Bytes(Done(_done, 0x11, 0xC1, _table.Rows.Count));
      }
      if (!Rpc)
      {
        _w.Bytes(Done(0xFD, 0x10, 0xC3, _answer.RowsAffected));
        return _w.ToArray();
      }
      _w.Bytes(Done(0xFF, 0x11, 0xC3, _answer.RowsAffected));
      // The return status is always 0, where SQL Server returns the value the procedure returned.
      _w.Byte(0x79); _w.Int(0);
      int _ordinal = 0;
      foreach (RpcParameter _p in Parameters)
      {
        if ((_p.Status & 0x01) != 0)
        {
          object _value;
          // An output parameter with no registered value comes back with the type and value the
          // client sent, where SQL Server returns what the procedure set.
          _w.ReturnValue(_ordinal, _p, _answer.Outputs.TryGetValue(_p.Name, out _value) ? _value : null);
        }
        _ordinal++;
      }
      _w.Bytes(Done(0xFE, 0, 0xE0, 0));
      return _w.ToArray();
    }

    private static byte[] Done(byte Token, int Status, int Command, long Count)
    {
      TdsWriter _w = new TdsWriter();
      _w.Byte(Token); _w.UShort(Status); _w.UShort(Command); _w.Long(Count);
      return _w.ToArray();
    }

    #endregion

    #region Encoding

    private class RpcParameter
    {
      public string Name;
      public byte Status;
      public byte[] RawType;
      public byte[] RawValue;
      public object Value;
    }

    private class TdsReader
    {
      private readonly byte[] m_data;
      public int Position;

      public TdsReader(byte[] Data)
      {
        m_data = Data;
      }

      public bool AtEnd { get { return Position >= m_data.Length; } }
      public byte Peek() { return m_data[Position]; }
      public byte Byte() { return m_data[Position++]; }
      public int UShort() { int _v = BitConverter.ToUInt16(m_data, Position); Position += 2; return _v; }
      public int Int() { int _v = BitConverter.ToInt32(m_data, Position); Position += 4; return _v; }
      public byte[] Bytes(int Count) { byte[] _b = new byte[Count]; Array.Copy(m_data, Position, _b, 0, Count); Position += Count; return _b; }
      public string Unicode(int Chars) { return Encoding.Unicode.GetString(Bytes(Chars * 2)); }

      /// <summary>Skips ALL_HEADERS and returns the transaction descriptor it holds, if any.</summary>
      public byte[] SkipAllHeaders()
      {
        int _start = Position;
        int _total = Int();
        byte[] _descriptor = null;
        while (Position < _start + _total)
        {
          int _header_start = Position;
          int _length = Int();
          if (UShort() == 2) _descriptor = Bytes(8);
          Position = _header_start + _length;
        }
        Position = _start + _total;
        return _descriptor;
      }

      public RpcParameter Parameter()
      {
        RpcParameter _p = new RpcParameter();
        _p.Name = Unicode(Byte());
        _p.Status = Byte();
        int _type_start = Position;
        byte _type = Byte();
        int _max = 0, _scale = 0;
        bool _plp = false;
        switch (_type)
        {
          case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24: _max = Byte(); break;
          case 0x6A: case 0x6C: _max = Byte(); Byte(); _scale = Byte(); break;
          case 0x29: case 0x2A: case 0x2B: _scale = Byte(); break;
          case 0xA7: case 0xAF: case 0xE7: case 0xEF: _max = UShort(); Position += 5; _plp = _max == 0xFFFF; break;
          case 0xA5: case 0xAD: _max = UShort(); _plp = _max == 0xFFFF; break;
          case 0x23: case 0x63: Int(); Position += 5; break;
          case 0x22: Int(); break;
          case 0xF1: if (Byte() == 1) { Unicode(Byte()); Unicode(Byte()); Unicode(UShort()); } _plp = true; break;
        }
        _p.RawType = new byte[Position - _type_start];
        Array.Copy(m_data, _type_start, _p.RawType, 0, _p.RawType.Length);

        int _value_start = Position;
        byte[] _data = null;
        if (_plp)
        {
          ulong _total = BitConverter.ToUInt64(m_data, Position); Position += 8;
          if (_total != ulong.MaxValue)
          {
            MemoryStream _ms = new MemoryStream();
            int _chunk;
            while ((_chunk = Int()) > 0) _ms.Write(Bytes(_chunk), 0, _chunk);
            _data = _ms.ToArray();
          }
        }
        else if (_type == 0x22 || _type == 0x23 || _type == 0x63)
        {
          int _length = Int();
          if (_length >= 0) _data = Bytes(_length);
        }
        else
        {
          int _fixed = FixedLength(_type);
          int _length = _fixed >= 0 ? _fixed : (_type >= 0xA0 ? UShort() : Byte());
          if (_length != 0xFFFF && !(_fixed < 0 && _type < 0xA0 && _length == 0)) _data = Bytes(_length);
        }
        _p.RawValue = new byte[Position - _value_start];
        Array.Copy(m_data, _value_start, _p.RawValue, 0, _p.RawValue.Length);
        _p.Value = _data == null ? (object)DBNull.Value : Decode(_type, _data, _scale);
        return _p;
      }

      private static int FixedLength(byte Type)
      {
        switch (Type)
        {
          case 0x1F: return 0;
          case 0x30: case 0x32: return 1;
          case 0x34: return 2;
          case 0x38: case 0x3A: case 0x3B: case 0x7A: return 4;
          case 0x3C: case 0x3D: case 0x3E: case 0x7F: return 8;
          default: return -1;
        }
      }

      private static object Decode(byte Type, byte[] Data, int Scale)
      {
        switch (Type)
        {
          case 0x1F: return DBNull.Value;
          case 0x30: return Data[0];
          case 0x32: case 0x68: return Data[0] != 0;
          case 0x34: return BitConverter.ToInt16(Data, 0);
          case 0x38: return BitConverter.ToInt32(Data, 0);
          case 0x7F: return BitConverter.ToInt64(Data, 0);
          case 0x26:
            return Data.Length == 1 ? (object)Data[0] : Data.Length == 2 ? (object)BitConverter.ToInt16(Data, 0) : Data.Length == 4 ? (object)BitConverter.ToInt32(Data, 0) : BitConverter.ToInt64(Data, 0);
          case 0x3B: return BitConverter.ToSingle(Data, 0);
          case 0x3E: return BitConverter.ToDouble(Data, 0);
          case 0x6D: return Data.Length == 4 ? (object)BitConverter.ToSingle(Data, 0) : BitConverter.ToDouble(Data, 0);
          case 0x3C: case 0x7A: case 0x6E:
            long _money = Data.Length == 4 ? BitConverter.ToInt32(Data, 0) : ((long)BitConverter.ToInt32(Data, 0) << 32) | BitConverter.ToUInt32(Data, 4);
            return _money / 10000m;
          case 0x6A: case 0x6C:
            int[] _bits = new int[4];
            for (int _i = 0; _i < 4 && 1 + _i * 4 < Data.Length; _i++) _bits[_i] = BitConverter.ToInt32(Data, 1 + _i * 4);
            return new SqlDecimal(38, (byte)Scale, Data[0] == 1, _bits).Value;
          case 0x3D: case 0x6F:
            if (Data.Length == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(Data, 0)).AddMinutes(BitConverter.ToUInt16(Data, 2));
            return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(Data, 0)).AddMilliseconds(BitConverter.ToUInt32(Data, 4) * 10 / 3.0);
          case 0x28: return new DateTime(1, 1, 1).AddDays(Data[0] | Data[1] << 8 | Data[2] << 16);
          case 0x2A:
            int _days = Data[Data.Length - 3] | Data[Data.Length - 2] << 8 | Data[Data.Length - 1] << 16;
            long _time = 0;
            for (int _i = Data.Length - 4; _i >= 0; _i--) _time = (_time << 8) | Data[_i];
            return new DateTime(1, 1, 1).AddDays(_days).AddTicks(_time * (long)Math.Pow(10, 7 - Scale));
          case 0x24: return new Guid(Data);
          case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(Data);
          case 0xF1: return Encoding.Unicode.GetString(Data).TrimStart((char)0xFEFF);
          // Varchar parameter text is read as Latin-1 whatever the collation, where SQL Server
          // uses the collation's code page.
          case 0xA7: case 0xAF: case 0x23: return Encoding.GetEncoding(28591).GetString(Data);
          default: return Data;
        }
      }
    }

    private class TdsWriter
    {
      private readonly MemoryStream m_ms = new MemoryStream();

      public byte[] ToArray() { return m_ms.ToArray(); }
      public void Byte(byte Value) { m_ms.WriteByte(Value); }
      public void Bytes(byte[] Value) { m_ms.Write(Value, 0, Value.Length); }
      public void UShort(int Value) { Bytes(BitConverter.GetBytes((ushort)Value)); }
      public void Int(int Value) { Bytes(BitConverter.GetBytes(Value)); }
      public void Long(long Value) { Bytes(BitConverter.GetBytes(Value)); }
      public void BVarChar(string Value) { Byte((byte)Value.Length); Bytes(Encoding.Unicode.GetBytes(Value)); }

      public void EnvChange(byte Type, string New, string Old)
      {
        Byte(0xE3); UShort(1 + 1 + New.Length * 2 + 1 + Old.Length * 2); Byte(Type); BVarChar(New); BVarChar(Old);
      }

      public void Table(DataTable Table)
      {
        Byte(0x81);
        UShort(Table.Columns.Count);
        foreach (DataColumn _column in Table.Columns)
        {
          Int(0); UShort(0x0009);
          TypeInfo(_column.DataType, ScaleOf(Table, _column));
          BVarChar(_column.ColumnName);
        }
        foreach (DataRow _row in Table.Rows)
        {
          Byte(0xD1);
          foreach (DataColumn _column in Table.Columns)
          {
            Value(_column.DataType, _row[_column], ScaleOf(Table, _column));
          }
        }
      }

      public void ReturnValue(int Ordinal, RpcParameter Parameter, object Value)
      {
        Byte(0xAC); UShort(Ordinal); BVarChar(Parameter.Name); Byte(0x01); Int(0); UShort(0x0009);
        if (Value == null)
        {
          Bytes(Parameter.RawType); Bytes(Parameter.RawValue);
          return;
        }
        int _scale = Value is decimal ? Scale((decimal)Value) : 0;
        TypeInfo(Value.GetType(), _scale);
        this.Value(Value.GetType(), Value, _scale);
      }

      private static int ScaleOf(DataTable Table, DataColumn Column)
      {
        if (Column.DataType != typeof(decimal)) return 0;
        // A decimal column takes the largest scale among its values (1500.50m gives scale 2),
        // where SQL Server sends the column's declared scale.
        return Table.Rows.Cast<DataRow>().Where(_r => !(_r[Column] is DBNull)).Select(_r => Scale((decimal)_r[Column])).DefaultIfEmpty(0).Max();
      }

      private static int Scale(decimal Value)
      {
        return (Decimal.GetBits(Value)[3] >> 16) & 0xFF;
      }

      /// <summary>
      /// Types follow the .NET type of the value rather than a column definition: every string, and
      /// any type not listed, goes out as nvarchar(max), and every decimal goes out with precision
      /// 38.
      /// </summary>
      private void TypeInfo(Type Type, int Scale)
      {
        if (Type == typeof(long)) { Byte(0x26); Byte(8); }
        else if (Type == typeof(int)) { Byte(0x26); Byte(4); }
        else if (Type == typeof(short)) { Byte(0x26); Byte(2); }
        else if (Type == typeof(byte)) { Byte(0x26); Byte(1); }
        else if (Type == typeof(bool)) { Byte(0x68); Byte(1); }
        else if (Type == typeof(decimal)) { Byte(0x6A); Byte(17); Byte(38); Byte((byte)Scale); }
        else if (Type == typeof(double)) { Byte(0x6D); Byte(8); }
        else if (Type == typeof(float)) { Byte(0x6D); Byte(4); }
        else if (Type == typeof(DateTime)) { Byte(0x6F); Byte(8); }
        else if (Type == typeof(Guid)) { Byte(0x24); Byte(16); }
        else if (Type == typeof(byte[])) { Byte(0xA5); UShort(0xFFFF); }
        else { Byte(0xE7); UShort(0xFFFF); Bytes(COLLATION); }
      }

      private void Value(Type Type, object Value, int Scale)
      {
        bool _null = Value == null || Value is DBNull;
        if (Type == typeof(byte[]) || !(Type == typeof(long) || Type == typeof(int) || Type == typeof(short) || Type == typeof(byte) || Type == typeof(bool)
                                        || Type == typeof(decimal) || Type == typeof(double) || Type == typeof(float) || Type == typeof(DateTime) || Type == typeof(Guid)))
        {
          if (_null) { Long(-1); return; }
          byte[] _data = Value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture));
          Long(_data.Length);
          if (_data.Length > 0) { Int(_data.Length); Bytes(_data); }
          Int(0);
          return;
        }
        if (_null) { Byte(0); return; }
        if (Type == typeof(long)) { Byte(8); Long((long)Value); }
        else if (Type == typeof(int)) { Byte(4); Int((int)Value); }
        else if (Type == typeof(short)) { Byte(2); UShort((short)Value); }
        else if (Type == typeof(byte)) { Byte(1); Byte((byte)Value); }
        else if (Type == typeof(bool)) { Byte(1); Byte((byte)((bool)Value ? 1 : 0)); }
        else if (Type == typeof(double)) { Byte(8); Bytes(BitConverter.GetBytes((double)Value)); }
        else if (Type == typeof(float)) { Byte(4); Bytes(BitConverter.GetBytes((float)Value)); }
        else if (Type == typeof(Guid)) { Byte(16); Bytes(((Guid)Value).ToByteArray()); }
        else if (Type == typeof(DateTime))
        {
          DateTime _date = (DateTime)Value;
          Byte(8);
          Int((int)(_date.Date - new DateTime(1900, 1, 1)).TotalDays);
          // The time of day is rounded to 1/300 second as the datetime type stores it. 08:00:00
          // becomes 28,800,000 ms × 3 / 10 = 8,640,000, so any finer precision is lost even where
          // a datetime2 column would keep it.
          Int((int)Math.Round(_date.TimeOfDay.TotalMilliseconds * 3 / 10));
        }
        else
        {
          SqlDecimal _decimal = SqlDecimal.ConvertToPrecScale(new SqlDecimal((decimal)Value), 38, Scale);
          Byte(17); Byte((byte)(_decimal.IsPositive ? 1 : 0));
          foreach (int _part in _decimal.Data) Int(_part);
        }
      }
    }

    #endregion
  }
}
