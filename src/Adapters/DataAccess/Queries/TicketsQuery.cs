using System;
using System.Collections.Generic;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    /// <summary>
    /// SQL texts of the tickets repository. Ticket numbers are stored encrypted in
    /// TI_VALIDATION_NUMBER and read back in plain form through dbo.DecryptTicketNumber.
    /// </summary>
    public class TicketsQuery : BaseQuery, ITicketsQuery
    {
        /// <summary>
        /// Same statement as UpdateCollectedTickets.
        /// </summary>
        public String GetSqlUpdateCollectedTickets()
        {
            return UpdateCollectedTickets();
        }

        /// <summary>
        /// Marks one ticket as collected in @CollectedMoneyCollection and ties it to the cage
        /// movement @pMovementId: the statement the stacker collection runs per ticket.
        /// </summary>
        public String UpdateCollectedTickets()
        {
            return new CageMovementQuery().UpdateStackerCollectionTicket();
        }

        /// <summary>
        /// Opens the list of encrypted validation numbers; the caller appends one
        /// "(@pTicketNumberN)" row per ticket and then ValidateTicketsPart2.
        /// </summary>
        public String ValidateTicketsPart1()
        {
            StringBuilder _sb = new StringBuilder();

            _sb.AppendLine("SELECT   TI_TICKET_ID                                        AS TICKET_ID        ");
            _sb.AppendLine("       , CAST(dbo.DecryptTicketNumber(TI_VALIDATION_NUMBER) AS BIGINT) AS TICKET_NUMBER ");
            _sb.AppendLine("       , TI_AMOUNT                                           AS TICKET_AMOUNT    ");
            _sb.AppendLine("       , ISNULL(TI_COLLECTED_MONEY_COLLECTION, 0)            AS TICKET_COLLECTED ");
            _sb.AppendLine("       , TI_TYPE_ID                                                              ");
            _sb.AppendLine("  FROM   TICKETS                                                                 ");
            _sb.AppendLine(" WHERE   TI_VALIDATION_NUMBER IN (SELECT N FROM (VALUES                          ");

            return _sb.ToString();
        }

        /// <summary>
        /// Closes the list opened by ValidateTicketsPart1.
        /// </summary>
        public String ValidateTicketsPart2()
        {
            return ") AS V(N))";
        }

        /// <summary>
        /// Records a ticket discarded from a soft count collection.
        /// </summary>
        public String InsertDiscardedTickets()
        {
            StringBuilder _sb = new StringBuilder();

            _sb.AppendLine("INSERT INTO   SOFT_COUNT_DISCARDED_TICKETS                          ");
            _sb.AppendLine("            ( SCDT_TICKET_ID                                        ");
            _sb.AppendLine("            , SCDT_SOFT_COUNT_ID                                    ");
            _sb.AppendLine("            , SCDT_MONEY_COLLECTION_ID )                            ");
            _sb.AppendLine("     VALUES ( @pTicketId                                            ");
            _sb.AppendLine("            , @pSoftCountId                                         ");
            _sb.AppendLine("            , @pMoneyCollectionId )                                 ");

            return _sb.ToString();
        }

        /// <summary>
        /// Id, currency and amount of the ticket with the plain number @pTicketNumber.
        /// </summary>
        public String GetTicketIdAndCurrency()
        {
            return GetSqlTicketIdAndCurrency("@pTicketNumber");
        }

        /// <summary>
        /// Id, currency and amount of each ticket of the list. Each number is written into the
        /// text as the number it parses to; one that does not parse is left out.
        /// </summary>
        public String GetTicketIdAndCurrencyByList(IList<string> ticketNumbers)
        {
            List<string> _numbers = new List<string>();
            Int64 _number;

            foreach (String _ticket_number in ticketNumbers)
            {
                if (Int64.TryParse(_ticket_number, out _number))
                {
                    _numbers.Add(_number.ToString());
                }
            }

            return GetSqlTicketIdAndCurrency(_numbers.Count == 0 ? "NULL" : String.Join(", ", _numbers));
        }

        private String GetSqlTicketIdAndCurrency(String TicketNumbers)
        {
            StringBuilder _sb = new StringBuilder();

            _sb.AppendLine("SELECT   dbo.DecryptTicketNumber(TI_VALIDATION_NUMBER)  AS TICKETNUMBER ");
            _sb.AppendLine("       , TI_TICKET_ID                                   AS ID           ");
            _sb.AppendLine("       , TI_CUR0                                        AS CURRENCY     ");
            _sb.AppendLine("       , TI_AMOUNT                                      AS AMOUNT       ");
            _sb.AppendLine("  FROM   TICKETS                                                        ");
            _sb.AppendLine(" WHERE   dbo.DecryptTicketNumber(TI_VALIDATION_NUMBER) IN (" + TicketNumbers + ")");

            return _sb.ToString();
        }
    }
}
