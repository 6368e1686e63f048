/*
 * Two parameterless mode checks, reached through IDataAccessManager.CageCommonService.
 */
namespace Bralavia.Business.Cage.UseCases.Interfaces
{
  public interface ICageCommonService
  {
    bool IsTitoMode();
    bool IsGamingHallModeEnabled();
  }
}
