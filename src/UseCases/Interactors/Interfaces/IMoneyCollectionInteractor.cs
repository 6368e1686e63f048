#region Using

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Constants.Legacy.Cages;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// GetInfoDataByCageMovementIdOrCashierMovementId defaults both ids to -1. A caller passes one
    /// of them to pick the lookup key.
    /// </summary>
    public interface IMoneyCollectionInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetMoneyCollection
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="operationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="trx"></param>
        /// <param name="moneyCollectionData"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="terminalIsoCode"></param>
        /// <param name="cashierSession"></param>
        bool GetMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, SqlTransaction trx, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, long cashierSession);

        /// <summary>
        /// GetMoneyCollection
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="operationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="moneyCollectionData"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="terminalIsoCode"></param>
        /// <param name="cashierSession"></param>
        bool GetMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, long cashierSession);

        /// <summary>
        /// GetMoneyCollectionDetails
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="operationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="terminalIsoCode"></param>
        /// <param name="trx"></param>
        /// <param name="moneyCollectionDetails"></param>
        /// <param name="cageMovementId"></param>
        bool GetMoneyCollectionDetails(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, string terminalIsoCode, SqlTransaction trx, out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails);

        /// <summary>
        /// GetPendingMoneyCollectionId
        /// </summary>
        /// <param name="stackerId"></param>
        /// <param name="trx"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="floorId"></param>
        /// <returns></returns>
        bool GetPendingMoneyCollectionId(long stackerId, string floorId, SqlTransaction trx, out long moneyCollectionId);

        /// <summary>
        /// GetPendingMoneyCollectionId
        /// </summary>
        /// <param name="stackerId"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="floorId"></param>
        /// <returns></returns>
        bool GetPendingMoneyCollectionId(long stackerId, string floorId, out long moneyCollectionId);

        /// <summary>
        /// GetInfoDataByCageMovementIdOrCashierMovementId
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="cashierMovementId"></param>
        /// <returns></returns>
        bool GetInfoDataByCageMovementIdOrCashierMovementId(out DataSet dataSet, long cageMovementId = -1, long cashierMovementId = -1);

        /// <summary>
        /// GetMoneyCollectionIdFromCashierMovementId
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="cashierMovementId"></param>
        /// <returns></returns>
        bool GetMoneyCollectionIdFromCashierMovementId(out long moneyCollectionId, long cashierMovementId);

        /// <summary>
        /// GetMoneyCollectionIdFromCashierMovementId
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="cashierMovementId"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetMoneyCollectionIdFromCashierMovementId(out long moneyCollectionId, long cashierMovementId, SqlTransaction trx);

        /// <summary>
        /// GetMoneyCollections
        /// </summary>
        /// <param name="moneyCollectionIds"></param>
        /// <param name="dtMoneyCollections"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetMoneyCollections(List<long> moneyCollectionIds, out DataTable dtMoneyCollections, SqlTransaction trx);

        /// <summary>
        /// GetMBMoneyCollections
        /// </summary>
        /// <param name="moneyCollectionIds"></param>
        /// <param name="mbCmAndCageMetersData"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetMBMoneyCollections(List<long> moneyCollectionIds, out DataTable mbCmAndCageMetersData, SqlTransaction trx);
    }
}
