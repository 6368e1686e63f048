using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;

namespace Bralavia.Business.Cage.Adapters.Controllers
{
  /// <summary>
  /// Agrupa los interactores de la caja.
  /// </summary>
  public interface ICageController
  {
    /// <summary>
    /// Interactor
    /// </summary>
    ICageMovementInteractor CageMovementInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICageMovementDetailInteractor CageMovementDetailInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICashierMovementDetailInteractor CashierMovementDetailInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICashierMovementInteractor CashierMovementInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICashierSessionInteractor CashierSessionInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICurrencyInteractor CurrencyInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICurrencyExchangeInteractor CurrencyExchangeInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    IInfoInteractor InfoInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    IMoneyCollectionInteractor MoneyCollectionInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ITerminalInteractor TerminalInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    IVenueInteractor VenueInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    IUserInteractor UserInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ISoftCountInteractor SoftCountInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ICageStockInteractor CageStockInteractor { get; }
    /// <summary>
    /// Interactor
    /// </summary>
    ITicketsInteractor TicketsInteractor { get; }
  }
}
