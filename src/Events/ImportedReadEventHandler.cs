/*
 * Handler signature receiving an IImported value, used by IImportCollectionFile.ImportedReadEvent.
 */
#region Using

using Bralavia.Business.Cage.UseCases.Interfaces;

#endregion

namespace Bralavia.Business.Cage.Events
{
    public delegate void ImportedReadEventHandler(IImported e);
}
