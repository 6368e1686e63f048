/*
 * Builds the SQL text that lists the detail rows of one cage movement, grouped by currency ISO
 * code; the caller must bind @pCageMovementId and run it.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CageMovementDetailQuery : BaseQuery, ICageMovementDetailQuery
    {
        public string GetSqlGetCageMovementDetailsFromCageMovement()
        {
            var sb = new StringBuilder();

            sb.AppendLine("   SELECT   CMD_ISO_CODE                                                ");
            sb.AppendLine("          , CMD_DENOMINATION                                            ");
            sb.AppendLine("          , CMD_QUANTITY                                                ");
            // Rows with a positive quantity get their currency type as TYPE, with null becoming 0;
            // zero or negative quantities get 99, so within each ISO code they sort after every
            // real type. For example, quantity 3 with a null type gives TYPE 0, and quantity 0
            // gives 99.
            sb.AppendLine("          , CASE WHEN CMD_QUANTITY > 0 THEN                             ");
            sb.AppendLine("                ISNULL(CMD_CAGE_CURRENCY_TYPE,0)                        ");
            sb.AppendLine("              ELSE 99 END  AS TYPE                                      ");
            sb.AppendLine("          , CMD_CHIP_ID                                                 ");
            sb.AppendLine("          , ISNULL(CMD_CAGE_CURRENCY_TYPE,0) AS CMD_CAGE_CURRENCY_TYPE  ");
            sb.AppendLine("     FROM   CAGE_MOVEMENT_DETAILS                                       ");
            sb.AppendLine("    WHERE   CMD_MOVEMENT_ID = @pCageMovementId                          ");
            sb.AppendLine(" ORDER BY   CMD_ISO_CODE                                                ");
            sb.AppendLine("          , TYPE ASC                                                    ");
            // Within one ISO code and TYPE, larger denominations come first.
            sb.AppendLine("          , CMD_DENOMINATION DESC                                       ");

            return sb.ToString();
        }
    }
}
