/*
 * Keeps a list of imported ticket numbers together with running totals of amount and count, both
 * overall and for cashable, promotional redeemable and promotional non-redeemable tickets. Adding
 * or removing a ticket through this class changes the list and the totals in the same step.
 * CheckOmittedTickets then takes tickets that belong to no collection or to another collection out
 * of the totals but leaves them in the list. The totals are public fields, so code that writes
 * them directly bypasses this bookkeeping.
 */
using System;
using System.Collections.Generic;
using Bralavia.Constants.Legacy;
using FileCollection = Bralavia.Constants.Legacy.FileCollection;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class ValidatedTickets
    {

        /// <summary>
        /// The list must exist before Count, GetTicket, AddTicket or RemoveTicket is used; every
        /// total starts at zero.
        /// </summary>
        public ValidatedTickets()
        {
            m_total_ticket_promo_nr_amount = 0;
            m_total_ticket_promo_nr_count = 0;
            m_total_ticket_promo_re_amount = 0;
            m_total_ticket_promo_re_count = 0;
            m_total_ticket_re_amount = 0;
            m_total_ticket_re_count = 0;
            m_total_tickets_amount = 0;
            m_total_tickets_count = 0;
            m_ticket_list = new List<ImportedTicketNumber>();
        }

        /// <summary>
        /// Returns the list's int count as a long; after CheckOmittedTickets it can be larger than
        /// m_total_tickets_count.
        /// </summary>
        public long Count
        {
            get
            {
                return m_ticket_list.Count;
            }
        }

        /// <summary>
        /// Relies on the List indexer, so an index below zero or at or beyond Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ImportedTicketNumber GetTicket(int ListIdx)
        {

            return (ImportedTicketNumber)m_ticket_list[ListIdx];

        } // GetTicket

        /// <summary>
        /// Adding to the list and to the totals together keeps each total equal to the sum over the
        /// tickets added.
        /// </summary>
        public void AddTicket(ImportedTicketNumber Ticket)
        {

            m_ticket_list.Add(Ticket);

            UpdateTotals(Ticket, true);

        } // AddTicket

        /// <summary>
        /// List.Remove takes out the first ticket equal to the argument, and UpdateTotals then
        /// subtracts that ticket's amount and count.
        /// </summary>
        public void RemoveTicket(ImportedTicketNumber Ticket)
        {

            m_ticket_list.Remove(Ticket);

            UpdateTotals(Ticket, false);

        } // RemoveTicket

        /// <summary>
        /// Turns the flag into a factor of +1 or -1 so one routine both adds and subtracts. For a
        /// cashable ticket of 50, adding raises the overall amount and the cashable amount by 50
        /// and each count by 1; removing lowers them by the same. Ticket types outside the three
        /// cases change only the overall totals.
        /// </summary>
        private void UpdateTotals(ImportedTicketNumber Ticket, bool AddTicket)
        {

            int _sing;
            _sing = AddTicket ? 1 : -1;

            // Global totals

            m_total_tickets_amount += Ticket.Amount * _sing;
            m_total_tickets_count += _sing;

            switch (Ticket.TicketType)
            {
                case TITO_TICKET_TYPE.CASHABLE:
                    m_total_ticket_re_amount += Ticket.Amount * _sing;
                    m_total_ticket_re_count += _sing;
                    break;

                case TITO_TICKET_TYPE.PROMO_NONREDEEMABLE:
                    m_total_ticket_promo_nr_amount += Ticket.Amount * _sing;
                    m_total_ticket_promo_nr_count += _sing;
                    break;

                case TITO_TICKET_TYPE.PROMO_REDEEM:
                    m_total_ticket_promo_re_amount += Ticket.Amount * _sing;
                    m_total_ticket_promo_re_count += _sing;
                    break;
            }

        } // UpdateTotals

        /// <summary>
        /// Only the totals change, never the list. With Imported and CollectionId 7, a ticket
        /// collected under 7 stays in the totals, while one under 9 or 0 is subtracted. With
        /// NotImported, a ticket with 0 stays and one under 9 is subtracted. Any other status
        /// subtracts nothing.
        /// </summary>
        public void CheckOmittedTickets(FileCollection.SoftCountStatus Status, Int64 CollectionId)
        {
            foreach (ImportedTicketNumber _ticket in m_ticket_list)
            {
                if ((Status == FileCollection.SoftCountStatus.Imported &&
                    _ticket.Ticket_Collected != CollectionId) ||
                    (Status == FileCollection.SoftCountStatus.NotImported & _ticket.Ticket_Collected > 0))
                {
                    UpdateTotals(_ticket, false);
                }
            }
        }

        /// <summary>
        /// The counts are decimals like the amounts, and all eight totals are public, so any caller
        /// can change them.
        /// </summary>
        public decimal m_total_tickets_amount;

        public decimal m_total_tickets_count;

        public decimal m_total_ticket_re_amount;

        public decimal m_total_ticket_re_count;

        public decimal m_total_ticket_promo_re_amount;

        public decimal m_total_ticket_promo_re_count;

        public decimal m_total_ticket_promo_nr_amount;

        public decimal m_total_ticket_promo_nr_count;

        /// <summary>
        /// Private, so tickets can only enter or leave through AddTicket and RemoveTicket.
        /// </summary>
        private List<ImportedTicketNumber> m_ticket_list;
    }
}
