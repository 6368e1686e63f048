namespace Bralavia.Business.Cage.UseCases.Interactors.Interfaces
{
  /// <summary>
  /// Shared base of the interactor interfaces; it holds no members.
  /// </summary>
  public interface IBaseInteractor
  {
  }
}
