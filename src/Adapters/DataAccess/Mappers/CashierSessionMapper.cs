/*
 * Maps a cashier session row to its entity and, separately, reads just the MC_CASHIER_SESSION_ID
 * value from a row. Both methods work on the reader's current row without advancing it and return
 * false on failure. Only the session mapping logs the exception.
 */
using System;
using System.Data;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CashierSessionMapper : BaseMapper, Interfaces.ICashierSessionMapper
    {
        public bool MapperGetSqlCageSession(IDataReader reader, out CashierSession cashierSession)
        {
            // Remains null on failure, since the initializer assigns only after every property is
            // read.
            cashierSession = null;
            try
            {
                // ClosingDate and GamingDay stay null when the row has no value, while OpeningDate
                // falls back to DateTime.MinValue and the boolean flags fall back to false. The
                // five limit and total amounts use the read-twice pattern: a NULL stays null, and
                // any other value is converted from decimal to Currency.
                cashierSession = new CashierSession
                {
                    SessionId = GetValue<Int64>(reader, "CS_SESSION_ID", -1),
                    Name = GetValue<String>(reader, "CS_NAME", -1),
                    CashierId = GetValue<int>(reader, "CS_CASHIER_ID", -1),
                    UserId = GetValue<int>(reader, "CS_USER_ID", -1),
                    OpeningDate = GetValue<DateTime>(reader, "CS_OPENING_DATE", -1),
                    ClosingDate = GetValue<DateTime?>(reader, "CS_CLOSING_DATE", -1),
                    Status = GetValue<int>(reader, "CS_STATUS", -1),
                    Balance = (Currency)GetValue<decimal>(reader, "CS_BALANCE", -1),
                    OtherBalance1 = (Currency)GetValue<decimal>(reader, "CS_OTHER_BALANCE_1", -1),
                    OtherBalance2 = (Currency)GetValue<decimal>(reader, "CS_OTHER_BALANCE_2", -1),
                    TaxAPct = GetValue<decimal?>(reader, "CS_TAX_A_PCT", -1),
                    TaxBPct = GetValue<decimal?>(reader, "CS_TAX_B_PCT", -1),
                    CollectedAmount = (GetValue<decimal?>(reader, "CS_COLLECTED_AMOUNT", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CS_COLLECTED_AMOUNT", -1)),
                    SalesLimit = (GetValue<decimal?>(reader, "CS_SALES_LIMIT", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CS_SALES_LIMIT", -1)),
                    TotalSold = (GetValue<decimal?>(reader, "CS_TOTAL_SOLD", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CS_TOTAL_SOLD", -1)),
                    MbSalesLimit = (GetValue<decimal?>(reader, "CS_MB_SALES_LIMIT", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CS_MB_SALES_LIMIT", -1)),
                    MbTotalSold = (GetValue<decimal?>(reader, "CS_MB_TOTAL_SOLD", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CS_MB_TOTAL_SOLD", -1)),
                    SessionByTerminal = GetValue<bool>(reader, "CS_SESSION_BY_TERMINAL", -1),
                    History = GetValue<bool>(reader, "CS_HISTORY", -1),
                    GamingDay = GetValue<DateTime?>(reader, "CS_GAMING_DAY", -1),
                    ShortOverHistory = GetValue<bool>(reader, "CS_SHORT_OVER_HISTORY", -1),
                    HasPinpadOperations = GetValue<int>(reader, "CS_HAS_PINPAD_OPERATIONS", -1),
                    Venue_id = GetValue<int>(reader, "CS_VENUE_ID", -1)
                };

                return true;
            }
            catch (Exception exception)
            {
                // Unlike the other catch blocks in these mappers, no type-and-method message
                // precedes the exception log here.
                Log.Exception(exception);
                return false;
            }
        }

        /// <summary>
        /// Returns true with 0 when the column is NULL or absent, because GetValue absorbs those
        /// cases instead of throwing.
        /// </summary>
        public bool MapperGetCashierSessionId(IDataReader reader, out Int64 CashierSessionId)
        {
            // Set before the try so the out parameter is assigned on every path.
            CashierSessionId = 0;
            try
            {
                CashierSessionId = GetValue<Int64>(reader, "MC_CASHIER_SESSION_ID", -1);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
