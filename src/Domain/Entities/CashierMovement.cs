/*
 * Holds one cashier movement: the session, cashier and user involved, the movement type and money
 * type, and balances before and after with added and subtracted amounts. Nullable members hold
 * values that apply only to some movements, such as the account, operation, chip, gaming table
 * session, related id and venue. Nothing here relates the balances to each other, so whoever fills
 * the record must keep the initial balance, the added and subtracted amounts and the final balance
 * consistent.
 */
using System;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class CashierMovement
    {
        public Int64 MovementId { get; set; }

        public Int64 SessionId { get; set; }

        public Int32 CashierId { get; set; }

        public Int32 UserId { get; set; }

        public DateTime Date { get; set; }

        public Int32 Type { get; set; }

        public Int32 MoneyType { get; set; }

        public Int64? AccountMovementId { get; set; }

        /// <summary>
        /// The four balance fields are set independently; no check here confirms that initial plus
        /// added minus subtracted equals final.
        /// </summary>
        public Currency InitialBalance { get; set; }

        public Currency SubAmount { get; set; }

        public Currency AddAmount { get; set; }

        public Currency FinalBalance { get; set; }

        public String UserName { get; set; }

        public String CashierName { get; set; }

        public String CardTrackData { get; set; }

        public Int64? AccountId { get; set; }

        public Int64? OperationId { get; set; }

        public String Details { get; set; }

        public String CurrencyIsoCode { get; set; }

        /// <summary>
        /// Currency is used with ?, so null here means no amount, which is different from an amount
        /// of zero.
        /// </summary>
        public Currency? AuxAmount { get; set; }

        public Int32? UndoStatus { get; set; }

        public Currency? CurrencyDenomination { get; set; }

        public Int64? GamingTableSessionId { get; set; }

        public Int64? ChipId { get; set; }

        public Int32 CageCurrencyType { get; set; }

        public Int32? ChipsSaleDenomination { get; set; }

        public Int64? RelatedId { get; set; }

        public Int32? VenueId { get; set; }
    }
}
