/*
 * Repository contract that fills an out list of CageMovementDetail for one cage movement inside a
 * given SqlTransaction and returns a bool. ICageMovementDetailInteractor exposes the same call and
 * adds an overload with no transaction.
 */
#region Using

using System.Collections.Generic;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface ICageMovementDetailRepository : IBaseRepository
    {
        /// <summary>
        /// GetCageMovementDetailsFromCageMovement
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="cageMovementDetails"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetCageMovementDetailsFromCageMovement(long cageMovementId, SqlTransaction trx, out List<CageMovementDetail> cageMovementDetails);
    }
}
