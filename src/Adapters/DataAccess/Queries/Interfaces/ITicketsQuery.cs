#region Using

using System.Collections.Generic;

#endregion

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    /// <summary>
    /// ValidateTicketsPart1 and ValidateTicketsPart2 share one summary, so callers must tell them
    /// apart by name. The list overload builds its statement from the given ticket numbers.
    /// </summary>
    public interface ITicketsQuery : IBaseQuery
    {
        /// <summary>
        /// GetSqlUpdateCollectedTickets
        /// </summary>
        /// <returns></returns>
        string GetSqlUpdateCollectedTickets();

        /// <summary>
        /// UpdateCollectedTickets
        /// </summary>
        /// <returns></returns>
        string UpdateCollectedTickets();

        /// <summary>
        /// ValidateTickets
        /// </summary>
        /// /// <returns></returns>
        string ValidateTicketsPart1();

        /// <summary>
        /// ValidateTickets
        /// </summary>
        /// <returns></returns>
        string ValidateTicketsPart2();

        /// <summary>
        /// InsertDiscardedTickets
        /// </summary>
        /// <returns></returns>
        string InsertDiscardedTickets();

        /// <summary>
        /// GetTicketIdAndCurrency
        /// </summary>
        /// <returns></returns>
        string GetTicketIdAndCurrency();

        /// <summary>
        /// GetTicketIdAndCurrencyByList
        /// </summary>
        /// <param name="ticketNumbers"></param>
        /// <returns></returns>
        string GetTicketIdAndCurrencyByList(IList<string> ticketNumbers);
    }
}
