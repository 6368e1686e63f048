/*
 * Reads terminal data through SQL from the injected query object, turning rows into entities or
 * tables with the injected mapper. Each lookup runs inside a caller's SqlTransaction; the
 * single-terminal lookups also have a form that opens a DB_TRX and passes its transaction to the
 * first. The methods that take a transaction catch exceptions, log them with the method name and,
 * where there is one, the input id, and report failure by returning false rather than throwing.
 * The terminal and gaming-table lists are kept in static fields shared by all instances and reused
 * for five minutes after each successful load.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Database;
using Bralavia.Logger;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class TerminalRepository : BaseRepository, ITerminalRepository
    {
        private ITerminalQuery Queries { get; }
        private ITerminalMapper Mappers { get; }

        /// <summary>
        /// Cached lists and their expiry times, static so every instance shares one copy; a cache
        /// is reused only while it has rows and its expiry is not past.
        /// </summary>
        private static DataTable SoftCountTerminals_internal;
        private static DataTable SoftCountGamingTables_internal;
        private static DateTime SoftCountTerminals_next_refresh;
        private static DateTime SoftCountGamingTables_next_refresh;

        public TerminalRepository(ITerminalQuery queries, ITerminalMapper mappers)
        {
            Queries = queries;
            Mappers = mappers;
        }

        /// <summary>
        /// Looks up the terminal type for a cashier id within trx; returns false, leaving UNKNOWN,
        /// when no row or a null value comes back or the query fails.
        /// </summary>
        public bool GetTerminalTypeByCashierId(long cashierId, SqlTransaction trx, out TerminalTypes terminalType)
        {
            terminalType = TerminalTypes.UNKNOWN;

            try
            {
                using (var command = new SqlCommand(Queries.GetSqlGetTerminalTypeByCashierId(), trx.Connection, trx))
                {
                    command.Parameters.Add("@pCashierId", SqlDbType.BigInt).Value = cashierId;

                    var scalar = command.ExecuteScalar();

                    if (scalar == null || scalar == DBNull.Value)
                    {
                        return false;
                    }

                    // The value is unboxed as short, so the column must come back as a SQL
                    // smallint; any other type throws InvalidCastException, which is caught below
                    // and yields false.
                    terminalType = (TerminalTypes) (short) scalar;
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : cashierId: {cashierId}");
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Runs the lookup in a DB_TRX opened here; an exception thrown while opening or disposing
        /// it is not caught in this method.
        /// </summary>
        public bool GetTerminalTypeByCashierId(long terminalCashierId, out TerminalTypes terminalType)
        {
            using (var db = new DB_TRX(null))
            {
                return GetTerminalTypeByCashierId(terminalCashierId, db.SqlTransaction, out terminalType);
            }
        }

        /// <summary>
        /// Same lookup as by cashier id, keyed by floor id; it returns false for a missing or null
        /// value or any error.
        /// </summary>
        public bool GetTerminalTypeByFloorId(long floorId, SqlTransaction trx, out TerminalTypes terminalType)
        {
            terminalType = TerminalTypes.UNKNOWN;

            try
            {
                using (var command = new SqlCommand(Queries.GetSqlGetTerminalTypeByFloorId(), trx.Connection, trx))
                {
                    command.Parameters.Add("@pFloorId", SqlDbType.BigInt).Value = floorId;

                    var scalar = command.ExecuteScalar();

                    if (scalar == null || scalar == DBNull.Value)
                    {
                        return false;
                    }

                    terminalType = (TerminalTypes) (short) scalar;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : floorId: {floorId}");
                Log.Exception(ex);
            }
            return false;
        }

        public bool GetTerminalTypeByFloorId(long floorId, out TerminalTypes terminalType)
        {
            terminalType = TerminalTypes.UNKNOWN;

            using (var db = new DB_TRX(null))
            {
                return GetTerminalTypeByFloorId(floorId, db.SqlTransaction, out terminalType);
            }
        }

        /// <summary>
        /// Wraps the transactional form in its own DB_TRX and also catches and logs errors raised
        /// while opening or disposing it.
        /// </summary>
        public bool GetTerminalByCashierMovementId(long cashierMovementId, out Terminal terminal)
        {
            terminal = new Terminal();

            try
            {
                using (var db = new DB_TRX(null))
                {
                    return GetTerminalByCashierMovementId(cashierMovementId, db.SqlTransaction, out terminal);
                }
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CashierMovementId: {cashierMovementId}");
                Log.Exception(ex);
            }
            return false;
        }

        public bool GetTerminalByCashierMovementId(long cashierMovementId, SqlTransaction trx, out Terminal terminal)
        {
            terminal = new Terminal();

            try
            {
                using (var command = new SqlCommand(Queries.GetTerminalByCashierMovementId(), trx.Connection, trx))
                {
                    command.Parameters.Add("@pCashierMovementId", SqlDbType.BigInt).Value = cashierMovementId;

                    using (var reader = command.ExecuteReader())
                    {
                        // When no row matches, Read is false and the method still returns true
                        // with a new Terminal; false comes only from a mapper failure or an
                        // exception.
                        if (reader.Read() && !Mappers.MapperGetTerminalByCashierMovement(reader, out terminal))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message($@"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CashierMovementId: {cashierMovementId}");
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the cached terminal table when it has rows and has not expired; otherwise
        /// queries again and, on a successful map, stores the result and sets expiry five minutes
        /// ahead.
        /// </summary>
        public bool GetAllTerminals(SqlTransaction trx, out DataTable SoftCountTerminals)
        {
            SoftCountTerminals = new DataTable();

            try
            {
                if (SoftCountTerminals_internal != null && SoftCountTerminals_internal.Rows.Count > 0 && SoftCountTerminals_next_refresh >= WGDB.Now)
                {
                    // Callers get the cached DataTable instance itself, so changes they make to it
                    // are seen by later callers until the next reload.
                    SoftCountTerminals = SoftCountTerminals_internal;
                    return true;
                }

                using (var command = new SqlCommand(Queries.GetAllTerminalsQuery(), trx.Connection, trx))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        // An empty result returns false, leaves the out value an empty table, and
                        // does not touch the cache, so the next call queries again.
                        if (reader != null && reader.HasRows)
                        {
                            if (Mappers.MapperGetAllTerminals(reader, out SoftCountTerminals))
                            {
                                SoftCountTerminals_internal = SoftCountTerminals;
                                // For example, a load at time T serves every call up to and
                                // including T plus five minutes from the cache.
                                SoftCountTerminals_next_refresh = WGDB.Now.AddMinutes(5);
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message(@"Error: " + GetType().Name + @" - " + MethodBase.GetCurrentMethod().Name + @" ");
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Same caching scheme as GetAllTerminals, with its own table and expiry, so the two lists
        /// reload independently.
        /// </summary>
        public bool GetAllGamingTables(SqlTransaction trx, out DataTable SoftCountGamingTables)
        {
            SoftCountGamingTables = new DataTable();

            try
            {
                if (SoftCountGamingTables_internal != null && SoftCountGamingTables_internal.Rows.Count > 0 && SoftCountGamingTables_next_refresh >= WGDB.Now)
                {
                    SoftCountGamingTables = SoftCountGamingTables_internal;
                    return true;
                }

                using (var command = new SqlCommand(Queries.GetAllGamingTablesQuery(), trx.Connection, trx))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader != null && reader.HasRows)
                        {
                            // If mapping fails, the cache stays as it was and false is returned
                            // with whatever table the mapper produced.
                            if (Mappers.MapperGetAllGamingTables(reader, out SoftCountGamingTables))
                            {
                                SoftCountGamingTables_internal = SoftCountGamingTables;
                                SoftCountGamingTables_next_refresh = WGDB.Now.AddMinutes(5);
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message(@"Error: " + GetType().Name + @" - " + MethodBase.GetCurrentMethod().Name + @" ");
                Log.Exception(ex);
            }

            return false;
        }
    }
}
