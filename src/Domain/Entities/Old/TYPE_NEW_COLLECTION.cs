/*
 * Holds everything about one new money collection: the users, terminal, stacker and floor
 * involved, its status and dates, and the real and theoretical totals for tickets and bills. Real
 * ticket totals are also split into redeemable, promotional redeemable and non-redeemable amounts
 * and counts. Every member is a plain auto property, so no total, the balanced flag or the detail
 * list is computed or checked here. The detail list is not created here and stays null until
 * assigned, although CageControlDto creates its own object of this type.
 */
using System;
using System.Collections.Generic;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities.Old
{
    public class TYPE_NEW_COLLECTION
    {
        #region Properties
        public int user_id { get; set; }

        public int user_insertion_id { get; set; }

        /// <summary>
        /// Set by the caller; nothing here compares real and theoretical totals to decide its
        /// value.
        /// </summary>
        public bool balanced { get; set; }

        public long stacker_id { get; set; }
        
        public string floor_id { get; set; }

        public long money_collection_id { get; set; }

        public TITO_MONEY_COLLECTION_STATUS status { get; set; }

        public int terminal_id { get; set; }

        public DateTime insertion_date { get; set; }

        public DateTime extraction_date { get; set; }

        public DateTime collection_date { get; set; }

        public string notes { get; set; }

        public bool is_coin_collection_enabled { get; set; }

        public string terminal_name { get; set; }

        public string user_name { get; set; }

        public string user_full_name { get; set; }

        /// <summary>
        /// Real and theoretical totals are filled separately, for example real bills 10 for 200
        /// against theoretical bills 12 for 240, and nothing here records or checks the difference.
        /// </summary>
        public int real_ticket_count { get; set; }

        public decimal real_ticket_sum { get; set; }

        public int real_bills_count { get; set; }

        public decimal real_bills_sum { get; set; }

        public decimal real_redeem_ticket_amount { get; set; }

        public int real_redeem_ticket_count { get; set; }

        public decimal real_promo_redeem_ticket_amount { get; set; }

        public int real_promo_redeem_ticket_count { get; set; }

        public decimal real_non_redeem_ticket_amount { get; set; }

        public int real_non_redeem_ticket_count { get; set; }

        public int theoretical_bills_count { get; set; }

        public decimal theoretical_bills_sum { get; set; }

        public int theoretical_ticket_count { get; set; }

        public decimal theoretical_ticket_sum { get; set; }

        /// <summary>
        /// Null until assigned, so code that adds details must create the list first.
        /// </summary>
        public List<TYPE_MONEY_COLLECTION_DETAILS> collection_details { get; set; }

        public bool already_collected { get; set; }

        public string alarm_message { get; set; }

        public string note_counter_events { get; set; }

        public decimal real_coins_collection_amount { get; set; }

        /// <summary>
        /// A short, whereas MoneyCollection.StatusReading is a long, so copying from that class
        /// into this one needs an explicit narrowing cast.
        /// </summary>
        public short status_reading_meter { get; set; }

        public string initial_meter { get; set; }

        public string final_meter { get; set; }

        #endregion
    }
}
