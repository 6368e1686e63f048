/*
 * Builds the SQL text that reads a currency's description from CURRENCY_EXCHANGE by ISO code and
 * type, with @pIsoCode and @pType bound by the caller.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CurrencyExchangeQuery : BaseQuery, ICurrencyExchangeQuery
    {
        #region ICurrencyExchangeQuery Members

        /// <summary>
        /// GetSqlGetCurrencyDescription
        /// </summary>
        /// <returns>Sql Query.</returns>
        public string GetSqlGetCurrencyDescription()
        {
            StringBuilder _sql;


            _sql = new StringBuilder();

            // ISNULL turns a NULL description into an empty string. A missing (code, type) pair
            // still returns no row, so callers must handle both cases.
            _sql.AppendLine(" SELECT   ISNULL(CE_DESCRIPTION,'') AS CE_DESCRIPTION  ");
            _sql.AppendLine("   FROM   CURRENCY_EXCHANGE                            ");
            _sql.AppendLine("  WHERE   CE_CURRENCY_ISO_CODE = @pIsoCode             ");
            _sql.AppendLine("    AND   CE_TYPE = @pType                             ");

            return _sql.ToString();
        } // GetSqlGetCurrencyDescription
        
        #endregion
    } // CurrencyExchangeQuery
} // Bralavia.Business.Cage.Adapters.DataAccess.Queries
