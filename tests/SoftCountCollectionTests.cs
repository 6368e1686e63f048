using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Database;
using WELVOLIA.Common;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Job 28: the money collections a soft count is merged with.</summary>
  public class SoftCountCollectionTests : CageTest
  {
    [Fact]
    public void ReadsSoftCountMoneyCollectionsOfListOrWorkingDay()
    {
      GeneralParam("SoftCount", "GDW.Margin", "15");
      Server.Register("MC_STACKER_ID AS STACKER_ID", Table(new[] { "STACKER_ID", "FLOOR_ID", "TERMINAL_ID", "BASE_NAME", "COLLECTION_ID" },
        new object[] { 77L, "F-5", 5, "EGM-5", 31L }));

      DataTable _by_list, _by_day;
      Assert.True(Control.SoftCountInteractor.GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE.TOTAL, new DateTime(2026, 12, 3), new List<long> { 31, 32 }, false, out _by_list));
      Assert.True(Control.SoftCountInteractor.GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE.TOTAL, new DateTime(2026, 12, 3), new List<long>(), false, out _by_day));

      Assert.Equal("EGM-5", _by_list.Rows[0]["BASE_NAME"]);
      List<Stubs.SqlRequest> _requests = Server.RequestsWith("MC_STACKER_ID AS STACKER_ID");
      Assert.Contains("MC_COLLECTION_ID IN (31,32)", _requests[0].Text);
      Assert.DoesNotContain("MC_COLLECTION_ID IN", _requests[1].Text);
      Assert.Equal(15, _requests[1]["@pMargin"]);
      Assert.Equal(new DateTime(2026, 12, 3), _requests[1]["@pWorkingDay"]);
    }

    [Fact]
    public void ReadsExpectedDetailsByCollectionMode()
    {
      Server.Register("INTO   #TEMP_COLLECTION", Table(new[] { "COLLECTION_ID", "DENOMINATION", "EXPECTED_BILLS_DENOMINATION_QUANTITY" }, new object[] { 31L, 100m, 3 }));

      DataTable _details = null, _tables = null;
      Assert.True(Control.SoftCountInteractor.FillSoftCountMoneyCollectionDetail(31, new List<long> { 31 }, SoftCountDefinitions.COLLECTION_MODE.TOTAL, ref _details));
      Assert.True(Control.SoftCountInteractor.FillSoftCountMoneyCollectionDetail(31, new List<long> { 31 }, SoftCountDefinitions.COLLECTION_MODE.GAMING_TABLE, ref _tables));

      Assert.Equal(3, _details.Rows[0]["EXPECTED_BILLS_DENOMINATION_QUANTITY"]);
      List<Stubs.SqlRequest> _requests = Server.RequestsWith("INTO   #TEMP_COLLECTION");
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED, _requests[0]["@pStatus1"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_IMBALANCE, _requests[0]["@pStatus2"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT, _requests[1]["@pStatus1"]);
      Assert.Null(_requests[1]["@pStatus2"]);
    }

    [Fact]
    public void ReadsPartialCollectedDetailsAndGamingTableRemainder()
    {
      Server.Register("DECLARE   @HasCollected INT", Table(new[] { "TYPE", "DENOMINATION", "COLLECTED_BILLS_DENOMINATION_QUANTITY" }, new object[] { 1, "100", 2 }));
      Server.Register("SELECT TOP 1 MC_COLLECTION_ID", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_DATETIME", "CGM_STATUS", "CGM_MOVEMENT_ID" },
        new object[] { 41L, new DateTime(2026, 12, 3, 4, 0, 0), (int)CageStatus.Sent, 950L }));

      DataTable _partial;
      Assert.True(Control.SoftCountInteractor.GetSoftCountPartialMoneyCollectionDetails(31, out _partial, PartialCollectionType.PARTIAL_IMPORT_BILLS));
      DataTable _row_table = Table(new[] { "COLLECTION_ID", "INSERTION", "CAGE_MOVEMENT_ID", "CAGE_MOVEMENT_STATUS" });
      _row_table.Columns["INSERTION"].DataType = typeof(DateTime);
      DataRow _row = _row_table.NewRow();
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).GetMoneyCollectionRemainingDataForGamingTable(_db_trx.SqlTransaction, 3, new DateTime(2026, 12, 3), _row));
      }

      Assert.Equal(2, _partial.Rows[0]["COLLECTED_BILLS_DENOMINATION_QUANTITY"]);
      Assert.Equal(31, Sent("DECLARE   @HasCollected INT")["@pCollectionId"]);
      Assert.Equal("41", _row["COLLECTION_ID"].ToString());
      Assert.Equal("950", _row["CAGE_MOVEMENT_ID"].ToString());
      Stubs.SqlRequest _remaining = Sent("SELECT TOP 1 MC_COLLECTION_ID");
      Assert.Equal(3, _remaining["@pGamingTableId"]);
      Assert.Equal(12, _remaining["@pMonth"]);
      Assert.Equal((int)CageOperationType.FromGamingTableFillerInChipsSale, _remaining["@pCageMovementType"]);
    }
  }
}
