/*
 * Converts the reader's current row of TI_ columns into one ticket entity. Every numeric, date and
 * flag field is read as a non-nullable type, so NULL columns arrive as 0, DateTime.MinValue or
 * false, and strings arrive as null. Errors are logged with the class and method name and reported
 * as false.
 */
using System;
using System.Data;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;
using System.Reflection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    public class TicketsMapper : BaseMapper, Interfaces.ITicketsMapper
    {
        public bool MapperGetTickets(IDataReader reader, out Tickets tickets)
        {
            // Stays null if construction throws, since the initializer assigns to tickets only
            // after all properties are read.
            tickets = null;
            try
            {
                // Amount, Amt0, Amt1 and PrizeTaxAmount are requested directly as Currency rather
                // than converted from decimal, so GetValue unboxes the column value straight to
                // Currency and falls back to default(Currency) if that fails. Amt0 and Amt1 are
                // paired with Cur0 and Cur1, but each is read independently, so a NULL code gives
                // a null string while its amount keeps its value. For example, a NULL
                // TI_PROMOTION_ID becomes PromotionId 0.
                tickets = new Tickets {
                    TicketId = GetValue<long>(reader, "TI_TICKET_ID", -1),
                    ValidationNumber = GetValue<long>(reader, "TI_VALIDATION_NUMBER", -1),
                    Amount = GetValue<WELVOLIA.Common.Currency>(reader, "TI_AMOUNT", -1),
                    Status = GetValue<int>(reader, "TI_STATUS", -1),
                    CreatedDatetime = GetValue<DateTime>(reader, "TI_CREATED_DATETIME", -1),
                    CreatedTerminalId = GetValue<int>(reader, "TI_CREATED_TERMINAL_ID", -1),
                    CreatedTerminalType = GetValue<int>(reader, "TI_CREATED_TERMINAL_TYPE", -1),
                    ExpirationDatetime = GetValue<DateTime>(reader, "TI_EXPIRATION_DATETIME", -1),
                    MoneyCollectionId = GetValue<long>(reader, "TI_MONEY_COLLECTION_ID", -1),
                    CreatedAccountId = GetValue<long>(reader, "TI_CREATED_ACCOUNT_ID", -1),
                    PromotionId = GetValue<long>(reader, "TI_PROMOTION_ID", -1),
                    Collected = GetValue<bool>(reader, "TI_COLLECTED", -1),
                    ValidationType = GetValue<int>(reader, "TI_VALIDATION_TYPE", -1),
                    TypeId = GetValue<int>(reader, "TI_TYPE_ID", -1),
                    LastActionTerminalId = GetValue<int>(reader, "TI_LAST_ACTION_TERMINAL_ID", -1),
                    LastActionDatetime = GetValue<DateTime>(reader, "TI_LAST_ACTION_DATETIME", -1),
                    LastActionAccountId = GetValue<long>(reader, "TI_LAST_ACTION_ACCOUNT_ID", -1),
                    LastActionTerminalType = GetValue<int>(reader, "TI_LAST_ACTION_TERMINAL_TYPE", -1),
                    MachineNumber = GetValue<int>(reader, "TI_MACHINE_NUMBER", -1),
                    TransactionId = GetValue<long>(reader, "TI_TRANSACTION_ID", -1),
                    CreatedPlaySessionId = GetValue<long>(reader, "TI_CREATED_PLAY_SESSION_ID", -1),
                    CanceledPlaySessionId = GetValue<long>(reader, "TI_CANCELED_PLAY_SESSION_ID", -1),
                    ComputedId = GetValue<long>(reader, "TI_COMPUTED_ID", -1),
                    DbInserted = GetValue<DateTime>(reader, "TI_DB_INSERTED", -1),
                    CollectedMoneyCollection = GetValue<long>(reader, "TI_COLLECTED_MONEY_COLLECTION", -1),
                    CageMovementId = GetValue<long>(reader, "TI_CAGE_MOVEMENT_ID", -1),
                    AccountPromotion = GetValue<long>(reader, "TI_ACCOUNT_PROMOTION", -1),
                    Amt0 = GetValue<WELVOLIA.Common.Currency>(reader, "TI_AMT0", -1),
                    Cur0 = GetValue<String>(reader, "TI_CUR0", -1),
                    Amt1 = GetValue<WELVOLIA.Common.Currency>(reader, "TI_AMT1", -1),
                    Cur1 = GetValue<String>(reader, "TI_CUR1", -1),
                    RejectReasonEgm = GetValue<long>(reader, "TI_REJECT_REASON_EGM", -1),
                    rejectReasonWcp = GetValue<long>(reader, "TI_REJECT_REASON_WCP", -1),
                    LastActionUserId = GetValue<long>(reader, "TI_LAST_ACTION_USER_ID", -1),
                    AccountOperationId = GetValue<long>(reader, "TI_ACCOUNT_OPERATION_ID", -1),
                    PrizeTaxAmount = GetValue<WELVOLIA.Common.Currency>(reader, "TI_PRIZE_TAX_AMOUNT", -1),
                    PrizeTaxPct = GetValue<decimal>(reader, "TI_PRIZE_TAX_PCT", -1),
                    PrizeTaxApplyType = GetValue<int>(reader, "TI_PRIZE_TAX_APPLY_TYPE", -1),
                    FormattedTicketNumber = GetValue<String>(reader, "TI_FORMATTED_TICKET_NUMBER", -1)
                };
                // True means the entity was built, not that every column was present, because
                // GetValue absorbs missing and NULL columns.
                return true;
            }
            catch (Exception ex)
            {
                // The message names only the mapper type and the method; the exception itself is
                // logged next.
                Log.Message(String.Format("Error: {0} - {1}", this.GetType().Name, MethodBase.GetCurrentMethod().Name));
                Log.Exception(ex);
                return false;
            }
        }
    }
}
