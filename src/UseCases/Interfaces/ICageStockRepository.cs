/*
 * Repository contract taking a cage stock DataTable and a SqlTransaction and returning a bool. It
 * is reached through IDataAccessManager.CageStockRepository.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface ICageStockRepository : IBaseRepository
    {
        /// <summary>
        /// GetUpdateCageStock
        /// </summary>
        /// <param name="cageStock"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetUpdateCageStock(DataTable cageStock, SqlTransaction trx);
    }
}
