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
