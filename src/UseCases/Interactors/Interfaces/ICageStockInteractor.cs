/*
 * Interactor contract taking a cage stock DataTable and a SqlTransaction and returning a bool,
 * with the same signature as ICageStockRepository.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    public interface ICageStockInteractor : IBaseInteractor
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
