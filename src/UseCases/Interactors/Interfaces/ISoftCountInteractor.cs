#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Bralavia.Business.Cage.Domain.Entities;

using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.FileCollection;
using SoftCountDefinitions = Bralavia.Constants.Legacy.SoftCountDefinitions;

using Bralavia.Database;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
    /// <summary>
    /// Soft-count workflow. Many members take DataTable or ImportedSoftCounts by ref because the
    /// implementation may replace or change the caller's instance.
    /// </summary>
    public interface ISoftCountInteractor : IBaseInteractor
    {
        /// <summary>
        /// GetSoftCountPartialMoneyCollectionDetails
        /// </summary>
        /// <param name="CollectionId"></param>
        /// <param name="MoneyCollection"></param>
        /// <param name="KeepingImportData"></param>
        bool GetSoftCountPartialMoneyCollectionDetails(long CollectionId, out DataTable MoneyCollection, PartialCollectionType KeepingImportData);

        /// <summary>
        /// GetSoftCountStatus
        /// </summary>
        /// <param name="IdSoftCount"></param>
        /// <returns></returns>
        SoftCountStatus GetSoftCountStatus(long IdSoftCount, out string Xml);

        /// <summary>
        /// SetSoftCountToPending
        /// </summary>
        /// <param name="IdSoftCount"></param>
        /// <returns></returns>
        bool SetSoftCountToPending(long IdSoftCount);

        /// <summary>
        /// CheckToDeleteIfOnlyFileAndZeroValue
        /// </summary>
        /// <param name="MergedCollection"></param>
        /// <param name="DtResult"></param>
        void CheckToDeleteIfOnlyFileAndZeroValue(ref DataTable MergedCollection, DataTable DtResult);

        /// <summary>
        /// GetStackerByMC
        /// </summary>
        /// <param name="MergedCollection"></param>
        /// <param name="MoneyCollectionID"></param>
        /// <param name="MachineIdType"></param>
        /// <returns></returns>
        string GetStackerByMC(ref DataTable MergedCollection, long MoneyCollectionID, ImportId MachineIdType);

        /// <summary>
        /// GetTerminalIdByMC
        /// </summary>
        /// <param name="MergedCollection"></param>
        /// <param name="MoneyCollectionID"></param>
        /// <returns></returns>
        int GetTerminalIdByMC(ref DataTable MergedCollection, long MoneyCollectionID);

        /// <summary>
        /// GetAllSumCollectionDenom
        /// </summary>
        /// <param name="SoftCountDataDetail"></param>
        /// <param name="Denominations"></param>
        /// <param name="SumDenominations"></param>
        /// <param name="cageSessionId"></param>
        /// <returns></returns>
        bool GetAllSumCollectionDenom(SOFT_COUNT_DATA_DETAIL SoftCountDataDetail, DataTable Denominations, 
                                      ref DataTable SumDenominations, long cageSessionId);

        /// <summary>
        /// GetTargetMoneyCollectionId
        /// </summary>
        /// <param name="SoftCountId"></param>
        /// <param name="MachineId"></param>
        /// <returns></returns>
        long GetTargetMoneyCollectionId(long SoftCountId, string MachineId);

        /// <summary>
        /// GetSoftCountMoneyCollection
        /// </summary>
        /// <param name="CollectionMode"></param>
        /// <param name="WorkingDay"></param>
        /// <param name="MoneyCollectionIds"></param>
        /// <param name="MoneyCollection"></param>
        /// <param name="CollectionGT"></param>
        /// <returns></returns>
        bool GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE CollectionMode, DateTime WorkingDay, List<long> MoneyCollectionIds, bool CollectionGT, out DataTable MoneyCollection);

        /// <summary>
        /// DeleteSoftCount
        /// </summary>
        /// <param name="IdSoftCount"></param>
        /// <param name="File1"></param>
        /// <param name="File2"></param>
        /// <param name="CurrentUserId"></param>
        /// <param name="SoftCounts"></param>
        /// <param name="PartialType"></param>
        /// <returns></returns>
        bool DeleteSoftCount(long IdSoftCount, long File1, long File2, int CurrentUserId, ref ImportedSoftCounts SoftCounts, PartialCollectionType PartialType);

        /// <summary>
        /// CancelSoftCount
        /// </summary>
        /// <param name="IdSoftCount"></param>
        /// <param name="File1"></param>
        /// <param name="File2"></param>
        /// <param name="SoftCounts"></param>
        /// <param name="PartialType"></param>
        /// <returns></returns>
        bool CancelSoftCount(long IdSoftCount, long File1, long File2, ref ImportedSoftCounts SoftCounts, PartialCollectionType PartialType);

        /// <summary>
        /// UpdateSoftCount
        /// </summary>
        /// <param name="SoftCounts"></param>
        /// <param name="IdSoftCount"></param>
        /// <returns></returns>
        bool UpdateSoftCount(long IdSoftCount, ImportedSoftCounts SoftCounts);

        /// <summary>
        /// GetSoftCountCollectionsDetail
        /// </summary>
        /// <param name="DataDetailEntry"></param>
        /// <param name="RemoveWithOutCollectionId"></param>
        /// <param name="MachineIdType"></param>
        /// <param name="SoftCountObject"></param>
        /// <param name="SoftCountDataBillsTicketsDetail"></param>
        /// <param name="SoftCountStatus"></param>
        /// <param name="CollectionMode"></param>
        /// <param name="CollectionGT"></param>
        /// <param name="KeepingImportData"></param>
        bool GetSoftCountCollectionsDetail(SOFT_COUNT_DATA_DETAIL DataDetailEntry, bool RemoveWithOutCollectionId, ImportId MachineIdType, ImportedSoftCounts SoftCountObject, ref DataTable SoftCountDataBillsTicketsDetail, SoftCountStatus SoftCountStatus, SoftCountDefinitions.COLLECTION_MODE CollectionMode, bool CollectionGT, PartialCollectionType KeepingImportData = PartialCollectionType.NO_PARTIAL);

        /// <summary>
        /// GetCollectedSoftCountWithStatus
        /// </summary>
        /// <param name="CollectionIdList"></param>
        /// <param name="MachineIdType"></param>
        /// <param name="MergedField"></param>
        /// <param name="MergedCollection"></param>
        /// <param name="SoftCountObject"></param>
        /// <param name="CollectionMode"></param>
        /// <param name="SoftCountStatus"></param>
        /// <param name="CollectionGT"></param>
        /// <param name="CollectionForCollect"></param>
        /// <returns></returns>
        bool GetCollectedSoftCountWithStatus(List<long> CollectionIdList, ImportId MachineIdType, string MergedField, ref DataTable MergedCollection, ImportedSoftCounts SoftCountObject, SoftCountDefinitions.COLLECTION_MODE CollectionMode, SoftCountStatus SoftCountStatus, bool CollectionGT, out Dictionary<long, CageStatus> CollectionForCollect);

        /// <summary>
        /// GetSoftCountOneTerminalBaseNameFloorId
        /// </summary>
        /// <param name="TerminalId"></param>
        /// <param name="BaseName"></param>
        /// <param name="FloorId"></param>
        /// <returns></returns>
        bool GetSoftCountOneTerminalBaseNameFloorId(long TerminalId, out string BaseName, out string FloorId);

        /// <summary>
        /// CollectSoftCounts
        /// </summary>
        /// <param name="MergedCollection"></param>
        /// <param name="SoftCountObject"></param>
        /// <param name="MoneyCollections"></param>
        /// <param name="UserID"></param>
        /// <param name="UserName"></param>
        /// <param name="CageSessionID"></param>
        /// <param name="TicketErrors"></param>
        /// <param name="_trx"></param>
        /// <param name="PartialType"></param>
        /// <param name="KeepingImportData"></param>
        /// <param name="File1"></param>
        /// <param name="File2"></param>
        /// <param name="MachineIdType"></param>
        /// <param name="ModifiedField"></param>
        /// <param name="CollectionMode"></param>
        /// <param name="DiscardedTickets"></param>
        /// <param name="WorkingDay"></param>
        /// <param name="CollectionGT"></param>
        bool CollectSoftCounts(ref DataTable MergedCollection, ref ImportedSoftCounts SoftCountObject, List<long> MoneyCollections, int UserID, string UserName, long CageSessionID, out DataTable TicketErrors, DB_TRX _trx, PartialCollectionType PartialType, PartialCollectionType KeepingImportData, long File1, long File2, ImportId MachineIdType, string ModifiedField, SoftCountDefinitions.COLLECTION_MODE CollectionMode, out DataTable DiscardedTickets, DateTime WorkingDay, bool CollectionGT);

        /// <summary>
        /// EditSoftCountMergedRows
        /// </summary>
        /// <param name="NewSoftCountId"></param>
        /// <param name="Index"></param>
        /// <param name="MergedField"></param>
        /// <param name="MergedCollectionSoftCount"></param>
        /// <param name="SoftCountObject"></param>
        /// <returns></returns>
        SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT EditSoftCountMergedRows(string NewSoftCountId, int Index, string MergedField, DataTable MergedCollectionSoftCount, ref ImportedSoftCounts SoftCountObject, out DataTable DtResult);

        /// <summary>
        /// SaveImported
        /// </summary>
        /// <param name="Trx"></param>
        /// <param name="SoftCountData"></param>
        bool SaveImported(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData, out string Xml);

        /// <summary>
        /// LoadSoftCount
        /// </summary>
        /// <param name="Trx"></param>
        /// <param name="SoftCountData"></param>
        /// <returns></returns>
        bool LoadSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData);

        /// <summary>
        /// FillSoftCountAllTerminals
        /// </summary>
        /// <param name="SoftCountTerminals"></param>
        /// <returns></returns>
        bool FillSoftCountAllTerminals(ref DataTable SoftCountTerminals);

        /// <summary>
        /// FillSoftCountAllGamingTables
        /// </summary>
        /// <param name="SoftCountGamingTables"></param>
        /// <returns></returns>
        bool FillSoftCountAllGamingTables(ref DataTable SoftCountGamingTables);

        /// <summary>
        /// GetSoftCountCollections
        /// </summary>
        /// <param name="PartialType"></param>
        /// <param name="CollectionMode"></param>
        /// <param name="MachineIdType"></param>
        /// <param name="MergedField"></param>
        /// <param name="SoftCountId"></param>
        /// <param name="SoftCountObject"></param>
        /// <param name="MergedCollectionSoftCount"></param>
        /// <param name="MoneyCollectionCentral"></param>
        /// <param name="CollectionGT"></param>
        /// <returns></returns>
        bool GetSoftCountCollections(PartialCollectionType PartialType, SoftCountDefinitions.COLLECTION_MODE CollectionMode, ref ImportId MachineIdType, ref string MergedField, long SoftCountId, ref ImportedSoftCounts SoftCountObject, ref DataTable MergedCollectionSoftCount, ref List<long> MoneyCollectionCentral, bool CollectionGT);

        /// <summary>
        /// FillSoftCountMoneyCollectionDetail
        /// </summary>
        /// <param name="MoneyCollectionId"></param>
        /// <param name="MoneyCollections"></param>
        /// <param name="CollectionMode"></param>
        /// <param name="MoneyCollection"></param>
        /// <returns></returns>
        bool FillSoftCountMoneyCollectionDetail(long MoneyCollectionId, List<long> MoneyCollections, SoftCountDefinitions.COLLECTION_MODE CollectionMode, ref DataTable MoneyCollection);

        /// <summary>
        /// ValidateTickets
        /// </summary>
        /// <param name="TicketsList"></param>
        /// <returns></returns>
        bool ValidateTickets(List<ImportedTicketNumber> TicketsList);
    }
}
