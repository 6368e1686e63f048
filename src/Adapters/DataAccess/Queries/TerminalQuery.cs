/*
 * Builds parameterized SQL text for reading terminal and gaming table data. Each method creates
 * its own StringBuilder and returns the finished string without running it, so the caller must
 * execute it and bind the named parameters it uses: @pCashierId, @pFloorId or @pCashierMovementId.
 * The two list queries take no parameters. No state is shared between calls, so the methods can be
 * called in any order.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class TerminalQuery : BaseQuery, ITerminalQuery
    {
        /// <summary>
        /// Gets the terminal type based on cashier id parameters
        /// </summary>
        /// <returns></returns>
        public string GetSqlGetTerminalTypeByCashierId()

        {
            StringBuilder sb = new StringBuilder();

            // The inner join drops cashier links whose terminal id has no TERMINALS row, so the
            // result has one row per matching link and is empty when the cashier has none.
            sb.AppendLine("     SELECT   TE_TERMINAL_TYPE                ");
            sb.AppendLine("       FROM   CASHIER_TERMINALS               ");
            sb.AppendLine(" INNER JOIN   TERMINALS                       ");
            sb.AppendLine("         ON   TE_TERMINAL_ID = CT_TERMINAL_ID ");
            sb.AppendLine("      WHERE   CT_CASHIER_ID = @pCashierId     ");

            return sb.ToString();
        }

        /// <summary>
        /// Gets the terminal type based on floor id parameters
        /// </summary>
        /// <returns></returns>
        public string GetSqlGetTerminalTypeByFloorId()
        {
            StringBuilder sb = new StringBuilder();

            // Returns one TE_TERMINAL_TYPE row per terminal on the floor, so type values can
            // repeat, and no rows when the floor id matches no terminal.
            sb.AppendLine(" SELECT   TE_TERMINAL_TYPE         ");
            sb.AppendLine("   FROM   TERMINALS                ");
            sb.AppendLine("  WHERE   TE_FLOOR_ID = @pFloorId  ");
            return sb.ToString();
        }

        /// <summary>
        /// Provides the information about terminal related to cashier movement
        /// </summary>        
        /// <returns></returns>
        public string GetTerminalByCashierMovementId()
        {
            StringBuilder sb = new StringBuilder();
            
            // Only terminals whose money collection has an add/subtract amount row for
            // @pCashierMovementId are returned; both of those joins are inner, so a movement with
            // no such row yields an empty result.
            sb.AppendLine("      SELECT                                                         ");
            sb.AppendLine("             te_terminal_id                                          ");
            sb.AppendLine("           , te_collection_type                                      ");
            // When the left join finds no communication type for the terminal, or its data type is
            // null, the column comes back as 1, so readers never see a null here.
            sb.AppendLine("           , ISNULL(sct_data_type, 1) AS sct_data_type               ");
            sb.AppendLine("      FROM terminals                                                 ");
            sb.AppendLine("INNER JOIN money_collections                                         ");
            // The 1 = 1 term is always true and only lets each real join condition begin with AND.
            sb.AppendLine("        ON 1 = 1                                                     ");
            sb.AppendLine("       AND mc_terminal_id = te_terminal_id                           ");
            sb.AppendLine("INNER JOIN money_collections_add_sub_amount                          ");
            sb.AppendLine("                ON  1 = 1                                            ");
            sb.AppendLine("                AND mc_collection_id = mcasa_money_collection_id     ");
            sb.AppendLine("                AND mcasa_cashier_movement_id = @pCashierMovementId  ");            
            sb.AppendLine("LEFT JOIN smib_communication_type                                    ");
            sb.AppendLine("                ON  1 = 1                                            ");
            sb.AppendLine("                AND te_smib2egm_comm_type=sct_id                     ");

            return sb.ToString();
        }

        /// <summary>
        /// Provides the list of all terminals
        /// </summary>
        /// <returns>
        /// TERMINAL_ID : TERMINAL ID
        /// FLOOR_ID    : FLOOR ID
        /// BASE_NAME   : BASE STATION ID
        /// EXTERNAL_ID : EXTERNAL ID
        /// STACKER_ID  : STACKER ASSIGNED
        /// ISO_CODE    : ISO CODE CURRENCY
        /// </returns>
        public string GetAllTerminalsQuery()
        {
            StringBuilder _sb = new StringBuilder();

            // Rows start from TERMINALS_LAST_CHANGED, and the inner join keeps only ids that also
            // exist in TERMINALS. The left join to STACKERS leaves STACKER_ID null when no stacker
            // is preassigned and repeats the terminal once per stacker when several are; for
            // example, two preassigned stackers give two rows for that terminal.
            _sb.AppendLine("      SELECT    TLC.TLC_TERMINAL_ID     AS TERMINAL_ID           ");
            _sb.AppendLine("              , TE.TE_FLOOR_ID          AS FLOOR_ID              ");
            _sb.AppendLine("              , TLC.TLC_BASE_NAME       AS BASE_NAME             ");
            _sb.AppendLine("              , TE.TE_EXTERNAL_ID       AS EXTERNAL_ID           ");
            _sb.AppendLine("              , ST.ST_STACKER_ID        AS STACKER_ID            ");
            _sb.AppendLine("              , TE.TE_ISO_CODE          AS ISO_CODE              ");
            _sb.AppendLine("        FROM    TERMINALS_LAST_CHANGED  AS TLC                   ");
            _sb.AppendLine("  INNER JOIN    TERMINALS               AS TE                    ");
            _sb.AppendLine("             ON TE.TE_TERMINAL_ID = TLC.TLC_TERMINAL_ID          ");
            _sb.AppendLine("   LEFT JOIN    STACKERS                AS ST                    ");
            _sb.AppendLine("             ON ST.ST_TERMINAL_PREASSIGNED = TLC.TLC_TERMINAL_ID ");
            _sb.AppendLine("    ORDER BY    TE.TE_TERMINAL_ID                                ");

            return _sb.ToString();

        }

        /// <summary>
        /// Gets all the gaming tables query
        /// </summary>
        /// <returns>
        /// GAMING_TABLE_ID : GAMING TABLE'S ID
        /// FLOOR_ID        : FLOOR'S ID
        /// NAME            : GAMING TABLE'S NAME
        /// ISO_CODE        : GAMING TABLE'S CURRENCY ISO CODE
        /// TABLE_CODE      : GAMING TABLE'S CODE
        /// </returns>
        public string GetAllGamingTablesQuery()
        {
            StringBuilder _sb = new StringBuilder();

            // Lists every row of GAMING_TABLES. ORDER BY names the GAMING_TABLE_ID alias from the
            // select list, which SQL Server accepts, so the rows are sorted by GT_GAMING_TABLE_ID.
            _sb.AppendLine("  SELECT    GT_GAMING_TABLE_ID  AS GAMING_TABLE_ID ");
            _sb.AppendLine("            , GT_FLOOR_ID       AS FLOOR_ID        ");
            _sb.AppendLine("            , GT_NAME           AS NAME            ");
            _sb.AppendLine("            , GT_CUR_ISO_CODE   AS ISO_CODE        ");
            _sb.AppendLine("            , GT_CODE           AS TABLE_CODE      ");
            _sb.AppendLine("  FROM      GAMING_TABLES                          ");
            _sb.AppendLine("  ORDER BY  GAMING_TABLE_ID                        ");

            return _sb.ToString();
        }
    }

}
