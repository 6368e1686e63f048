using System;
using System.Data;
using Bralavia.Business.Cage;
using Bralavia.Business.Cage.Adapters.Controllers;
using Bralavia.Database;
using Stubs;
using Xunit;

// The database setting and the cashier context are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>
  /// Each test gets its own SQL Server stand-in, points the database setting at it and builds the
  /// library as a calling program does.
  /// </summary>
  public abstract class CageTest : IDisposable
  {
    protected readonly SqlServerStandIn Server;
    protected readonly ICageController Control;

    protected CageTest()
    {
      Server = new SqlServerStandIn();
      WGDB.ConnectionString = Server.ConnectionString;
      Control = new cls_cage_control().m_cage_control;
    }

    protected static DataTable Table(string[] Columns, params object[][] Rows)
    {
      return SqlServerStandIn.Table(Columns, Rows);
    }

    /// <summary>A GENERAL_PARAMS row.</summary>
    protected void GeneralParam(string Group, string Subject, string Value)
    {
      Server.Register("FROM GENERAL_PARAMS", Table(new[] { "GP_KEY_VALUE" }, new object[] { Value }))
            .When("@pGroupKey", Group).When("@pSubjectKey", Subject);
    }

    /// <summary>
    /// Terminals 5 (EGM-5, floor F-5, stacker 77) and 6 (EGM-6) in MXN. The library keeps this list
    /// for five minutes across instances, so every test gives the same one.
    /// </summary>
    protected void RegisterTerminals()
    {
      Server.Register("FROM    TERMINALS_LAST_CHANGED", Table(new[] { "TERMINAL_ID", "FLOOR_ID", "BASE_NAME", "EXTERNAL_ID", "STACKER_ID", "ISO_CODE" },
        new object[] { 5, "F-5", "EGM-5", "X5", 77L, "MXN" }, new object[] { 6, null, "EGM-6", "X6", null, "MXN" }));
    }

    /// <summary>Sql with each run of white space as one space.</summary>
    protected static string Flat(string Sql)
    {
      return System.Text.RegularExpressions.Regex.Replace(Sql, @"\s+", " ");
    }

    /// <summary>The one request that holds Fragment.</summary>
    protected SqlRequest Sent(string Fragment)
    {
      return Assert.Single(Server.RequestsWith(Fragment));
    }

    public void Dispose()
    {
      Server.Dispose();
    }
  }
}
