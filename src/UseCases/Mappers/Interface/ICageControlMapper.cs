/*
 * Declares a mapping from money collection and detail DataTables, plus collection, session,
 * movement and mode values, into a CageControlDto returned through an out parameter.
 */
using System.Data;
using Bralavia.Business.Cage.Domain.Dtos;

namespace Bralavia.Business.Cage.UseCases.Mappers.Interface
{
    public interface ICageControlMapper
    {
        bool Map(DataTable DtMoneyCollection, DataTable DtMoneyCollectionDetail, long moneyCollectionId, short status, long cashierSessionId, short operationType, bool newCollectionMode, bool promoboxOrAcceptor, long cageMovementId, out CageControlDto CageControl);
    }
}
