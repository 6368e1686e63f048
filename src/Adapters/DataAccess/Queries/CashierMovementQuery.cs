/*
 * Builds two SQL texts that read cashier movements. One fetches the full row of a single movement
 * by CM_MOVEMENT_ID. The other lists the movements tied to one cage movement through
 * CAGE_CASHIER_MOVEMENT_RELATION, with a normalised ISO code and a computed TYPE. Neither method
 * keeps state. Callers get a new string each time and must bind every named parameter before
 * running it.
 */
using System;
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CashierMovementQuery : BaseQuery, ICashierMovementQuery
    {
        #region ICashierMovementQuery Members

        /// <summary>
        /// Generates a SELECT query to get a specific cashier movement.
        /// </summary>
        /// <returns>Sql Query.</returns>
        public String GetSqlGet()
        {
            StringBuilder _cashierMovementGetSql = new StringBuilder();

            // The selected columns define the row a reader gets back, so any change here changes
            // the result shape for every caller.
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
            // Only @pCashierMovementId is needed. When no movement has that id, the query returns
            // an empty result.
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

            // A NULL code and a code equal to @pIsoCode are both replaced by @pDefaultIsoCode, and
            // other codes pass through unchanged. For example, with @pIsoCode 'AAA' and
            // @pDefaultIsoCode 'BBB', 'AAA' and NULL come back as 'BBB', and 'CCC' stays 'CCC'.
            // The output column keeps the name CM_CURRENCY_ISO_CODE.
            _sql.AppendLine("     SELECT   CASE WHEN CM_CURRENCY_ISO_CODE IS NULL OR CM_CURRENCY_ISO_CODE = @pIsoCode THEN @pDefaultIsoCode           ");
            _sql.AppendLine("                ELSE CM_CURRENCY_ISO_CODE                                                                                ");
            _sql.AppendLine("              END AS CM_CURRENCY_ISO_CODE                                                                                ");
            _sql.AppendLine("            , CM_CURRENCY_DENOMINATION                                                                                   ");
            _sql.AppendLine("            , CM_ADD_AMOUNT                                                                                              ");
            _sql.AppendLine("            , CM_SUB_AMOUNT                                                                                              ");
            _sql.AppendLine("            , CM_INITIAL_BALANCE                                                                                         ");
            _sql.AppendLine("            , CM_TYPE                                                                                                    ");
            // The first matching branch wins. A code equal to @pIsoCode yields
            // @pCurrencyTypeChipsRedimible. A NULL code does not match it and goes on to the next
            // test, where a denomination above zero or a non-NULL chip id yields
            // CM_CAGE_CURRENCY_TYPE, or 0 if that is NULL. Every other row gets the literal 99.
            // For example, denomination 50 with a NULL cage type gives 0, and denomination 0 with
            // no chip gives 99.
            _sql.AppendLine("            , CASE WHEN CM_CURRENCY_ISO_CODE = @pIsoCode THEN @pCurrencyTypeChipsRedimible                               ");
            _sql.AppendLine("                   WHEN (CM_CURRENCY_DENOMINATION > 0 OR CM_CHIP_ID IS NOT NULL) THEN ISNULL(CM_CAGE_CURRENCY_TYPE,0)    ");
            _sql.AppendLine("                   ELSE 99 END AS TYPE                                                                                   ");
            _sql.AppendLine("            , CM_CHIP_ID AS CHIP_ID                                                                                      ");
            _sql.AppendLine("       FROM   CASHIER_MOVEMENTS                                                                                          ");
            // The inner join drops movements that have no relation row, and it repeats a movement
            // once for each of its relation rows matching @pCageMovementId.
            _sql.AppendLine(" INNER JOIN   CAGE_CASHIER_MOVEMENT_RELATION                                                                             ");
            _sql.AppendLine("         ON   CASHIER_MOVEMENTS.CM_MOVEMENT_ID = CAGE_CASHIER_MOVEMENT_RELATION.CM_MOVEMENT_ID                           ");
            _sql.AppendLine("      WHERE   CAGE_CASHIER_MOVEMENT_RELATION.CGM_MOVEMENT_ID = @pCageMovementId                                          ");
            // Each of the three excluded types must be bound to a value. A NULL here makes the <>
            // test unknown for every row, which empties the result.
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMOvementCageCahierCollectDropboxGamingTable                                            ");
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMovementCageCashierCollectTips                                                         ");
            _sql.AppendLine("        AND   CM_TYPE <> @pCashierMovementCageCashierCollectTipsGamingTable                                              ");
            // Rows come out grouped by currency, with ascending denominations inside each group.
            _sql.AppendLine("   ORDER BY   CM_CURRENCY_ISO_CODE, CM_CURRENCY_DENOMINATION                                                             ");

            // A new string is built per call, with no shared builder.
            return _sql.ToString();
        } // GetSqlGetPartialInfoCashierMovementByCageMovementId

        #endregion
    } // CashierMovementQuery
} // Bralavia.Business.Cage.Adapters.DataAccess.Queries
