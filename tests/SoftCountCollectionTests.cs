/*
 * Tests reading, merging, collecting and comparing soft counts against money collections through
 * the soft count interactor and its repositories. Merge builds an imported file with stackers 77
 * and 99 and registers it as the stored soft count 77 alongside collections 31 and 32. It then
 * runs GetSoftCountCollections and hands back the merged table and soft count objects.
 * RegisterCollect registers the rows and write counts CollectSoftCounts needs, and Collect runs
 * the collection inside a transaction that is committed only on success. Tests call these helpers
 * in that order: merge, register, then collect or compare. MoneyCollections and
 * RegisterExpectedBills shape the tables the queries answer with.
 */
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
  /// <summary>The money collections a soft count is merged with.</summary>
  public class SoftCountCollectionTests : CageTest
  {
    /// <summary>
    /// A list of collection ids is filtered by id; an empty list is filtered by working day and the
    /// margin parameter.
    /// </summary>
    [Fact]
    public void ReadsSoftCountMoneyCollectionsOfListOrWorkingDay()
    {
      // The margin is sent as the integer @pMargin.
      GeneralParam("SoftCount", "GDW.Margin", "15");
      Server.Register("MC_STACKER_ID AS STACKER_ID", Table(new[] { "STACKER_ID", "FLOOR_ID", "TERMINAL_ID", "BASE_NAME", "COLLECTION_ID" },
        new object[] { 77L, "F-5", 5, "EGM-5", 31L }));

      DataTable _by_list, _by_day;
      // The ids 31 and 32 are written into the SQL as an IN list.
      Assert.True(Control.SoftCountInteractor.GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE.TOTAL, new DateTime(2026, 12, 3), new List<long> { 31, 32 }, false, out _by_list));
      // With an empty list, the working day takes the place of the id filter.
      Assert.True(Control.SoftCountInteractor.GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE.TOTAL, new DateTime(2026, 12, 3), new List<long>(), false, out _by_day));

      Assert.Equal("EGM-5", _by_list.Rows[0]["BASE_NAME"]);
      List<Stubs.SqlRequest> _requests = Server.RequestsWith("MC_STACKER_ID AS STACKER_ID");
      // The first request is the list read and the second is the working-day read.
      Assert.Contains("MC_COLLECTION_ID IN (31,32)", _requests[0].Text);
      Assert.DoesNotContain("MC_COLLECTION_ID IN", _requests[1].Text);
      Assert.Equal(15, _requests[1]["@pMargin"]);
      Assert.Equal(new DateTime(2026, 12, 3), _requests[1]["@pWorkingDay"]);
    }

    [Fact]
    public void ReadsExpectedDetailsByCollectionMode()
    {
      // Collection 31 expects three bills of 100.
      Server.Register("INTO   #TEMP_COLLECTION", Table(new[] { "COLLECTION_ID", "DENOMINATION", "EXPECTED_BILLS_DENOMINATION_QUANTITY" }, new object[] { 31L, 100m, 3 }));

      DataTable _details = null, _tables = null;
      // In TOTAL mode with an id, the closed balanced and closed imbalance statuses are matched.
      Assert.True(Control.SoftCountInteractor.FillSoftCountMoneyCollectionDetail(31, new List<long> { 31 }, SoftCountDefinitions.COLLECTION_MODE.TOTAL, ref _details));
      // GAMING_TABLE mode with id 0 uses the list form of the query.
      Assert.True(Control.SoftCountInteractor.FillSoftCountMoneyCollectionDetail(0, new List<long> { 31 }, SoftCountDefinitions.COLLECTION_MODE.GAMING_TABLE, ref _tables));
      // Id 31 with an empty list: the third request.
      Assert.True(Control.SoftCountInteractor.FillSoftCountMoneyCollectionDetail(31, new List<long>(), SoftCountDefinitions.COLLECTION_MODE.TOTAL, ref _details));

      Assert.Equal(3, _details.Rows[0]["EXPECTED_BILLS_DENOMINATION_QUANTITY"]);
      List<Stubs.SqlRequest> _requests = Server.RequestsWith("INTO   #TEMP_COLLECTION");
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED, _requests[0]["@pStatus1"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_IMBALANCE, _requests[0]["@pStatus2"]);
      // Gaming tables of a list match pending collections only.
      Assert.Contains("MC_STATUS IN (@pStatus, @pStatus1, @pStatus2)", _requests[1].Text);
      // Both extra status parameters carry the pending status, so the IN list matches only one
      // status.
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT, _requests[1]["@pStatus1"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT, _requests[1]["@pStatus2"]);
      // One collection given by id alone reads only its own tickets.
      Assert.Contains("WHERE   TICKETS.TI_MONEY_COLLECTION_ID IN (SELECT MC_COLLECTION_ID FROM #TEMP_COLLECTION)", _requests[2].Text);
    }

    [Fact]
    public void ReadsPartialCollectedDetailsAndGamingTableRemainder()
    {
      // Two bills of 100 recorded as already collected; the denomination is text.
      Server.Register("DECLARE   @HasCollected INT", Table(new[] { "TYPE", "DENOMINATION", "COLLECTED_BILLS_DENOMINATION_QUANTITY" }, new object[] { 1, "100", 2 }));
      // Gaming table collection 41 with cage movement 950 in Sent status.
      Server.Register("SELECT TOP 1 MC_COLLECTION_ID", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_DATETIME", "CGM_STATUS", "CGM_MOVEMENT_ID" },
        new object[] { 41L, new DateTime(2026, 12, 3, 4, 0, 0), (int)CageStatus.Sent, 950L }));

      DataTable _partial;
      // The partial type asks for the bill half of collection 31.
      Assert.True(Control.SoftCountInteractor.GetSoftCountPartialMoneyCollectionDetails(31, out _partial, PartialCollectionType.PARTIAL_IMPORT_BILLS));
      DataTable _row_table = Table(new[] { "COLLECTION_ID", "INSERTION", "CAGE_MOVEMENT_ID", "CAGE_MOVEMENT_STATUS" });
      // INSERTION is typed DateTime so it can hold the movement date read back.
      _row_table.Columns["INSERTION"].DataType = typeof(DateTime);
      DataRow _row = _row_table.NewRow();
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // Gaming table 3 and the working day; the method fills _row in place.
        Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).GetMoneyCollectionRemainingDataForGamingTable(_db_trx.SqlTransaction, 3, new DateTime(2026, 12, 3), _row));
      }

      Assert.Equal(2, _partial.Rows[0]["COLLECTED_BILLS_DENOMINATION_QUANTITY"]);
      Assert.Equal(31L, Sent("DECLARE   @HasCollected INT")["@pCollectionId"]);
      // Compared as text, whatever type the row table gave these columns.
      Assert.Equal("41", _row["COLLECTION_ID"].ToString());
      Assert.Equal("950", _row["CAGE_MOVEMENT_ID"].ToString());
      Stubs.SqlRequest _remaining = Sent("SELECT TOP 1 MC_COLLECTION_ID");
      Assert.Equal(3, _remaining["@pGamingTableId"]);
      // The month of the working day is passed on its own.
      Assert.Equal(12, _remaining["@pMonth"]);
      // Only movements of the chips-sale filler type are searched.
      Assert.Equal((int)CageOperationType.FromGamingTableFillerInChipsSale, _remaining["@pCageMovementType"]);
    }
  
    /// <summary>
    /// The money collection columns the merge reads; each row gives collection, stacker, terminal,
    /// status, collected bills amount and count.
    /// </summary>
    private static DataTable MoneyCollections(params object[][] Rows)
    {
      // Each row supplies these six values in this order; every other column is added afterwards.
      string[] _columns = { "COLLECTION_ID", "STACKER_ID", "TERMINAL_ID", "NON_IMPORT", "COLLECTED_BILLS", "COLLECTED_BILL_COUNT" };
      // Decimal amounts that default to 0.
      string[] _decimals = { "COLLECTED_TICKETS", "COLLECTED_RE_TICKET_AMOUNT", "COLLECTED_PROMO_RE_TICKET_AMOUNT", "COLLECTED_PROMO_NR_TICKET_AMOUNT",
                             "EXPECTED_BILLS", "EXPECTED_TICKETS" };
      // Integer counts and flags that default to 0.
      string[] _ints = { "COLLECTED_TICKET_COUNT", "COLLECTED_RE_TICKET_COUNT", "COLLECTED_PROMO_RE_TICKET_COUNT", "COLLECTED_PROMO_NR_TICKET_COUNT",
                         "PARTIAL_TYPE", "IMPORT_INDEX", "WORKING_DAY", "CAGE_MOVEMENT_STATUS" };
      // Rows are created here, before the remaining columns exist.
      DataTable _table = Table(_columns, Rows);
      _table.Columns.Add("FLOOR_ID", typeof(string));
      _table.Columns.Add("BASE_NAME", typeof(string));
      _table.Columns.Add("TE_ISO_CODE", typeof(string));
      _table.Columns.Add("CHECKED", typeof(bool));
      _table.Columns.Add("INSERTION", typeof(DateTime));
      _table.Columns.Add("EXTRACTION", typeof(DateTime));
      _table.Columns.Add("CAGE_MOVEMENT_ID", typeof(long));
      // DefaultValue is set after Add, so the rows that already exist get DBNull in these columns.
      foreach (string _name in _decimals) _table.Columns.Add(_name, typeof(decimal)).DefaultValue = 0m;
      foreach (string _name in _ints) _table.Columns.Add(_name, typeof(int)).DefaultValue = 0;
      foreach (string _name in new[] { "BILL_COUNT", "BILL_AMOUNT", "TICKETS_COUNT", "TICKETS_AMOUNT", "RE_TICKETS_COUNT", "RE_TICKETS_AMOUNT",
                                       "PROMO_RE_TICKETS_COUNT", "PROMO_RE_TICKETS_AMOUNT", "PROMO_NR_TICKETS_COUNT", "PROMO_NR_TICKETS_AMOUNT" })
      {
        _table.Columns.Add("PARTIAL_COLLECTED_" + _name, typeof(decimal)).DefaultValue = 0m;
      }
      // The rows that already existed are given each column's default in place of DBNull.
      foreach (DataRow _row in _table.Rows)
      {
        foreach (DataColumn _column in _table.Columns)
        {
          // Columns without a default, such as FLOOR_ID or INSERTION, stay null.
          if (_row.IsNull(_column) && _column.DefaultValue != DBNull.Value) _row[_column] = _column.DefaultValue;
        }
      }
      return _table;
    }

    /// <summary>
    /// A stored soft count 77 with stackers 77 and 99, merged through GetSoftCountCollections with
    /// collection 31 (stacker 77) and collection 32 (stacker 88, or Stacker32). A Stored partial
    /// type is the half of collection 31 saved before (5.00 and 2 promotional non-redeemable
    /// tickets), which stacker 77 of the file then targets.
    /// </summary>
    private DataTable Merge(out Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts, out List<long> _central, out ImportId _machine_id_type, out string _merged_field,
                            bool CollectionGT = false, PartialCollectionType Stored = PartialCollectionType.NONE, long Stacker32 = 88)
    {
      // DataAccessManager is reached through the concrete interactor; the file entities need it.
      Bralavia.Business.Cage.UseCases.Interfaces.IDataAccessManager _data_access = ((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager;
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _file = new Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts(_data_access);
      // Stacker 77 matches collection 31; stacker 99 matches nothing unless Stacker32 is 99.
      foreach (long _stacker in new long[] { 77, 99 })
      {
        Bralavia.Business.Cage.Domain.Entities.SoftCount _count = new Bralavia.Business.Cage.Domain.Entities.SoftCount(_data_access)
        {
          m_soft_count_machine_id = _stacker.ToString(), m_soft_sount_machine_id_type = ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER,
          m_target_collection_id = Stored != PartialCollectionType.NONE && _stacker == 77 ? 31 : 0,
        };
        // 77 counts three bills of 100, equal to the 300 expected from collection 31; 99 counts
        // one.
        _count.AddBillDenomination(new Bralavia.Business.Cage.Domain.Entities.DenominationCount { Denomination = 100m, Count = _stacker == 77 ? 3 : 1 });
        // Keyed by the machine id string, which is how tests look up entries such as
        // m_soft_count["77"].
        _file.AddSoftCount(_count, _count.m_soft_count_machine_id);
      }
      // The stored soft count row: pending status, total bills of 400 (300 + 100), the serialized
      // file, and empty collection and warning lists.
      Server.Register("LEFT JOIN   IMPORTED_FILES IF1", Table(
        new[] { "SC_NAME", "SC_IMPORT_DATETIME", "SC_IMPORT_USER_ID", "SC_COLLECTION_DATETIME", "SC_COLLECTION_USER_ID", "SC_TOTAL_BILLS", "SC_TOTAL_TICKETS",
                "SC_DELETE_DATETIME", "SC_DELETE_USER_ID", "SC_STATUS", "SC_WORKING_DAY", "SC_CAGE_SESSION_ID", "SC_DATA", "SC_MONEY_COLLECTIONS", "SC_WARNINGS_ERRORS",
                "IF1_NAME", "IF2_NAME", "IF1_FILE", "IF2_FILE", "SC_PARTIAL_TYPE", "SC_FILE1_ID", "SC_FILE2_ID", "SC_ISO_CODE" },
        new object[] { "night count", new DateTime(2026, 12, 3), 7, null, null, 400m, 0m, null, null, (int)SoftCountStatus.Pending, new DateTime(2026, 12, 3), null,
                       _file.SerializationSoftCount(_file.m_soft_count), _file.Serialize(new List<long>()), _file.Serialize(new List<string>()),
                       null, null, null, null, null, null, null, "MXN" }));
      // Collection 31 is stacker 77 on terminal 5; collection 32 is stacker Stacker32 on terminal
      // 6; both have no collected bills yet.
      DataTable _collections = MoneyCollections(
        new object[] { 31L, 77L, 5, 0, 0m, 0 },
        new object[] { 32L, Stacker32, 6, 0, 0m, 0 });
      // Setting an expected amount of 300 lets the merged collected amount match it.
      _collections.Rows[0]["EXPECTED_BILLS"] = 300m;
      _collections.Rows[0]["PARTIAL_TYPE"] = (int)Stored;
      if (Stored != PartialCollectionType.NONE)
      {
        // The ticket half saved before: 5.00 over two promotional non-redeemable tickets.
        _collections.Rows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT"] = 5m;
        _collections.Rows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT"] = 2m;
      }
      Server.Register("MC_STACKER_ID AS STACKER_ID", _collections);

      // Passed as SOFT_COUNT_ID_NAME; the merge writes back the id type it used.
      _machine_id_type = ImportId.SOFT_COUNT_ID_NAME;
      _merged_field = null;
      // Loads stored soft count 77 from the row registered above.
      _soft_counts = new Bralavia.Business.Cage.Domain.Entities.SoftCountData(null, 77L, _data_access).SoftCountObject;
      DataTable _merged = null;
      _central = new List<long>();
      // CollectionGT selects the gaming table query in place of the stacker query.
      Assert.True(Control.SoftCountInteractor.GetSoftCountCollections(PartialCollectionType.NONE, SoftCountDefinitions.COLLECTION_MODE.TOTAL, ref _machine_id_type,
                                                                      ref _merged_field, 77, ref _soft_counts, ref _merged, ref _central, CollectionGT));

      return _merged;
    }

    [Fact]
    public void KeepsGamingTableWhoseMovementIsSentAndPending()
    {
      // Gaming table 3 supplies the name and table code shown in the merged row.
      Server.Register("FROM      GAMING_TABLES", Table(new[] { "GAMING_TABLE_ID", "FLOOR_ID", "NAME", "ISO_CODE", "TABLE_CODE" }, new object[] { 3, "GT-3", "Blackjack 3", "MXN", "BJ3" }));
      // Collection 41 keyed by gaming table 3 in both the stacker and terminal columns.
      DataTable _tables = MoneyCollections(new object[] { 41L, 3, 3, 0, 0m, 0 });
      _tables.Rows[0]["CAGE_MOVEMENT_ID"] = 950L;
      _tables.Rows[0]["CAGE_MOVEMENT_STATUS"] = (int)CageStatus.Sent;
      // Answers the gaming table variant of the collection query.
      Server.Register("GT_GAMING_TABLE_ID AS STACKER_ID", _tables);
      // The remaining-data lookup returns the same collection, movement and Sent status.
      Server.Register("SELECT TOP 1 MC_COLLECTION_ID", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_DATETIME", "CGM_STATUS", "CGM_MOVEMENT_ID" },
        new object[] { 41L, new DateTime(2026, 12, 3, 4, 0, 0), (int)CageStatus.Sent, 950L }));

      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      // true selects the gaming table path.
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field, true);

      // Exactly one merged row, the gaming table.
      DataRow _table = _merged.Rows.Cast<DataRow>().Single();
      Assert.Equal("Blackjack 3", _table["BASE_NAME"]);
      Assert.Equal("BJ3", _table["TABLE_CODE"]);
      // Color order 1 marks a matched row, as in the stacker merge test.
      Assert.Equal("1", _table["COLOR_ORDER"]);
    }

    [Fact]
    public void MergesSoftCountFileWithMoneyCollections()
    {
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field);

      // The id type and merge field are replaced by what the file entries use.
      Assert.Equal(ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER, _machine_id_type);
      Assert.Equal("STACKER_ID", _merged_field);
      // Both collections read from the database are returned as central collections.
      Assert.Equal(new List<long> { 31, 32 }, _central);
      // One row each for matched stacker 77, collection 32 without a file, and file-only stacker
      // 99.
      Assert.Equal(3, _merged.Rows.Count);
      DataRow _matched = _merged.Select("STACKER_ID = 77").Single();
      // 3 × 100 from the file.
      Assert.Equal(300m, _matched["COLLECTED_BILLS"]);
      Assert.Equal(3, _matched["COLLECTED_BILL_COUNT"]);
      // Matched and its collected amounts equal the expected ones: green.
      Assert.Equal((int)SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED, _matched["NON_IMPORT"]);
      Assert.Equal("1", _matched["COLOR_ORDER"]);
      DataRow _no_file = _merged.Select("STACKER_ID = 88").Single();
      Assert.Equal((int)SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT, _no_file["NON_IMPORT"]);
      // A collection with no file gets color order 3.
      Assert.Equal("3", _no_file["COLOR_ORDER"]);
      DataRow _file_only = _merged.Select("STACKER_ID = 99").Single();
      Assert.Equal((int)SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR, _file_only["NON_IMPORT"]);
      // A file entry with no collection gets color order 4.
      Assert.Equal("4", _file_only["COLOR_ORDER"]);
      // Database collections come first, then file-only rows with collection id 0.
      Assert.Equal(new[] { 31L, 32L, 0L }, _merged.Rows.Cast<DataRow>().Select(_r => Convert.ToInt64(_r["COLLECTION_ID"])));
    }
  
    /// <summary>Collection 31 expects three 100 bills; the cage session 12 belongs to vault 4.</summary>
    private DataTable RegisterExpectedBills()
    {
      // The columns and types of the expected details query, in its order.
      string[] _columns = { "TYPE", "TICKET_NUMBER", "TICKET_AMOUNT", "TICKET_VALIDATION_TYPE", "TICKET_STATUS", "DENOMINATION", "COLLECTED_BILLS_DENOMINATION_QUANTITY",
                            "COLLECTED_BILLS_TOTAL_AMOUNT", "EXPECTED_BILLS_DENOMINATION_QUANTITY", "EXPECTED_BILLS_TOTAL_AMOUNT", "COLLECTION_ID", "STACKER_ID",
                            "DENOMINATION_NUMERIC", "TICKET_COLLECTED", "TICKET_ID", "CAGE_MOVEMENT_ID", "COLLECTED_MODIFIED" };
      // One type per column, in the same order as _columns.
      Type[] _types = { typeof(int), typeof(long), typeof(decimal), typeof(int), typeof(int), typeof(string), typeof(int), typeof(int), typeof(int), typeof(decimal),
                        typeof(long), typeof(int), typeof(decimal), typeof(long), typeof(long), typeof(long), typeof(int) };
      DataTable _expected = new DataTable();
      for (int _i = 0; _i < _columns.Length; _i++) _expected.Columns.Add(_columns[_i], _types[_i]);
      // A bill row of denomination "100" expecting 3 bills totalling 300 for collection 31; the
      // collected quantity is left null.
      _expected.Rows.Add((int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL, null, null, null, null, "100", null, null, 3, 300m, 31L, null, 100m, null, null, null, 0);
      Server.Register("INTO   #TEMP_COLLECTION", _expected);
      // Cage session 12 belongs to vault 4, which is where the stock goes.
      Server.Register("FROM CAGE_SESSIONS WHERE CGS_CAGE_SESSION_ID", Table(new[] { "CGS_VAULT_ID" }, new object[] { 4 }));
      return _expected;
    }

    /// <summary>
    /// The rows CollectSoftCounts reads for collection 31 (cage movement 900, cashier session 42)
    /// stored with the partial type Partial, and one affected row for each write; gives the table
    /// of its expected details.
    /// </summary>
    private DataTable RegisterCollect(PartialCollectionType Partial)
    {
      // MXN is the currency the meter and cage rows use.
      GeneralParam("RegionalOptions", "CurrencyISOCode", "MXN");
      // The write that stores the soft count status and cage session.
      Server.RegisterRows("SET   SC_TYPE = @pType", 1);
      Server.Register("UPDATE SEQUENCES", Table(new[] { "SEQ_NEXT_VALUE" }, new object[] { 9L }));
      // Collection 31 with movement 900 and session 42, pending; a NEW_STATUS of -1 comes back
      // from the read.
      Server.Register("ISNULL( CGM_STATUS, -1)", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_ID", "MC_CASHIER_SESSION_ID", "MC_TERMINAL_ID", "CGM_STATUS", "NEW_STATUS" },
        new object[] { 31L, 900L, 42L, 5, (int)Bralavia.Enums.CAGE_MOVEMENT_STATUS.PENDING, -1 }));
      Server.RegisterRows("IF (EXISTS( SELECT 1 FROM CAGE_MOVEMENTS", 1);
      // The collection starts OPEN with nothing collected, stored under the partial type given.
      DataTable _money_collections = Table(new[] { "MC_COLLECTION_ID", "MC_USER_ID", "MC_COLLECTION_DATETIME", "MC_STATUS", "MC_CASHIER_SESSION_ID", "MC_COLLECTED_BILL_AMOUNT",
                                              "MC_COLLECTED_BILL_COUNT", "MC_COLLECTED_TICKET_AMOUNT", "MC_COLLECTED_TICKET_COUNT", "NEW_STATUS", "MC_PARTIAL_TYPE", "MC_WORKING_DAY" },
        new object[] { 31L, 0, new DateTime(2026, 12, 3), (int)TITO_MONEY_COLLECTION_STATUS.OPEN, 42L, 0m, 0, 0m, 0, 0, (int)Partial, 0 });
      foreach (string _name in new[] { "RE_TICKET", "PROMO_RE_TICKET", "PROMO_NR_TICKET" })
      {
        _money_collections.Columns.Add("MC_COLLECTED_" + _name + "_AMOUNT", typeof(decimal)).DefaultValue = 0m;
        _money_collections.Columns.Add("MC_COLLECTED_" + _name + "_COUNT", typeof(int)).DefaultValue = 0;
      }
      // Columns added after the row still hold DBNull, so each gets its default.
      foreach (DataColumn _column in _money_collections.Columns) if (_money_collections.Rows[0].IsNull(_column)) _money_collections.Rows[0][_column] = _column.DefaultValue;
      Server.Register("0 AS NEW_STATUS", _money_collections);
      Server.RegisterRows("SET   MC_USER_ID = @pUserId", 1);
      DataTable _expected = RegisterExpectedBills();
      // Session 42 of terminal 5 has nothing to deposit yet.
      Server.Register("AS AMOUNT_TO_DEPOSIT", Table(new[] { "SESSION_ID", "TERMINAL_ID", "USER_TYPE", "COLLECTION_ID", "AMOUNT_TO_DEPOSIT", "COLLECTED_BILL_AMOUNT", "COLLECTED_TICKET_AMOUNT" },
        new object[] { 42L, 5, (short)Bralavia.Enums.GU_USER_TYPE.USER, 31L, 0m, 0m, 0m }));
      Server.Register("SELECT TE_NAME FROM TERMINALS", Table(new[] { "TE_NAME" }, new object[] { "EGM-5" }));
      // Mobile bank account 600 belongs to terminal 5.
      Server.Register("FROM MOBILE_BANKS", Table(new[] { "MB_ACCOUNT_ID", "MB_HOLDER_NAME", "MB_TERMINAL_ID" }, new object[] { 600L, "Acceptor", 5L }));
      Server.Register("INNER JOIN GUI_USERS ON GU_USER_ID = CS_USER_ID", Table(new[] { "CS_USER_ID", "GU_USERNAME", "CS_CASHIER_ID", "CT_NAME", "CS_BALANCE" },
        new object[] { 7, "jdoe", 3, "CASHIER-3", 0m }));
      Server.Register("INSERT INTO MB_MOVEMENTS", Table(new[] { "MBM_MOVEMENT_ID" }, new object[] { 800L }));
      Server.RegisterRows("INSERT INTO CASHIER_MOVEMENTS", 1);
      // The meter answers with 300, the bill amount collected.
      Server.Register("CageUpdateMeter", Table(new[] { "METER", "SESSION_METER" }, new object[] { 300m, 300m }));
      Server.Register("FROM CASHIER_TERMINALS WHERE CT_NAME", Table(new[] { "CT_CASHIER_ID" }, new object[] { 3 }));
      Server.RegisterRows("UPDATE CASHIER_SESSIONS SET CS_STATUS", 1);
      return _expected;
    }

    /// <summary>
    /// Collects collection 31, or the Collections given, with the merged soft count, as the partial
    /// type Partial; commits when it succeeds.
    /// </summary>
    private bool Collect(DataTable _merged, Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts, ImportId _machine_id_type, string _merged_field,
                         PartialCollectionType Partial, out DataTable _ticket_errors, List<long> Collections = null)
    {
      DataTable _discarded;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // Collects collection 31 unless others are given, as user 7 "jdoe" on cage session 12, in
        // TOTAL mode.
        if (!Control.SoftCountInteractor.CollectSoftCounts(ref _merged, ref _soft_counts, Collections ?? new List<long> { 31 }, 7, "jdoe", 12, out _ticket_errors, _db_trx,
                                                           Partial, PartialCollectionType.NONE, 0, 0, _machine_id_type, _merged_field,
                                                           SoftCountDefinitions.COLLECTION_MODE.TOTAL, out _discarded, new DateTime(2026, 12, 3), false))
        {
          // Returns without committing.
          return false;
        }
        // Commits only after CollectSoftCounts succeeds.
        _db_trx.Commit();
        return true;
      }
    }

    [Fact]
    public void CollectsMergedSoftCount()
    {
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field);
      RegisterCollect(PartialCollectionType.NONE);

      DataTable _ticket_errors;
      Assert.True(Collect(_merged, _soft_counts, _machine_id_type, _merged_field, PartialCollectionType.NONE, out _ticket_errors));

      Assert.Equal(0, _ticket_errors.Rows.Count);
      Assert.Equal(SoftCountStatus.COLLECTED, _soft_counts.m_status);
      // The file entry of stacker 77 is now linked to collection 31.
      Assert.Equal(31, _soft_counts.m_soft_count["77"].m_target_collection_id);
      Stubs.SqlRequest _stored = Sent("SET   SC_TYPE = @pType");
      Assert.Equal((int)SoftCountStatus.Collected, _stored["@pStatus"]);
      Assert.Equal(12L, _stored["@pCageSession"]);
      // The cage movement is written with the Sended status.
      Assert.Equal((long)CageStatus.Sended, Sent("IF (EXISTS( SELECT 1 FROM CAGE_MOVEMENTS")["@pStatus"]);
      Stubs.SqlRequest _collection = Sent("SET   MC_USER_ID = @pUserId");
      // 3 × 100 from the file becomes the collected bill amount, and the collection is cleared.
      Assert.Equal(300m, _collection["@pBillAmount"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLEARED, _collection["@pNewStatus"]);
      // The detail for face value 100 is written with the 3 counted bills.
      Stubs.SqlRequest _detail = Server.RequestsWith("FROM MONEY_COLLECTION_DETAILS WHERE MCD_COLLECTION_ID = @pMoneyCollectionId AND MCD_FACE_VALUE").Single();
      Assert.Equal(100m, _detail["@pFaceValue"]);
      Assert.Equal(3, _detail["@pCollected"]);
      Stubs.SqlRequest _stock = Sent("FROM   CAGE_STOCK");
      // Stock grows by the 3 bills in vault 4, the vault of cage session 12.
      Assert.Equal(3m, _stock["@pQuantity"]);
      Assert.Equal(4, _stock["@pVaultId"]);
      // Every meter update adds the 300 collected.
      Assert.All(Server.RequestsWith("CageUpdateMeter"), _meter => Assert.Equal(300m, _meter["@pValueIn"]));
      Assert.Equal(42L, Sent("UPDATE CASHIER_SESSIONS SET CS_STATUS")["@pSessionId"]);
    }
  
    [Fact]
    public void CollectsBillsOnTopOfSavedTicketPartial()
    {
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      // The stored half of collection 31 is its tickets.
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field, false, PartialCollectionType.PARTIAL_IMPORT_TICKETS);
      // PartialClose turns on partial collections.
      GeneralParam("SoftCount", "PartialClose", "1");
      RegisterCollect(PartialCollectionType.PARTIAL_IMPORT_TICKETS);

      DataTable _ticket_errors;
      // This collection adds the bill half.
      Assert.True(Collect(_merged, _soft_counts, _machine_id_type, _merged_field, PartialCollectionType.PARTIAL_IMPORT_BILLS, out _ticket_errors));

      // The saved ticket half is kept whole: the promotional non-redeemable amount and count.
      Stubs.SqlRequest _collection = Sent("SET   MC_USER_ID = @pUserId");
      Assert.Equal(5m, _collection["@pPromoNRTicketAmount"]);
      Assert.Equal(2, _collection["@pPromoNRTicketCount"]);
    }

    [Fact]
    public void StopsCollectingWhenDiscardedTicketIsNotRecorded()
    {
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      // Collection 32 has the file of stacker 99 and is collected first.
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field, false, PartialCollectionType.NONE, 99);
      // Tickets found to be already collected are recorded as discarded.
      GeneralParam("TITO", "DiscardTicket.Collection", "1");
      // Ticket 7001 of collection 31 was already collected by collection 30.
      DataRow _ticket = RegisterCollect(PartialCollectionType.NONE).Rows.Add();
      _ticket["TYPE"] = (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET;
      _ticket["DENOMINATION"] = "";
      _ticket["COLLECTION_ID"] = 31L;
      _ticket["TICKET_NUMBER"] = 123456L;
      _ticket["TICKET_AMOUNT"] = 25m;
      // TICKET_COLLECTED holds 30, the collection that already took the ticket.
      _ticket["TICKET_COLLECTED"] = 30L;
      _ticket["TICKET_ID"] = 7001L;
      _ticket["COLLECTED_MODIFIED"] = 0;
      // Both collections now have a pending movement and a cashier session.
      Server.Register("ISNULL( CGM_STATUS, -1)", Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_ID", "MC_CASHIER_SESSION_ID", "MC_TERMINAL_ID", "CGM_STATUS", "NEW_STATUS" },
        new object[] { 31L, 900L, 42L, 5, (int)Bralavia.Enums.CAGE_MOVEMENT_STATUS.PENDING, -1 }, new object[] { 32L, 901L, 43L, 6, (int)Bralavia.Enums.CAGE_MOVEMENT_STATUS.PENDING, -1 }));
      // One deposit row per collection, matched by COLLECTION_ID.
      Server.Register("AS AMOUNT_TO_DEPOSIT", Table(new[] { "SESSION_ID", "TERMINAL_ID", "USER_TYPE", "COLLECTION_ID", "AMOUNT_TO_DEPOSIT", "COLLECTED_BILL_AMOUNT", "COLLECTED_TICKET_AMOUNT" },
        new object[] { 42L, 5, (short)Bralavia.Enums.GU_USER_TYPE.USER, 31L, 0m, 0m, 0m }, new object[] { 43L, 6, (short)Bralavia.Enums.GU_USER_TYPE.USER, 32L, 0m, 0m, 0m }));

      DataTable _ticket_errors;
      // Collection 32 comes first in the list; no affected-row count is registered for the
      // discarded ticket write, so collecting stops.
      Assert.False(Collect(_merged, _soft_counts, _machine_id_type, _merged_field, PartialCollectionType.NONE, out _ticket_errors, new List<long> { 32, 31 }));
      Stubs.SqlRequest _discarded = Sent("SOFT_COUNT_DISCARDED_TICKETS");
      Assert.Equal(7001L, _discarded["@pTicketId"]);
      // Recorded against its own collection, not the first of the list.
      Assert.Equal(31L, _discarded["@pMoneyCollectionId"]);
    }

    [Fact]
    public void RecountOfGamingTableReplacesItsMovementDetails()
    {
      // The delete and the insert each report one row.
      Server.RegisterRows("DELETE   CAGE_MOVEMENT_DETAILS", 1);
      Server.RegisterRows("INSERT INTO   CAGE_MOVEMENT_DETAILS", 1);
      // Movement 950 of collection 41 as the collection read and updated it.
      DataTable _movements = Table(new[] { "MC_COLLECTION_ID", "CGM_MOVEMENT_ID", "MC_CASHIER_SESSION_ID", "MC_TERMINAL_ID", "CGM_STATUS", "NEW_STATUS" },
        new object[] { 41L, 950L, 42L, 3, (int)CageStatus.Sent, (int)CageStatus.Sended });
      // The movement row is left without pending changes, as it is after the collection updated
      // it.
      _movements.AcceptChanges();
      // Three counted bills of 100 for collection 41.
      DataTable _details = Table(new[] { "COLLECTION_ID", "DENOMINATION", "COLLECTED_BILLS_DENOMINATION_QUANTITY" }, new object[] { 41L, "100", 3 });

      using (DB_TRX _db_trx = new DB_TRX())
      {
        // Writes the details of the movement linked to the collection, in MXN.
        Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager.MoneyCollectionRepository
                      .InsertCageMovementDetails(_details, _movements, "MXN", _db_trx.SqlTransaction));
      }

      // Old details of movement 950 are deleted before the new ones are inserted.
      Assert.Equal(950L, Sent("DELETE   CAGE_MOVEMENT_DETAILS")["@pCageMovementId"]);
      Assert.Equal(950L, Sent("INSERT INTO   CAGE_MOVEMENT_DETAILS")["@pMovementId"]);
    }

    [Fact]
    public void ComparesMergedCollectionWithItsDetail()
    {
      Bralavia.Business.Cage.Domain.Entities.ImportedSoftCounts _soft_counts;
      List<long> _central;
      ImportId _machine_id_type;
      string _merged_field;
      DataTable _merged = Merge(out _soft_counts, out _central, out _machine_id_type, out _merged_field);
      // Links file entry 77 to collection 31, as a collection would.
      _soft_counts.m_soft_count["77"].m_target_collection_id = 31;

      // No detail can be read: the status is not reported.
      Dictionary<long, CageStatus> _status;
      // Without the expected details query, the comparison fails.
      Assert.False(Control.SoftCountInteractor.GetCollectedSoftCountWithStatus(new List<long> { 31 }, _machine_id_type, _merged_field, ref _merged, _soft_counts,
                                                                               SoftCountDefinitions.COLLECTION_MODE.TOTAL, SoftCountStatus.Pending, false, out _status));
      RegisterExpectedBills();
      Assert.True(Control.SoftCountInteractor.GetCollectedSoftCountWithStatus(new List<long> { 31 }, _machine_id_type, _merged_field, ref _merged, _soft_counts,
                                                                              SoftCountDefinitions.COLLECTION_MODE.TOTAL, SoftCountStatus.Pending, false, out _status));
      // 300 collected equals 300 expected, so the status is Sended.
      Assert.Equal(CageStatus.Sended, _status[31]);

      DataTable _detail = null;
      // Stacker 77 of collection 31, the first import.
      Bralavia.Business.Cage.Domain.Entities.SOFT_COUNT_DATA_DETAIL _entry = new Bralavia.Business.Cage.Domain.Entities.SOFT_COUNT_DATA_DETAIL { CollectionId = 31, StackerId = 77, ImportIndex = 0 };
      Assert.True(Control.SoftCountInteractor.GetSoftCountCollectionsDetail(_entry, false, _machine_id_type, _soft_counts, ref _detail, SoftCountStatus.Pending,
                                                                            SoftCountDefinitions.COLLECTION_MODE.TOTAL, false));
      DataRow _bills = _detail.Select("DENOMINATION_NUMERIC = 100").Single();
      Assert.Equal(3, Convert.ToInt32(_bills["EXPECTED_BILLS_DENOMINATION_QUANTITY"]));
      // The expected quantity comes from the query and the collected quantity from the file.
      Assert.Equal(3, Convert.ToInt32(_bills["COLLECTED_BILLS_DENOMINATION_QUANTITY"]));

      DataTable _details, _stock;
      // Cage session 12 leads to vault 4 for the stock rows.
      Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.SoftCountInteractor)Control.SoftCountInteractor).GetAllCollectionDetails(new List<long> { 31 }, _machine_id_type,
        _soft_counts, ref _merged, out _details, out _stock, SoftCountStatus.Pending, SoftCountDefinitions.COLLECTION_MODE.TOTAL, false, 12));
      // Three bills of 100 go to stock.
      Assert.Equal(3m, _stock.Select("DENOMINATION = 100").Single()["QUANTITY"]);
      Assert.Equal(4, _stock.Rows[0]["VAULT_ID"]);

      // A collected total that differs from the expected one closes the movement with differences.
      _merged.Select("COLLECTION_ID = 31").Single()["COLLECTED_BILLS"] = 200m;
      Assert.True(Control.SoftCountInteractor.GetCollectedSoftCountWithStatus(new List<long> { 31 }, _machine_id_type, _merged_field, ref _merged, _soft_counts,
                                                                              SoftCountDefinitions.COLLECTION_MODE.TOTAL, SoftCountStatus.Pending, false, out _status));
      // 200 against the expected 300 closes the movement with differences.
      Assert.Equal(CageStatus.SendedClosedDifferences, _status[31]);
    }
  }
}
