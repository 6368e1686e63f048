/*
 * Builds two SQL texts over CASHIER_MOVEMENTS. One reads every listed column of a single movement
 * by its id. The other returns a summary of the cashier movements linked to one cage movement
 * through CAGE_CASHIER_MOVEMENT_RELATION, normalising the ISO code and deriving a TYPE value. The
 * methods share no state; each returns a fresh string, and the caller binds the named parameters
 * and reads the selected columns.
 */
using System;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CashierMovementDetailQuery : BaseQuery, ICashierMovementDetailQuery
    {
        #region ICashierMovementDetailQuery Members

        /// <summary>
        /// Generates a SELECT query to get a specific cashier movement.
        /// </summary>
        /// <returns>Sql Query.</returns>
        public String GetSqlGet()
        {
            StringBuilder _cashierMovementGetSql = new StringBuilder();

            // This column list fixes the shape of the result, so adding, removing or reordering
            // columns changes what every reader of the row receives.
            _cashierMovementGetSql.AppendLine(" SELECT   CM_MOVEMENT_ID                        ");
            _cashierMovementGetSql.AppendLine("        , CM_SESSION_ID                         ");
            _cashierMovementGetSql.AppendLine("        , CM_CASHIER_ID                         ");
            _cashierMovementGetSql.AppendLine("        , CM_USER_ID                            ");
            _cashierMovementGetSql.AppendLine("        , CM_DATE                               ");
            _cashierMovementGetSql.AppendLine("        , CM_TYPE                               ");
            _cashierMovementGetSql.AppendLine("        , CM_MONEY_TYPE                         ");
            _cashierMovementGetSql.AppendLine("        , CM_ACCOUNT_MOVEMENT_ID                ");
            _cashierMovementGetSql.AppendLine("        , CM_INITIAL_BALANCE                    ");
            _cashierMovementGetSql.AppendLine("        , CM_SUB_AMOUNT                         ");
            _cashierMovementGetSql.AppendLine("        , CM_ADD_AMOUNT                         ");
            _cashierMovementGetSql.AppendLine("        , CM_FINAL_BALANCE                      ");
            _cashierMovementGetSql.AppendLine("        , CM_USER_NAME                          ");
            _cashierMovementGetSql.AppendLine("        , CM_CASHIER_NAME                       ");
            _cashierMovementGetSql.AppendLine("        , CM_CARD_TRACK_DATA                    ");
            _cashierMovementGetSql.AppendLine("        , CM_ACCOUNT_ID                         ");
            _cashierMovementGetSql.AppendLine("        , CM_OPERATION_ID                       ");
            _cashierMovementGetSql.AppendLine("        , CM_DETAILS                            ");
            _cashierMovementGetSql.AppendLine("        , CM_CURRENCY_ISO_CODE                  ");
            _cashierMovementGetSql.AppendLine("        , CM_AUX_AMOUNT                         ");
            _cashierMovementGetSql.AppendLine("        , CM_UNDO_STATUS                        ");        
            _cashierMovementGetSql.AppendLine("        , CM_CURRENCY_DENOMINATION              ");       
            _cashierMovementGetSql.AppendLine("        , CM_GAMING_TABLE_SESSION_ID            ");       
            _cashierMovementGetSql.AppendLine("        , CM_CHIP_ID                            ");       
            _cashierMovementGetSql.AppendLine("        , CM_CAGE_CURRENCY_TYPE                 ");       
            _cashierMovementGetSql.AppendLine("        , CM_CHIPS_SALE_DENOMINATION            ");       
            _cashierMovementGetSql.AppendLine("        , CM_RELATED_ID                         ");            
            _cashierMovementGetSql.AppendLine("        , CM_VENUE_ID                           ");
            _cashierMovementGetSql.AppendLine("   FROM   DBO.CASHIER_MOVEMENTS                 ");
            // The only parameter to bind is @pCashierMovementId, and an id that matches nothing
            // returns no rows rather than an error.
            _cashierMovementGetSql.AppendLine("  WHERE   CM_MOVEMENT_ID = @pCashierMovementId  ");

            return _cashierMovementGetSql.ToString();
        } // GetSqlGet

        
        /// <summary>
        /// GetSqlGetPartialInfoCashierMovementByCageMovementId
        /// </summary>
        /// <returns>Sql Query.</returns>
        public string GetSqlGetPartialInfoCashierMovementByCageMovementId()
        {
            StringBuilder _sql;

            _sql = new StringBuilder();

            // Rows whose code is NULL or equals @pIsoCode report @pDefaultIsoCode, and all others
            // keep their own code. For example, with @pIsoCode 'AAA' and @pDefaultIsoCode 'BBB',
            // rows holding 'AAA' or NULL return 'BBB', while a row holding 'CCC' returns 'CCC'.
            // The result keeps the name CM_CURRENCY_ISO_CODE.
            _sql.AppendLine("     SELECT   CASE WHEN CM_CURRENCY_ISO_CODE IS NULL OR CM_CURRENCY_ISO_CODE = @pIsoCode THEN @pDefaultIsoCode           ");
            _sql.AppendLine("                ELSE CM_CURRENCY_ISO_CODE                                                                                ");
            _sql.AppendLine("              END AS CM_CURRENCY_ISO_CODE                                                                                ");
            _sql.AppendLine("            , CM_CURRENCY_DENOMINATION                                                                                   ");
            _sql.AppendLine("            , CM_ADD_AMOUNT                                                                                              ");
            _sql.AppendLine("            , CM_SUB_AMOUNT                                                                                              ");
            _sql.AppendLine("            , CM_INITIAL_BALANCE                                                                                         ");
            _sql.AppendLine("            , CM_TYPE                                                                                                    ");
            // The branches are tested in order. A stored code equal to @pIsoCode gives
            // @pCurrencyTypeChipsRedimible. A NULL code fails that test, because NULL = value is
            // unknown, and falls through. Next, a positive denomination or a present chip id gives
            // CM_CAGE_CURRENCY_TYPE, or 0 when that is NULL. Anything else gives the literal 99.
            // For example, denomination 0 with no chip gives 99, and denomination 20 with a NULL
            // cage type gives 0.
            _sql.AppendLine("            , CASE WHEN CM_CURRENCY_ISO_CODE = @pIsoCode THEN @pCurrencyTypeChipsRedimible                               ");
            _sql.AppendLine("                   WHEN (CM_CURRENCY_DENOMINATION > 0 OR CM_CHIP_ID IS NOT NULL) THEN ISNULL(CM_CAGE_CURRENCY_TYPE,0)    ");
            _sql.AppendLine("                   ELSE 99 END AS TYPE                                                                                   ");
            _sql.AppendLine("            , CM_CHIP_ID AS CHIP_ID                                                                                      ");
            _sql.AppendLine("       FROM   CASHIER_MOVEMENTS                                                                                          ");
            // Because this is an inner join, a movement with no relation row never appears, and a
            // movement with several relation rows for the same cage movement appears once per
            // relation row.
            _sql.AppendLine(" INNER JOIN   CAGE_CASHIER_MOVEMENT_RELATION                                                                             ");
            _sql.AppendLine("         ON   CASHIER_MOVEMENTS.CM_MOVEMENT_ID = CAGE_CASHIER_MOVEMENT_RELATION.CM_MOVEMENT_ID                           ");
            _sql.AppendLine("      WHERE   CAGE_CASHIER_MOVEMENT_RELATION.CGM_MOVEMENT_ID = @pCageMovementId                                          ");
            // All three type parameters must be bound. If any of them is NULL, CM_TYPE <> NULL is
            // unknown, and every row is filtered out.
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMOvementCageCahierCollectDropboxGamingTable                                            ");
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMovementCageCashierCollectTips                                                         ");
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMovementCageCashierCollectTipsGamingTable                                              ");
            // Sorting by code and then by denomination keeps the rows of each currency together,
            // from the smallest denomination to the largest.
            _sql.AppendLine("   ORDER BY   CM_CURRENCY_ISO_CODE, CM_CURRENCY_DENOMINATION                                                             ");

            // The string is rebuilt on every call, and the method holds nothing between calls.
            return _sql.ToString();
        } // GetSqlGetPartialInfoCashierMovementByCageMovementId

        #endregion
    } // CashierMovementDetailQuery
} // Bralavia.Business.Cage.Adapters.DataAccess.Queries
