/*
 * Looks up cashier sessions through the cashier session repository. The session lookup runs inside
 * a transaction the caller owns, while the session-id lookup runs inside one the interactor opens
 * itself.
 */
using System.Data.SqlClient;
using Bralavia.Database;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class CashierSessionInteractor : BaseInteractor, ICashierSessionInteractor
    {

        public CashierSessionInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }
        
        public bool GetCashierSession(long cashierSessionId, SqlTransaction trx, out CashierSession cashierSession)
        {
            return DataAccessManager.CashierSessionRepository.GetCashierSession(cashierSessionId, trx, out cashierSession);
        }

        /// <summary>
        /// Opens its own DB_TRX and hands its SqlTransaction to the repository. The using block
        /// disposes it on return or on an exception, so the caller never handles this transaction.
        /// </summary>
        public bool GetCashierSessionId(long MoneyCollectionId, out long CashierSessionId)
        {
            using (var db = new DB_TRX())
            {
                return DataAccessManager.CashierSessionRepository.GetCashierSessionId(MoneyCollectionId, db.SqlTransaction, out CashierSessionId);
            }
        }
    }
}
