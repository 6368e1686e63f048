/*
 * Declares ticket data access: updating collected tickets along with their cage movements,
 * validating imported ticket numbers, recording discarded tickets, and reading ticket ids and
 * currencies.
 */
namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Bralavia.Business.Cage.Domain.Entities;

    public interface ITicketsRepository : IBaseRepository
    {
        bool UpdateCollectedTickets(DataTable Tickets, DataTable CageMovements, SqlTransaction Trx);

        /// <summary>
        /// All three arguments are passed by ref, so the implementation can replace the caller's
        /// ticket list, duplicate list and result object.
        /// </summary>
        bool ValidateTickets(ref List<ImportedTicketNumber> TicketsList, ref List<Int64> DupTickets, ref ValidatedTickets ValidatedTickets, SqlTransaction Trx);

        bool InsertDiscardedTickets(Int64 TicketId, Int64 SoftCountId, Int64 MoneyCollectionId, SqlTransaction Trx);

        DataTable GetFixTerminalTickets(SqlTransaction Trx);

        DataTable GetTicketIdAndCurrency(Int64 TicketId, SqlTransaction Trx);

        DataTable GetTicketIdAndCurrencyByList(IList<String> ticketNumbers, SqlTransaction Trx);

        /// <summary>
        /// The only member here without a SqlTransaction parameter.
        /// </summary>
        IList<Int64> GetTicketsInDb(IList<Int64> tickets);
    }
}
