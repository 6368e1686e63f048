/*
 * Reads and updates ticket records for collection work. Most methods run in the caller's
 * transaction, while GetTicketsInDb opens its own DB_TRX. Ticket numbers go to the database as
 * BigInt parameters after passing through ValidationNumberManager.Encrypt. Batches are queried by
 * writing one numbered parameter per ticket into the SQL text. Methods that return a bool log
 * errors and return false, the DataTable methods return null on error, and GetTicketsInDb lets
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Database;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{


    public class TicketsRepository : BaseRepository, ITicketsRepository
    {
        #region Properties

        ITicketsQuery Queries { get; }
        ITicketsMapper Mapper { get; }

        #endregion

        #region Ctor's

        public TicketsRepository(ITicketsQuery query, ITicketsMapper mapper)
        {
            Queries = query;
            Mapper = mapper;
        }

        #endregion

        public bool UpdateCollectedTickets(DataTable Tickets, DataTable CageMovements, SqlTransaction Trx)
        {
            try
            {
                // A single adapter uses the same SQL as both its insert and update command, so a
                // selected row is written whether it is Added or Modified. Update skips Unchanged
                // rows.
                SqlDataAdapter _sql_da;
                {
                    _sql_da = new SqlDataAdapter();

                    _sql_da.InsertCommand = new SqlCommand(Queries.UpdateCollectedTickets(), Trx.Connection, Trx);
                    _sql_da.InsertCommand.Parameters.Add("@CollectedMoneyCollection", SqlDbType.BigInt).SourceColumn = "COLLECTION_ID";
                    _sql_da.InsertCommand.Parameters.Add("@pMovementId", SqlDbType.Decimal).SourceColumn = "CAGE_MOVEMENT_ID";                    
                    _sql_da.InsertCommand.Parameters.Add("@pTicketId", SqlDbType.BigInt).SourceColumn = "TICKET_ID";
                    
                    _sql_da.UpdateCommand = new SqlCommand(Queries.UpdateCollectedTickets(), Trx.Connection, Trx);
                    _sql_da.UpdateCommand.Parameters.Add("@CollectedMoneyCollection", SqlDbType.BigInt).SourceColumn = "COLLECTION_ID";
                    _sql_da.UpdateCommand.Parameters.Add("@pMovementId", SqlDbType.Decimal).SourceColumn = "CAGE_MOVEMENT_ID";
                    _sql_da.UpdateCommand.Parameters.Add("@pTicketId", SqlDbType.BigInt).SourceColumn = "TICKET_ID";

                    DataRow[] _rows;
                    
                    // Only ticket rows that match this filter are sent; the rest of the table is
                    // left as it is.
                    _rows = Tickets.Select("TYPE = 0 AND TICKET_STATUS IN (0,1)");

                    // The adapter accepts each row it writes successfully. A row whose command
                    // affects zero rows raises DBConcurrencyException, which is logged and becomes
                    // false. If no rows match the filter, the method still returns true.
                    _sql_da.Update(_rows);
                }
            }
            catch (Exception exception)
            {
                Log.Message("Error: " + GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ");
                Log.Exception(exception);
                return false;
            }

            return true;
        }

        public bool ValidateTickets(ref List<ImportedTicketNumber> TicketsList, ref List<long> DupTickets, ref ValidatedTickets ValidatedTickets, SqlTransaction Trx)
        {
            StringBuilder _msg;
            StringBuilder _sb;
            DataTable _dt;
            Int32 _idx;
            ImportedTicketNumber _ticket;
            _msg = new StringBuilder();
            // ValidatedTickets is replaced by a new instance up front, so its earlier content is
            // dropped. DupTickets is not reset and carries numbers across calls. If an exception
            // is caught, tickets added before it stay in both collections.
            ValidatedTickets = new ValidatedTickets();

            try
            {
                _sb = new StringBuilder();
                _dt = new DataTable();
                _idx = 0;

                // An empty TicketsList skips the database and returns true with an empty
                // ValidatedTickets.
                if (TicketsList.Count > 0)
                {
                    // The command is created before its text exists, so parameters can be added in
                    // the same loop that builds the SQL. CommandText is assigned once the text is
                    // complete.
                    using (SqlCommand _sql_cmd = new SqlCommand(_sb.ToString(), Trx.Connection, Trx))
                    {
                        _sb.Append(Queries.ValidateTicketsPart1());
                        foreach (ImportedTicketNumber _tn in TicketsList)
                        {
                            if (_idx > 0)
                            {
                                _sb.Append(", ");
                            }
                            // Each ticket gets its own numbered parameter. For three tickets, the
                            // text between the two query parts reads (@pTicketNumber0), then ,
                            // (@pTicketNumber1), then , (@pTicketNumber2), each on its own line.
                            _sb.AppendLine(String.Format("(@pTicketNumber{0})", _idx));
                            // The number is bound after ValidationNumberManager.Encrypt, so the
                            // query compares against that form rather than the number as imported.
                            _sql_cmd.Parameters.Add(String.Format("@pTicketNumber{0}", _idx), SqlDbType.BigInt).Value = WELVOLIA.Common.TITO.ValidationNumberManager.Encrypt(_tn.Number);
                            _idx++;
                        }
                        _sb.Append(this.Queries.ValidateTicketsPart2());
                        _sql_cmd.CommandText = _sb.ToString();

                        using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                        {
                            _sql_da.Fill(_dt);
                        }
                    } // using SqlCommand

                    foreach (DataRow _dr in _dt.Rows)
                    {
                        // Numbers already in DupTickets are skipped, and each accepted number is
                        // added at once. A number returned twice by the query is therefore
                        // validated only once.
                        if (DupTickets.Contains((Int64)_dr["TICKET_NUMBER"]))
                        {
                            // The ticket number is duplicated
                            continue;
                        }

                        _ticket = new ImportedTicketNumber();

                        // These casts expect BIGINT and DECIMAL columns from the query; a type
                        // mismatch throws and ends in the logged false result.
                        _ticket.TicketId = (Int64)_dr["TICKET_ID"];
                        _ticket.Number = (Int64)_dr["TICKET_NUMBER"];
                        _ticket.Amount = (Decimal)_dr["TICKET_AMOUNT"];
                        _ticket.Ticket_Collected = (Int64)_dr["TICKET_COLLECTED"];
                        _ticket.TicketType = (WELVOLIA.Common.TITO_TICKET_TYPE)_dr["TI_TYPE_ID"];

                        DupTickets.Add(_ticket.Number);
                        ValidatedTickets.AddTicket(_ticket);
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        public bool InsertDiscardedTickets(Int64 TicketId, Int64 SoftCountId, Int64 MoneyCollectionId, SqlTransaction Trx)
        {
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.InsertDiscardedTickets(), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pTicketId", SqlDbType.BigInt).Value = TicketId;
                    _sql_cmd.Parameters.Add("@pSoftCountId", SqlDbType.BigInt).Value = SoftCountId;
                    _sql_cmd.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;

                    // Zero affected rows counts as failure, so the insert must write at least one
                    // row to return true.
                    if (_sql_cmd.ExecuteNonQuery() == 0)
                        return false;

                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        public DataTable GetFixTerminalTickets(SqlTransaction Trx)
        {
            try
            {
                DataTable _dt_tickets;

                // Runs the stored procedure GetFixTerminalTickets, with no parameters, in the
                // caller's transaction.
                using (SqlCommand _sql_cmd = new SqlCommand("GetFixTerminalTickets", Trx.Connection, Trx))
                {
                    _sql_cmd.CommandType = CommandType.StoredProcedure;
                    _dt_tickets = new DataTable();

                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_da.Fill(_dt_tickets);
                    }
                }

                // An empty table means no rows were found, while the null returned below means the
                // call failed and was logged.
                return _dt_tickets;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return null;
        }

        public DataTable GetTicketIdAndCurrency(Int64 TicketId, SqlTransaction Trx)
        {
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetTicketIdAndCurrency(), Trx.Connection, Trx))
                {
                    // The TicketId argument is bound to the @pTicketNumber parameter of the
                    // query's SQL.
                    _sql_cmd.Parameters.Add("@pTicketNumber", SqlDbType.BigInt).Value = TicketId;

                    DataTable _dt_tickets = new DataTable();
                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_da.Fill(_dt_tickets);
                    }
                    return _dt_tickets;
                }

            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return null;
        }

        public DataTable GetTicketIdAndCurrencyByList(IList<string> ticketNumbers, SqlTransaction Trx)
        {
            try
            {
                // The ticket numbers go into the query text through the query object, and no
                // parameters are added here.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetTicketIdAndCurrencyByList(ticketNumbers), Trx.Connection, Trx))
                {
                    DataTable _dt_tickets = new DataTable();
                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_da.Fill(_dt_tickets);
                    }
                    return _dt_tickets;
                }

            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return null;
        }
        /// <summary>
        /// Returns the ticket numbers from the input that are found in the tickets table. Null or
        /// empty input returns an empty list without touching the database. Exceptions are not
        /// caught in this method.
        /// </summary>
        public IList<long> GetTicketsInDb(IList<long> tickets)
        {
            IList<long> _tickets_in_db;
            _tickets_in_db = new List<long>();

            if (tickets != null && tickets.Count > 0)
            {
                StringBuilder _sb;
                _sb = new StringBuilder();
                _sb.AppendLine("select dbo.DecryptTicketNumber( ti_validation_number) from tickets where ti_validation_number in (");
                int _idx = 0;
                DataTable _dt_numbers;
                _dt_numbers = new DataTable();

                // A DB_TRX opened for this lookup supplies the transaction and is disposed when
                // the lookup ends.
                using (DB_TRX _trx = new DB_TRX())
                {
                    using (SqlCommand _sql_cmd = new SqlCommand(_sb.ToString(), _trx.SqlTransaction.Connection, _trx.SqlTransaction))
                    {
                        // Builds the IN list with one parameter per ticket, as ValidateTickets
                        // does. For tickets 5 and 7 the text ends with in (, then
                        // (@pTicketNumber0), then , (@pTicketNumber1), then the closing
                        // parenthesis.
                        foreach (long _tn in tickets)
                        {
                            if (_idx > 0)
                            {
                                _sb.Append(", ");
                            }
                            _sb.AppendLine(String.Format("(@pTicketNumber{0})", _idx));
                            _sql_cmd.Parameters.Add(String.Format("@pTicketNumber{0}", _idx), SqlDbType.BigInt).Value = WELVOLIA.Common.TITO.ValidationNumberManager.Encrypt(_tn);
                            _idx++;
                        }
                        _sb.AppendLine(")");
                        _sql_cmd.CommandText = _sb.ToString();

                        
                        using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                        {
                            _sql_da.Fill(_dt_numbers);
                        }
                        for (int i = 0; i < _dt_numbers.Rows.Count; i++)
                        {
                            // The query returns the dbo.DecryptTicketNumber result in its first
                            // column, and each value is converted to a long through its string
                            // form.
                            _tickets_in_db.Add(Convert.ToInt64(_dt_numbers.Rows[i][0].ToString()));

                        }
                    }
                }
                
            }
            return _tickets_in_db;
        }
    }
}
