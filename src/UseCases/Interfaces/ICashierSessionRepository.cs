#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// GetCashierSessionId requires a transaction here.
    /// </summary>
    public interface ICashierSessionRepository : IBaseRepository
    {
        /// <summary>
        /// GetCashierSession
        /// </summary>
        /// <param name="cashierSessionId"></param>
        /// <param name="trx"></param>
        /// <param name="cashierSession"></param>
        /// <returns></returns>
        bool GetCashierSession(long cashierSessionId, SqlTransaction trx, out CashierSession cashierSession);

        /// <summary>
        /// GetCashierSessionId
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="trx"></param>
        /// <param name="CashierSessionId"></param>
        /// <returns></returns>
        bool GetCashierSessionId(long MoneyCollectionId, SqlTransaction trx, out long CashierSessionId);
    }
}
