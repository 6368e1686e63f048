/*
 * Describes one detail line of a money collection, which may be a ticket or a bill denomination.
 * The same class carries ticket fields (validation number, amount, type, status, collected flag)
 * and bill fields (denomination, real and theoretical counts), so which fields matter depends on
 * the line. It also holds redeemable, promotional and non-redeemable ticket subtotals, plus a
 * currency type and a coin total.
 */
using Bralavia.Enums;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities.Old
{
    public class TYPE_MONEY_COLLECTION_DETAILS
    {
        public long money_collection_id { get; set; }

        public int type { get; set; }

        public long ticket_validation_number { get; set; }

        public string ticket_validation_number_formatted { get; set; }

        public int ticket_validation_type { get; set; }
        
        public decimal ticket_amount { get; set; }

        public decimal bill_denomination { get; set; }

        public decimal bill_real_count { get; set; }

        public decimal bill_theoretical_count { get; set; }

        /// <summary>
        /// A stored value, not worked out from the two counts beside it, so changing either count
        /// leaves this field unchanged until someone sets it again.
        /// </summary>
        public decimal bill_real_vs_theo_count_diff { get; set; }

        /// <summary>
        /// A plain flag; nothing in this class sets it from the counts or the ticket fields.
        /// </summary>
        public bool matched { get; set; }

        public bool ticket_collected { get; set; }

        public long ticket_id { get; set; }

        public long ticketd_collected_money_collection { get; set; }

        public int ticket_type { get; set; }

        public TITO_TICKET_STATUS ticket_status { get; set; }

        public string ticket_terminal_expected { get; set; }

        public decimal redeem_ticket_amount { get; set; }

        public int redeem_ticket_count { get; set; }
        
        public decimal promo_redeem_ticket_amount { get; set; }

        public int promo_redeem_ticket_count { get; set; }

        public decimal non_redeem_ticket_amount { get; set; }

        public int non_redeem_ticket_count { get; set; }

        public long ticket_cage_movement_id { get; set; }

        public bool pending_to_especify { get; set; }

        /// <summary>
        /// Ties the line to a cage currency type from Bralavia.Enums, in the same spirit as
        /// CageStock.CageCurrencyType, which is a plain int.
        /// </summary>
        public CageCurrencyType currency_type { get; set; }

        public decimal coin_total_from_terminals { get; set; }

        public decimal ticket_amount_issue { get; set; }

        public string ticket_currency_issue { get; set; }

    }
}
