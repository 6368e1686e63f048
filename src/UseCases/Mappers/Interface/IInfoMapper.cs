/*
 * Declares a mapping that combines a money collection with its cage movement, cashier movement,
 * venue, cashier session, terminal and user into one InfoDto, which it returns directly.
 */
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Domain.Entities.Old;

namespace Bralavia.Business.Cage.UseCases.Mappers.Interface
{
    public interface IInfoMapper
    {
        InfoDto Map(TYPE_NEW_COLLECTION moneyCollection,
                    CageMovement cageMovement,
                    CashierMovement cashierMovement,
                    Venue venue,
                    CashierSession cashierSession,
                    Terminal terminal,
                    User user);
    }
}
