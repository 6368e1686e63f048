/*
 * Reads cashier movement data, either through the caller's transaction or through a DB_TRX opened
 * for the call. The injected query object supplies the SQL text. A single movement is turned into
 * an entity by the mapper, while partial movement info is filled into a DataTable. Errors raised
 * while a query runs are logged with the key that was passed in, and the method returns false
 * instead of throwing.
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
using Bralavia.Enums;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CashierMovementRepository : BaseRepository, ICashierMovementRepository
    {
        #region Properties

        ICashierMovementQuery Queries { get; }
        ICashierMovementMapper Mappers { get; }

        #endregion

        #region Ctor's

        public CashierMovementRepository(ICashierMovementQuery queries, ICashierMovementMapper mappers)
        {
            Queries = queries;
            Mappers = mappers;
        }

        #endregion

        #region Methods

        public bool Get(long cashierMovementId, SqlTransaction trx, out CashierMovement cashierMovement)
        {
            // Null stays the result when no row matches, and the method still returns true in that
            // case. Callers must therefore check for null as well as the return value. Only the
            // first row read is mapped.
            cashierMovement = null;

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGet(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pCashierMovementId", SqlDbType.BigInt).Value = cashierMovementId;

                    using (SqlDataReader _sql_reader = _sql_cmd.ExecuteReader())
                    {
                        // False here means a row was found but the mapper could not build the
                        // entity; the reader is disposed on the way out.
                        if (_sql_reader.Read() && !Mappers.MapperGetCashierMovement(_sql_reader, out cashierMovement))
                            return false;
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : cashierMovementId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, cashierMovementId));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, SqlTransaction trx, out DataTable table)
        {
            // The table is created before the query runs, so after a failure the caller gets an
            // empty or partly filled table rather than null.
            table = new DataTable();

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetPartialInfoCashierMovementByCageMovementId(), trx.Connection, trx))
                {
                    // This ISO code and the three movement codes below are fixed values that the
                    // query's SQL compares against; none of them comes from the arguments.
                    _sql_cmd.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = "X01";
                    _sql_cmd.Parameters.Add("@pDefaultIsoCode", SqlDbType.NVarChar).Value = defaultIsoCode;
                    _sql_cmd.Parameters.Add("@pCurrencyTypeChipsRedimible", SqlDbType.Int).Value = (int)CageCurrencyType.ChipsRedimible;
                    _sql_cmd.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).Value = cageMovementId;

                    _sql_cmd.Parameters.Add("@pCashierMOvementCageCahierCollectDropboxGamingTable", SqlDbType.Int).Value = 207;
                    _sql_cmd.Parameters.Add("@pCashierMovementCageCashierCollectTips", SqlDbType.Int).Value = 209;
                    _sql_cmd.Parameters.Add("@pCashierMovementCageCashierCollectTipsGamingTable", SqlDbType.Int).Value = 210;

                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        // Zero matching rows still returns true with an empty table.
                        _sql_da.Fill(table);
                    }
                }

                return true;
            }
            catch(Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : cageMovementId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, cageMovementId));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, out DataTable table)
        {
            // This overload runs the query in a DB_TRX opened for this call and disposed when it
            // returns. An exception thrown while creating the DB_TRX is not caught here and
            // reaches the caller.
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return GetPartialInfoCashierMovementByCageMovementId(cageMovementId, defaultIsoCode, _db_trx.SqlTransaction, out table);
            }
        }

        #endregion Methods
    }
}
