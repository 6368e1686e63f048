using System;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Database;
using Bralavia.Enums;
using WELVOLIA.Common;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Cashier movements and sessions, currencies, terminals, users, venues.</summary>
  public class CashierCurrencyTerminalTests : CageTest
  {
    [Fact]
    public void ReadsCashierMovement()
    {
      // CM_AUX_AMOUNT and CM_ACCOUNT_ID are null here, to show how nullable columns map.
      Server.Register("FROM   DBO.CASHIER_MOVEMENTS", Table(
        new[] { "CM_MOVEMENT_ID", "CM_SESSION_ID", "CM_TYPE", "CM_ADD_AMOUNT", "CM_AUX_AMOUNT", "CM_CURRENCY_ISO_CODE", "CM_ACCOUNT_ID" },
        new object[] { 501L, 42L, 6, 250.75m, null, "EUR", null }));

      CashierMovement _movement;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.CashierMovementInteractor.Get(501, _db_trx.SqlTransaction, out _movement));
      }

      Assert.Equal(42, _movement.SessionId);
      Assert.Equal(6, _movement.Type);
      Assert.Equal((Currency)250.75m, _movement.AddAmount);
      // A null column becomes a null property, not zero.
      Assert.Null(_movement.AuxAmount);
      Assert.Null(_movement.AccountId);
      Assert.Equal("EUR", _movement.CurrencyIsoCode);
      Assert.Equal(501L, Sent("CASHIER_MOVEMENTS")["@pCashierMovementId"]);
    }

    [Fact]
    public void ReadsPartialInfoOfCashierMovementsOfCageMovement()
    {
      Server.Register("CAGE_CASHIER_MOVEMENT_RELATION", Table(new[] { "CM_CURRENCY_ISO_CODE", "CM_CURRENCY_DENOMINATION", "CM_ADD_AMOUNT", "TYPE" },
        new object[] { "MXN", 100m, 500m, 0 }, new object[] { "MXN", 50m, 150m, 0 }));

      DataTable _table;
      Assert.True(Control.CashierMovementInteractor.GetPartialInfoCashierMovementByCageMovementId(77, "MXN", out _table));

      Assert.Equal(2, _table.Rows.Count);
      Assert.Equal(150m, _table.Rows[1]["CM_ADD_AMOUNT"]);
      // Only MXN and 77 come from the caller; @pIsoCode X01 and the ChipsRedimible type value are
      // supplied by the library itself.
      SqlRequest_Has(Sent("CAGE_CASHIER_MOVEMENT_RELATION"), "@pCageMovementId", 77L, "@pDefaultIsoCode", "MXN", "@pIsoCode", "X01", "@pCurrencyTypeChipsRedimible", (int)CageCurrencyType.ChipsRedimible);
    }

    [Fact]
    public void ReadsCashierSessionAndGivesEmptySessionWhenNoneFound()
    {
      // The session row answers only for id 42.
      Server.Register("FROM   CASHIER_SESSIONS", Table(new[] { "CS_SESSION_ID", "CS_NAME", "CS_STATUS", "CS_BALANCE", "CS_CLOSING_DATE", "CS_COLLECTED_AMOUNT", "CS_VENUE_ID" },
        new object[] { 42L, "Main", 1, 80.5m, new DateTime(2026, 12, 2), 12m, 3 })).When("@pCashierSessionId", 42L);

      CashierSession _session, _missing;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.CashierSessionInteractor.GetCashierSession(42, _db_trx.SqlTransaction, out _session));
        // Session 43 matches no row, yet the call still returns true.
        Assert.True(Control.CashierSessionInteractor.GetCashierSession(43, _db_trx.SqlTransaction, out _missing));
      }

      // ToString joins the session id and the name with " - ".
      Assert.Equal("42 - Main", _session.ToString());
      Assert.Equal((Currency)80.5m, _session.Balance);
      Assert.Equal(new DateTime(2026, 12, 2), _session.ClosingDate);
      Assert.Equal((Currency)12m, _session.CollectedAmount);
      // No sales limit column is returned, so SalesLimit stays null.
      Assert.Null(_session.SalesLimit);
      Assert.Equal(3, _session.Venue_id);
      // A session that was not found comes back as an empty object with id 0, not as null.
      Assert.Equal(0, _missing.SessionId);
    }

    [Fact]
    public void FindsCashierSessionOfMoneyCollectionAndFailsWhenNoneFound()
    {
      Server.Register("FROM   MONEY_COLLECTIONS", Table(new[] { "MC_CASHIER_SESSION_ID" }, new object[] { 42L })).When("@pMoneyCollectionId", 9L);

      long _session_id, _none;
      Assert.True(Control.CashierSessionInteractor.GetCashierSessionId(9, out _session_id));
      // Unlike the session read, a missing money collection makes this lookup return false.
      Assert.False(Control.CashierSessionInteractor.GetCashierSessionId(10, out _none));

      Assert.Equal(42, _session_id);
      // The out value is 0 when no session is found.
      Assert.Equal(0, _none);
    }

    [Fact]
    public void ReadsCurrencyDescription()
    {
      Server.Register("FROM   CURRENCY_EXCHANGE", Table(new[] { "CE_DESCRIPTION" }, new object[] { "Euro" }));

      Domain.Entities.CurrencyExchange _currency;
      // The enum value 0 is cast explicitly and sent to the query as an int.
      Assert.True(Control.CurrencyExchangeInteractor.GetCurrencyDescription("EUR", (CurrencyExchangeType)0, out _currency));

      Assert.Equal("Euro", _currency.Description);
      SqlRequest_Has(Sent("FROM   CURRENCY_EXCHANGE"), "@pIsoCode", "EUR", "@pType", (int)(CurrencyExchangeType)0);
    }

    [Fact]
    public void ReadsCurrenciesUnionChips()
    {
      // The whole currencies-plus-chips query is matched by its UNION keyword.
      Server.Register("UNION", Table(new[] { "ISO_CODE", "DENOMINATION", "TYPE", "CHIP_ID" },
        new object[] { "MXN", 500m, 0, null }, new object[] { "MXN", 100m, 1001, 7L }));

      DataTable _table;
      Assert.True(Control.CurrencyInteractor.GetCurrencyDataCurrenciesUnionChips("MXN", ShowDenominationsMode.AllDenominations, CageOperationType.ToCashier, out _table, true, "MXN"));

      Assert.Equal(2, _table.Rows.Count);
      Assert.Equal(7L, _table.Rows[1]["CHIP_ID"]);
      Stubs.SqlRequest _request = Sent("UNION");
      Assert.Contains("FROM   CAGE_CURRENCIES", _request.Text);
      Assert.Contains("FROM   CHIPS_SETS", _request.Text);
      // The ticket, coins and credit line codes are sent as the fixed numbers the library binds.
      SqlRequest_Has(_request, "@pDefaultIsoCode", "MXN", "@pIsoCode", "MXN", "@pCageTicketCode", -200, "@pCageCoinsCode", -100, "@pCageCreditLines", -7);
    }

    [Fact]
    public void CurrenciesQueryFiltersByModeOperationAndIsoCode()
    {
      DataTable _table;
      // No tables are registered, so only the SQL text of these calls is inspected, not their
      // results.
      Control.CurrencyInteractor.GetCurrencyDataCurrenciesUnionChips("MXN", ShowDenominationsMode.AllDenominations, CageOperationType.ToCashier, out _table, false);
      Control.CurrencyInteractor.GetCurrencyDataCurrenciesUnionChips("MXN", ShowDenominationsMode.OnlyAllowedDenominations, CageOperationType.FromTerminal_ToGamingTables, out _table, true, "USD");

      // Indices 1, 4, 7 and 10 assume that each call sends three requests, with the currency query
      // second.
      string _all = Server.Requests[1].Text;
      string _gaming_tables = Server.Requests[4].Text;

      // No ISO code: no ISO filter; outside TITO mode the ticket row is left out; one chip per type.
      Assert.DoesNotContain("CGC_ISO_CODE = @pIsoCode", _all);
      Assert.Contains("CGC_DENOMINATION <> @pCageTicketCode", _all);
      Assert.Contains("CGC_DENOMINATION = @pCageCoinsCode", _all);
      Assert.Contains("MIN(B.CH_CHIP_ID)", _all);
      // Terminal to gaming tables: bank codes left out, every chip row listed.
      Assert.Contains("CGC_ISO_CODE = @pIsoCode", _gaming_tables);
      Assert.Contains("CHS_ISO_CODE = @pIsoCode", _gaming_tables);
      // This call, in OnlyAllowedDenominations mode, excludes the bank card code.
      Assert.Contains("CGC_DENOMINATION <> @pCageBankCardCode", _gaming_tables);
      Assert.DoesNotContain("CGC_DENOMINATION <> @pCageTicketCode", _gaming_tables);
      // Even in OnlyAllowedDenominations mode, the gaming table query has no CHS_ALLOWED = 1
      // filter.
      Assert.DoesNotContain("CHS_ALLOWED = 1", _gaming_tables);

      // The ticket row of a session and the negative rows of a cashier stay under the
      // visibility, ISO code and ticket filters.
      Control.CurrencyInteractor.GetCurrencyDataCurrenciesUnionChips("MXN", ShowDenominationsMode.AllDenominations, CageOperationType.FromTerminal_ToCashier_Session, out _table, true, "USD");
      Control.CurrencyInteractor.GetCurrencyDataCurrenciesUnionChips("MXN", ShowDenominationsMode.AllDenominations, CageOperationType.FromCashier_ToCashier, out _table, false, "USD");
      // Flat collapses white space, so the check does not depend on how the SQL is broken across
      // lines.
      Assert.Contains("AND ( CGC_DENOMINATION IN (@pCageCoinsCode, @pCageBankCardCode, @pCageCheckCode, @pCageCard2GoCode) "
                      + "OR CGC_DENOMINATION = @pCageTicketCode AND CGC_ISO_CODE = @pDefaultIsoCode )", Flat(Server.Requests[7].Text));
      Assert.Contains("OR (CGC_ISO_CODE = @pDefaultIsoCode AND CGC_DENOMINATION < 0 AND CGC_CAGE_VISIBLE = 1 AND CGC_ISO_CODE = @pIsoCode "
                      + "AND CGC_DENOMINATION <> @pCageTicketCode AND CGC_DENOMINATION <> @pCageCreditLines )", Flat(Server.Requests[10].Text));
    }

    [Fact]
    public void ReadsDefaultCurrenciesStruct()
    {
      Server.Register("fn_cage_structure_currencies", Table(new[] { "ISO_CODE", "DENOMINATION" }, new object[] { "MXN", 20m }));

      DataTable _table;
      Assert.True(Control.CurrencyInteractor.GetDefaultCurrenciesStruct(2, out _table));

      Assert.Equal("MXN", _table.Rows[0]["ISO_CODE"]);
      // The collection type 2 is passed to the structure function as an int parameter.
      Assert.Equal(2, Sent("fn_cage_structure_currencies")["@pCollectionType"]);
    }

    [Fact]
    public void ReadsTerminalTypeByCashierIdAndByFloorId()
    {
      // TE_TERMINAL_TYPE is returned as a short, and the interactor maps it to TerminalTypes.
      Server.Register("FROM   CASHIER_TERMINALS", Table(new[] { "TE_TERMINAL_TYPE" }, new object[] { (short)2 })).When("@pCashierId", 5L);
      Server.Register("FROM   TERMINALS", Table(new[] { "TE_TERMINAL_TYPE" }, new object[] { (short)1 })).When("@pFloorId", 1234L);

      TerminalTypes _by_cashier, _by_floor, _unknown;
      Assert.True(Control.TerminalInteractor.GetTerminalTypeByCashierId(5, out _by_cashier));
      Assert.True(Control.TerminalInteractor.GetTerminalTypeByFloorId(1234, out _by_floor));
      // Cashier 6 has no row, so the call fails.
      Assert.False(Control.TerminalInteractor.GetTerminalTypeByCashierId(6, out _unknown));

      Assert.Equal((TerminalTypes)2, _by_cashier);
      Assert.Equal((TerminalTypes)1, _by_floor);
      // When the lookup fails, the out value is TerminalTypes.UNKNOWN.
      Assert.Equal(TerminalTypes.UNKNOWN, _unknown);
    }

    [Fact]
    public void ReadsUserAndVenueOfSession()
    {
      Server.Register("FROM   GUI_USERS", Table(new[] { "GU_USER_ID", "GU_USERNAME", "GU_FULL_NAME" }, new object[] { 7, "jdoe", "John Doe" }));
      // The venue is looked up by cashier session, not by venue id.
      Server.Register("FROM         VENUES", Table(new[] { "VE_VENUE_ID", "VE_SHORTNAME", "VE_EXTERNAL_VENUE_ID" }, new object[] { 2, "North", "EXT-2" }));

      User _user;
      Venue _venue;
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.UserInteractor.GetUser(7, _db_trx.SqlTransaction, out _user));
        Assert.True(Control.VenueInteractor.GetCageVenue(42, _db_trx.SqlTransaction, out _venue));
      }

      Assert.Equal("John Doe", _user.FullName);
      Assert.Equal(2, _venue.Id);
      Assert.Equal("EXT-2", _venue.ExternalId);
      Assert.Equal(7L, Sent("FROM   GUI_USERS")["@pUserId"]);
      // The venue query is bound to the cashier session id 42 as a long.
      Assert.Equal(42L, Sent("FROM         VENUES")["@pCashierSessionId"]);
    }

    [Fact]
    public void ReadFailsWithoutTransaction()
    {
      User _user;
      Assert.False(Control.UserInteractor.GetUser(7, null, out _user));
      Assert.Empty(Server.Requests);
    }

    private static void SqlRequest_Has(Stubs.SqlRequest Request, params object[] NamesAndValues)
    {
      // The arguments alternate name and value, so the loop steps by two and casts each even entry
      // to a parameter name.
      for (int _i = 0; _i < NamesAndValues.Length; _i += 2)
      {
        Assert.Equal(NamesAndValues[_i + 1], Request[(string)NamesAndValues[_i]]);
      }
    }
  }
}
