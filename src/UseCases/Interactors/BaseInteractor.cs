/*
 * Gives the interactors below one settable IDataAccessManager, which each of them assigns in its
 * constructor.
 */
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
  public class BaseInteractor
  {
    public IDataAccessManager DataAccessManager { get; set; }

  }
}
