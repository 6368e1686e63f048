/*
 * Keeps the given data access manager in the inherited property and adds no members of its own.
 */
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
  public class CageMetersInteractor : BaseInteractor, ICageMetersInteractor
  {
    public CageMetersInteractor(IDataAccessManager DataAccessManager)
    {
      this.DataAccessManager = DataAccessManager;
    }
  }
}
