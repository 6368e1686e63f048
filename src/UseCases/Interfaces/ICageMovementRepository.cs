#region Using

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using WELVOLIA.Common;

using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// Unlike the interactor, GetCageMovementFromMoneyCollectionIds here also takes CollectionGT,
    /// and GetUpdateCageMovements also takes CollectionGT. Implementations therefore gain a flag
    /// the interactor does not expose.
    /// </summary>
    public interface ICageMovementRepository : IBaseRepository
    {
        /// <summary>
        /// GetOperationTypeFromMoneyCollection
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="CashierMovementId"></param>
        /// <param name="Trx"></param>
        /// <param name="ClsCageMovement"></param>
        /// <returns></returns>
        bool GetOperationTypeFromMoneyCollection(long MoneyCollectionId, long CashierMovementId, SqlTransaction Trx, out CageMovement ClsCageMovement);

        /// <summary>
        /// GetCageMovementFromMoneyCollectionId
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="Trx"></param>
        /// <param name="CageMovementId"></param>
        /// <returns></returns>
        bool GetCageMovementFromMoneyCollectionId(long MoneyCollectionId, SqlTransaction Trx, out long CageMovementId);

        /// <summary>
        /// GetCageMovementFromMoneyCollectionIds
        /// </summary>
        /// <param name="MoneyCollectionIds"></param>
        /// <param name="Trx"></param>
        /// <param name="CageMovements"></param>
        /// <param name="CollectionGT"></param>
        /// <returns></returns>
        bool GetCageMovementFromMoneyCollectionIds(List<long> MoneyCollectionIds, bool CollectionGT, out DataTable CageMovements, SqlTransaction Trx);

        /// <summary>
        /// GetCageMovement
        /// </summary>
        /// <param name="CageMovementId"></param>
        /// <param name="ShowWithoutCageId"></param>
        /// <param name="Trx"></param>
        /// <param name="CageMovement"></param>
        /// <returns></returns>
        bool GetCageMovement(long CageMovementId, bool ShowWithoutCageId, SqlTransaction Trx, out CageMovement CageMovement);

        /// <summary>
        /// GetPartialInfoCageMovementByCageMovementId
        /// </summary>
        /// <param name="CageMovementId"></param>
        /// <param name="DefaultIsoCode"></param>
        /// <param name="Trx"></param>
        /// <param name="Table"></param>
        /// <returns></returns>
        bool GetPartialInfoCageMovementByCageMovementId(long CageMovementId, string DefaultIsoCode, SqlTransaction Trx, out DataTable Table);

        /// <summary>
        /// GetPartialCollectionValue
        /// </summary>
        /// <param name="CashierSessionId"></param>
        /// <param name="Trx"></param>
        /// <param name="CageMovementId"></param>
        /// <param name="CashierSessionStatus"></param>
        /// <returns></returns>
        bool GetPartialCollectionValue(long CashierSessionId, SqlTransaction Trx, out long CageMovementId, out CASHIER_SESSION_STATUS CashierSessionStatus);

        /// <summary>
        /// GetCloseCageDetail
        /// </summary>
        /// <param name="CageMovementId"></param>
        /// <param name="CageSessionId"></param>
        /// <param name="IsoCode"></param>
        /// <param name="DefaultIsoCode"></param>
        /// <param name="CageOperationType"></param>
        /// <param name="Trx"></param>
        /// <param name="Table"></param>
        /// <returns></returns>
        bool GetCloseCageDetail(long CageMovementId, long CageSessionId, string IsoCode, string DefaultIsoCode, CageOperationType CageOperationType, SqlTransaction Trx, out DataTable Table);

        /// <summary>
        /// GetMovementStatus
        /// </summary>
        /// <param name="terminalId"></param>
        /// <param name="Trx"></param>
        /// <param name="moneyCollectionId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        bool GetMovementStatus(long terminalId, SqlTransaction Trx, long moneyCollectionId, out short status);

        /// <summary>
        /// ReadMovementIdByMoneyCollection
        /// </summary>
        /// <param name="moneyCollectionId"></param>
        /// <param name="Trx"></param>
        /// <param name="MovementId"></param>
        /// <returns></returns>
        bool ReadMovementIdByMoneyCollection(long moneyCollectionId, SqlTransaction Trx, out long MovementId);

        /// <summary>
        /// ReadTheoreticalCollectionNewMode
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="CashierSessionId"></param>
        /// <param name="Promobox"></param>
        /// <param name="Trx"></param>
        /// <param name="TableMoneyCollection"></param>
        /// <returns></returns>
        bool ReadTheoreticalCollectionNewMode(long MoneyCollectionId, long CashierSessionId, bool Promobox, SqlTransaction Trx, out DataTable TableMoneyCollection);

        /// <summary>
        /// ReadCollectionDetailsEditionMode
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="OperationType"></param>
        /// <param name="promo"></param>
        /// <param name="cashierSessionId"></param>
        /// <param name="cageMovementId"></param>
        /// <param name="TableMoneyCollection"></param>
        /// <param name="Status"></param>
        /// <param name="Trx"></param>
        /// <param name="TableMoneyCollectionDetail"></param>
        /// <returns></returns>
        bool ReadCollectionDetailsEditionMode(long MoneyCollectionId, short OperationType, bool promo, long cashierSessionId, long cageMovementId, DataTable TableMoneyCollection, short Status, SqlTransaction Trx, out DataTable TableMoneyCollectionDetail);

        /// <summary>
        /// UpdateMovement
        /// </summary>
        /// <param name="Status"></param>
        /// <param name="Trx"></param>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="CageSessionId"></param>
        /// <param name="MovementId"></param>
        /// <param name="UserCage"></param>
        /// <param name="CageSession"></param>
        bool UpdateMovement(CageStatus Status, SqlTransaction Trx, long MoneyCollectionId, long CageSessionId, long MovementId, bool UserCage = false, bool CageSession = false);

        /// <summary>
        /// InsertMovement
        /// </summary>
        /// <param name="Trx"></param>
        /// <param name="CageControl"></param>
        bool InsertMovement(SqlTransaction Trx, CageControlDto CageControl);

        /// <summary>
        /// UpdateCageStock
        /// </summary>
        /// <param name="TableCurrencies"></param>
        /// <param name="OperationType"></param>
        /// <param name="Trx"></param>
        /// <param name="closingStocks"></param>
        /// <returns></returns>
        bool UpdateCageStock(DataTable TableCurrencies, CageOperationType OperationType, SqlTransaction Trx, ClosingStocks closingStocks);

        /// <summary>
        /// InsertStackerCollectionDetails
        /// </summary>
        /// <param name="StackerCollectionId"></param>
        /// <param name="Trx"></param>
        /// <param name="IsTicket"></param>
        /// <param name="Detail"></param>
        /// <param name="MovementId"></param>
        bool InsertStackerCollectionDetails(long StackerCollectionId, SqlTransaction Trx, bool IsTicket, TYPE_MONEY_COLLECTION_DETAILS Detail, long MovementId);

        /// <summary>
        /// UpdateStackerCollection
        /// </summary>
        /// <param name="Trx"></param>
        /// <param name="CageControl"></param>
        /// <param name="IsCashierCollection"></param>
        /// <param name="Table"></param>
        bool UpdateStackerCollection(SqlTransaction Trx, CageControlDto CageControl, bool IsCashierCollection, out DataTable Table);

        /// <summary>
        /// GetAllowedISOCode
        /// </summary>
        /// <param name="NationalCurrency"></param>
        /// <param name="IsoCode"></param>
        /// <param name="Trx"></param>
        /// <param name="TableCurrency"></param>
        /// <param name="TableChip"></param>
        /// <returns></returns>
        bool GetAllowedISOCode(string NationalCurrency, string IsoCode, SqlTransaction Trx, out DataTable TableCurrency, out DataTable TableChip);

        /// <summary>
        /// GetCurrencyDescription
        /// </summary>
        /// <param name="Trx"></param>
        /// <param name="Type"></param>
        /// <param name="ISOCode"></param>
        /// <param name="Description"></param>
        /// <returns></returns>
        bool GetCurrencyDescription(SqlTransaction Trx, int Type, string ISOCode, out string Description);

        /// <summary>
        /// GetRowValue
        /// </summary>
        /// <param name="Value"></param>
        /// <param name="ReturnNothing"></param>
        /// <returns></returns>
        object GetRowValue(object Value, bool ReturnNothing = false);

        /// <summary>
        /// InitCurrencyData
        /// </summary>
        /// <param name="ShowDenominations"></param>
        /// <param name="NationalCurrency"></param>
        /// <param name="IsoCode"></param>
        /// <param name="OperationType"></param>
        /// <param name="Trx"></param>
        /// <param name="TableDenominations"></param>
        /// <returns></returns>
        bool InitCurrencyData(SqlTransaction Trx, ShowDenominationsMode ShowDenominations, string NationalCurrency, string IsoCode, CageOperationType OperationType, out DataTable TableDenominations);

        /// <summary>
        /// GetUpdateCageMovements
        /// </summary>
        /// <param name="Movements"></param>
        /// <param name="UserId"></param>
        /// <param name="CageSession"></param>
        /// <param name="CollectionGT"></param>
        /// <param name="Trx"></param>
        bool GetUpdateCageMovements(DataTable Movements, int UserId, long CageSession, bool CollectionGT, SqlTransaction Trx);
    }
}
