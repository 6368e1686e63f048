/*
 * Declares the data access for money collections: reading a collection with its cashier session
 * and terminal ISO code, reading its details, finding pending or linked collection ids, and bulk
 * reading, updating and inserting collection and cage movement rows. Most members take a
 * SqlTransaction so several calls can share one database transaction, and several lookups come in
 * pairs where the second overload leaves it out. Results come back through out parameters, typed
 * rows or ADO.NET DataTable and DataSet objects, while each member returns a Boolean. It extends
 * IBaseRepository.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities.Old;
using WELVOLIA.Common;
using WELVOLIA.Common.Enums;

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface IMoneyCollectionRepository : IBaseRepository
    {
        /// <summary>
        /// Fills the collection data, its cashier session id and its terminal ISO code through out
        /// parameters. cashierSession is optional with a default of -1, which is why it sits last
        /// in the list.
        /// </summary>
        bool GetMoneyCollection(
          Int64 moneyCollectionId,
          global::Bralavia.Constants.Legacy.Cages.CageOperationType operationType,
          Boolean isFillOutMovement,
          Int64 cageMovementId,
          SqlTransaction trx,
          out TYPE_NEW_COLLECTION moneyCollectionData,
          out Int64 cashierSessionId,
          out String terminalIsoCode,
          Boolean IsFloorDualCurrencyEnabled,
          Boolean IsGamingHallModeEnabled,
          Int64 cashierSession = -1);

        /// <summary>
        /// Same lookup without the transaction argument; the other arguments keep the order of the
        /// overload above.
        /// </summary>
        bool GetMoneyCollection(
            Int64 moneyCollectionId,
            global::Bralavia.Constants.Legacy.Cages.CageOperationType operationType,
            Boolean isFillOutMovement,
            Int64 cageMovementId,
            out TYPE_NEW_COLLECTION moneyCollectionData,
            out Int64 cashierSessionId,
            out String terminalIsoCode,
            Boolean IsFloorDualCurrencyEnabled,
            Boolean IsGamingHallModeEnabled,
            Int64 cashierSession = -1);

        /// <summary>
        /// Takes the terminal ISO code as an input, so a caller can pass on the value that
        /// GetMoneyCollection returned; the detail rows come back as a list.
        /// </summary>
        bool GetMoneyCollectionDetails(
            Int64 moneyCollectionId,
            global::Bralavia.Constants.Legacy.Cages.CageOperationType operationType,
            Boolean isFillOutMovement,
            Int64 cageMovementId,
            String terminalIsoCode,
            SqlTransaction trx,
            out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails,
            Boolean IsFloorDualCurrencyEnabled
        );

        bool GetPendingMoneyCollectionId(
            Int64 stackerId,
            String floorId,
            SqlTransaction trx,
            out Int64 moneyCollectionId);

        bool GetPendingMoneyCollectionId(
          Int64 stackerId,
          String floorId,
          out Int64 moneyCollectionId);

        /// <summary>
        /// Both ids default to -1, so a caller can name just the one it has, for example
        /// cashierMovementId: 42, and leave the other at -1; the result is a whole DataSet.
        /// </summary>
        bool GetInfoDataByCageMovementIdOrCashierMovementId(
          out DataSet dataSet,
          Int64 cageMovementId = -1,
          Int64 cashierMovementId = -1
        );

        Boolean GetMoneyCollectionIdFromCashierMovementId(
          out Int64 moneyCollectionId,
          Int64 cashierMovementId,
          SqlTransaction trx);

        Boolean GetMoneyCollectionIdFromCashierMovementId(
          out Int64 moneyCollectionId,
          Int64 cashierMovementId);

        /// <summary>
        /// Takes a list of ids and returns the rows for the whole batch in one DataTable, as
        /// GetMBMoneyCollections below also does.
        /// </summary>
        bool GetMoneyCollections
        (
            List<Int64> moneyCollectionIds,
            out DataTable dtMoneyCollections,
            SqlTransaction trx
        );

        bool GetMBMoneyCollections
        (
            List<Int64> moneyCollectionIds,
            out DataTable mbCmAndCageMetersData,
            SqlTransaction trx
        );

        /// <summary>
        /// Takes the rows to update as a DataTable, two PartialCollectionType values, two file ids
        /// and the acting user id, all within trx.
        /// </summary>
        bool GetUpdateMoneyCollections(DataTable moneyCollections, global::Bralavia.Constants.Legacy.FileCollection.PartialCollectionType KeepingImportData, global::Bralavia.Constants.Legacy.FileCollection.PartialCollectionType PartialType, Int64 file1, Int64 file2, Int32 UserId, SqlTransaction trx);

        bool GetCollectedMoneyCollectionDetails(Int64 CollectionId, SqlTransaction trx, out DataTable MoneyCollectionDetail, global::Bralavia.Constants.Legacy.FileCollection.PartialCollectionType KeepingImportData);

        /// <summary>
        /// Receives both a single MoneyCollectionId and a MoneyCollections list along with the
        /// COLLECTION_MODE, and hands the expected details back as one DataTable.
        /// </summary>
        bool GetExpectedMoneyCollectionDetails(Int64 MoneyCollectionId, List<Int64> MoneyCollections, global::Bralavia.Constants.Legacy.SoftCountDefinitions.COLLECTION_MODE CollectionMode, SqlTransaction trx, out DataTable MoneyCollectionDetail);

        bool GetSoftCountMoneyCollection(SqlTransaction trx, global::Bralavia.Constants.Legacy.SoftCountDefinitions.COLLECTION_MODE CollectionMode, DateTime WorkingDay, List<Int64> MoneyCollectionIds, Boolean CollectionGT, out DataTable MoneyCollection);
        /// <summary>
        /// Takes an existing DataRow rather than an out parameter; since DataRow is a reference
        /// type, the implementation works on the same row object the caller holds.
        /// </summary>
        bool GetMoneyCollectionRemainingDataForGamingTable(SqlTransaction trx, int GamingTableId, DateTime WorkingDay, DataRow Row);
        bool InsertMoneyCollectionDetails(DataTable CollectionDetails, SqlTransaction Trx);
        /// <summary>
        /// One IsoCode applies to every row passed in this call.
        /// </summary>
        bool InsertCageMovementDetails(DataTable CollectionDetails, DataTable CageMovements, String IsoCode, SqlTransaction Trx);
        bool ProcessPendingToCollectMoneyCollectionAndCageMovements(DataTable MergedCollection, DateTime WorkingDay, SqlTransaction Trx);
    }
}
