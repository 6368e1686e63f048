#region Using

using System;
using Bralavia.Business.Cage.Events;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    /// <summary>
    /// ImportCollectionFile
    /// </summary>
    interface IImportCollectionFile
    {
        /// <summary>
        /// ImportedReadEvent
        /// </summary>
        event ImportedReadEventHandler ImportedReadEvent;

        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="UseExpectedInfo"></param>
        void Validate(bool UseExpectedInfo);

        /// <summary>
        /// Import
        /// </summary>
        /// <returns></returns>
        bool Import();

        /// <summary>
        /// FillExpectedInfo
        /// </summary>
        /// <param name="PathFileFixed"></param>
        /// <returns></returns>
        bool FillExpectedInfo(ref String PathFileFixed);
    }
}
