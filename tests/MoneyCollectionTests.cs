/*
 * Tests reading and updating money collections through the interactors against a stub SQL server.
 * Each test registers canned result tables keyed by a fragment of the expected query text, then
 * checks both the mapped objects and the parameters the interactor sent. RegisterMoneyCollection
 * supplies one collection header row and its detail rows, which the read, details and information
 * tests share. Later tests cover pending-collection lookups, the all-collection-data stored
 * procedure, the lookup by cashier movement, reads over a list of ids, and updates taken from a
 * changed DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Database;
using WELVOLIA.Common;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Money collections.</summary>
  public class MoneyCollectionTests : CageTest
  {
    /// <summary>The row GetSqlGetMoneyCollection returns, by position.</summary>
    private void RegisterMoneyCollection()
    {
      // The header row: collection 31 on terminal 5 and floor F-5, stacker 77 and cashier session
      // 42, with real bills of 290 against theoretical 300, and meters 100 and 200.
      Server.Register("AS THEO_TICKET_SUM", Table(
        new[] { "GU_USERNAME", "TE_NAME", "THEO_TICKET_SUM", "THEO_BILLS_SUM", "REAL_BILLS_SUM", "REAL_BILLS_COUNT", "REAL_TICKET_SUM", "REAL_TICKET_COUNT",
                "MC_COLLECTION_ID", "MC_DATETIME", "MC_TERMINAL_ID", "MC_USER_ID", "MC_NOTES", "MC_STACKER_ID", "MC_INSERTED_USER_ID", "MC_COLLECTION_DATETIME",
                "MC_EXTRACTION_DATETIME", "MC_STATUS", "MC_CASHIER_SESSION_ID", "MC_EXPECTED_COIN_AMOUNT", "TE_COIN_COLLECTION", "MC_NOTE_COUNTER_EVENTS",
                "TE_ISO_CODE", "TE_FLOOR_ID", "GU_FULL_NAME", "MC_INITIAL_METERS", "MC_FINAL_METERS", "MC_METER_READING_STATUS" },
        new object[] { "jdoe", "EGM-5", 25m, 300m, 290m, 3, 25m, 1, 31L, new DateTime(2026, 12, 1), 5, 7, "short by 10", 77L, 8, new DateTime(2026, 12, 3),
                       new DateTime(2026, 12, 2), 3, 42L, 0m, false, "", null, "F-5", "John Doe", "100", "200", (short)1 }));
      // The detail rows, in ORDER_NUM order: first a ticket with validation number, ticket id
      // 7001, cage movement 900 and expected terminal EGM-5, then a bill row of denomination 100
      // with 3 real and 3 theoretical.
      Server.Register("INTO   #TICKETS_TEMP", Table(
        new[] { "ORDER_NUM", "TI_MONEY_COLLECTION_ID", "TI_AMOUNT", "DENOMINATION", "REAL_AMOUNT", "THEO_AMOUNT", "REAL_THEO_DIFFERENCE", "TI_FORMATTED_TICKET_NUMBER",
                "TI_VALIDATION_NUMBER", "TI_COLLECTED_MONEY_COLLECTION", "TI_VALIDATION_TYPE", "TI_CAGE_MOVEMENT_ID", "TYPE", "TI_AMOUNT_ISSUE", "TI_CURRENCY_ISSUE",
                "TI_TICKET_ID", "TI_TERMINAL_EXPECTED" },
        new object[] { 0, 31L, 25m, null, null, null, null, "1234-5678", 12345678L, 31L, 0, 900L, 99, 25m, "MXN", 7001L, "EGM-5" },
        new object[] { 1, 31L, null, 100m, 3m, 3m, 0m, null, null, null, null, null, 0, null, null, null, "" }));
    }

    [Fact]
    public void ReadsMoneyCollectionWithItsDetails()
    {
      RegisterMoneyCollection();

      TYPE_NEW_COLLECTION _collection;
      long _session_id;
      string _iso_code;
      // Collection 31 is read for cage movement 900, and the session id and currency code come
      // back as out values.
      Assert.True(Control.MoneyCollectionInteractor.GetMoneyCollection(31, CageOperationType.FromTerminal, false, 900, out _collection, out _session_id, out _iso_code, -1));

      Assert.Equal(31, _collection.money_collection_id);
      Assert.Equal(7, _collection.user_id);
      Assert.Equal(8, _collection.user_insertion_id);
      Assert.Equal(290m, _collection.real_bills_sum);
      // already_collected comes back true for this canned collection.
      Assert.True(_collection.already_collected);
      Assert.Equal("F-5", _collection.floor_id);
      Assert.Equal(42, _session_id);
      // Both detail rows are mapped in order, the ticket first and the bill second.
      Assert.Equal(2, _collection.collection_details.Count);
      Assert.Equal(7001, _collection.collection_details[0].ticket_id);
      Assert.Equal(100m, _collection.collection_details[1].bill_denomination);
      // The collection id and movement id reach their queries as long parameters.
      Assert.Equal(31L, Sent("AS THEO_TICKET_SUM")["@pStackerCollectionId"]);
      Assert.Equal(900L, Sent("INTO   #TICKETS_TEMP")["@pCageMovementId"]);
    }

    [Fact]
    public void ReadsDetailsOfMoneyCollection()
    {
      RegisterMoneyCollection();
      GeneralParam("FloorDualCurrency", "Enabled", "1");
      GeneralParam("RegionalOptions", "CurrencyISOCode", "USD");

      List<TYPE_MONEY_COLLECTION_DETAILS> _details;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // The details are read inside an explicit transaction, passed on as its SqlTransaction,
        // for terminal currency MXN.
        Assert.True(Control.MoneyCollectionInteractor.GetMoneyCollectionDetails(31, CageOperationType.FromTerminal, false, 900, "MXN", _db_trx.SqlTransaction, out _details));
      }

      Assert.Equal(12345678L, _details[0].ticket_validation_number);
      Assert.Equal("EGM-5", _details[0].ticket_terminal_expected);
      Assert.Equal(3m, _details[1].bill_real_count);
      // A dual-currency floor reading from a terminal: the query's currency case gets both codes.
      Stubs.SqlRequest _request = Sent("INTO   #TICKETS_TEMP");
      Assert.Contains("@pTerminalISOCode = @pNationalCurrency", _request.Text);
      // The terminal code is the MXN argument passed in, while the national code USD comes from
      // RegionalOptions.
      Assert.Equal("MXN", _request["@pTerminalISOCode"]);
      Assert.Equal("USD", _request["@pNationalCurrency"]);
    }

    [Fact]
    public void ReadsInformationOfMoneyCollection()
    {
      RegisterMoneyCollection();
      // The information call needs all of these lookups: movement type, cashier movement 501 with
      // its amount, venue, cashier session 42, terminal collection type and user.
      Server.Register("SELECT	CM_TYPE AS Code", Table(new[] { "Code" }, new object[] { (long)Bralavia.Enums.CASHIER_MOVEMENT.BILL_COLLECTION_TERMINAL }));
      Server.Register("FROM   DBO.CASHIER_MOVEMENTS", Table(new[] { "CM_MOVEMENT_ID", "CM_USER_ID", "CM_ADD_AMOUNT" }, new object[] { 501L, 7, 315m }));
      Server.Register("FROM         VENUES", Table(new[] { "VE_VENUE_ID", "VE_SHORTNAME", "VE_EXTERNAL_VENUE_ID" }, new object[] { 2, "North", "EXT-2" }));
      Server.Register("FROM   CASHIER_SESSIONS", Table(new[] { "CS_SESSION_ID", "CS_NAME" }, new object[] { 42L, "Main" }));
      Server.Register("money_collections_add_sub_amount", Table(new[] { "te_terminal_id", "te_collection_type", "sct_data_type" }, new object[] { 5, 1, 1 }));
      Server.Register("FROM   GUI_USERS", Table(new[] { "GU_USER_ID", "GU_USERNAME", "GU_FULL_NAME" }, new object[] { 7, "jdoe", "John Doe" }));

      TYPE_NEW_COLLECTION _collection;
      long _session_id;
      string _iso_code;
      InfoDto _info;
      // Cashier movement 501 is passed where the plain read passed cage movement 900.
      Assert.True(Control.InfoInteractor.GetInfoMoneyCollection(31, CageOperationType.FromTerminal, false, 501, out _collection, out _session_id, out _iso_code, out _info));

      Assert.Equal("short by 10", _info.MoneyCollection.Notes);
      Assert.Equal("200", _info.MoneyCollection.FinalMeter);
      // A movement type of bill collection from terminal gives this cage movement name.
      Assert.Equal("Sub_withdrawMoney_from_terminal", _info.CageMovement.Name);
      // The cashier movement's amount of 315 comes back as a Currency value.
      Assert.Equal((Currency)315m, _info.CashierMovement.AddAmount);
      Assert.Equal("EGM-5", _info.Terminal.Name);
      Assert.Equal(1, (int)_info.Terminal.CollectionType);
      Assert.Equal("North", _info.Venue.Name);
      Assert.Equal("Main", _info.CashierSession.Name);
      Assert.Equal("John Doe", _info.User.FullName);
      // The venue is looked up through the collection's cashier session 42.
      Assert.Equal(42L, Sent("FROM         VENUES")["@pCashierSessionId"]);
    }

    [Fact]
    public void InformationFailsWhenCashierMovementIsMissing()
    {
      RegisterMoneyCollection();

      TYPE_NEW_COLLECTION _collection;
      long _session_id;
      string _iso_code;
      InfoDto _info;
      // Without the cashier movement lookups registered, the information call fails and leaves the
      // info object null.
      Assert.False(Control.InfoInteractor.GetInfoMoneyCollection(31, CageOperationType.FromTerminal, false, 501, out _collection, out _session_id, out _iso_code, out _info));
      Assert.Null(_info);
    }

    [Fact]
    public void FindsPendingMoneyCollectionOfStackerOrFloor()
    {
      // One canned result answers both filters, so each lookup finds collection 31.
      Server.Register("AND MC_STATUS = @pStatus", Table(new[] { "MC_COLLECTION_ID" }, new object[] { 31L }));

      long _by_stacker, _by_floor;
      // A stacker id alone filters by stacker, while stacker 0 with a floor id filters by floor.
      Assert.True(Control.MoneyCollectionInteractor.GetPendingMoneyCollectionId(77, null, out _by_stacker));
      Assert.True(Control.MoneyCollectionInteractor.GetPendingMoneyCollectionId(0, "F-5", out _by_floor));

      Assert.Equal(31, _by_stacker);
      // The first request filters by stacker and the second by floor, both restricted to status
      // PENDING_TO_COLLECT.
      List<Stubs.SqlRequest> _requests = Server.RequestsWith("AND MC_STATUS = @pStatus");
      Assert.Contains("MC_STACKER_ID = @pStackerId", _requests[0].Text);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT, _requests[0]["@pStatus"]);
      Assert.Contains("TE_FLOOR_ID = @pFloorId", _requests[1].Text);
      Assert.Equal("F-5", _requests[1]["@pFloorId"]);
    }

    [Fact]
    public void ReadsAllCollectionDataThroughStoredProcedure()
    {
      // The stored procedure returns two result sets: the collection, then two cashier movements.
      Server.Register("sp_cage_get_all_collection_data",
        Table(new[] { "MC_COLLECTION_ID" }, new object[] { 31L }),
        Table(new[] { "CM_MOVEMENT_ID", "CM_ADD_AMOUNT" }, new object[] { 501L, 315m }, new object[] { 502L, 10m }));

      DataSet _data;
      // Only the cashier movement id is given, so the cage movement id goes to the procedure as
      // -1.
      Assert.True(Control.MoneyCollectionInteractor.GetInfoDataByCageMovementIdOrCashierMovementId(out _data, cashierMovementId: 501));

      // Each result set becomes its own table, with both movement rows in the second.
      Assert.Equal(2, _data.Tables.Count);
      Assert.Equal(2, _data.Tables[1].Rows.Count);
      Stubs.SqlRequest _request = Sent("sp_cage_get_all_collection_data");
      Assert.True(_request.IsProcedure);
      Assert.Equal(-1L, _request["@pCageMovementId"]);
      Assert.Equal(501L, _request["@pCashierMovementId"]);
    }

    [Fact]
    public void FindsMoneyCollectionOfCashierMovement()
    {
      // The canned row answers only when @pCashierMovementId is 501.
      Server.Register("FROM  MONEY_COLLECTIONS_ADD_SUB_AMOUNT", Table(new[] { "MCASA_MONEY_COLLECTION_ID" }, new object[] { 31L })).When("@pCashierMovementId", 501L);

      long _collection_id, _none;
      Assert.True(Control.MoneyCollectionInteractor.GetMoneyCollectionIdFromCashierMovementId(out _collection_id, 501));
      // Movement 502 finds nothing, yet the lookup still succeeds, returning -1 as the id.
      Assert.True(Control.MoneyCollectionInteractor.GetMoneyCollectionIdFromCashierMovementId(out _none, 502));

      Assert.Equal(31, _collection_id);
      Assert.Equal(-1, _none);
    }

    [Fact]
    public void ReadsMoneyCollectionsAndMobileBankCollectionsOfList()
    {
      Server.Register("0 AS NEW_STATUS", Table(new[] { "MC_COLLECTION_ID", "MC_STATUS", "NEW_STATUS" }, new object[] { 31L, 0, 0 }, new object[] { 32L, 0, 0 }));
      Server.Register("AS AMOUNT_TO_DEPOSIT", Table(new[] { "SESSION_ID", "TERMINAL_ID", "USER_TYPE", "COLLECTION_ID", "AMOUNT_TO_DEPOSIT" }, new object[] { 42L, 5, (short)0, 31L, 0.0m }));

      DataTable _collections, _mobile_bank, _none;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // The ids are written straight into the query text as an IN list.
        Assert.True(Control.MoneyCollectionInteractor.GetMoneyCollections(new List<long> { 31, 32 }, out _collections, _db_trx.SqlTransaction));
        // For the same two ids the mobile bank read returns false while filling one row. An empty
        // list returns true with an empty table.
        Assert.False(Control.MoneyCollectionInteractor.GetMBMoneyCollections(new List<long> { 31, 32 }, out _mobile_bank, _db_trx.SqlTransaction));
        Assert.True(Control.MoneyCollectionInteractor.GetMBMoneyCollections(new List<long>(), out _none, _db_trx.SqlTransaction));
      }

      Assert.Equal(2, _collections.Rows.Count);
      Assert.Contains("IN ( 31,32 )", Sent("0 AS NEW_STATUS").Text);
      Assert.Single(_mobile_bank.Rows);
      Assert.Equal(0, _none.Rows.Count);
      // Only one AMOUNT_TO_DEPOSIT query is sent across both mobile bank calls, so the empty list
      // sends none.
      Assert.Single(Server.RequestsWith("AS AMOUNT_TO_DEPOSIT"));
    }

    [Fact]
    public void UpdatesMoneyCollectionsFromTable()
    {
      Server.RegisterRows("SET   MC_USER_ID = @pUserId", 1);
      DataTable _collections = Table(new[] { "MC_COLLECTION_ID", "MC_STATUS", "NEW_STATUS", "MC_COLLECTED_BILL_AMOUNT", "MC_COLLECTED_BILL_COUNT", "MC_PARTIAL_TYPE" },
        new object[] { 31L, 0, 0, 0m, 0, 0 }, new object[] { 32L, 0, 0, 0m, 0, 0 });
      // AcceptChanges marks both rows unchanged, so the edits to row 0 below become its pending
      // changes.
      _collections.AcceptChanges();
      _collections.Rows[0]["NEW_STATUS"] = (int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;
      _collections.Rows[0]["MC_COLLECTED_BILL_AMOUNT"] = 300m;

      using (DB_TRX _db_trx = new DB_TRX())
      {
        // With no partial types, row 0 is written with its new status, bill amount 300 and user 7.
        Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.MoneyCollectionInteractor)Control.MoneyCollectionInteractor).UpdateMoneyCollections(_collections, PartialCollectionType.NONE, PartialCollectionType.NONE, 0, 0, 7, _db_trx.SqlTransaction));
      }

      Stubs.SqlRequest _request = Sent("SET   MC_USER_ID = @pUserId");
      // The update for collection 31 carries row 0's edited values as parameters.
      Assert.Equal(31L, _request["@pCollectionId"]);
      Assert.Equal(300m, _request["@pBillAmount"]);
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED, _request["@pNewStatus"]);
      Assert.Equal(7, _request["@pUserId"]);

      // A complete partial collection keeping both halves of two files writes no empty UPDATE.
      _collections.Rows[1]["NEW_STATUS"] = (int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        // This call passes partial types PARTIAL_BOTH and BOTH, with 5 and 6 as the next two
        // arguments.
        Assert.True(((Bralavia.Business.Cage.UseCases.Interactors.MoneyCollectionInteractor)Control.MoneyCollectionInteractor).UpdateMoneyCollections(_collections, PartialCollectionType.PARTIAL_BOTH, PartialCollectionType.BOTH, 5, 6, 7, _db_trx.SqlTransaction));
      }
      // The second update's text, with its whitespace flattened, must not have SET followed
      // directly by WHERE.
      Assert.DoesNotContain("SET WHERE", Flat(Server.RequestsWith("SET   MC_USER_ID = @pUserId")[1].Text));
    }
  }
}
