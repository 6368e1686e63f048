/*
 * Collects the fifteen cage use-case interactors into one object. The constructor receives each
 * interactor and stores it in a get-only property of ICageController, so callers reach every use
 * case through this single entry point. The class only holds references and adds no logic of its
 * own.
 */
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;

namespace Bralavia.Business.Cage.Adapters.Controllers
{
  /// <summary>
  /// Implements ICageController only as a holder. Every property is set once in the constructor,
  /// and none has a setter, so no reference can be replaced afterwards.
  /// </summary>
  public class CageController : ICageController
    {
        public ICageMovementInteractor CageMovementInteractor { get; }
        public ICageMovementDetailInteractor CageMovementDetailInteractor { get; }
        public ICashierMovementDetailInteractor CashierMovementDetailInteractor { get; }
        public ICashierMovementInteractor CashierMovementInteractor { get; }
        public ICashierSessionInteractor CashierSessionInteractor { get; }
        public ICurrencyInteractor CurrencyInteractor { get; }
        public ICurrencyExchangeInteractor CurrencyExchangeInteractor { get; }
        public IInfoInteractor InfoInteractor { get; }
        public IMoneyCollectionInteractor MoneyCollectionInteractor { get; }
        public ITerminalInteractor TerminalInteractor { get; }
        public IVenueInteractor VenueInteractor { get; }
        public IUserInteractor UserInteractor { get; }
        public ISoftCountInteractor SoftCountInteractor { get; }
        public ICageStockInteractor CageStockInteractor { get; }
        public ITicketsInteractor TicketsInteractor { get; }
        /// <summary>
        /// Parameters map one to one onto the properties with matching names. Arguments are stored
        /// as given, with no checks, so a null interactor only shows up when a caller uses that
        /// property.
        /// </summary>
        public CageController(ICageMovementInteractor cageMovementInteractor, 
            ICageMovementDetailInteractor cageMovementDetailInteractor, ICashierMovementDetailInteractor cashierMovementDetailInteractor,
            ICashierMovementInteractor cashierMovementInteractor, ICashierSessionInteractor cashierSessionInteractor, ICurrencyInteractor currencyInteractor,
            ICurrencyExchangeInteractor currencyExchangeInteractor, IInfoInteractor infoInteractor, IMoneyCollectionInteractor moneyCollectionInteractor,
            ITerminalInteractor terminalInteractor, IVenueInteractor venueInteractor, IUserInteractor userInteractor, ISoftCountInteractor softCountInteractor, 
            ICageStockInteractor cageStockInteractor, ITicketsInteractor ticketsInteractor)
        {
            // The order of these assignments does not matter: each line writes a different
            // property and none reads another.
            CageMovementInteractor = cageMovementInteractor;
            CageMovementDetailInteractor = cageMovementDetailInteractor;
            CashierMovementDetailInteractor = cashierMovementDetailInteractor;
            CashierMovementInteractor = cashierMovementInteractor;
            CashierSessionInteractor = cashierSessionInteractor;
            CurrencyInteractor = currencyInteractor;
            CurrencyExchangeInteractor = currencyExchangeInteractor;
            InfoInteractor = infoInteractor;
            MoneyCollectionInteractor = moneyCollectionInteractor;
            TerminalInteractor = terminalInteractor;
            VenueInteractor = venueInteractor;
            UserInteractor = userInteractor;
            SoftCountInteractor = softCountInteractor;
            CageStockInteractor = cageStockInteractor;
            TicketsInteractor = ticketsInteractor;
        }
    }
}
