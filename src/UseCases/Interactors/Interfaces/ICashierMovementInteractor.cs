#region Using

using System.Data;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// Get needs a transaction, while the partial-info read has overloads both with and without
    /// one.
    /// </summary>
    public interface ICashierMovementInteractor : IBaseInteractor
    {
        /// <summary>
        /// Get
        /// </summary>
        /// <param name="cashierMovementId"></param>
        /// <param name="trx"></param>
        /// <param name="cashierMovement"></param>
        /// <returns></returns>
        bool Get(long cashierMovementId, SqlTransaction trx, out CashierMovement cashierMovement);

        /// <summary>
        /// GetPartialInfoCashierMovementByCageMovementId
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, out DataTable table);

        /// <summary>
        /// GetPartialInfoCashierMovementByCageMovementId
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="trx"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetPartialInfoCashierMovementByCageMovementId(long cageMovementId, string defaultIsoCode, SqlTransaction trx, out DataTable table);
    }
}
