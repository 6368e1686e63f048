#region Using

using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;

using Bralavia.Constants.Legacy.Cages;

using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// Most reads come in pairs, one taking a transaction and one not. Use the transaction overload
    /// when the read must see uncommitted writes from the same unit of work.
    /// </summary>
    public interface ICageMovementInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetCageMovementFromMoneyCollectionId
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="trx"></param>
        /// <param name="cageMovementId"></param>
        /// <returns></returns>
        bool GetCageMovementFromMoneyCollectionId(long moneyCollectionId, SqlTransaction trx, out long cageMovementId);

        /// <summary>
        /// GetCageMovementFromMoneyCollectionIds
        /// </summary>
        /// <param name="moneyCollectionIds"></param>
        /// <param name="cageMovements"></param>
        /// <param name="trx"></param>
        /// <returns></returns>
        bool GetCageMovementFromMoneyCollectionIds(List<long> moneyCollectionIds, out DataTable cageMovements, SqlTransaction trx);

        /// <summary>
        /// GetCageMovement
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="showWithoutCageId"></param>
        /// <param name="trx"></param>
        /// <param name="cageMovement"></param>
        /// <returns></returns>
        bool GetCageMovement(long cageMovementId, bool showWithoutCageId, IDbTransaction trx, out CageMovement cageMovement);

        /// <summary>
        /// GetPartialInfoCageMovementByCageMovementId
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="trx"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetPartialInfoCageMovementByCageMovementId(long cageMovementId, string defaultIsoCode, SqlTransaction trx, out DataTable table);

        /// <summary>
        /// GetPartialCollectionValue
        /// </summary>
        /// <param name="cashierSessionId"></param>
        /// <param name="trx"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="cashierSessionStatus"></param>
        /// <returns></returns>
        bool GetPartialCollectionValue(long cashierSessionId, SqlTransaction trx, out long cageMovementId, out CASHIER_SESSION_STATUS cashierSessionStatus);

        /// <summary>
        /// GetCloseCageDetail
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="cageSessionId"></param>
        /// <param name="isoCode"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="cageOperationType"></param>
        /// <param name="trx"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetCloseCageDetail(long cageMovementId, long cageSessionId, string isoCode, string defaultIsoCode, CageOperationType cageOperationType, SqlTransaction trx, out DataTable table);

        /// <summary>
        /// GetPartialCollectionValue
        /// </summary>
        /// <param name="cashierSessionId"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="cashierSessionStatus"></param>
        /// <returns></returns>
        bool GetPartialCollectionValue(long cashierSessionId, out long cageMovementId, out CASHIER_SESSION_STATUS cashierSessionStatus);

        /// <summary>
        /// GetCageMovementFromMoneyCollectionId
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="cageMovementId"></param>
        /// <returns></returns>
        bool GetCageMovementFromMoneyCollectionId(long moneyCollectionId, out long cageMovementId);

        /// <summary>
        /// GetCageMovement
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="showWithoutCageId"></param>
        /// <param name="cageMovement"></param>
        /// <returns></returns>
        bool GetCageMovement(long cageMovementId, bool showWithoutCageId, out CageMovement cageMovement);

        /// <summary>
        /// GetPartialInfoCageMovementByCageMovementId
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetPartialInfoCageMovementByCageMovementId(long cageMovementId, string defaultIsoCode, out DataTable table);

        /// <summary>
        /// GetCloseCageDetail
        /// </summary>
        /// <param name="cageMovementId"></param>
        /// <param name="cageSessionId"></param>
        /// <param name="chipsIsoCode"></param>
        /// <param name="defaultIsoCode"></param>
        /// <param name="operationType"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        bool GetCloseCageDetail(long cageMovementId, long cageSessionId, string chipsIsoCode, string defaultIsoCode, CageOperationType operationType, out DataTable table);

        /// <summary>
        /// GetPendingCollectionByTerminalId
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="setToCollected"></param>
        /// <param name="isGetMoneyCollection"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="isChangeStatusMoneycollection"></param>
        /// <param name="CageControl"></param>
        /// <returns></returns>
        bool GetPendingCollectionByTerminalId(long terminalId, bool setToCollected, long moneyCollectionId, out CageControlDto CageControl, out bool isGetMoneyCollection, out bool isChangeStatusMoneycollection);

        /// <summary>
        /// GetMovementDetail
        /// </summary>
        /// <param name="trx"></param>
        /// <param name="terminalId"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="status"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="CageControl"></param>
        /// <returns></returns>
        bool GetMovementDetail(SqlTransaction trx, long terminalId, long moneyCollectionId, short status, long cashierSessionId, out CageControlDto CageControl);

        /// <summary>
        /// GetMovementStatus
        /// </summary>
        /// <param name="trx"></param>
        /// <param name="terminalId"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        bool GetMovementStatus(SqlTransaction trx, long terminalId, long moneyCollectionId, out short status);

        /// <summary>
        /// GetUpdateCageMovements
        /// </summary>
        /// <param name="trx"></param>
        /// <param name="movements"></param>
        /// <param name="userId"></param>
        /// <param name="cageSession"></param>
        /// <returns></returns>
        bool GetUpdateCageMovements(DataTable movements, int userId, long cageSession, SqlTransaction trx);
    }
}
