/*
 * Declares an empty interactor interface; it adds nothing to IBaseInteractor.
 */
namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
  public interface ICashierMovementDetailInteractor : IBaseInteractor
  {
  }
}
