#region Using

using System.Data;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// Mirrors ICashierMovementInteractor member for member.
    /// </summary>
    public interface ICashierMovementRepository : IBaseRepository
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
