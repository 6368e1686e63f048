/*
 * Reads cashier movements through the cashier movement repository held by the data access manager.
 * Every argument goes to the repository as given, the data comes back in out parameters, and the
 * repository's boolean result is returned. The partial-info lookup has two overloads: one joins
 * the caller's SqlTransaction and the other passes no transaction.
 */
using System.Data;
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Mappers.Interface;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CashierMovementInteractor: BaseInteractor, ICashierMovementInteractor
    {
        
        public CashierMovementInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }
        
        public bool Get(long cashierMovementId, SqlTransaction trx, out CashierMovement cashierMovement)
        {
            return DataAccessManager.CashierMovementRepository.Get(cashierMovementId, trx, out cashierMovement);
        }

        /// <summary>
        /// The default ISO code and the cage movement id are forwarded as given; the interactor
        /// checks neither of them.
        /// </summary>
        public bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, SqlTransaction trx, out DataTable table)
        {
            return DataAccessManager.CashierMovementRepository.GetPartialInfoCashierMovementByCageMovementId(cageMovementId, defaultIsoCode, trx, out table);
        }

        public bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, out DataTable table)
        {
            return DataAccessManager.CashierMovementRepository.GetPartialInfoCashierMovementByCageMovementId(cageMovementId, defaultIsoCode, out table);
        }
    }
}
