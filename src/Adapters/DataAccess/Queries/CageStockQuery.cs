/*
 * Builds the SQL text that adds a quantity to one cage stock row, identified by ISO code,
 * denomination, currency type and vault, and inserts that row when it does not exist yet. The
 * method only returns a string: the caller binds @pIsoCode, @pDenomination, @pCurrencyType,
 * @pVaultId and @pQuantity and runs it. The lock hints on the existence check last until the
 * caller's transaction ends.
 */
using System.Text;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
    public class CageStockQuery : BaseQuery,ICageStockQuery
    {
        #region ICageStockQuery Members

        /// <summary>
        /// UpdateCageStock
        /// </summary>
        /// <returns>Sql Query.</returns>
        public string GetSqlUpdateCageStock()
        {

            StringBuilder _sql;

            _sql = new StringBuilder();

            // The existence check, the UPDATE and the INSERT must use the same four key columns;
            // if they differed, the check could find a row that the UPDATE then misses, and
            // nothing would change.
            _sql.AppendLine(" IF EXISTS ( SELECT   1                                         ");
            _sql.AppendLine("               FROM   CAGE_STOCK WITH (UPDLOCK, HOLDLOCK)       ");
            _sql.AppendLine("              WHERE   CGS_ISO_CODE       = @pIsoCode            ");
            _sql.AppendLine("                AND   CGS_DENOMINATION       = @pDenomination   ");
            _sql.AppendLine("                AND   CGS_CAGE_CURRENCY_TYPE = @pCurrencyType   ");
            _sql.AppendLine("                AND   CGS_VAULT_ID = @pVaultId )                ");
            _sql.AppendLine("  UPDATE   CAGE_STOCK                                           ");
            // The quantity is added rather than assigned, so a negative @pQuantity lowers the
            // stock. For example, a stored 10 with @pQuantity 5 becomes 15, and with -3 it becomes
            // 7.
            _sql.AppendLine("     SET  CGS_QUANTITY        = CGS_QUANTITY + @pQuantity       ");
            _sql.AppendLine("   WHERE  CGS_ISO_CODE        = @pIsoCode                       ");
            _sql.AppendLine("     AND  CGS_DENOMINATION    = @pDenomination                  ");
            _sql.AppendLine("     AND  CGS_CAGE_CURRENCY_TYPE = @pCurrencyType               ");
            _sql.AppendLine("     AND  CGS_VAULT_ID = @pVaultId                              ");
            _sql.AppendLine(" ELSE                                                           ");           
            // The check holds its key range locked until the transaction ends, so a second caller
            // waits for this insert and then takes the UPDATE branch.
            _sql.AppendLine("     INSERT INTO   CAGE_STOCK                                   ");      
            _sql.AppendLine("                 ( CGS_ISO_CODE                                 ");  
            _sql.AppendLine("                 , CGS_DENOMINATION                             ");    
            _sql.AppendLine("                 , CGS_QUANTITY                                 ");  
            _sql.AppendLine("                 , CGS_CAGE_CURRENCY_TYPE                       ");  
            _sql.AppendLine("                 , CGS_VAULT_ID                                 ");  
            _sql.AppendLine("                 )                                              ");  
            // A new row starts at @pQuantity, which gives the same result as adding to zero: a
            // first call with 5 stores 5.
            _sql.AppendLine("          VALUES                                                ");   
            _sql.AppendLine("                 ( @pIsoCode                                    ");  
            _sql.AppendLine("                 , @pDenomination                               ");   
            _sql.AppendLine("                 , @pQuantity                                   ");  
            _sql.AppendLine("                 , @pCurrencyType                               ");  
            _sql.AppendLine("                 , @pVaultId                                    ");  
            _sql.AppendLine("                 )                                              ");

            // Each call builds a new string, so callers share no builder state.
            return _sql.ToString();
        } // UpdateCageStock

        #endregion
        
    } // CageStockQuery
} // Bralavia.Business.Cage.Adapters.DataAccess.Queries
