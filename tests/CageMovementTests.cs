using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Database;
using Bralavia.Enums;
using WELVOLIA.Common;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Cage movements, their details and the cage stock.</summary>
  public class CageMovementTests : CageTest
  {
    [Fact]
    public void FindsCageMovementOfMoneyCollectionAndOfAList()
    {
      // This row answers only when @pMoneyCollection is 31, so the call with 33 finds no row and
      // must report false.
      Server.Register("WHERE   CGM_MC_COLLECTION_ID = @pMoneyCollection", Table(new[] { "CGM_MOVEMENT_ID" }, new object[] { 900L })).When("@pMoneyCollection", 31L);
      // Collection 32 has a null movement id and status -1, yet it still counts as a returned row.
      Server.Register("WHERE   MC_COLLECTION_ID IN", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_ID", "CGM_STATUS" },
        new object[] { 31L, 900L, 0 }, new object[] { 32L, null, -1 }));

      long _movement_id, _missing;
      DataTable _movements;
      Assert.True(Control.CageMovementInteractor.GetCageMovementFromMoneyCollectionId(31, out _movement_id));
      Assert.False(Control.CageMovementInteractor.GetCageMovementFromMoneyCollectionId(33, out _missing));
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.CageMovementInteractor.GetCageMovementFromMoneyCollectionIds(new List<long> { 31, 32 }, out _movements, _db_trx.SqlTransaction));
      }

      Assert.Equal(900, _movement_id);
      // When no movement is found, the out value is left at -1, not 0.
      Assert.Equal(-1, _missing);
      Assert.Equal(2, _movements.Rows.Count);
      // The list ids are written into the SQL text as comma-joined CONVERT(BIGINT, n) terms rather
      // than bound as parameters, so this checks the exact spacing for 31 and 32.
      Assert.Contains("IN ( CONVERT(BIGINT, 31),CONVERT(BIGINT, 32) )", Sent("WHERE   MC_COLLECTION_ID IN").Text);
    }

    [Fact]
    public void ReadsCageMovement()
    {
      Server.Register("FROM   CAGE_MOVEMENTS", Table(
        new[] { "CGM_MOVEMENT_ID", "CGM_TYPE", "CGM_STATUS", "CGM_CASHIER_SESSION_ID", "CGM_MC_COLLECTION_ID", "CGM_CAGE_SESSION_STATUS", "CGM_MOVEMENT_DATETIME" },
        new object[] { 900L, (int)CageOperationType.FromTerminal, (int)CageStatus.Sent, 42L, 31L, 1, new DateTime(2026, 12, 3) }));

      CageMovement _movement;
      Assert.True(Control.CageMovementInteractor.GetCageMovement(900, true, out _movement));

      Assert.Equal(CageOperationType.FromTerminal, _movement.OperationType);
      Assert.Equal(CageStatus.Sent, _movement.Status);
      Assert.Equal(31, _movement.MoneyCollectionId);
      // The session status column holds 1, and per this assertion it maps to CLOSED.
      Assert.Equal(CASHIER_SESSION_STATUS.CLOSED, _movement.CageSessionStatus);
      // No column of the row sets NewCollectionMode, and it comes out false.
      Assert.False(_movement.NewCollectionMode);
      Stubs.SqlRequest _request = Sent("FROM   CAGE_MOVEMENTS");
      Assert.Contains("LEFT JOIN   CAGE_SESSIONS", _request.Text);
      // The parameter name is spelled @pCagMovementId, as the library spells it, and 900 is sent
      // as a long.
      Assert.Equal(900L, _request["@pCagMovementId"]);
    }

    [Fact]
    public void ReadsPartialInfoOfCageMovement()
    {
      Server.Register("CGM_RELATED_MOVEMENT_ID = @pCageMovementId", Table(new[] { "CMD_ISO_CODE", "CMD_DENOMINATION", "CMD_QUANTITY", "TOTAL", "TYPE" },
        new object[] { "MXN", 50m, 3m, 150m, 0 }));

      DataTable _table;
      Assert.True(Control.CageMovementInteractor.GetPartialInfoCageMovementByCageMovementId(900, "MXN", out _table));

      Assert.Equal(150m, _table.Rows[0]["TOTAL"]);
      // The movement id 900 reaches the query as a long, not an int.
      Assert.Equal(900L, Sent("CGM_RELATED_MOVEMENT_ID").Parameters.Single(_p => _p.Key == "@pCageMovementId").Value);
    }

    [Fact]
    public void ReadsPartialCollectionValueOfCashierSession()
    {
      Server.Register("MAX(CGM_MOVEMENT_ID)", Table(new[] { "CGM_MOVEMENT_ID", "CS_STATUS" }, new object[] { 905L, (int)CASHIER_SESSION_STATUS.CLOSED }));

      long _movement_id;
      CASHIER_SESSION_STATUS _status;
      Assert.True(Control.CageMovementInteractor.GetPartialCollectionValue(42, out _movement_id, out _status));

      Assert.Equal(905, _movement_id);
      Assert.Equal(CASHIER_SESSION_STATUS.CLOSED, _status);
    }

    [Fact]
    public void ReadsCloseCageDetailWithItsOwnQuery()
    {
      Server.Register("CGM_CAGE_SESSION_ID = @CageSessionId", Table(new[] { "CGM_TYPE", "CMD_ISO_CODE", "CMD_DENOMINATION", "CMD_QUANTITY", "TYPE" },
        new object[] { (int)CageOperationType.FromGamingTable, "MXN", 100m, 4m, 1001 }));

      DataTable _table;
      Assert.True(Control.CageMovementInteractor.GetCloseCageDetail(900, 12, "X01", "MXN", CageOperationType.FromGamingTable, out _table));

      Assert.Equal(1001, _table.Rows[0]["TYPE"]);
      Stubs.SqlRequest _request = Sent("CGM_CAGE_SESSION_ID = @CageSessionId");
      // Own and related movements alike stay under the type and cage session filters.
      Assert.Contains("AND ( CGM_MOVEMENT_ID = @pCageMovementId OR CGM_RELATED_MOVEMENT_ID = @pCageMovementId )", _request.Text);
      // Of the two ISO codes passed in, MXN is the one bound to @pDefaultIsoCode.
      Assert.Equal("MXN", _request["@pDefaultIsoCode"]);
      Assert.Equal((int)CageOperationType.FromGamingTable, _request["@pOperationType"]);
      Assert.Equal(900L, _request["@pCageMovementId"]);
      // The cage session id 12 is widened to long before it is sent.
      Assert.Equal(12L, _request["@CageSessionId"]);
    }

    [Fact]
    public void UpdatesCageMovementsFromTable()
    {
      // The upsert is answered with one affected row.
      Server.RegisterRows("IF (EXISTS( SELECT 1 FROM CAGE_MOVEMENTS WHERE CGM_MOVEMENT_ID = @pMovementId))", 1);
      // The cage session lookup returns 12, which must come back as @pCageSessionId.
      Server.Register("FROM CAGE_SESSIONS", Table(new[] { "CGS_CAGE_SESSION_ID" }, new object[] { 12L }));
      // This sets the process-wide cashier context; its second argument, 7, is what the update
      // sends as @pUserCage.
      CommonCashierInformation.SetCashierInformation(42, 7, "jdoe", 3, "CASHIER-3");

      DataTable _movements = Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_ID", "MC_CASHIER_SESSION_ID", "MC_TERMINAL_ID", "CGM_STATUS", "NEW_STATUS" },
        new object[] { 31L, 900L, 42L, 5, 0, -1L });
      // AcceptChanges makes the row Unchanged, so setting NEW_STATUS afterwards leaves it
      // Modified, with -1 as the original value and OK as the current one.
      _movements.AcceptChanges();
      _movements.Rows[0]["NEW_STATUS"] = (long)CageStatus.OK;

      // The cast reaches GetUpdateCageMovements on the concrete CageMovementInteractor type.
      Assert.True(((CageMovementInteractor)Control.CageMovementInteractor).GetUpdateCageMovements(_movements));

      Stubs.SqlRequest _request = Sent("IF (EXISTS( SELECT 1 FROM CAGE_MOVEMENTS");
      Assert.Equal(7, _request["@pUserCage"]);
      Assert.Equal(12L, _request["@pCageSessionId"]);
      Assert.Equal(900L, _request["@pMovementId"]);
      // The table carries a cashier session id, and the operation type sent is FromCashier.
      Assert.Equal((int)CageOperationType.FromCashier, _request["@pOperationType"]);
      // The last request is a commit, so the update runs its statements in a transaction of its
      // own.
      Assert.Equal("COMMIT TRANSACTION", Server.Requests.Last().Text);
    }

    [Fact]
    public void ReadsDetailsOfCageMovement()
    {
      // One bill row has a null chip id and one chip row has chip id 70 and type 1001, which tests
      // both mappings.
      Server.Register("FROM   CAGE_MOVEMENT_DETAILS", Table(new[] { "CMD_ISO_CODE", "CMD_DENOMINATION", "CMD_QUANTITY", "TYPE", "CMD_CHIP_ID", "CMD_CAGE_CURRENCY_TYPE" },
        new object[] { "MXN", 500m, 2, 0, null, 0 }, new object[] { "X01", 25m, 8, 1001, 70L, 1001 }));

      List<CageMovementDetail> _details, _none;
      Assert.True(Control.CageMovementDetailInteractor.GetCageMovementDetailsFromCageMovement(900, out _details));
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // Inside the transaction, movement 901 is given a table with a column but no rows.
        Server.Register("FROM   CAGE_MOVEMENT_DETAILS", Table(new[] { "CMD_ISO_CODE" })).When("@pCageMovementId", 901L);
        Assert.True(Control.CageMovementDetailInteractor.GetCageMovementDetailsFromCageMovement(901, _db_trx.SqlTransaction, out _none));
      }

      Assert.Equal(2, _details.Count);
      // The decimal denomination is compared as Currency, the type the entity exposes.
      Assert.Equal((Currency)500m, _details[0].Denomination);
      Assert.Equal(CageCurrencyType.ChipsRedimible, _details[1].Type);
      Assert.Equal(70, _details[1].ChipId);
      // An empty result still returns true, but the list is null rather than empty.
      Assert.Null(_none);
    }

    [Fact]
    public void UpdatesCageStockFromTable()
    {
      Server.RegisterRows("FROM   CAGE_STOCK", 1);
      DataTable _stock = Table(new[] { "ISO_CODE", "DENOMINATION", "QUANTITY", "VAULT_ID" },
        new object[] { "MXN", 200m, 5m, 1 }, new object[] { "MXN", 100m, -3m, 1 });

      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.CageStockInteractor.GetUpdateCageStock(_stock, _db_trx.SqlTransaction));
        // A null table returns false.
        Assert.False(Control.CageStockInteractor.GetUpdateCageStock(null, _db_trx.SqlTransaction));
      }

      List<Stubs.SqlRequest> _requests = Server.RequestsWith("FROM   CAGE_STOCK");
      // Only the two rows of the first call produce requests; the null call sends none.
      Assert.Equal(2, _requests.Count);
      // A negative quantity of -3 is sent unchanged.
      Assert.Equal(-3m, _requests[1]["@pQuantity"]);
      // The table has no currency type column, and Bill is sent.
      Assert.Equal((int)CageCurrencyType.Bill, _requests[1]["@pCurrencyType"]);
      // The existence check locks its keys, so two callers can't both insert the same row.
      Assert.Contains("FROM   CAGE_STOCK WITH (UPDLOCK, HOLDLOCK)", _requests[1].Text);
    }
  }
}
