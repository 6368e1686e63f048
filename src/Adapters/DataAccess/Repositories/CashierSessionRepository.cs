/*
 * Looks up a cashier session by its id, or the cashier session id tied to a money collection,
 * through the caller's transaction. The query object supplies the SQL text, and the mapper turns
 * the first row read into the result. Errors are logged with the key and reported as false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CashierSessionRepository : BaseRepository, ICashierSessionRepository
    {
        #region Properties

        ICashierSessionQuery Queries { get; }
        ICashierSessionMapper Mappers { get; }

        #endregion Properties

        #region Ctor

        public CashierSessionRepository(ICashierSessionQuery queries, ICashierSessionMapper mappers) 
        {
            Queries = queries;
            Mappers = mappers;
        }

        #endregion Ctor

        #region Methods

        public bool GetCashierSession(long cashierSessionId, SqlTransaction trx, out CashierSession cashierSession)
        {
            // Starts with an empty CashierSession, not null, so when no row matches the method
            // returns true with that default object. Callers cannot tell "not found" apart from
            // the return value alone.
            cashierSession = new CashierSession();

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlCashierSession(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pCashierSessionId", SqlDbType.BigInt).Value = cashierSessionId;

                    using (SqlDataReader _sql_reader = _sql_cmd.ExecuteReader())
                    {
                        // A row that the mapper cannot map makes the result false; otherwise the
                        // mapper's out value replaces the default object.
                        if (_sql_reader.Read() && !Mappers.MapperGetSqlCageSession(_sql_reader, out cashierSession))
                            return false;
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : cashierSessionId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, cashierSessionId));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetCashierSessionId(long MoneyCollectionId, SqlTransaction trx, out long CashierSessionId)
        {
            // Unlike GetCashierSession, a missing row gives false here. True comes only from a
            // first row that the mapper accepted, and the id stays 0 in every other case.
            CashierSessionId = 0;
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetCashierSessionId(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;

                    using (SqlDataReader _sql_reader = _sql_cmd.ExecuteReader())
                    {
                        if (_sql_reader.Read() && Mappers.MapperGetCashierSessionId(_sql_reader, out CashierSessionId))
                            return true;
                    }
                }
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : MoneyCollectionId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, MoneyCollectionId));
                Log.Exception(_ex);
            }

            return false;
        }

        #endregion Methods
    }
}
