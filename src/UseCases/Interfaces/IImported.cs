/*
 * Lets an implementing type report its SharedDefinitions.ImportedType on request.
 */
namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    using WELVOLIA.Common;
    using WELVOLIA.Common.Enums;

    public interface IImported
    {
        SharedDefinitions.ImportedType GetImportedType();
    }
}
