/*
 * Wraps one soft-count import event and, through IImported, always reports ImportedType.EVENT, so
 * callers can branch on the kind without inspecting the event.
 */
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy;
using WELVOLIA.Common.Enums;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class ImportedEvent : IImported
    {
        public SoftCountDefinitions.ImportEvent ImportEvent { get; set; }

        public SharedDefinitions.ImportedType GetImportedType()
        {
            return SharedDefinitions.ImportedType.EVENT;
        }
    }
}
