/*
 * Interactor contract that loads the detail rows of one cage movement into an out list of
 * CageMovementDetail and reports success as a bool. One overload runs inside a caller-supplied
 * SqlTransaction and the other takes none. The matching ICageMovementDetailRepository offers only
 * the transaction form.
 */
#region Using

using System.Collections.Generic;

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    public interface ICageMovementDetailInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetCageMovementDetailsFromCageMovement
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="cageMovementDetails"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetCageMovementDetailsFromCageMovement(long cageMovementId, SqlTransaction trx, out List<CageMovementDetail> cageMovementDetails);

        /// <summary>
        /// GetCageMovementDetailsFromCageMovement
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="cageMovementDetails"></param>
        /// <returns></returns>
        bool GetCageMovementDetailsFromCageMovement(long cageMovementId, out List<CageMovementDetail> cageMovementDetails);
    }
}
