/*
 * Exposes money collection reads and bulk updates from the money collection repository. Most
 * methods come in pairs, one joining the caller's SqlTransaction and one without a transaction
 * argument. The collection and detail loaders read the floor dual-currency flag from the cashier
 * info service on every call, and the collection loaders also read the gaming hall mode flag. Both
 * are passed to the repository, so results follow the current settings rather than values fixed at
 * construction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Bralavia.Constants.Legacy.Cages;
using Enums = Bralavia.Constants.Legacy.Enums;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.Service.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class MoneyCollectionInteractor : BaseInteractor, IMoneyCollectionInteractor
    {

        /// <summary>
        /// Source of the floor dual-currency flag, which is queried again on each load.
        /// </summary>
        private readonly ICashierInfoService _cashierInfoService;

        public MoneyCollectionInteractor(
            IDataAccessManager DataAccessManager,
            ICashierInfoService cashierInfoService
            )
        {
            this.DataAccessManager = DataAccessManager;
            this._cashierInfoService = cashierInfoService;
        }

        /// <summary>
        /// Reads both feature flags and forwards them with all other arguments. Here cashierSession
        /// has no default, unlike the InfoInteractor entry point.
        /// </summary>
        public bool GetMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, SqlTransaction trx, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, long cashierSession)
        {
            bool isFloorDualCurrencyEnabled = _cashierInfoService.IsFloorDualCurrencyEnabled();
            bool isGamingHallMode = DataAccessManager.CageCommonService.IsGamingHallModeEnabled();
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollection(moneyCollectionId, operationType, isFillOutMovement, cageMovementId, trx, out moneyCollectionData, out cashierSessionId, out terminalIsoCode, isFloorDualCurrencyEnabled, isGamingHallMode, cashierSession);
        }

        /// <summary>
        /// Same as the overload above, but without a transaction argument; it calls the repository
        /// overload that takes none.
        /// </summary>
        public bool GetMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, long cashierSession)
        {
            bool isFloorDualCurrencyEnabled = _cashierInfoService.IsFloorDualCurrencyEnabled();
            bool isGamingHallMode = DataAccessManager.CageCommonService.IsGamingHallModeEnabled();
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollection(moneyCollectionId, operationType, isFillOutMovement, cageMovementId, out moneyCollectionData, out cashierSessionId, out terminalIsoCode, isFloorDualCurrencyEnabled, isGamingHallMode, cashierSession);
        }

        /// <summary>
        /// Only the dual-currency flag matters for details, so the gaming hall mode flag is not
        /// read. terminalIsoCode is an input here, the same kind of value that GetMoneyCollection
        /// returns through its out parameter.
        /// </summary>
        public bool GetMoneyCollectionDetails(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement, long cageMovementId, string terminalIsoCode, SqlTransaction trx, out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails)
        {
            bool isFloorDualCurrencyEnabled = _cashierInfoService.IsFloorDualCurrencyEnabled();
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollectionDetails(moneyCollectionId, operationType, isFillOutMovement, cageMovementId, terminalIsoCode, trx, out moneyCollectionDetails, isFloorDualCurrencyEnabled);
        }

        /// <summary>
        /// Finds a pending collection id for a given stacker id and floor id within the caller's
        /// transaction.
        /// </summary>
        public bool GetPendingMoneyCollectionId(long stackerId, string floorId, SqlTransaction trx, out long moneyCollectionId)
        {
            return DataAccessManager.MoneyCollectionRepository.GetPendingMoneyCollectionId(stackerId, floorId, trx, out moneyCollectionId);
        }

        public bool GetPendingMoneyCollectionId(long stackerId, string floorId, out long moneyCollectionId)
        {
            return DataAccessManager.MoneyCollectionRepository.GetPendingMoneyCollectionId(stackerId, floorId, out moneyCollectionId);
        }

        /// <summary>
        /// Both ids default to -1, so a caller can supply either one and leave the other at -1. The
        /// repository decides which id is used and returns the rows as a DataSet.
        /// </summary>
        public bool GetInfoDataByCageMovementIdOrCashierMovementId(out DataSet dataSet, long cageMovementId = -1, long cashierMovementId = -1)
        {
            return DataAccessManager.MoneyCollectionRepository.GetInfoDataByCageMovementIdOrCashierMovementId(out dataSet, cageMovementId, cashierMovementId);
        }

        public bool GetMoneyCollectionIdFromCashierMovementId(out long moneyCollectionId, long cashierMovementId, SqlTransaction trx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollectionIdFromCashierMovementId(out moneyCollectionId, cashierMovementId, trx);
        }

        public bool GetMoneyCollectionIdFromCashierMovementId(out long moneyCollectionId, long cashierMovementId)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollectionIdFromCashierMovementId(out moneyCollectionId, cashierMovementId);
        }

        /// <summary>
        /// Loads several collections at once from a list of ids into one DataTable within the
        /// caller's transaction.
        /// </summary>
        public bool GetMoneyCollections(List<long> moneyCollectionIds, out DataTable dtMoneyCollections, SqlTransaction trx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollections(moneyCollectionIds, out dtMoneyCollections, trx);
        }
        
        /// <summary>
        /// Takes the same id list as GetMoneyCollections, but fills mbCmAndCageMetersData through
        /// the repository's MB variant.
        /// </summary>
        public bool GetMBMoneyCollections(List<long> moneyCollectionIds, out System.Data.DataTable mbCmAndCageMetersData, System.Data.SqlClient.SqlTransaction trx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMBMoneyCollections(moneyCollectionIds, out mbCmAndCageMetersData, trx);
        }
        /// <summary>
        /// Named Update, but calls the repository's GetUpdateMoneyCollections. It passes the edited
        /// DataTable, both partial collection types, the two file ids and the user id in the
        /// caller's transaction, and returns the repository's boolean.
        /// </summary>
        public bool UpdateMoneyCollections(DataTable moneyCollections, PartialCollectionType KeepingImportData, PartialCollectionType PartialType, long file1, long file2, int UserId, SqlTransaction trx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetUpdateMoneyCollections(moneyCollections, KeepingImportData, PartialType, file1, file2, UserId, trx);
        }
    }
}
