#region Using

using Bralavia.Constants.Legacy.FileCollection;

#endregion

namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces
{
    /// <summary>
    /// Query text for soft-count import. This interface does not extend IBaseQuery, unlike its
    /// sibling query interfaces.
    /// </summary>
    public interface ISoftCountQuery
    {
        /// <summary>
        /// InsertInvalidTicket
        /// </summary>
        /// <param name="softCountId"></param>
        /// <param name="userId"></param>
        /// <param name="ticketNumber"></param>
        /// <param name="rowFileId"></param>
        /// <returns></returns>
        string InsertInvalidTicket(long softCountId, long userId, string ticketNumber, string rowFileId);

        /// <summary>
        /// GetSoftCountStatus
        /// </summary>
        /// <returns></returns>
        string GetSoftCountStatus();

        /// <summary>
        /// GetSetSoftCountToPending
        /// </summary>
        /// <returns></returns>
        string GetSetSoftCountToPending();

        /// <summary>
        /// GetTargetMoneyCollections
        /// </summary>
        /// <returns></returns>
        string GetTargetMoneyCollections();

        /// <summary>
        /// InsertNewSoftCount
        /// </summary>
        /// <param name="File1Name"></param>
        /// <param name="File2Name"></param>
        /// <param name="NumQuerys"></param>
        /// <returns></returns>
        string InsertNewSoftCount(string File1Name, string File2Name, out int NumQuerys);

        /// <summary>
        /// UpdateSoftCount
        /// </summary>
        /// <param name="File1Name"></param>
        /// <param name="File2Name"></param>
        /// <param name="File1Id"></param>
        /// <param name="File2Id"></param>
        /// <param name="NumQuerys"></param>
        /// <returns></returns>
        string UpdateSoftCount(string File1Name, string File2Name, long File1Id, long File2Id, out int NumQuerys);

        /// <summary>
        /// LoadSoftCount
        /// </summary>
        /// <returns></returns>
        string LoadSoftCount();

        /// <summary>
        /// DeleteSoftCount
        /// </summary>
        /// <param name="File1"></param>
        /// <param name="File2"></param>
        /// <param name="PartialType"></param>
        /// <returns></returns>
        string DeleteSoftCount(long File1, long File2, PartialCollectionType PartialType);

        /// <summary>
        /// CancelSoftCount
        /// </summary>
        /// <param name="File1"></param>
        /// <param name="File2"></param>
        /// <param name="PartialType"></param>
        /// <returns></returns>
        string CancelSoftCount(long File1, long File2, PartialCollectionType PartialType);

        /// <summary>
        /// UpdateSoftCount
        /// </summary>
        /// <returns></returns>
        string UpdateSoftCount();

        /// <summary>
        /// GetSoftCountByFilter
        /// </summary>
        /// <param name="OptDailyCageSession"></param>
        /// <param name="OptCollected"></param>
        /// <returns></returns>
        string GetSoftCountByFilter(bool OptDailyCageSession, bool OptCollected);
    }
}
