#region Using

using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Constants.Legacy.Cages;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// The overload with a transaction also takes cashierSession, which defaults to -1. The
    /// overload without a transaction has no such parameter.
    /// </summary>
    public interface IInfoInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetInfoMoneyCollection
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="operationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="cashierMovementId"></param>
        /// <param name="trx"></param>
        /// <param name="moneyCollectionData"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="terminalIsoCode"></param>
        /// <param name="info"></param>
        /// <param name="cashierSession"></param>
        bool GetInfoMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cashierMovementId, SqlTransaction trx, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, out InfoDto info, long cashierSession = -1);

        /// <summary>
        /// GetInfoMoneyCollection
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="operationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="cashierMovementId"></param>
        /// <param name="moneyCollectionData"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="terminalIsoCode"></param>
        /// <param name="info"></param>
        bool GetInfoMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cashierMovementId, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, out InfoDto info);
    }
}
