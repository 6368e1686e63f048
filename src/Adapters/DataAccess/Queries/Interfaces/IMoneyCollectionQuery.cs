#region Using

using System;
using System.Collections.Generic;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.FileCollection;
using SoftCountDefinitions = Bralavia.Constants.Legacy.SoftCountDefinitions;

#endregion

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    /// <summary>
    /// Members return SQL strings. Some take values that shape the statement text, so the same
    /// method can yield different SQL for different flags.
    /// </summary>
    public interface IMoneyCollectionQuery : IBaseQuery
    {
        /// <summary>
        /// GetSqlGetMoneyCollection
        /// </summary>
        /// <param name="cageOperationType"></param>
        /// <param name="IsFloorDualCurrency"></param>
        /// <returns></returns>
        string GetSqlGetMoneyCollection(CageOperationType cageOperationType, bool IsFloorDualCurrency);

        /// <summary>
        /// GetSqlGetMoneyCollectionDetails
        /// </summary>
        /// <param name="cageOperationType"></param>
        /// <param name="isFillOutMovement"></param>
        /// <param name="IsFloorDualCurrency"></param>
        /// <returns></returns>
        string GetSqlGetMoneyCollectionDetails(CageOperationType cageOperationType, bool isFillOutMovement, bool IsFloorDualCurrency);

        /// <summary>
        /// GetSqlGetPendingMoneyCollectionId
        /// </summary>
        /// <param name="stackerId"></param>
        /// <param name="floorId"></param>
        /// <returns></returns>
        string GetSqlGetPendingMoneyCollectionId(long stackerId, string floorId);

        /// <summary>
        /// GetSqlGetMoneyCollectionIdFromCashierMovementId
        /// </summary>
        /// <returns></returns>
        string GetSqlGetMoneyCollectionIdFromCashierMovementId();

        /// <summary>
        /// GetSqlGetMoneyCollections
        /// </summary>
        /// <param name="CollectionIds"></param>
        /// <returns></returns>
        string GetSqlGetMoneyCollections(List<long> CollectionIds);

        /// <summary>
        /// GetSqlGetMBMoneyCollections
        /// </summary>
        /// <param name="CollectionIds"></param>
        /// <returns></returns>
        string GetSqlGetMBMoneyCollections(List<long> CollectionIds);

        /// <summary>
        /// GetSqlUpdateMoneyCollections
        /// </summary>
        /// <param name="KeepingImportData"></param>
        /// <param name="PartialType"></param>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        /// <returns></returns>
        string GetSqlUpdateMoneyCollections(PartialCollectionType KeepingImportData, PartialCollectionType PartialType, long file1, long file2);

        /// <summary>
        /// GetSoftCountMoneyCollection
        /// </summary>
        /// <param name="CollectionMode"></param>
        /// <param name="FilterByMoneyCollectionIds"></param>
        /// <param name="WorkingDay"></param>
        /// <param name="CollectionGT"></param>
        /// <returns></returns>
        string GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE CollectionMode, string FilterByMoneyCollectionIds, DateTime WorkingDay, bool CollectionGT);

        /// <summary>
        /// GetMoneyCollectionRemainingDataForGamingTable
        /// </summary>
        /// <returns></returns>
        string GetMoneyCollectionRemainingDataForGamingTable();

        /// <summary>
        /// GetSqlCollectedMoneyCollectionDetails
        /// </summary>
        /// <param name="CollectionId"></param>
        /// <param name="KeepingImportData"></param>
        /// <returns></returns>
        string GetSqlCollectedMoneyCollectionDetails(long CollectionId, PartialCollectionType KeepingImportData);

        /// <summary>
        /// GetSqlExpectedMoneyCollectionDetails
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="MoneyCollections"></param>
        /// <param name="CollectionMode"></param>
        /// <returns></returns>
        string GetSqlExpectedMoneyCollectionDetails(long MoneyCollectionId, List<long> MoneyCollections, SoftCountDefinitions.COLLECTION_MODE CollectionMode);

        /// <summary>
        /// DeleteAllBillsAndTickets
        /// </summary>
        /// <returns></returns>
        string DeleteAllBillsAndTickets();

        /// <summary>
        /// DeleteAllBillsCageMovement
        /// </summary>
        /// <returns></returns>
        string DeleteAllBillsCageMovement();

        /// <summary>
        /// MergeAllBillsAndTicketsDetails
        /// </summary>
        /// <returns></returns>
        string MergeAllBillsAndTicketsDetails();

        /// <summary>
        /// MergeAllBillsDetailsCageMovement
        /// </summary>
        /// <returns></returns>
        string MergeAllBillsDetailsCageMovement();

        /// <summary>
        /// GetMoneyCollectionByFilter
        /// </summary>
        /// <param name="IsGamingHallModeEnabled"></param>
        /// <param name="OptCageSessionDatetimeChecked"></param>
        /// <param name="OptCollectionDatetimeChecked"></param>
        /// <param name="FilterByVaultsEnabled"></param>
        /// <returns></returns>
        string GetMoneyCollectionByFilter(bool IsGamingHallModeEnabled, bool OptCageSessionDatetimeChecked, bool OptCollectionDatetimeChecked, bool FilterByVaultsEnabled);

        /// <summary>
        /// GetCollectionCheckQuery
        /// </summary>
        /// <returns></returns>
        string GetCollectionCheckQuery();

        /// <summary>
        /// GetCollectionPartialNPending
        /// </summary>
        /// <returns></returns>
        string GetCollectionPartialNPending();

        /// <summary>
        /// GetPendingToCollectMoneyCollectionsAndCageMovements
        /// </summary>
        /// <returns></returns>
        string GetPendingToCollectMoneyCollectionsAndCageMovements();

        /// <summary>
        /// UpdatePendingToCollectMoneyCollectionsAndCageMovements
        /// </summary>
        /// <returns></returns>
        string UpdatePendingToCollectMoneyCollectionsAndCageMovements();

        /// <summary>
        /// UpdateCollectionStatus
        /// </summary>
        /// <returns></returns>
        string UpdateCollectionStatus();

        /// <summary>
        /// UpdateCageMovementsCollected
        /// </summary>
        /// <returns></returns>
        string UpdateCageMovementsCollected();
    }
}
