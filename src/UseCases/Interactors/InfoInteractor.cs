/*
 * Gathers everything needed to describe one money collection and merges it into an InfoDto. The
 * transactional overload reads two feature flags and loads the collection. It then runs the cage
 * movement, cashier movement, venue, cashier session, terminal and user lookups in a fixed order
 * within one SqlTransaction and hands the results to the info mapper. The other overload wraps
 * that call in a DB_TRX it creates.
 */
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Database;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Mappers.Interface;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Logger;
using Enums = Bralavia.Constants.Legacy.Enums;
using Bralavia.Business.Cage.Service.Interfaces;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public class InfoInteractor : BaseInteractor, IInfoInteractor
    {

        /// <summary>
        /// Supplies the floor dual-currency flag, which is passed into the money collection load.
        /// </summary>
        private readonly ICashierInfoService _cashierInfoService;
        public IDataAccessManager DataAccessManager { get; }
        public IInfoMapper InfoMapper { get; }

        public InfoInteractor(
            IDataAccessManager DataAccessManager,
            IInfoMapper infoMapper,
            ICashierInfoService cashierInfoService
            )
        {
            this.DataAccessManager = DataAccessManager;
            this.InfoMapper = infoMapper;
            _cashierInfoService = cashierInfoService;
        }

        public bool GetInfoMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement,
            long cashierMovementId, SqlTransaction trx, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode,out InfoDto info, long cashierSession = -1)
        {
            // Out values are set up front so that every early return, including the catch path,
            // leaves them defined. info stays null unless every lookup succeeds.
            info = null;
            moneyCollectionData = null;
            cashierSessionId = -1;
            terminalIsoCode = string.Empty;

            CageMovement cageMovement = null;
            Venue venue = null;
            CashierSession session = null;
            CashierMovement cashierMovement = null;
            Terminal terminal = null;
            User user = null;
            
            try
            {
                // Both flags are read before the collection load because the repository call takes
                // them as inputs.
                bool isFloorDualCurrencyEnabled = _cashierInfoService.IsFloorDualCurrencyEnabled();
                bool isGamingHallMode = DataAccessManager.CageCommonService.IsGamingHallModeEnabled();

                // This call fills cashierSessionId, which the venue and cashier session lookups
                // below depend on, so it must run first.
                if (!DataAccessManager.MoneyCollectionRepository.GetMoneyCollection(moneyCollectionId, operationType, isFillOutMovement, cashierMovementId, trx, out moneyCollectionData, out cashierSessionId, out terminalIsoCode, isFloorDualCurrencyEnabled, isGamingHallMode, cashierSession))
                {
                    return false;
                }

                if (!DataAccessManager.CageMovementRepository.GetOperationTypeFromMoneyCollection(moneyCollectionId, cashierMovementId, trx, out cageMovement))
                {
                    return false;
                }

                // The cashier movement must be loaded before the user lookup, because that lookup
                // reads its UserId.
                if (!DataAccessManager.CashierMovementRepository.Get(cashierMovementId, trx, out cashierMovement))
                {
                    return false;
                }

                if (!DataAccessManager.VenueRepository.GetCageVenue(cashierSessionId, trx, out venue))
                {
                    return false;
                }

                if (!DataAccessManager.CashierSessionRepository.GetCashierSession(cashierSessionId, trx, out session))
                {
                    return false;
                }

                if (!DataAccessManager.TerminalRepository.GetTerminalByCashierMovementId(cashierMovementId, trx, out terminal))
                {
                    return false;
                }

                if (!DataAccessManager.UserRepository.GetUser(cashierMovement.UserId , trx, out user))
                {
                    return false;
                }

                // Reached only when all seven repository calls returned true. On any false return,
                // the out values already filled by earlier calls are left as they are.
                info = InfoMapper.Map(moneyCollectionData, cageMovement, cashierMovement, venue, session, terminal, user);


            }
            catch (System.Exception e)
            {
                // Any exception is logged with the class name, method name and collection id and
                // turned into false, so callers see failures only through the return value.
                Log.Message(string.Format("Error: {0} - {1} : moneyCollection: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, moneyCollectionId));
                Log.Exception(e);
                return false;
            }
            return true;
        }

        public bool GetInfoMoneyCollection(long moneyCollectionId, CageOperationType operationType, bool isFillOutMovement,
            long cashierMovementId, out TYPE_NEW_COLLECTION moneyCollectionData, out long cashierSessionId, out string terminalIsoCode, out InfoDto info)
        {
            terminalIsoCode = string.Empty;
            // Runs the transactional overload inside a DB_TRX that is disposed when the call
            // returns. The cashierSession argument is omitted, so its default of -1 applies.
            using (var db = new DB_TRX())
            {
                return GetInfoMoneyCollection(moneyCollectionId, operationType, isFillOutMovement, cashierMovementId, db.SqlTransaction, out moneyCollectionData, out cashierSessionId, out terminalIsoCode, out info);
            }
        }
    }
}
