/*
 * Writes cage stock rows to the database inside a transaction that the caller supplies. The query
 * object provides the SQL text. A SqlDataAdapter binds the ISO_CODE, DENOMINATION, QUANTITY and
 * VAULT_ID columns of each row to that command's parameters. Failures are logged and turned into a
 * false result rather than thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Enums;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    public class CageStockRepository : BaseRepository, ICageStockRepository
    {
        #region Properties

        ICageStockQuery Query { get; }
        ICageStockMapper Mapper { get; }

        #endregion Properties

        #region Ctor

        public CageStockRepository(ICageStockQuery query, ICageStockMapper mapper)
        {
            Query = query;
            Mapper = mapper;

        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Every row sent goes through the insert command only, and the currency type is always
        /// Bills, whatever the table holds. Only rows in the Added state are written; Modified rows
        /// would need an update command. This method returns false after a logged exception.
        /// </summary>
        public bool GetUpdateCageStock(DataTable cageStock, SqlTransaction trx)
        {
            try
            {
                // The command runs on the caller's transaction and its connection, so committing
                // or rolling back stays with the caller. A null trx throws here, and that
                // exception ends in the logged false result.
                using (SqlCommand _sql_cmd = new SqlCommand(Query.GetSqlUpdateCageStock(), trx.Connection, trx))
                {
                    SqlDataAdapter _sql_da = new SqlDataAdapter();
                    _sql_da.InsertCommand = _sql_cmd;
                    _sql_da.InsertCommand.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).SourceColumn = "ISO_CODE";
                    _sql_da.InsertCommand.Parameters.Add("@pDenomination", SqlDbType.Decimal).SourceColumn = "DENOMINATION";
                    _sql_da.InsertCommand.Parameters.Add("@pCurrencyType", SqlDbType.Int).Value = CageCurrencyType.Bills;
                    _sql_da.InsertCommand.Parameters.Add("@pQuantity", SqlDbType.Decimal).SourceColumn = "QUANTITY";
                    _sql_da.InsertCommand.Parameters.Add("@pVaultId", SqlDbType.Int).SourceColumn = "VAULT_ID";

                    // Update runs the insert command once for each Added row and, by default,
                    // stops at the first row that fails. Rows written before the failure have
                    // already been accepted and are no longer Added, so a second call with the
                    // same table does not send them again.
                    _sql_da.Update(cageStock);

                    return true;
                }
            }
            catch (DBConcurrencyException _de_ex)
            {
                // When a command reports zero affected rows, Update raises DBConcurrencyException.
                // That case ends in the same log-and-false path as any other error.
                Log.Exception(_de_ex);
            }
            catch(Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        #endregion Methods
    }
}
