#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// GetCashierSessionId has no transaction overload here, though the repository version takes
    /// one.
    /// </summary>
    public interface ICashierSessionInteractor : IBaseInteractor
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
        /// <param name="CashierSessionId"></param>
        /// <returns></returns>
        bool GetCashierSessionId(long MoneyCollectionId, out long CashierSessionId);
    }
}
