/*
 * Tests that collecting a terminal's pending money collection reads the collection with its ticket
 * and bill rows, then writes the detail, ticket, status, meter, cashier session and cage concept
 * rows and commits once. RegisterStacker must run first in every test that expects a read to
 * succeed. It sets the general parameters and cashier information, and it registers the rows and
 * affected-row counts each query gets, with the stacker status as its only variable. The tests
 * drive the cage movement interactor, or its currency data and stock repository directly, and then
 * check the parameters of the commands that were sent.
 */
using System;
using System.Data;
using System.Linq;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Database;
using Bralavia.Enums;
using WELVOLIA.Common;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Collecting a terminal's pending stacker.</summary>
  public class PendingCollectionTests : CageTest
  {
    /// <summary>
    /// The terminal and collection that every registered row describes; where a row column holds
    /// the terminal id, it is cast to int.
    /// </summary>
    private const long TERMINAL_ID = 5;
    private const long COLLECTION_ID = 31;

    /// <summary>The rows a terminal collection with one ticket and one bill denomination reads.</summary>
    private void RegisterStacker(int Status)
    {
      // TITO mode is on and the national currency is MXN; the meter ISO code and the currency
      // filter test rely on that code.
      GeneralParam("TITO", "TITOMode", "1");
      GeneralParam("RegionalOptions", "CurrencyISOCode", "MXN");
      // Cashier session 42 matches MC_CASHIER_SESSION_ID in the collection row below, and it is
      // the session the tests expect the cashier session update to close.
      CommonCashierInformation.SetCashierInformation(42, 7, "jdoe", 3, Environment.MachineName);

      // The status read back for the collection; with 0 the collection goes ahead, and with 1 it
      // stays pending unless collecting is forced.
      Server.Register("MC_STATUS AS MC_STATUS", Table(new[] { "MC_STATUS" }, new object[] { Status }));
      // Cage movement 900 linked to the collection.
      Server.Register("IF @pMoneyCollection IS NOT NULL", Table(new[] { "CGM_MOVEMENT_ID" }, new object[] { 900L }));
      // One expected ticket of 25 and three expected bills totalling 300, no coins, a stacker and
      // cashier session 42.
      Server.Register("MC_EXPECTED_TICKET_COUNT", Table(
        new[] { "MC_TERMINAL_ID", "TE_NAME", "MC_DATETIME", "MC_EXTRACTION_DATETIME", "MC_EXPECTED_TICKET_COUNT", "MC_EXPECTED_TICKET_AMOUNT",
                "MC_EXPECTED_BILL_COUNT", "MC_EXPECTED_BILL_AMOUNT", "MC_COLLECTION_ID", "MC_STATUS", "MC_STACKER_ID", "MC_EXPECTED_COIN_AMOUNT",
                "TE_COIN_COLLECTION", "CT_CASHIER_ID", "MC_CASHIER_SESSION_ID", "TE_ISO_CODE", "TE_FLOOR_ID", "MC_COLLECTED_COIN_AMOUNT" },
        new object[] { (int)TERMINAL_ID, "EGM-5", new DateTime(2026, 12, 1), new DateTime(2026, 12, 2), 1, 25m, 3, 300m, COLLECTION_ID, Status, 77L, 0m,
                       false, 0, 42L, "MXN", "F-5", 0m }));
      // The first row, TYPE 0, is ticket 7001 for 25; the second, TYPE 2, is three bills of 100;
      // together they become the two money collection details.
      Server.Register("INTO   #TMP", Table(
        new[] { "TYPE", "TI_VALIDATION_NUMBER", "TI_AMOUNT", "CTM_DENOMINATION", "CTM_QUANTITY", "TI_MONEY_COLLECTION_ID", "TI_VALIDATION_TYPE", "ID",
                "TI_COLLECTED_MONEY_COLLECTION", "TI_TICKET_TYPE", "TICKET_STATUS", "TI_CAGE_MOVEMENT_ID", "TI_AMT0", "TI_CUR0" },
        new object[] { 0, 123456789L, 25m, null, null, COLLECTION_ID, 0, 7001L, null, 0, 0, null, 25m, "MXN" },
        new object[] { 2, null, null, 100m, 3, null, null, null, null, null, null, null, null, null }));
      // Currency rows for the cage: denomination 100, plus a row with a negative denomination,
      // which is the kind of row the filter test examines.
      Server.Register("Select   CGC_ISO_CODE As ISO_CODE", Table(
        new[] { "ISO_CODE", "DENOMINATION", "TYPE", "COLOR", "CHIP_SET_NAME", "NAME", "DRAWING", "CHIP_ID", "CHIP_SET_ID", "N" },
        new object[] { "MXN", 100m, 0, 0, "", "", "", 0L, 0L, 0 },
        new object[] { "MXN", -200m, 99, 0, "", "", "", 0L, 0L, 0 }));
      // Cage session 12 is the open one.
      Server.Register("CGS_CLOSE_DATETIME IS NULL AND", Table(new[] { "CGS_CAGE_SESSION_ID" }, new object[] { 12L }));
      // Each write reports one affected row, so none of them fails the collection.
      Server.RegisterRows("UPDATE    CAGE_MOVEMENTS", 1);
      Server.RegisterRows("INSERT INTO   MONEY_COLLECTION_DETAILS", 1);
      Server.RegisterRows("SET   TI_COLLECTED_MONEY_COLLECTION = @CollectedMoneyCollection", 1);
      // Returns the collection, terminal and session the status change touched.
      Server.Register("DECLARE @_output_table", Table(new[] { "COLLECTION_ID", "TERMINAL_ID", "CASHIER_SESSION_ID" }, new object[] { COLLECTION_ID, (int)TERMINAL_ID, 42L }));
      Server.Register("FROM CASHIER_TERMINALS WHERE CT_NAME", Table(new[] { "CT_CASHIER_ID" }, new object[] { 3 }));
      Server.RegisterRows("INSERT INTO CASHIER_MOVEMENTS", 1);
      Server.RegisterRows("UPDATE CASHIER_SESSIONS SET CS_STATUS", 1);
      // The meter answers with 25, the ticket amount.
      Server.Register("CageUpdateMeter", Table(new[] { "METER", "SESSION_METER" }, new object[] { 25m, 25m }));
      Server.RegisterRows("INSERT INTO CAGE_CONCEPT_MOVEMENT_DETAIL", 1);
    }

    /// <summary>
    /// With status 0 the collection is read, collected, detailed and committed within a single
    /// call.
    /// </summary>
    [Fact]
    public void CollectsOpenStackerOfTerminal()
    {
      RegisterStacker(0);

      CageControlDto _cage_control;
      bool _read, _collected;
      // Arguments are the terminal, no forced collection, and the collection to look up.
      Assert.True(Control.CageMovementInteractor.GetPendingCollectionByTerminalId(TERMINAL_ID, false, COLLECTION_ID, out _cage_control, out _read, out _collected));

      Assert.True(_read);
      Assert.True(_collected);
      Assert.True(_cage_control.NewMoneyCollection.already_collected);
      Assert.Equal(25m, _cage_control.NewMoneyCollection.real_ticket_sum);
      Assert.Equal(TITO_MONEY_COLLECTION_STATUS.COLLECTED, _cage_control.NewMoneyCollection.status);
      // One detail from the ticket row and one from the bill row.
      Assert.Equal(2, _cage_control.MoneyCollectionDetails.Count);

      // The bill row's denomination and quantity become the face value and the collected count,
      // three bills of 100.
      Stubs.SqlRequest _bill = Sent("INSERT INTO   MONEY_COLLECTION_DETAILS");
      Assert.Equal(100m, _bill["@pFaceValue"]);
      Assert.Equal(3m, _bill["@pNumCollected"]);
      // Ticket 7001 is linked to the collection that collected it.
      Assert.Equal(7001L, Sent("SET   TI_COLLECTED_MONEY_COLLECTION = @CollectedMoneyCollection")["@pTicketId"]);
      // Closed under the status the soft count looks for.
      Assert.Equal((int)TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED, Sent("DECLARE @_output_table")["@pNewStatus"]);
      // The meter goes out by 25, the collected ticket amount, in the national currency.
      Stubs.SqlRequest _meter = Sent("CageUpdateMeter");
      Assert.Equal(25m, _meter["@pValueOut"]);
      Assert.Equal("MXN", _meter["@pIsoCode"]);
      Assert.Equal(42L, Sent("UPDATE CASHIER_SESSIONS SET CS_STATUS")["@pSessionId"]);
      Assert.Equal(25m, Sent("INSERT INTO CAGE_CONCEPT_MOVEMENT_DETAIL")["@pAmount"]);
      // All the writes share one transaction, committed once.
      Assert.Single(Server.Requests, _r => _r.Text == "COMMIT TRANSACTION");
    }

    /// <summary>
    /// Counted bills of a terminal collection are written to cage stock as a quantity to subtract.
    /// </summary>
    [Fact]
    public void ConsolidatesCountedDenominationIntoCageStock()
    {
      RegisterStacker(0);
      Server.RegisterRows("UPDATE CAGE_STOCK", 1);
      // The concrete interactor exposes InitCurrencyData and DataAccessManager.
      CageMovementInteractor _interactor = (CageMovementInteractor)Control.CageMovementInteractor;

      using (DB_TRX _db_trx = new DB_TRX())
      {
        DataTable _currencies;
        // An empty ISO code with FromTerminal loads the currency rows registered above.
        Assert.True(_interactor.InitCurrencyData(_db_trx.SqlTransaction, string.Empty, CageOperationType.FromTerminal, out _currencies));
        // Three bills of 100 counted, with no cashier quantity.
        _currencies.Rows[0][(int)DataTableFields.Quantity] = 3;
        // Rows[0] is the denomination 100 row, and its total is 3 × 100.
        _currencies.Rows[0][(int)DataTableFields.Total] = 300m;
        // No cashier quantity is set, so only the counted 3 reaches the stock update.
        Assert.True(_interactor.DataAccessManager.CageMovementRepository.UpdateCageStock(_currencies, CageOperationType.FromTerminal, _db_trx.SqlTransaction, null));
      }

      Stubs.SqlRequest _stock = Sent("UPDATE CAGE_STOCK");
      Assert.Equal(100m, _stock["@pDenomination"]);
      // The counted 3 is sent negated for a terminal collection.
      Assert.Equal(-3m, _stock["@pQuantity"]);
    }

    /// <summary>
    /// Checks the SQL text InitCurrencyData builds for a cashier in a foreign currency.
    /// </summary>
    [Fact]
    public void ListsCashierCurrencyRowsUnderTheirFilters()
    {
      RegisterStacker(0);

      using (DB_TRX _db_trx = new DB_TRX())
      {
        DataTable _currencies;
        // USD with FromCashier selects the filtered query branch.
        Assert.True(((CageMovementInteractor)Control.CageMovementInteractor).InitCurrencyData(_db_trx.SqlTransaction, "USD", CageOperationType.FromCashier, out _currencies));
      }

      // The negative rows of the national currency stay under the visibility and ISO code filters.
      Assert.Contains("OR ( CGC_ISO_CODE = 'MXN' AND CGC_DENOMINATION < 0 AND CGC_CAGE_VISIBLE = 1 AND CGC_ISO_CODE = 'USD' AND",
                      Flat(Sent("Select   CGC_ISO_CODE As ISO_CODE").Text));
    }

    /// <summary>
    /// A stacker with status 1 is read but not collected until the caller forces it.
    /// </summary>
    [Fact]
    public void LeavesStackerPendingToCollectUnlessAsked()
    {
      RegisterStacker(1);

      CageControlDto _cage_control;
      bool _read, _collected;
      // The false argument leaves the collection pending.
      Assert.True(Control.CageMovementInteractor.GetPendingCollectionByTerminalId(TERMINAL_ID, false, COLLECTION_ID, out _cage_control, out _read, out _collected));

      Assert.True(_read);
      Assert.False(_collected);
      // The expected bill amount of 300 is reported as the theoretical bill sum.
      Assert.Equal(300m, _cage_control.NewMoneyCollection.theoretical_bills_sum);
      // No cage movement was updated, so nothing was collected.
      Assert.Empty(Server.RequestsWith("UPDATE    CAGE_MOVEMENTS"));

      // The same call with true collects the stacker.
      Assert.True(Control.CageMovementInteractor.GetPendingCollectionByTerminalId(TERMINAL_ID, true, COLLECTION_ID, out _cage_control, out _read, out _collected));
      Assert.True(_collected);
    }

    /// <summary>
    /// Nothing is registered here, so the status query returns no row.
    /// </summary>
    [Fact]
    public void FailsWhenCollectionHasNoStatus()
    {
      CageControlDto _cage_control;
      bool _read, _collected;
      Assert.False(Control.CageMovementInteractor.GetPendingCollectionByTerminalId(TERMINAL_ID, true, COLLECTION_ID, out _cage_control, out _read, out _collected));
      // The out flag also shows that nothing was read.
      Assert.False(_read);
    }
  }
}
