/*
 * Fetches the currency exchange entry for an ISO code and an exchange type. One overload opens its
 * own DB_TRX and delegates to the other. The other runs the query in the given transaction and
 * maps the first row with the injected mapper. Errors are logged with both keys and reported as
 * false.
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
    public class CurrencyExchangeRepository : BaseRepository, ICurrencyExchangeRepository
    {
        #region Properties

        ICurrencyExchangeQuery Query { get; }
        ICurrencyExchangeMapper Mapper { get; }
        #endregion

        #region Ctor

        public CurrencyExchangeRepository(ICurrencyExchangeQuery query, ICurrencyExchangeMapper mapper)
        {
            Query = query;
            Mapper = mapper;
        }

        #endregion

        #region Methods

        public bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, out CurrencyExchange currencyExchange)
        {
            currencyExchange = null;

            try
            {
                // The DB_TRX is disposed before true or false is returned. An exception thrown
                // while creating it is caught and logged below.
                using (DB_TRX _db_trx = new DB_TRX())
                {
                    // The inner call already logs its own errors, so a false from it is passed on
                    // without another log entry.
                    if (!GetCurrencyDescription(iscoCode, currencyExchangeType, _db_trx.SqlTransaction, out currencyExchange))
                        return false;
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : IscoCode: {2}, CurrencyExchangeType: {3}", GetType().Name, MethodBase.GetCurrentMethod().Name, iscoCode, (int)currencyExchangeType));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetCurrencyDescription(string iscoCode, CurrencyExchangeType currencyExchangeType, SqlTransaction trx, out CurrencyExchange CurrencyExchange)
        {
            // Null remains the result when no row matches, and the method still returns true.
            CurrencyExchange = null;
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Query.GetSqlGetCurrencyDescription(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pType", SqlDbType.Int).Value = currencyExchangeType;
                    _sql_cmd.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = iscoCode;

                    using (SqlDataReader _sql_reader = _sql_cmd.ExecuteReader())
                    {
                        // Returns false only when a row exists but the mapper rejects it.
                        if (_sql_reader.Read() && !Mapper.MapperGetCurrencyExchange(_sql_reader, out CurrencyExchange))
                            return false;
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : iscoCode: {2}, currencyExchangeType: {3}", GetType().Name, MethodBase.GetCurrentMethod().Name, iscoCode, (int)currencyExchangeType));
                Log.Exception(_ex);
            }

            return false;
        }

        #endregion Methods
    }
}
