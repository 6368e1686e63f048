// Helper of the stubs project: runs one parameterized command through a caller's transaction.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Stubs
{
  internal static class Sql
  {
    internal static SqlCommand Command(SqlTransaction Trx, string Text, params object[] NamesAndValues)
    {
      SqlCommand _cmd = new SqlCommand(Text, Trx.Connection, Trx);
      for (int _i = 0; _i + 1 < NamesAndValues.Length; _i += 2)
      {
        _cmd.Parameters.AddWithValue((string)NamesAndValues[_i], NamesAndValues[_i + 1] ?? DBNull.Value);
      }
      return _cmd;
    }

    /// <summary>Rows affected by the command.</summary>
    internal static int Execute(SqlTransaction Trx, string Text, params object[] NamesAndValues)
    {
      using (SqlCommand _cmd = Command(Trx, Text, NamesAndValues))
      {
        return _cmd.ExecuteNonQuery();
      }
    }

    /// <summary>First row of the result, or null when there is none.</summary>
    internal static object[] FirstRow(SqlTransaction Trx, string Text, params object[] NamesAndValues)
    {
      using (SqlCommand _cmd = Command(Trx, Text, NamesAndValues))
      using (SqlDataReader _reader = _cmd.ExecuteReader())
      {
        if (!_reader.Read())
        {
          return null;
        }
        object[] _values = new object[_reader.FieldCount];
        _reader.GetValues(_values);
        return _values;
      }
    }
  }
}
