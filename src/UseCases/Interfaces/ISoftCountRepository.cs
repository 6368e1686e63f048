/*
 * Declares soft count persistence: recording invalid tickets, reading and changing a soft count's
 * status, finding the target money collection for a machine, and inserting, updating, loading,
 * deleting and cancelling imported soft count data. Every member takes a SqlTransaction, so these
 * steps can be grouped in one transaction.
 */
using System;
using WELVOLIA.Common.Enums;
using System.Data.SqlClient;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy;
using FileCollection = Bralavia.Constants.Legacy.FileCollection;

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface ISoftCountRepository
    {
        bool InsertInvalidTicket(long softCountId, long userId, string ticketNumber, string rowFileId, SqlTransaction transaction);

        FileCollection.SoftCountStatus GetSoftCountStatus(long IdSoftCount, SqlTransaction trx, out string Xml);

        bool SetSoftCountToPending(SqlTransaction trx, long IdSoftCount);

        long GetTargetMoneyCollectionId(SqlTransaction trx, long SoftCountId, string MachineId);
        
        /// <summary>
        /// ImportedSoftCounts is passed by ref in the insert, update, load, delete and cancel
        /// members, so the implementation can replace the caller's object; the second
        /// UpdateSoftCount overload takes it by value instead.
        /// </summary>
        bool InsertNewSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData);

        bool UpdateSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData);

        bool LoadSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData);

        bool DeleteSoftCount(SqlTransaction Trx, Int64 IdSoftCount, Int64 File1, Int64 File2, Int32 CurrentUserId, ref ImportedSoftCounts SoftCounts, FileCollection.PartialCollectionType PartialType);


        bool CancelSoftCount(SqlTransaction Trx, Int64 IdSoftCount, Int64 File1, Int64 File2, ref ImportedSoftCounts SoftCounts, FileCollection.PartialCollectionType PartialType);

        bool UpdateSoftCount(SqlTransaction Trx, long IdSoftCount, ImportedSoftCounts SoftCounts);
    }
}
