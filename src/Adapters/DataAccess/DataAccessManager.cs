/*
 * Bundles fifteen cage repositories and one common mode service into a single object implementing
 * IDataAccessManager, so a caller takes one dependency and reaches each collaborator through a
 * named property. Every member is a get-only auto-property assigned once in the constructor, so
 * the set of collaborators is fixed for the life of the instance. The class holds no other state
 * and runs no queries itself; each call goes straight to the repository or service behind the
 * property.
 */
using Bralavia.Business.Cage.UseCases.Interfaces;

namespace Bralavia.Business.Cage.Adapters.DataAccess
{
    public class DataAccessManager : IDataAccessManager
    {
        #region Properties
        public ICageMovementRepository CageMovementRepository { get; }

        public ICageMovementDetailRepository CageMovementDetailRepository { get; }

        public ICashierMovementDetailRepository CashierMovementDetailRepository { get; }

        public ICashierMovementRepository CashierMovementRepository { get; }

        public ICashierSessionRepository CashierSessionRepository { get; }

        public ICurrencyRepository CurrencyRepository { get; }

        public ICurrencyExchangeRepository CurrencyExchangeRepository { get; }

        public IMoneyCollectionRepository MoneyCollectionRepository { get; }

        public ITerminalRepository TerminalRepository { get; }

        public IVenueRepository VenueRepository { get; }

        public IUserRepository UserRepository { get; }

        public ISoftCountRepository SoftCountRepository { get; }

        public ICageStockRepository CageStockRepository { get; }

        public ITicketsRepository TicketsRepository { get; }

        public ICageMetersRepository CageMetersRepository { get; }

        /// <summary>
        /// The only member that is not a repository; it answers the gaming-hall and TITO mode
        /// checks rather than reading data.
        /// </summary>
        public ICageCommonService CageCommonService { get; }
        #endregion

        /// <summary>
        /// Arguments are stored as given with no null checks, so a null argument leaves the
        /// matching property null until a caller dereferences it.
        /// </summary>
        public DataAccessManager(
            ICageMovementRepository cageMovementRepository,
            ICageMovementDetailRepository cageMovementDetailRepository,
            ICashierMovementDetailRepository cashierMovementDetailRepository,
            ICashierMovementRepository cashierMovementRepository,
            ICashierSessionRepository cashierSessionRepository,
            ICurrencyRepository currencyRepository,
            ICurrencyExchangeRepository currencyExchangeRepository,
            IMoneyCollectionRepository moneyCollectionRepository,
            ITerminalRepository terminalRepository,
            IVenueRepository venueRepository,
            IUserRepository userRepository,
            ISoftCountRepository softCountRepository,
            ICageStockRepository cageStockRepository,
            ITicketsRepository ticketsRepository,
            ICageMetersRepository cageMetersRepository,
            ICageCommonService cageCommonService)
        {
            // Assignment order differs from parameter order, which is harmless because each
            // assignment is independent of the others.
            CurrencyRepository = currencyRepository;
            CurrencyExchangeRepository = currencyExchangeRepository;
            CageMovementRepository = cageMovementRepository;
            CageMovementDetailRepository = cageMovementDetailRepository;
            CashierMovementDetailRepository = cashierMovementDetailRepository;
            CashierMovementRepository = cashierMovementRepository;
            CashierSessionRepository = cashierSessionRepository;
            MoneyCollectionRepository = moneyCollectionRepository;
            TerminalRepository = terminalRepository;
            VenueRepository = venueRepository;
            UserRepository = userRepository;
            SoftCountRepository = softCountRepository;
            CageStockRepository = cageStockRepository;
            TicketsRepository = ticketsRepository;
            CageMetersRepository = cageMetersRepository;
            CageCommonService = cageCommonService;
        }

    }

}
