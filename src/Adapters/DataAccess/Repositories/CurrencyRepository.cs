/*
 * Loads currency and chip denomination data, and default currency structures for a collection
 * type, into DataTables. Each query has two overloads: one opens a DB_TRX for the call and
 * delegates, and the other runs in the caller's transaction. The SQL for the currencies-and-chips
 * list is generated on each call from the display mode, operation type, TITO mode and ISO code,
 * and then bound to fixed code parameters. Errors are logged with the arguments and reported as
 * false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Database;
using Bralavia.Enums;
using Bralavia.Logger;


namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CurrencyRepository : BaseRepository, ICurrencyRepository
    {
        #region Properties

        ICurrencyQuery Queries { get; }
        ICurrencyMapper Mappers { get; }

        #endregion

        #region Ctor's

        public CurrencyRepository(ICurrencyQuery queries, ICurrencyMapper mappers)
        {
            Queries = queries;
            Mappers = mappers;
        }

        #endregion

        #region Methods

        public bool GetCurrencyDataCurrenciesUnionChips(string defaultIsoCode, ShowDenominationsMode showDenominations, CageOperationType operationType, out DataTable table, bool IsTitoMode, string isoCode = "")
        {
            // This stays null only if opening the DB_TRX throws. Otherwise the inner call replaces
            // it with a table, which may be empty or partly filled after a failure.
            table = null;

            try
            {
                using (DB_TRX _db_trx = new DB_TRX())
                {
                    // The inner overload logs its own errors, so this branch just passes false on.
                    if (!GetCurrencyDataCurrenciesUnionChips(defaultIsoCode, showDenominations, operationType, _db_trx.SqlTransaction, out table, IsTitoMode, isoCode))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : defaultIsoCode: {2}, showDenominations: {3}, operationType: {4}, isoCode: {5}", GetType().Name, MethodBase.GetCurrentMethod().Name, defaultIsoCode, (int)showDenominations, (int)operationType, isoCode));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetCurrencyDataCurrenciesUnionChips(string defaultIsoCode, ShowDenominationsMode showDenominations, CageOperationType operationType, SqlTransaction trx, out DataTable table, bool IsTitoMode, string isoCode = "")
        {
            // Created before the query runs, so callers of this overload never receive null, even
            // after a failure.
            table = new DataTable();

            try
            {
                // The query object builds different SQL depending on these four arguments. The
                // text can change from call to call while the parameter set below stays the same.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetCurrencyDataCurrenciesUnionChips(showDenominations, operationType, IsTitoMode, isoCode), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pDefaultIsoCode", SqlDbType.NVarChar).Value = defaultIsoCode;
                    // isoCode is bound even when it holds its empty default; how that narrows the
                    // result is left to the generated SQL.
                    _sql_cmd.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = isoCode;

                    // These codes are fixed values that the generated SQL matches against. Change
                    // them only together with the database.
                    _sql_cmd.Parameters.Add("@pCageTicketCode", SqlDbType.Int).Value = CageControlConstants.TICKETS_CODE;
                    _sql_cmd.Parameters.Add("@pCageCoinsCode", SqlDbType.Int).Value = -100;
                    _sql_cmd.Parameters.Add("@pCageBankCardCode", SqlDbType.Int).Value = -1;
                    _sql_cmd.Parameters.Add("@pCageCheckCode", SqlDbType.Int).Value = -2;
                    _sql_cmd.Parameters.Add("@pCageCard2GoCode", SqlDbType.Int).Value = -6;
                    _sql_cmd.Parameters.Add("@pCageCreditLines", SqlDbType.Int).Value = -7;

                    // The chips color code is sent as text, unlike the integer codes above.
                    _sql_cmd.Parameters.Add("@pCageChipsColorCode", SqlDbType.NVarChar).Value = CageControlConstants.CHIPS_COLOR;

                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        // Zero matching rows still returns true with an empty table.
                        _sql_da.Fill(table);
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : defaultIsoCode: {2}, showDenominations: {3}, operationType: {4}, isoCode: {5}", GetType().Name, MethodBase.GetCurrentMethod().Name, defaultIsoCode, (int)showDenominations, (int)operationType, isoCode));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetDefaultCurrenciesStruct(int collectionType, out DataTable table)
        {
            table = null;

            try
            {
                // Same pattern as the overload above: a DB_TRX opened for this call and disposed
                // on return, with the inner overload doing the work and the logging.
                using (DB_TRX _db_trx = new DB_TRX())
                {
                    if (!GetDefaultCurrenciesStruct(collectionType, _db_trx.SqlTransaction, out table))
                        return false;
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : collectionType: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, collectionType));
                Log.Exception(_ex);
            }

            return false;
        }

        public bool GetDefaultCurrenciesStruct(int collectionType, SqlTransaction trx, out DataTable table)
        {
            // This overload hands an empty table, not null, to the caller whether the query
            // succeeds, finds nothing or fails.
            table = new DataTable();

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlDefaultCurrenciesStruct(), trx.Connection, trx))
                {
                    // collectionType is the only input, and the SQL text itself is fixed.
                    _sql_cmd.Parameters.Add("@pCollectionType", SqlDbType.Int).Value = collectionType;

                    using (SqlDataAdapter _sql_da = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_da.Fill(table);
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : collectionType: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, collectionType));
                Log.Exception(_ex);
            }

            return false;
        }

        #endregion Methods
    }
}
