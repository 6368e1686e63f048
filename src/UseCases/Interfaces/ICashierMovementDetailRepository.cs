/*
 * Declares an empty interface that extends IBaseRepository, adding no members.
 */
namespace Bralavia.Business.Cage.UseCases.Interfaces
{
  public interface ICashierMovementDetailRepository : IBaseRepository
  {
  }
}
