/*
 * Single access point through which use-case code reaches the repositories and the common cage
 * service, each as a read-only property typed by its interface. It declares sixteen getter-only
 * properties: fifteen repositories plus ICageCommonService. Code that depends on this interface
 * never names a concrete repository, so an implementation can supply any object that meets each
 * contract.
 */
#region Using

using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Enums;

#endregion

namespace Bralavia.Business.Cage.UseCases.Interfaces
{
    public interface IDataAccessManager
    {
        /// <summary>
        /// CageMovementRepository
        /// </summary>
        ICageMovementRepository CageMovementRepository
        {
            // Getter only, so callers cannot replace a repository through this interface.
            get;
        }

        /// <summary>
        /// CageMovementDetailRepository
        /// </summary>
        ICageMovementDetailRepository CageMovementDetailRepository
        {
            // Its one method needs a SqlTransaction; the transaction-free overload exists only on
            // ICageMovementDetailInteractor.
            get;
        }

        /// <summary>
        /// CashierMovementDetailRepository
        /// </summary>
        ICashierMovementDetailRepository CashierMovementDetailRepository
        {
            get;
        }

        /// <summary>
        /// CashierMovementRepository
        /// </summary>
        ICashierMovementRepository CashierMovementRepository
        {
            get;
        }

        /// <summary>
        /// CashierSessionRepository
        /// </summary>
        ICashierSessionRepository CashierSessionRepository
        {
            get;
        }

        /// <summary>
        /// CurrencyRepository
        /// </summary>
        ICurrencyRepository CurrencyRepository
        {
            // Offers each currency query both with and without a SqlTransaction.
            get;
        }

        /// <summary>
        /// CurrencyExchangeRepository
        /// </summary>
        ICurrencyExchangeRepository CurrencyExchangeRepository
        {
            get;
        }

        /// <summary>
        /// MoneyCollectionRepository
        /// </summary>
        IMoneyCollectionRepository MoneyCollectionRepository
        {
            get;
        }

        /// <summary>
        /// TerminalRepository
        /// </summary>
        ITerminalRepository TerminalRepository
        {
            get;
        }

        /// <summary>
        /// VenueRepository
        /// </summary>
        IVenueRepository VenueRepository
        {
            get;
        }

        /// <summary>
        /// UserRepository
        /// </summary>
        IUserRepository UserRepository
        {
            get;
        }

        /// <summary>
        /// SoftCountRepository
        /// </summary>
        ISoftCountRepository SoftCountRepository
        {
            get;
        }

        /// <summary>
        /// CageStockRepository
        /// </summary>
        ICageStockRepository CageStockRepository
        {
            get;
        }

        /// <summary>
        /// TicketsRepository
        /// </summary>
        ITicketsRepository TicketsRepository
        {
            get;
        }

        /// <summary>
        /// CageMetersRepository
        /// </summary>
        ICageMetersRepository CageMetersRepository
        {
            // UpdateCageMeters returns two results through out parameters: the meter value and the
            // session meter value.
            get;
        }

        /// <summary>
        /// CageCommonService
        /// </summary>
        ICageCommonService CageCommonService
        {
            // The only member here whose type does not extend IBaseRepository; it exposes the TITO
            // and gaming hall mode checks.
            get;
        }
    }
}
