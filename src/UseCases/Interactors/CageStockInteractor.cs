/*
 * Passes a cage stock DataTable to the cage stock repository inside the caller's SqlTransaction
 * and returns the repository's success flag unchanged, adding no logic of its own.
 */
using System.Data;
using System.Data.SqlClient;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CageStockInteractor : BaseInteractor, ICageStockInteractor
    {


        public CageStockInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        public bool GetUpdateCageStock(DataTable cageStock, SqlTransaction trx)
        {
            return DataAccessManager.CageStockRepository.GetUpdateCageStock(cageStock, trx);
        }
    }
}
