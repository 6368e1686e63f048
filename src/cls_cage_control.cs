/*
 * Wires the cage back end by hand. It builds a query and a mapper for each entity and feeds them
 * into repositories. It then gathers the repositories and a common service into one
 * DataAccessManager, hands that manager to every interactor, and finally assembles a
 * CageController from the interactors. Each cls_cage_control builds this whole graph once in its
 * constructor and exposes it through m_cage_control, so separate instances share no repositories
 * or interactors. The constructor does not set the inherited Info, GridData or ScreenActions
 * properties.
 */
using WELVOLIA.Common;
using Bralavia.Database;
using WELVOLIA.Cage;
using Bralavia.Business.Cage.Adapters.Controllers;
using Bralavia.Business.Cage.Adapters.DataAccess;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Repositories;
using Bralavia.Business.Cage.Service;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Business.Cage.UseCases.Mappers;

namespace Bralavia.Business.Cage
{
  public class cls_cage_control : cls_cage_base
  {
    /// <summary>
    /// Get-only, so the controller can be assigned only during construction and cannot be swapped
    /// afterwards.
    /// </summary>
    public ICageController m_cage_control { get; }

    public cls_cage_control() : base()
    {
      m_cage_control = GetCageController();
    }

    /// <summary>
    /// Construction order follows the dependencies: each object must exist before the object that
    /// takes it. Queries and mappers come first, then repositories, then the DataAccessManager,
    /// then interactors, and the controller last.
    /// </summary>
    private ICageController GetCageController()
    {

      // Queries
      var cageMovementQuery = new CageMovementQuery();
      // Each repository below receives the query and the mapper of its own entity, query first and
      // mapper second.
      var cageMovementMapper = new CageMovementMapper();

      var cageMovementDetailQuery = new CageMovementDetailQuery();
      var cageMovementDetailMapper = new CageMovementDetailMapper();

      var cashierMovementDetailQuery = new CashierMovementDetailQuery();
      var cashierMovementDetailMapper = new CashierMovementDetailMapper();

      var cashierMovementQuery = new CashierMovementQuery();
      var cashierMovementMapper = new CashierMovementMapper();

      var cashierSessionQuery = new CashierSessionQuery();
      var cashierSessionMapper = new CashierSessionMapper();

      var currencyQuery = new CurrencyQuery();
      var currencyMapper = new CurrencyMapper();

      var currencyExchangeQuery = new CurrencyExchangeQuery();
      var currencyExchangeMapper = new CurrencyExchangeMapper();

      var moneyCollectionQuery = new MoneyCollectionQuery();
      var moneyCollectionMapper = new MoneyCollectionMapper();

      var terminalQuery = new TerminalQuery();
      var terminalMapper = new TerminalMapper();

      var venueQuery = new VenueQuery();
      var venueMapper = new VenueMapper();

      var userQuery = new UserQuery();
      var userMapper = new UserMapper();

      var softCountQuery = new SoftCountQuery();
      var softCountMapper = new SoftCountMapper();

      var cageStockQuery = new CageStockQuery();
      var cageStockMapper = new CageStockMapper();

      var ticketsQuery = new TicketsQuery();
      var ticketsMapper = new TicketsMapper();

      var cageMetersQuery = new CageMetersQuery();
      var cageMetersMapper = new CageMetersMapper();

      // The info mapper goes to no repository; only the info interactor receives it.
      var _infoMapper = new InfoMapper();

      // Repositories
      var _cageMovementRepository = new CageMovementRepository(cageMovementQuery, cageMovementMapper);
      var _cageMovementDetailRepository = new CageMovementDetailRepository(cageMovementDetailQuery, cageMovementDetailMapper);
      // Unlike the other repositories, this one is built without a query or a mapper.
      var _cashierMovementDetailRepository = new CashierMovementDetailRepository();
      var _cashierMovementRepository = new CashierMovementRepository(cashierMovementQuery, cashierMovementMapper);
      var _cashierSessionRepository = new CashierSessionRepository(cashierSessionQuery, cashierSessionMapper);
      var _currencyRepository = new CurrencyRepository(currencyQuery, currencyMapper);
      var _currencyExchangeRepository = new CurrencyExchangeRepository(currencyExchangeQuery, currencyExchangeMapper);
      var _moneyCollectionRepository = new MoneyCollectionRepository(moneyCollectionQuery, moneyCollectionMapper);
      var _terminalRepository = new TerminalRepository(terminalQuery, terminalMapper);
      var _venueRepository = new VenueRepository(venueQuery, venueMapper);
      var _userRepository = new UserRepository(userQuery, userMapper);
      var _softCountRepository = new SoftCountRepository(softCountQuery, softCountMapper);
      var _cageStockRepository = new CageStockRepository(cageStockQuery, cageStockMapper);
      var _ticketsRepository = new TicketsRepository(ticketsQuery, ticketsMapper);
      var _cageMetersRepository = new CageMetersRepository(cageMetersQuery, cageMetersMapper);

      // Services
      var _cageCommonService = new CageCommonService();

      // DataAccessManager
      var dataAccessManager = new DataAccessManager(
        _cageMovementRepository,
        _cageMovementDetailRepository,
        _cashierMovementDetailRepository,
        _cashierMovementRepository,
        _cashierSessionRepository,
        _currencyRepository,
        _currencyExchangeRepository,
        _moneyCollectionRepository,
        _terminalRepository,
        _venueRepository,
        _userRepository,
        _softCountRepository,
        _cageStockRepository,
        _ticketsRepository,
        _cageMetersRepository,
        _cageCommonService
        );

      // One cashier info service instance is shared by the money collection interactor and the
      // info interactor.
      var cashierInfoService = new CashierInfoService();

      // Interactor
      var cageMovementInteractor = new CageMovementInteractor(dataAccessManager);
      // Every interactor receives the same DataAccessManager, so all of them reach the same
      // repository instances.
      var cageMovementDetailInteractor = new CageMovementDetailInteractor(dataAccessManager);
      var cashierMovementDetailInteractor = new CashierMovementDetailInteractor(dataAccessManager);
      var cashierMovementInteractor = new CashierMovementInteractor(dataAccessManager);
      var cashierSessionInteractor = new CashierSessionInteractor(dataAccessManager);
      var currencyInteractor = new CurrencyInteractor(dataAccessManager);
      var currencyExchangeInteractor = new CurrencyExchangeInteractor(dataAccessManager);
      var moneyCollectionInteractor = new MoneyCollectionInteractor(dataAccessManager, cashierInfoService);
      var terminalInteractor = new TerminalInteractor(dataAccessManager);
      var venueInteractor = new VenueInteractor(dataAccessManager);
      var userInteractor = new UserInteractor(dataAccessManager);
      // Besides the data access manager, this interactor takes the info mapper and the shared
      // cashier info service.
      var infoInteractor = new InfoInteractor(dataAccessManager, _infoMapper, cashierInfoService);
      var softCountInteractor = new SoftCountInteractor(dataAccessManager);
      var cageStockInteractor = new CageStockInteractor(dataAccessManager);
      var ticketsInteractor = new TicketsInteractor(dataAccessManager);

      // The arguments are positional and must follow the CageController constructor order. That
      // order puts the info interactor between the currency exchange and money collection
      // interactors, not where it was built above.
      return new CageController(
        cageMovementInteractor,
        cageMovementDetailInteractor,
        cashierMovementDetailInteractor,
        cashierMovementInteractor,
        cashierSessionInteractor,
        currencyInteractor,
        currencyExchangeInteractor,
        infoInteractor,
        moneyCollectionInteractor,
        terminalInteractor,
        venueInteractor,
        userInteractor,
        softCountInteractor,
        cageStockInteractor,
        ticketsInteractor
        );
    }
  }
}
