// Stand-in for the maker's absent database assembly (namespace Bralavia.Database): a transaction
// over its own connection, and the database clock. The connection setting is
// WGDB.ConnectionString, which the example and the tests point at the SQL Server stand-in.
using System;
using System.Data.SqlClient;

namespace Bralavia.Database
{
  public static class WGDB
  {
    /// <summary>Connection string every DB_TRX opens; set by the calling program.</summary>
    public static string ConnectionString { get; set; }

    public static DateTime Now
    {
      get { return DateTime.Now; }
    }
  }

  /// <summary>
  /// Opens a connection and begins a transaction on it. Commit commits; disposing without a
  /// commit rolls every write back, then closes the connection.
  /// </summary>
  public class DB_TRX : IDisposable
  {
    private bool m_committed;

    public SqlConnection SqlConnection { get; private set; }

    public SqlTransaction SqlTransaction { get; private set; }

    public DB_TRX() : this(null)
    {
    }

    /// <summary>DatabaseName, when given, is the database the connection changes to.</summary>
    public DB_TRX(string DatabaseName)
    {
      SqlConnection = new SqlConnection(WGDB.ConnectionString);
      SqlConnection.Open();
      if (!String.IsNullOrEmpty(DatabaseName))
      {
        SqlConnection.ChangeDatabase(DatabaseName);
      }
      SqlTransaction = SqlConnection.BeginTransaction();
    }

    public bool Commit()
    {
      try
      {
        SqlTransaction.Commit();
        m_committed = true;
        return true;
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
        return false;
      }
    }

    public void Dispose()
    {
      try
      {
        if (!m_committed && SqlTransaction.Connection != null)
        {
          SqlTransaction.Rollback();
        }
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
      }
      SqlConnection.Dispose();
    }
  }
}
