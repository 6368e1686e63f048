/*
 * Copies the reader's current row of CM_ columns into one cashier movement entity. Nullable
 * columns stay null, while NULLs in non-nullable targets become defaults such as 0. Failures are
 * logged with the class and method name and reported as false.
 */
using System;
using System.Data;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class CashierMovementMapper : BaseMapper, Interfaces.ICashierMovementMapper
    {
        public bool MapperGetCashierMovement(IDataReader reader, out CashierMovement cashierMovement)
        {
            // Stays null if building the entity throws, because the object initializer assigns
            // only after every property is set.
            cashierMovement = null;

            try
            {
                // Nullable Currency fields such as AuxAmount and CurrencyDenomination read their
                // column twice: first as decimal? to detect NULL, then as decimal to convert. For
                // example, a NULL CM_AUX_AMOUNT gives null, and 12.50 gives (Currency)12.50m.
                // InitialBalance, by contrast, turns NULL into a Currency built from 0, and
                // CageCurrencyType turns NULL into 0.
                cashierMovement = new CashierMovement()
                {
                    MovementId = GetValue<Int64>(reader, "CM_MOVEMENT_ID", -1),
                    SessionId = GetValue<Int64>(reader, "CM_SESSION_ID", -1),
                    CashierId = GetValue<int>(reader, "CM_CASHIER_ID", -1),
                    UserId = GetValue<int>(reader, "CM_USER_ID", -1),
                    Date = GetValue<DateTime>(reader, "CM_DATE", -1),
                    Type = GetValue<int>(reader, "CM_TYPE", -1),
                    MoneyType = GetValue<int>(reader, "CM_MONEY_TYPE", -1),
                    AccountMovementId = GetValue<Int64?>(reader, "CM_ACCOUNT_MOVEMENT_ID", -1),
                    InitialBalance = (Currency)GetValue<decimal>(reader, "CM_INITIAL_BALANCE", -1),
                    SubAmount = (Currency)GetValue<decimal>(reader, "CM_SUB_AMOUNT", -1),
                    AddAmount = (Currency)GetValue<decimal>(reader, "CM_ADD_AMOUNT", -1),
                    FinalBalance = (Currency)GetValue<decimal>(reader, "CM_FINAL_BALANCE", -1),
                    AuxAmount = (GetValue<decimal?>(reader, "CM_AUX_AMOUNT", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CM_AUX_AMOUNT", -1)),
                    UserName = GetValue<String>(reader, "CM_USER_NAME", -1),
                    CashierName = GetValue<String>(reader, "CM_CASHIER_NAME", -1),
                    CardTrackData = GetValue<String>(reader, "CM_CARD_TRACK_DATA", -1),
                    AccountId = GetValue<Int64?>(reader, "CM_ACCOUNT_ID", -1),
                    OperationId = GetValue<Int64?>(reader, "CM_OPERATION_ID", -1),
                    UndoStatus = GetValue<int?>(reader, "CM_UNDO_STATUS", -1),
                    Details = GetValue<String>(reader, "CM_DETAILS", -1),
                    CurrencyIsoCode = GetValue<String>(reader, "CM_CURRENCY_ISO_CODE", -1),
                    CurrencyDenomination = (GetValue<decimal?>(reader, "CM_CURRENCY_DENOMINATION", -1) == null ? (Currency?)null : (Currency)GetValue<decimal>(reader, "CM_CURRENCY_DENOMINATION", -1)),
                    GamingTableSessionId = GetValue<Int64?>(reader, "CM_GAMING_TABLE_SESSION_ID", -1),
                    ChipId = GetValue<Int64?>(reader, "CM_CHIP_ID", -1),
                    CageCurrencyType = GetValue<Int32>(reader, "CM_CAGE_CURRENCY_TYPE", -1),
                    ChipsSaleDenomination = GetValue<int?>(reader, "CM_CHIPS_SALE_DENOMINATION", -1),
                    RelatedId = GetValue<Int64?>(reader, "CM_RELATED_ID", -1),
                    VenueId = GetValue<int?>(reader, "CM_VENUE_ID", -1)

                };
                return true;
            }
            catch (Exception ex)
            {

                // Only the type and method names go into this message; the exception details
                // follow in a separate log call.
                Log.Message(String.Format("Error: {0} - {1}", this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                Log.Exception(ex);
                return false;
            }
        }
    }
}
