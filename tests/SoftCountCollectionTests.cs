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
  
    /// <summary>
    /// The money collection columns the merge reads; each row gives collection, stacker, terminal,
    /// status, collected bills amount and count.
    /// </summary>
    private static DataTable MoneyCollections(params object[][] Rows)
    {
      string[] _columns = { "COLLECTION_ID", "STACKER_ID", "TERMINAL_ID", "NON_IMPORT", "COLLECTED_BILLS", "COLLECTED_BILL_COUNT" };
      string[] _decimals = { "COLLECTED_TICKETS", "COLLECTED_RE_TICKET_AMOUNT", "COLLECTED_PROMO_RE_TICKET_AMOUNT", "COLLECTED_PROMO_NR_TICKET_AMOUNT",
                             "EXPECTED_BILLS", "EXPECTED_TICKETS" };
      string[] _ints = { "COLLECTED_TICKET_COUNT", "COLLECTED_RE_TICKET_COUNT", "COLLECTED_PROMO_RE_TICKET_COUNT", "COLLECTED_PROMO_NR_TICKET_COUNT",
                         "PARTIAL_TYPE", "IMPORT_INDEX", "WORKING_DAY", "CAGE_MOVEMENT_STATUS" };
      DataTable _table = Table(_columns, Rows);
      _table.Columns.Add("FLOOR_ID", typeof(string));
      _table.Columns.Add("BASE_NAME", typeof(string));
      _table.Columns.Add("CHECKED", typeof(bool));
      _table.Columns.Add("INSERTION", typeof(DateTime));
      _table.Columns.Add("EXTRACTION", typeof(DateTime));
      _table.Columns.Add("CAGE_MOVEMENT_ID", typeof(long));
      foreach (string _name in _decimals) _table.Columns.Add(_name, typeof(decimal)).DefaultValue = 0m;
      foreach (string _name in _ints) _table.Columns.Add(_name, typeof(int)).DefaultValue = 0;
      foreach (string _name in new[] { "BILL_COUNT", "BILL_AMOUNT", "TICKETS_COUNT", "TICKETS_AMOUNT", "RE_TICKETS_COUNT", "RE_TICKETS_AMOUNT",
                                       "PROMO_RE_TICKETS_COUNT", "PROMO_RE_TICKETS_AMOUNT", "PROMO_NR_TICKETS_COUNT", "PROMO_NR_TICKETS_AMOUNT" })
      {
        _table.Columns.Add("PARTIAL_COLLECTED_" + _name, typeof(decimal)).DefaultValue = 0m;
      }
      foreach (DataRow _row in _table.Rows)
      {
        foreach (DataColumn _column in _table.Columns)
        {
          if (_row.IsNull(_column) && _column.DefaultValue != DBNull.Value) _row[_column] = _column.DefaultValue;
        }
      }
      return _table;
    }

    [Fact]
    public void MergesSoftCountFileWithMoneyCollections()
    {
      Bralavia.Business.Cage.UseCases.Interfaces.IDataAccessManager _data_access = ((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager;
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _file = new Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts(_data_access);
      foreach (long _stacker in new long[] { 77, 99 })
      {
        Bralavia.Business.Cage.Domain.Entities.SoftCount _count = new Bralavia.Business.Cage.Domain.Entities.SoftCount(_data_access)
        {
          m_soft_count_machine_id = _stacker.ToString(), m_target_stacker_id = _stacker, m_soft_sount_machine_id_type = ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER,
        };
        _count.AddBillDenomination(new Bralavia.Business.Cage.Domain.Entities.DenominationCount { Denomination = 100m, Count = _stacker == 77 ? 3 : 1 });
        _file.AddSoftCount(_count, _count.m_soft_count_machine_id);
      }
      Server.Register("LEFT JOIN   IMPORTED_FILES IF1", Table(
        new[] { "SC_NAME", "SC_IMPORT_DATETIME", "SC_IMPORT_USER_ID", "SC_COLLECTION_DATETIME", "SC_COLLECTION_USER_ID", "SC_TOTAL_BILLS", "SC_TOTAL_TICKETS",
                "SC_DELETE_DATETIME", "SC_DELETE_USER_ID", "SC_STATUS", "SC_WORKING_DAY", "SC_CAGE_SESSION_ID", "SC_DATA", "SC_MONEY_COLLECTIONS", "SC_WARNINGS_ERRORS",
                "IF1_NAME", "IF2_NAME", "IF1_FILE", "IF2_FILE", "SC_PARTIAL_TYPE", "SC_FILE1_ID", "SC_FILE2_ID", "SC_ISO_CODE" },
        new object[] { "night count", new DateTime(2026, 12, 3), 7, null, null, 400m, 0m, null, null, (int)SoftCountStatus.Pending, new DateTime(2026, 12, 3), null,
                       _file.SerializationSoftCount(_file.m_soft_count), _file.Serialize(new List<long>()), _file.Serialize(new List<string>()),
                       null, null, null, null, null, null, null, "MXN" }));
      Server.Register("MC_STACKER_ID AS STACKER_ID", MoneyCollections(
        new object[] { 31L, 77L, 5, (int)SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED, 0m, 0 },
        new object[] { 32L, 88L, 6, (int)SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED, 0m, 0 }));

      ImportId _machine_id_type = ImportId.SOFT_COUNT_ID_NAME;
      string _merged_field = null;
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts = new Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts(_data_access, 77L);
      DataTable _merged = null;
      List<long> _central = new List<long>();
      Assert.True(Control.SoftCountInteractor.GetSoftCountCollections(PartialCollectionType.NONE, SoftCountDefinitions.COLLECTION_MODE.TOTAL, ref _machine_id_type,
                                                                      ref _merged_field, 77, ref _soft_counts, ref _merged, ref _central, false));

      Assert.Equal(ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER, _machine_id_type);
      Assert.Equal("STACKER_ID", _merged_field);
      Assert.Equal(new List<long> { 31, 32 }, _central);
      Assert.Equal(3, _merged.Rows.Count);
      DataRow _matched = _merged.Select("STACKER_ID = 77").Single();
      Assert.Equal(300m, _matched["COLLECTED_BILLS"]);
      Assert.Equal(3, _matched["COLLECTED_BILL_COUNT"]);
      Assert.Equal((int)SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT, _merged.Select("STACKER_ID = 88").Single()["NON_IMPORT"]);
      DataRow _file_only = _merged.Select("STACKER_ID = 99").Single();
      Assert.Equal((int)SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR, _file_only["NON_IMPORT"]);
      Assert.Equal("4", _file_only["COLOR_ORDER"]);
      Assert.Equal(new[] { 31L, 32L, 0L }, _merged.Rows.Cast<DataRow>().Select(_r => Convert.ToInt64(_r["COLLECTION_ID"])));
    }
  }
}
