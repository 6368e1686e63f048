/*
 * Builds two independent SQL lookups. One reads the full row of a cashier session by
 * CS_SESSION_ID. The other reads the cashier session id stored on a money collection, by
 * MC_COLLECTION_ID. Each method returns a newly built string, shares no state with the other and
 * needs only its own single parameter bound by the caller.
 */
using System;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CashierSessionQuery : BaseQuery, ICashierSessionQuery
    {
        #region ICashierSessionQuery Members

        /// <summary>
        /// Query for get a specific Bralavia and extended cashier session.
        /// </summary>
        /// <returns>Sql Query.</returns>
        public String GetSqlCashierSession()
        {
            StringBuilder _cashierSessionGetSql = new StringBuilder();

            // This column list fixes what callers receive for a session, so adding or reordering
            // columns changes the shape of every result.
            _cashierSessionGetSql.AppendLine(" SELECT   CS_SESSION_ID                      ");
            _cashierSessionGetSql.AppendLine("        , CS_NAME                            ");
            _cashierSessionGetSql.AppendLine("        , CS_CASHIER_ID                      ");
            _cashierSessionGetSql.AppendLine("        , CS_USER_ID                         ");
            _cashierSessionGetSql.AppendLine("        , CS_OPENING_DATE                    ");
            _cashierSessionGetSql.AppendLine("        , CS_CLOSING_DATE                    ");
            _cashierSessionGetSql.AppendLine("        , CS_STATUS                          ");
            _cashierSessionGetSql.AppendLine("        , CS_BALANCE                         ");            
            _cashierSessionGetSql.AppendLine("        , CS_OTHER_BALANCE_1                 ");     
            _cashierSessionGetSql.AppendLine("        , CS_OTHER_BALANCE_2                 ");     
            _cashierSessionGetSql.AppendLine("        , CS_TAX_A_PCT                       ");            
            _cashierSessionGetSql.AppendLine("        , CS_TAX_B_PCT                       ");            
            _cashierSessionGetSql.AppendLine("        , CS_COLLECTED_AMOUNT                ");     
            _cashierSessionGetSql.AppendLine("        , CS_SALES_LIMIT                     ");     
            _cashierSessionGetSql.AppendLine("        , CS_TOTAL_SOLD                      ");     
            _cashierSessionGetSql.AppendLine("        , CS_MB_SALES_LIMIT                  ");     
            _cashierSessionGetSql.AppendLine("        , CS_MB_TOTAL_SOLD                   ");     
            _cashierSessionGetSql.AppendLine("        , CS_SESSION_BY_TERMINAL             ");  
            _cashierSessionGetSql.AppendLine("        , CS_HISTORY                         ");              
            _cashierSessionGetSql.AppendLine("        , CS_GAMING_DAY                      ");  
            _cashierSessionGetSql.AppendLine("        , CS_SHORT_OVER_HISTORY              ");     
            _cashierSessionGetSql.AppendLine("        , CS_HAS_PINPAD_OPERATIONS           ");   
            _cashierSessionGetSql.AppendLine("        , CS_VENUE_ID                        ");                           
            _cashierSessionGetSql.AppendLine("   FROM   CASHIER_SESSIONS                   ");
            // Only @pCashierSessionId is bound. An unknown id returns no row instead of raising an
            // error.
            _cashierSessionGetSql.AppendLine("  WHERE   CS_SESSION_ID = @pCashierSessionId ");

            return _cashierSessionGetSql.ToString();
        } // GetSqlCashierSession

        /// <summary>
        /// Query for get a specific cashier session id.
        /// </summary>
        /// <returns>Sql Query.</returns>
        public String GetCashierSessionId()
        {
            StringBuilder _cashierSessionGetSql = new StringBuilder();

            // An unknown @pMoneyCollectionId returns no row. If MC_CASHIER_SESSION_ID can hold
            // NULL, a found row may still carry no session id, and the caller has to tell these
            // two cases apart.
            _cashierSessionGetSql.AppendLine("    SELECT   MC_CASHIER_SESSION_ID                  ");
            _cashierSessionGetSql.AppendLine("      FROM   MONEY_COLLECTIONS                      ");
            _cashierSessionGetSql.AppendLine("     WHERE   MC_COLLECTION_ID = @pMoneyCollectionId ");

            // Each call builds a new string, so nothing is shared between calls.
            return _cashierSessionGetSql.ToString();
        } // GetCashierSessionId
        
        #endregion
    } // CashierSessionQuery
} // Bralavia.Business.Cage.Adapters.DataAccess.Queries
