/*
 * Reads cage movements and money-collection data through the repository on DataAccessManager, and
 * turns a pending terminal collection into a collected one with its cage meter postings. Methods
 * in the "Public Methods" region take the caller's SqlTransaction and only forward to the
 * repository. The "Legacy methods" open their own DB_TRX around the same calls, log any exception
 * and return false. GetPendingCollectionByTerminalId reads the collection's status and detail in
 * one transaction. ChangeToCollected then sets real amounts equal to theoretical ones and, in a
 * second DB_TRX, runs UpdateStackerCollection, UpdateCageMeters and
 * CreateCageConceptsMovementDetails, committing only if all succeed. Several steps read the static
 * CommonCashierInformation, and CloseSessionTITO changes its session, so calls made afterwards see
 * the collection's cashier session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Business.Cage.UseCases.Mappers;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Cage.Application.Controllers;
using Bralavia.Cage.Application.Interfaces.Controllers.Interfaces;
using Bralavia.CashierTerminal.Application.Controllers;
using Bralavia.CashierTerminal.Application.Controllers.Interfaces;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.CageMeters;
using Bralavia.Domain.Dtos.BusinessLayer.Cage.CageVault.Enums;
using TYPE_CASHIER_SESSION_STATS = WELVOLIA.Common.Cashier.TYPE_CASHIER_SESSION_STATS;
using TYPE_MONEY_COLLECTION_DETAILS = Bralavia.Business.Cage.Domain.Entities.Old.TYPE_MONEY_COLLECTION_DETAILS;
using DB_TRX = Bralavia.Database.DB_TRX;
using WGDB = Bralavia.Database.WGDB;
using Log = Bralavia.Logger.Log;
using CASHIER_SESSION_STATUS = Bralavia.Enums.CASHIER_SESSION_STATUS;
using CASHIER_MOVEMENT = Bralavia.Enums.CASHIER_MOVEMENT;
using GU_USER_TYPE = Bralavia.Enums.GU_USER_TYPE;
using ChipType = Bralavia.Enums.ChipType;
using CageCurrencyType = Bralavia.Enums.CageCurrencyType;
using CageConceptMovementCancelType = Bralavia.Enums.CageConceptMovementCancelType;
using CurrencyExchangeType = Bralavia.Enums.CurrencyExchangeType;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    /// <summary>
    /// Most methods report success as a bool and hand data back through out parameters. The legacy
    /// and private methods log failures instead of throwing, while the transactional forwarders let
    /// repository exceptions reach the caller.
    /// </summary>
    public class CageMovementInteractor : BaseInteractor, ICageMovementInteractor
    {

        /// <summary>
        /// One mapper is created per interactor and reused by every GetMovementDetail call to build
        /// the CageControlDto from the two tables the repository returns.
        /// </summary>
        public CageControlMapper CageControlMapper { get; }

        #region " CONSTRUCTORS "

        /// <summary>
        /// All CageMovementRepository calls below go through this data access manager.
        /// </summary>
        public CageMovementInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
            CageControlMapper = new CageControlMapper();
        }

        #endregion

        #region " Public Methods "
        /// <summary>
        /// The overloads in this region run inside the caller's transaction and neither commit nor
        /// catch, so the caller decides when to commit and sees any repository exception.
        /// </summary>
        public bool GetCageMovementFromMoneyCollectionId(long moneyCollectionId, SqlTransaction trx, out long cageMovementId)
        {
            return DataAccessManager.CageMovementRepository.GetCageMovementFromMoneyCollectionId(moneyCollectionId, trx, out cageMovementId);
        }

        public bool GetCageMovementFromMoneyCollectionIds(List<long> moneyCollectionIds, out DataTable cageMovements, SqlTransaction trx)
        {
            return DataAccessManager.CageMovementRepository.GetCageMovementFromMoneyCollectionIds(moneyCollectionIds, false, out cageMovements, trx);
        }

        /// <summary>
        /// The "as" cast gives null for any IDbTransaction that is not a SqlTransaction, and the
        /// repository then receives null as its transaction.
        /// </summary>
        public bool GetCageMovement(long cageMovementId, bool showWithoutCageId, IDbTransaction trx, out CageMovement cageMovement)
        {
            return DataAccessManager.CageMovementRepository.GetCageMovement(cageMovementId, showWithoutCageId, trx as SqlTransaction, out cageMovement);
        }

        public bool GetPartialInfoCageMovementByCageMovementId(long cageMovementId, string defaultIsoCode, SqlTransaction trx, out DataTable table)
        {
            return DataAccessManager.CageMovementRepository.GetPartialInfoCageMovementByCageMovementId(cageMovementId, defaultIsoCode, trx, out table);
        }

        public bool GetPartialCollectionValue(long cashierSessionId, SqlTransaction trx, out long cageMovementId, out CASHIER_SESSION_STATUS cashierSessionStatus)
        {
            return DataAccessManager.CageMovementRepository.GetPartialCollectionValue(cashierSessionId, trx, out cageMovementId, out cashierSessionStatus);
        }

        public bool GetCloseCageDetail(long cageMovementId, long cageSessionId, string isoCode, string defaultIsoCode, CageOperationType cageOperationType, SqlTransaction trx, out DataTable table)
        {
            return DataAccessManager.CageMovementRepository.GetCloseCageDetail(cageMovementId, cageSessionId, isoCode, defaultIsoCode, cageOperationType, trx, out table);
        }

        /// <summary>
        /// The repository takes its arguments in the order terminalId, transaction,
        /// moneyCollectionId; only the order of this wrapper's own parameters differs.
        /// </summary>
        public bool GetMovementStatus(SqlTransaction trx, long terminalId, long moneyCollectionId, out short status)
        {
            return DataAccessManager.CageMovementRepository.GetMovementStatus(terminalId, trx, moneyCollectionId, out status);
        }

        /// <summary>
        /// Builds the editable view of a terminal collection from three reads that share one
        /// transaction: the movement id linked to the collection, the theoretical amounts per
        /// currency, and the collection details and concepts derived from those amounts and the
        /// given status. If any read or the mapping fails the method returns false, and CageControl
        /// is then the empty DTO created on entry unless the mapper already replaced it.
        /// </summary>
        public bool GetMovementDetail(SqlTransaction trx, long terminalId, long moneyCollectionId, short status, long cashierSessionId, out CageControlDto CageControl)
        {
            CageControl = new CageControlDto();
            var PromoboxOrAcceptor = false;
            var movementId = -1L;
            DataTable TableCurrencies;
            DataTable conceptData;
            // These three values are fixed for this path: the collection is always treated as
            // coming from a terminal, not from a promobox or acceptor, and as an open collection.
            const short operationType = (short)CageOperationType.FromTerminal;
            var openMoneyCollection = true;
            // movementId starts at -1 and the repository writes it through its out parameter;
            // whatever value it leaves is passed on to the detail read and to the mapper.
            DataAccessManager.CageMovementRepository.ReadMovementIdByMoneyCollection(moneyCollectionId, trx,out movementId);
            if (!DataAccessManager.CageMovementRepository.ReadTheoreticalCollectionNewMode(moneyCollectionId, cashierSessionId, PromoboxOrAcceptor, trx, out TableCurrencies))
            {
                return false;
            }

            // The currency table from the previous read is an input here, so the two reads must
            // run in this order.
            if (!DataAccessManager.CageMovementRepository.ReadCollectionDetailsEditionMode(moneyCollectionId, operationType, PromoboxOrAcceptor, cashierSessionId, movementId, TableCurrencies, status, trx, out conceptData))
            {
                return false;
            }

            // The mapper gets every value read above plus the fixed flags, and its out DTO
            // replaces the one created on entry.
            if (!CageControlMapper.Map(TableCurrencies, conceptData, moneyCollectionId, status, cashierSessionId, operationType, openMoneyCollection, PromoboxOrAcceptor, movementId, out CageControl))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The false flag is fixed for this path; the repository receives the user and cage session
        /// the caller chose.
        /// </summary>
        public bool GetUpdateCageMovements(DataTable movements, int userId, long cageSession, SqlTransaction trx)
        {
            return DataAccessManager.CageMovementRepository.GetUpdateCageMovements(movements, userId, cageSession, false, trx);
        }
        #endregion

        #region " Legacy methods "

        /// <summary>
        /// Each legacy method follows one pattern. It sets its out values to defaults first, opens
        /// a DB_TRX, and calls the transactional overload with that DB_TRX's SqlTransaction. Any
        /// exception becomes a log entry and a false result. None of them calls Commit on the
        /// DB_TRX it opens.
        /// </summary>
        public bool GetPartialCollectionValue(long cashierSessionId, out long cageMovementId, out CASHIER_SESSION_STATUS cashierSessionStatus)
        {
            // These defaults, -1 for the movement and CLOSED for the session status, are what the
            // caller receives if an exception is raised before the overload assigns the out
            // values.
            cageMovementId = -1;
            cashierSessionStatus = CASHIER_SESSION_STATUS.CLOSED;

            try
            {
                using (var trx = new DB_TRX())
                {
                    if (!GetPartialCollectionValue(cashierSessionId, trx.SqlTransaction, out cageMovementId, out cashierSessionStatus))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Message($"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CashierSessionId: {cashierSessionId}");
                Log.Exception(exception);
            }

            return false;
        }

        public bool GetCageMovementFromMoneyCollectionId(long moneyCollectionId, out long cageMovementId)
        {
            cageMovementId = -1;
            try
            {
                using (var trx = new DB_TRX())
                {
                    if (!GetCageMovementFromMoneyCollectionId(moneyCollectionId, trx.SqlTransaction, out cageMovementId))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Message($"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : MoneyCollectionId: {moneyCollectionId}");
                Log.Exception(exception);
            }

            return false;
        }

        /// <summary>
        /// Unlike its siblings, this wrapper logs only the exception, without the method name or
        /// the ids.
        /// </summary>
        public bool GetCageMovementFromMoneyCollectionIds(List<long> moneyCollections, out DataTable cageMovements)
        {
            cageMovements = null;

            try
            {
                using (var _ctx = new DB_TRX())
                {
                    if (!GetCageMovementFromMoneyCollectionIds(moneyCollections, out cageMovements, _ctx.SqlTransaction))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
            return false;
        }

        public bool GetCageMovement(long cageMovementId, bool showWithoutCageId, out CageMovement cageMovement)
        {
            cageMovement = null;

            try
            {
                using (var trx = new DB_TRX())
                {
                    if (!GetCageMovement(cageMovementId, showWithoutCageId, trx.SqlTransaction, out cageMovement))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Message($"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CageMovementId: {cageMovementId}");
                Log.Exception(exception);
            }

            return false;
        }

        public bool GetPartialInfoCageMovementByCageMovementId(long cageMovementId, string defaultIsoCode, out DataTable table)
        {
            table = null;

            try
            {
                using (var trx = new DB_TRX())
                {
                    if (!GetPartialInfoCageMovementByCageMovementId(cageMovementId, defaultIsoCode, trx.SqlTransaction, out table))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Message($"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CageMovementId: {cageMovementId}");
                Log.Exception(exception);
            }

            return false;
        }

        public bool GetCloseCageDetail(long cageMovementId, long cageSessionId, string chipsIsoCode, string defaultIsoCode, CageOperationType operationType, out DataTable table)
        {
            table = null;

            try
            {
                using (var trx = new DB_TRX())
                {
                    if (!GetCloseCageDetail(cageMovementId, cageSessionId, chipsIsoCode, defaultIsoCode, operationType, trx.SqlTransaction, out table))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Message($"Error: {GetType().Name} - {MethodBase.GetCurrentMethod().Name} : CageSessionId: {cageSessionId}");
                Log.Exception(exception);
            }

            return false;
        }

        /// <summary>
        /// Entry point for collecting a terminal's pending money collection with the current
        /// cashier session. isGetMoneyCollection turns true once the status and detail are read,
        /// and isChangeStatusMoneycollection turns true once ChangeToCollected succeeds, so a
        /// caller can tell which stage was reached even when the method returns false.
        /// </summary>
        public bool GetPendingCollectionByTerminalId(long terminalId, bool setToCollected, long moneyCollectionId, out CageControlDto CageControl, out bool isGetMoneyCollection, out bool isChangeStatusMoneycollection)
        {
            CageControl = new CageControlDto();
            short status;
            // The session id is read from the static CommonCashierInformation before any
            // transaction opens, so it reflects the session that is current at the moment of the
            // call.
            var cashierSessionId = CommonCashierInformation.SessionId;
            isGetMoneyCollection = false;
            isChangeStatusMoneycollection = false;

            try
            {
                using (var trx = new DB_TRX())
                {
                    // Status is read first because it both feeds the detail read and decides below
                    // whether the collection is changed to collected.
                    if (!GetMovementStatus(trx.SqlTransaction, terminalId, moneyCollectionId, out status))
                    {
                        return false;
                    }
                    if (!GetMovementDetail(trx.SqlTransaction, terminalId, moneyCollectionId, status, cashierSessionId, out CageControl))
                    {
                        return false;
                    }

                    isGetMoneyCollection = true;

                    // The collection is changed when status is 0, or when status is 1 and the
                    // caller asked for setToCollected. For example, status 1 with setToCollected
                    // false, or status 2 either way, only logs the two values and still returns
                    // true with isChangeStatusMoneycollection false. The & here evaluates both
                    // bool operands and gives the same result as && for these values.
                    if ((setToCollected & status == 1) || status == 0)
                    {
                        // ChangeToCollected opens and commits its own DB_TRX, separate from the
                        // one holding the status and detail reads above.
                        if (!ChangeToCollected(moneyCollectionId, CageControl, status))
                        {
                            Log.Message("ChangeToCollected error");
                            return false;
                        }
                        isChangeStatusMoneycollection = true;
                    }
                    else
                    {
                        Log.Message("setToCollected:" + setToCollected.ToString() + ", status:" + status.ToString());
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return false;
        }

        #endregion

        #region " Private functions "

        /// <summary>
        /// Performs include ticket, update stacker & cashier  movement and update cage meters
        /// </summary>
        private Boolean ChangeToCollected(Int64 movementId, CageControlDto cageControl, int status)
        {
            // Accepts every theoretical amount as the real one and rebuilds the currency table. It
            // then writes the stacker collection and the cage meters in a single DB_TRX, which is
            // committed only if UpdateStackerCollection, UpdateCageMeters and
            // CreateCageConceptsMovementDetails all succeed. Any exception is logged and gives
            // false.
            DataTable _dt_currencies_without_colour = new DataTable();
            // This user id becomes the sourceTargetId of the meter postings: it is the DTO's
            // custom user for ToCustom and FromCustom operations, and 0 for every other operation.
            Int64 _current_user = 0;

            if (cageControl.OperationType == (Int32)CageOperationType.ToCustom || cageControl.OperationType == (Int32)CageOperationType.FromCustom)
            {
                _current_user = cageControl.UserCustomId;
            }

            // Get all found tickets
            List<TYPE_MONEY_COLLECTION_DETAILS> _list_bills = new List<TYPE_MONEY_COLLECTION_DETAILS>();

            try
            {
                // Only detail rows with a ticket id above 0 or a bill denomination above 0 are
                // kept; any other row is left out of the list that replaces MoneyCollectionDetails
                // below.
                foreach (TYPE_MONEY_COLLECTION_DETAILS _detail in cageControl.MoneyCollectionDetails)
                {
                    TYPE_MONEY_COLLECTION_DETAILS _list_item = _detail;
                    // A found ticket is marked as matched and collected, and its counts are kept
                    // as read.
                    if (_detail.ticket_id > 0)
                    {
                        _list_item.matched = true;
                        _list_item.ticket_collected = true;

                        _list_bills.Add(_list_item);
                    }
                    else
                    {
                        // For a bill row the real count is set to the theoretical count, so the
                        // difference is 0. For example, 12 theoretical bills become 12 real bills
                        // with a difference of 0.
                        if (_detail.bill_denomination > 0)
                        {
                            _list_item.bill_real_count = _detail.bill_theoretical_count;
                            _list_item.bill_real_vs_theo_count_diff = 0;
                            _list_item.matched = true;
                            _list_item.ticket_id = 0;

                            _list_bills.Add(_list_item);
                        }
                    }
                }

                // Update calculated fields for real amounts
                cageControl.NewMoneyCollection.real_bills_count = cageControl.NewMoneyCollection.theoretical_bills_count;
                cageControl.NewMoneyCollection.real_bills_sum = cageControl.NewMoneyCollection.theoretical_bills_sum;
                cageControl.NewMoneyCollection.real_ticket_count = cageControl.NewMoneyCollection.theoretical_ticket_count;
                cageControl.NewMoneyCollection.real_ticket_sum = cageControl.NewMoneyCollection.theoretical_ticket_sum;
                // Because every real total was copied from its theoretical total just above, the
                // collection is marked collected and balanced without any count.
                cageControl.NewMoneyCollection.status = TITO_MONEY_COLLECTION_STATUS.COLLECTED;
                cageControl.NewMoneyCollection.balanced = true;


                cageControl.Status = (Int32)CageStatus.OK;

                // From here the DTO carries only the filtered details, an empty ConceptsData table
                // and the currency table rebuilt in the transaction below. UpdateCageMeters
                // therefore sees no concept rows on this path.
                cageControl.MoneyCollectionDetails = _list_bills;
                cageControl.TableCurrencies = new DataTable();
                cageControl.ConceptsData = new DataTable();
                // The collection is stamped with WGDB.Now and with the user currently held in
                // CommonCashierInformation, not with values from the DTO.
                cageControl.NewMoneyCollection.collection_date = WGDB.Now;
                cageControl.NewMoneyCollection.notes = string.Empty;
                cageControl.NewMoneyCollection.user_id = CommonCashierInformation.UserId;
                cageControl.NewMoneyCollection.user_name = CommonCashierInformation.UserName;

                using (DB_TRX _db_trx = new DB_TRX())
                {

                    DataTable _dtAllowedIsoCode = this.GetAllowedISOCodeWithoutColor(_db_trx.SqlTransaction, cageControl.OperationType);

                    // The currency table comes from InitCurrencyData for the DTO's operation type
                    // with no ISO filter. On success every row's quantities and totals are 0,
                    // which decides what UpdateCageMeters posts.
                    this.InitCurrencyData(_db_trx.SqlTransaction, string.Empty, (CageOperationType)cageControl.OperationType, out _dt_currencies_without_colour);
                    cageControl.TableCurrencies = _dt_currencies_without_colour;

                    // The DTO receives the default cage session id for an unassigned assignment
                    // before the stacker is written.
                    WELVOLIA.Common.Cage.GetCageDefaultSessionId(out Int64 cageSessionId, _db_trx.SqlTransaction, VtsAssignation.Unassigned, 0);
                    cageControl.CageSessionId = cageSessionId;

                    // UpdateStackerCollection runs first and can close the terminal's cashier
                    // session. A false result returns before any meter is posted, and the
                    // transaction is left without a commit.
                    if (!this.UpdateStackerCollection(cageControl, _db_trx.SqlTransaction))
                    {
                        Log.Message("error UpdateStackerCollection");
                        
                        return false;
                    }

                    // The operation type is passed both as MovementType and as operationType, the
                    // cage session is 0, and the source target is the user chosen above. With
                    // every Total at 0 from InitCurrencyData, no currency row is posted; only a
                    // tickets row (denomination equal to TICKETS_CODE) makes UpdateCageMeters post
                    // real_ticket_sum as bills when floor dual currency is off.
                    if (this.UpdateCageMeters(_db_trx.SqlTransaction, cageControl.TableCurrencies, cageControl.OperationType, 0, _current_user, cageControl.OperationType, cageControl.ConceptsData, cageControl.NewMoneyCollection.real_ticket_sum, out List<CageConceptMovementDetail> cageConceptMovementDetails))
                    {
                        // The grouped concept details returned by UpdateCageMeters are written
                        // against the DTO's movement id in the same transaction, and only then is
                        // that transaction committed.
                        if (WELVOLIA.Common.CageMeters.CreateCageConceptsMovementDetails(cageControl.MovementId, cageConceptMovementDetails, _db_trx.SqlTransaction))
                        {
                            _db_trx.Commit();
                        }
                        else
                        {
                            Log.Message("error CreateCageConceptsMovementDetails");
                            return false;
                        }
                    }
                    else
                    {
                        Log.Message("error UpdateCageMeters");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from UpdateStackerCollection, which has no handler of its own, also
                // end up here.
                Log.Exception(ex);
                return false;
            }

            return true;
        } // ChangeToCollected

        /// <summary>
        /// Writes the collected stacker in this order: the cage movement and stock (except in
        /// change mode), the stacker detail rows, the stacker collection itself, then it closes the
        /// terminal's cashier session and removes the pending movement. It catches nothing, so a
        /// repository call that throws, or an empty result table, reaches the caller's handler.
        /// </summary>
        private Boolean UpdateStackerCollection(CageControlDto cageControl, SqlTransaction Trx)
        {
            Boolean _all_tickets_not_found;
            DataTable _money_collection;
            String _cashier_name;
            Int64 _terminal_id;
            TYPE_CASHIER_SESSION_STATS _stats = new TYPE_CASHIER_SESSION_STATS();

            Boolean _mode_change;

            // Change mode covers the cashier, promobox-in-cashier, acceptor-in-cashier and
            // gaming-table operations. For these the movement and stock are not written here, and
            // type 2 detail rows are not inserted as such.
            _mode_change = cageControl.OperationType == (Int32)CageOperationType.FromCashier
                        || cageControl.OperationType == (Int32)CageOperationType.PromoBoxInCashier
                        || cageControl.OperationType == (Int32)CageOperationType.FromGamingTable
                        || cageControl.OperationType == (Int32)CageOperationType.AcceptorInCashier
                        || cageControl.OperationType == (Int32)CageOperationType.FromGamingTableDropbox
                        || cageControl.OperationType == (Int32)CageOperationType.FromGamingTableDropboxWithExpected;

            // This flag stays true for the whole method, so both UpdateMovement calls receive true
            // for it.
            _all_tickets_not_found = true;

            // Outside TITO mode, and unless the collection is from a promobox or acceptor, nothing
            // is written: the collection is only flagged as already collected and the method
            // succeeds.
            if (!WELVOLIA.Common.TITO.Utils.IsTitoMode() & !cageControl.PromoboxOrAcceptor)
            {
                cageControl.NewMoneyCollection.already_collected = true;

                return true;
                
            }

            // A collection id of 0 or below fails before anything is written.
            if (!(cageControl.MoneyCollectionId > 0))
            {
                return false;
            }


            // MovementId decides between updating the existing movement with the DTO's cage
            // session and inserting a new one.
            if (!_mode_change)
            {
                // Updating the movement 
                if (cageControl.MovementId > 0)
                {
                    if (!DataAccessManager.CageMovementRepository.UpdateMovement((CageStatus)cageControl.Status, Trx, cageControl.MoneyCollectionId, cageControl.CageSessionId, cageControl.MovementId, _all_tickets_not_found, false))
                    {
                        return false;
                    }
                }
                else
                {
                    // Insert Movement
                    if (!DataAccessManager.CageMovementRepository.InsertMovement(Trx, cageControl))
                    {
                        return false;
                    }
                }

                // Consolidate cage stock
                if (!DataAccessManager.CageMovementRepository.UpdateCageStock(cageControl.TableCurrencies, (CageOperationType)cageControl.OperationType, Trx, cageControl.ClosingStocks))
                {
                    return false;
                }
            }

            //Stacker Movement for the UsedStacker
            DataAccessManager.CageMovementRepository.InsertStackerCollectionDetails(cageControl.NewMoneyCollection.money_collection_id * -1, Trx, false, null ,cageControl.MovementId);

            // Before this loop the repository is called once with the collection id negated (for
            // example 42 becomes -42), no detail item and flag false. In the loop each detail row
            // is stamped with the collection id. Type 2 rows outside change mode are inserted with
            // flag false. Ticket rows are inserted with flag true only when the ticket belongs to
            // this movement or to none (ticket_cage_movement_id 0). Other rows are skipped.
            foreach (TYPE_MONEY_COLLECTION_DETAILS _item in cageControl.MoneyCollectionDetails)
            {
                _item.money_collection_id = cageControl.NewMoneyCollection.money_collection_id;

                if ((_item.type == 2) & !_mode_change)
                {
                    if (!DataAccessManager.CageMovementRepository.InsertStackerCollectionDetails(cageControl.NewMoneyCollection.money_collection_id, Trx, false, _item, cageControl.MovementId))
                    {
                        return false;
                    }
                }
                else
                {
                    if (((_item.ticket_cage_movement_id == cageControl.MovementId) || (_item.ticket_cage_movement_id == 0)) && _item.ticket_id != 0)
                    {
                        if (!DataAccessManager.CageMovementRepository.InsertStackerCollectionDetails(cageControl.NewMoneyCollection.money_collection_id, Trx, true, _item, cageControl.MovementId))
                        {
                            return false;
                        }
                    }
                }
            }
            // Any false from a detail insert stops the method before the stacker collection itself
            // is updated.
            if (!DataAccessManager.CageMovementRepository.UpdateStackerCollection(Trx, cageControl, _mode_change, out _money_collection))
            {
                return false;
            }

            // The first row of the returned table supplies the collection id, the terminal id and
            // the cashier session id from column positions 0, 1 and 2, and the casts expect Int64,
            // Int32 and Int64. The session id read here is the one CloseSessionTITO later closes.
            cageControl.NewMoneyCollection.money_collection_id = (Int64)_money_collection.Rows[0][0];
            cageControl.NewMoneyCollection.terminal_id = (Int32)_money_collection.Rows[0][1];
            cageControl.CashierSessionId = (Int64)_money_collection.Rows[0][2];

            // There are cases where an empty Stacker is sent, in this case we don't need to update the cage movement
            if (cageControl.NewMoneyCollection.money_collection_id > 0)
            {
                // Update Movement (if is not Operation change)
                if (!_mode_change)
                {
                    // Updating the movement 
                    if (cageControl.MovementId > 0)
                    {
                        // This second movement write runs only once the stacker update has
                        // returned a positive collection id, and it passes 0 as the cage session.
                        if (!DataAccessManager.CageMovementRepository.UpdateMovement((CageStatus)cageControl.Status, Trx, cageControl.MoneyCollectionId, 0, cageControl.MovementId, _all_tickets_not_found, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Insert Movement
                        if (!DataAccessManager.CageMovementRepository.InsertMovement(Trx, cageControl))
                        {
                            return false;
                        }
                    }
                }
            }

            // The flag is set even when the stacker update returned a collection id of 0 or below,
            // since only the movement write above depends on that id.
            cageControl.NewMoneyCollection.already_collected = true;

            // The terminal id is looked up by this machine's name through a new CashierController
            // built on a new CageVaultController; CloseSessionTITO repeats the same lookup.
            _cashier_name = System.Environment.MachineName;
            ICageVaultController cageVaultController = new CageVaultController(Log.GetLogger());
            ICashierController cashierController = new CashierController(Log.GetLogger(), cageVaultController);
            _terminal_id = cashierController.CashierBusinessLogic.ReadTerminalId(_cashier_name, GU_USER_TYPE.USER, null, Trx).TerminalIdResponse;

            // The session data is read into _stats inside the same transaction, before the session
            // is closed.
            WELVOLIA.Common.Cashier.ReadCashierSessionData(Trx, cageControl.CashierSessionId, ref _stats);

            // Closing the Cashier Session
            if (cageControl.OperationType == (Int32)CageOperationType.FromTerminal)
            {
                // Only terminal collections close the cashier session, and a false result from the
                // close fails the whole stacker update.
                if (!CloseSessionTITO(Trx, cageControl))
                {
                    return false;
                }
            }

            // The pending movement entry is removed last, after every other write of this
            // transaction.
            WELVOLIA.Common.Cage.DeleteFromPendingMovement(cageControl.MovementId, Trx);

            return true;
        } // UpdateStackerCollection

        /// <summary>
        /// Closes the cashier session read from the stacker collection. It finds this machine's
        /// terminal, makes that session current in CommonCashierInformation, saves a CLOSE_SESSION
        /// cashier movement as the SYS_TITO user, then closes the session by id. Any exception is
        /// logged and gives false.
        /// </summary>
        private Boolean CloseSessionTITO(SqlTransaction Trx, CageControlDto CageControl)
        {
            Int32 _terminal_id;
            String _cashier_name;

            try
            {
                _cashier_name = System.Environment.MachineName;
                ICageVaultController cageVaultController = new CageVaultController(Log.GetLogger());
                ICashierController cashierController = new CashierController(Log.GetLogger(), cageVaultController);

                _terminal_id = cashierController.CashierBusinessLogic.ReadTerminalId(_cashier_name, GU_USER_TYPE.USER, null, Trx).TerminalIdResponse;

                // With a terminal id of 0, nothing is written and the session stays open.
                if (_terminal_id == 0)
                {
                    return false;
                }

                // This changes the shared static cashier information: from here the current
                // session is the collected one, while the user id and name are kept.
                CommonCashierInformation.SetCashierInformation(CageControl.CashierSessionId, CommonCashierInformation.UserId, CommonCashierInformation.UserName, _terminal_id, _cashier_name);

                var _CashierSessionInfo = WELVOLIA.Common.CommonCashierInformation.CashierSessionInfo();
                // The user type is forced to SYS_TITO before the movements table is built from the
                // session info, so the check below depends only on IsFloorDualCurrencyEnabled.
                _CashierSessionInfo.UserType = GU_USER_TYPE.SYS_TITO;
                CashierMovementsTable _cashier_movements = new CashierMovementsTable(_CashierSessionInfo);

                if (Bralavia.CommonExtended.CashierInfo.IsFloorDualCurrencyEnabled() && _CashierSessionInfo.UserType == GU_USER_TYPE.SYS_TITO)
                {
                    // An empty terminal ISO code falls back to the national currency, and the DTO
                    // keeps that value afterwards.
                    if (String.IsNullOrEmpty(CageControl.TerminalIsoCode))
                        CageControl.TerminalIsoCode = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();

                    // The close movement carries zero amounts; with floor dual currency it is also
                    // tagged with the terminal's currency.
                    _cashier_movements.Add(0, CASHIER_MOVEMENT.CLOSE_SESSION, 0, 0, String.Empty, String.Empty, CageControl.TerminalIsoCode);
                }
                else
                {
                    _cashier_movements.Add(0, CASHIER_MOVEMENT.CLOSE_SESSION, 0, 0, String.Empty);
                }

                // The movement is saved before the session is closed; if saving fails, the close
                // is not attempted.
                if (!_cashier_movements.Save(Trx))
                {
                    return false;
                }

                if (!WELVOLIA.Common.Cashier.CashierSessionCloseById(CageControl.CashierSessionId, _terminal_id, _cashier_name, Trx, true))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        } // CloseSessionTITO

        /// <summary>
        /// Returns the allowed currency table without its color-chip rows, or null when
        /// GetAllowedISOCode returns null. An exception while removing rows is logged, and the
        /// table is returned as far as it was filtered.
        /// </summary>
        private DataTable GetAllowedISOCodeWithoutColor(SqlTransaction Trx, Int32 operationType)
        {
            DataTable _dt_collect_currency;

            _dt_collect_currency = this.GetAllowedISOCode(Trx, operationType);

            if (_dt_collect_currency == null)
            {
                return null;
            }

            try
            {
                DataRow[] _rows;
                // The loop walks a copy because rows are deleted from _dt_collect_currency during
                // it, and Delete can remove a row from the collection being enumerated.
                foreach (DataRow dr in _dt_collect_currency.Copy().Rows)
                {
                    if ((ChipType)dr["TYPE"] == ChipType.RE_CHIPS_COLOR)
                    {
                        // Each color-chip row of the copy is found again in _dt_collect_currency
                        // by ISO code and type, and the first match is deleted.
                        _rows = _dt_collect_currency.Select("CGC_ISO_CODE = '" + dr["CGC_ISO_CODE"] + "' AND TYPE = " + dr["TYPE"] + " ");
                        _rows[0].Delete();
                    }
                } // foreach
            }
            catch(Exception ex)
            {
                Log.Exception(ex);
            }
            return _dt_collect_currency;
        } // GetAllowedISOCodeWithoutColor

        /// <summary>
        /// Builds the list of currencies a collection may hold. It starts from the repository's
        /// currency rows and fills in empty names. When the chips features are enabled it adds chip
        /// rows for each currency and one color-chip row. Any exception is logged and gives null.
        /// </summary>
        private DataTable GetAllowedISOCode(SqlTransaction Trx, Int32 operationType, String IsoCode = "")
        {

            DataTable _dt_collect_currency;
            DataTable _dt_chips;
            DataTable _dt_collection_chips;
            DataRow _new_row;
            DataRow _chip_row;
            DataRow[] _chip_rows;
            Int32 _row_count;
            String _national_currency;
            String _cmd_txt;

            // The national currency ISO code comes from the RegionalOptions general parameter and
            // is passed to the repository read.
            _national_currency = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");

            try
            {
                // select all chips with isocode computed
                if (!DataAccessManager.CageMovementRepository.GetAllowedISOCode(_national_currency, IsoCode, Trx, out _dt_collect_currency, out _dt_chips))
                {
                    return null;
                }

                // New rows continue the N numbering from the starting row count. For example, with
                // 3 currency rows, a gambling-chip row gets N 3 and a following non-redeemable row
                // gets N 4.
                _row_count = _dt_collect_currency.Rows.Count;

                foreach (DataRow _dr in _dt_collect_currency.Rows)
                {
                    // Names left empty by the repository are filled from GetCurrencyDescription. A
                    // DBNull name fails the String cast and sends the method to its catch.
                    if ((String)_dr["NAME"] == String.Empty)
                    {
                        _dr["NAME"] = this.GetCurrencyDescription(_dr["CGC_ISO_CODE"].ToString(), (Int32)_dr["TYPE"], operationType, Trx);
                    }
                } // foreach

                // The loop walks a copy so that rows can be added to _dt_collect_currency inside
                // it.
                _dt_collection_chips = _dt_collect_currency.Copy();

                foreach (DataRow dr in _dt_collection_chips.Rows)
                {
                    // Both feature checks are repeated for every currency row; without the chips
                    // feature or a chips table, no chip row is added.
                    if (WELVOLIA.Common.FeatureChips.IsFeatureChipsEnabled && _dt_chips != null)
                    {
                        if (WELVOLIA.Common.FeatureChips.IsChipsValueTypeEnabled)
                        {
                            _new_row = _dt_collect_currency.NewRow();

                            // Only the first chip row for the currency's ISO code and type is
                            // used, so at most one gambling row and one non-redeemable row are
                            // added per currency.
                            _cmd_txt = "CHS_ISO_CODE = '" + dr["CGC_ISO_CODE"] + "' AND TYPE = " + (Int32)ChipType.RE_GAMBLING;
                            _chip_rows = _dt_chips.Select(_cmd_txt);

                            if (_chip_rows.Length > 0)
                            {
                                _chip_row = _chip_rows[0];

                                _new_row["N"] = _row_count;
                                _new_row["CGC_ISO_CODE"] = _chip_row["CHS_ISO_CODE"];
                                _new_row["TYPE"] = ChipType.RE_GAMBLING;
                                _new_row["NAME"] = WELVOLIA.Common.FeatureChips.GetChipTypeDescription(ChipType.RE_GAMBLING, (String)_chip_row["CHS_ISO_CODE"]);

                                _dt_collect_currency.Rows.Add(_new_row);
                                _row_count++;
                            }
                        }

                        if (WELVOLIA.Common.FeatureChips.IsChipsNonRedeemableTypeEnabled)
                        {
                            _new_row = _dt_collect_currency.NewRow();

                            _cmd_txt = "CHS_ISO_CODE = '" + dr["CGC_ISO_CODE"] + "' AND TYPE = " + (Int32)ChipType.NO_REDEEMABLE;
                            _chip_rows = _dt_chips.Select(_cmd_txt);

                            if (_chip_rows.Length > 0)
                            {
                                _chip_row = _chip_rows[0];

                                _new_row["N"] = _row_count;
                                _new_row["CGC_ISO_CODE"] = _chip_row["CHS_ISO_CODE"];
                                _new_row["TYPE"] = ChipType.NO_REDEEMABLE;
                                _new_row["NAME"] = WELVOLIA.Common.FeatureChips.GetChipTypeDescription(ChipType.NO_REDEEMABLE, (String)_chip_row["CHS_ISO_CODE"]);

                                _dt_collect_currency.Rows.Add(_new_row);
                                _row_count++;
                            }
                        }
                    }
                }

                // The color-chip row is added once, outside the currency loop, and uses the
                // CHIPS_COLOR constant as its ISO code.
                if (WELVOLIA.Common.FeatureChips.IsChipsColorTypeEnabled && _dt_chips != null)
                {
                    _new_row = _dt_collect_currency.NewRow();
                    _cmd_txt = "CHS_ISO_CODE = '" + CageControlConstants.CHIPS_COLOR + "' AND TYPE = " + (Int32)ChipType.RE_CHIPS_COLOR;
                    _chip_rows = _dt_chips.Select(_cmd_txt);

                    if (_chip_rows.Length > 0)
                    {
                        _chip_row = _chip_rows[0];

                        _new_row["N"] = _row_count;
                        _new_row["CGC_ISO_CODE"] = _chip_row["CHS_ISO_CODE"];
                        _new_row["TYPE"] = ChipType.RE_CHIPS_COLOR;
                        _new_row["NAME"] = WELVOLIA.Common.FeatureChips.GetChipTypeDescription(ChipType.RE_CHIPS_COLOR, (String)_chip_row["CHS_ISO_CODE"]);

                        _dt_collect_currency.Rows.Add(_new_row);
                        _row_count++;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return null;
            }

            return _dt_collect_currency;
        } // GetAllowedISOCode

        /// <summary>
        /// Returns the display name for a currency row. A few type values get fixed resource texts,
        /// and any other type is looked up in the repository, where a failed lookup gives an empty
        /// string. currencyType only matters for type -50.
        /// </summary>
        private String GetCurrencyDescription(String ISOCode, Int32 Type, Int32 OperationType, SqlTransaction Trx, Int32 currencyType = 0)
        {
            String _overall_value_text;
            ShowDenominationsMode _show_denominations;

            // Terminal operations always use JustTotals; other operations read the Cage
            // ShowDenominations parameter, which defaults to JustTotals. Only the -100 branch uses
            // this mode.
            if (OperationType == (Int32)CageOperationType.FromTerminal)
            {
                _show_denominations = ShowDenominationsMode.JustTotals;
            }
            else
            {
                _show_denominations = (ShowDenominationsMode)GeneralParam.GetInt32("Cage", "ShowDenominations", (Int32)ShowDenominationsMode.JustTotals);
            }

            _overall_value_text = String.Empty;

            if (Type == -100)
            {

                if (_show_denominations == ShowDenominationsMode.HideAllDenominations)
                {
                    _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy3372;
                }
                else
                {
                    _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy2952;
                }

                // The chips check can replace the text chosen just above.
                if (WELVOLIA.Common.FeatureChips.IsCurrencyExchangeTypeChips((CurrencyExchangeType)Type))
                {
                    _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy3401;
                }
            }
            else if (Type == CageControlConstants.TICKETS_CODE)
            {
                // The tickets code gets its own fixed text whatever the display mode.
                _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy3365;
            }
            else if (Type == -50 && currencyType == (Int32)CageCurrencyType.Tip)
            {
                _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy5558;
            }
            else if (Type == -50 && currencyType == (Int32)CageCurrencyType.Bill)
            {
                _overall_value_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy2952;
            }
            else if (String.IsNullOrEmpty(_overall_value_text))
            {
                // _overall_value_text is always empty here, so this branch handles every type not
                // matched above, including -50 with a currency type other than Tip or Bill.
                if (!DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, Type, ISOCode, out _overall_value_text))
                {
                    return String.Empty;
                }
            }

            return _overall_value_text;
        } // GetCurrencyDescription

        /// <summary>
        /// Posts cage meter amounts for one movement and collects a CageConceptMovementDetail for
        /// each posting. ToCashier movements post into the first amount argument of
        /// CageMeters.UpdateCageMeters and are tagged Pay; every other movement type uses the
        /// second amount argument and is tagged Collect. Postings come from three sources in order:
        /// currency rows with their differences, the balance-without-tickets case, and the concept
        /// rows. On an exception the method returns false, and the out list then holds the
        /// ungrouped postings made so far.
        /// </summary>
        private Boolean UpdateCageMeters(SqlTransaction Trx, DataTable TableCurrencies, Int32 MovementType, Int64 cageSessionId, Int64 sourceTargetId, Int32 operationType, DataTable ConceptsData, Decimal real_ticket_sum, out List<CageConceptMovementDetail> cageConceptMovementDetails)
        {
            Boolean IsBalanceWithoutTicketsOrChips = false;
            string _national_currency;
            string _isoCode;
            CageCurrencyType _cageCurrencyType;
            decimal _amount_to_update;
            decimal dummy_0;
            decimal dummy_1;
            // The out list is created before the try, so the caller always receives a list and
            // never null.
            cageConceptMovementDetails = new List<CageConceptMovementDetail>();

            try
            {

                _national_currency = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");

                // Each row's columns are read by their DataTableFields position.
                foreach (DataRow _row in TableCurrencies.Rows)
                {
                    _isoCode = DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.CurrencyCode], false).ToString();
                    _cageCurrencyType = (CageCurrencyType)DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.CurrencyType], false);

                    // The denomination and Total columns hold decimals (an empty value reads as 0).
                    if (Convert.ToDecimal(DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.CurrencyDenomination], false)) == CageControlConstants.TICKETS_CODE)
                    {
                        // A tickets row (denomination equal to TICKETS_CODE) with a zero total
                        // sets the flag used after the loop.
                        if (Convert.ToDecimal(DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.Total], false)) == 0)
                        {
                            IsBalanceWithoutTicketsOrChips = true;
                        }
                    }


                    // A row is posted when its total is above 0 and it is either not a chip type
                    // or its denomination is not -100. Among positive totals, only chip rows with
                    // denomination -100 are skipped.
                    if (Convert.ToDecimal(DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.Total], false)) > 0 &&
                        (_cageCurrencyType != CageCurrencyType.ChipsRedimible && _cageCurrencyType != CageCurrencyType.ChipsNoRedimible && _cageCurrencyType != CageCurrencyType.ChipsColor
                         || (Decimal)DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.CurrencyDenomination], false) != -100))
                    {
                        _amount_to_update = 0;
                        try
                        {
                            // A DBNull or empty total leaves the amount at 0. A read error is
                            // logged and also leaves 0, without stopping the loop.
                            if (_row[(Int32)DataTableFields.Total] != DBNull.Value && !String.IsNullOrEmpty(DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.Total], false).ToString()))
                            {
                                _amount_to_update = (Decimal)DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.Total], false);
                            }
                        }
                        catch (Exception _ex)
                        {
                            Log.Exception(_ex);
                        }

                        // The currency row posting uses concept 0 and the given source target.
                        if (MovementType == (Int32)CageOperationType.ToCashier)
                        {
                            CageMeters.UpdateCageMeters(_amount_to_update,
                                                        0,
                                                        cageSessionId,
                                                        sourceTargetId,
                                                        0,
                                                        _isoCode,
                                                        _cageCurrencyType,
                                                        UpdateCageMetersOperationType.I_D,
                                                        UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                        out dummy_0,
                                                        out dummy_1,
                                                        Trx);

                            cageConceptMovementDetails.Add(new CageConceptMovementDetail()  { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Pay, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType, ISOCode = _isoCode });
                        }
                        else
                        {
                            CageMeters.UpdateCageMeters(0,
                                                        _amount_to_update,
                                                        cageSessionId,
                                                        sourceTargetId,
                                                        0,
                                                        _isoCode,
                                                        _cageCurrencyType,
                                                        UpdateCageMetersOperationType.I_D,
                                                        UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                        out dummy_0,
                                                        out dummy_1,
                                                        Trx);

                            cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Collect, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType, ISOCode =  _isoCode });
                        }

                        // The difference is read on its own, so an empty one leaves no amount.
                        _amount_to_update = 0;
                        try
                        {
                            if (_row[(Int32)DataTableFields.TotalDifference] != DBNull.Value && !String.IsNullOrEmpty(DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.TotalDifference], false).ToString()))
                            {
                                _amount_to_update = (Decimal)DataAccessManager.CageMovementRepository.GetRowValue(_row[(Int32)DataTableFields.TotalDifference], false);
                            }
                        }
                        catch (Exception _ex)
                        {
                            Log.Exception(_ex);
                        }

                        // A non-zero difference is posted as a separate concept with source target
                        // 0.
                        if (_amount_to_update != 0)
                        {
                            Int32 conceptId = (Int32)CageConceptId.ChipsSale;

                            // A negative difference becomes a ChipsPurchase of the opposite sign.
                            // For example, -25 posts 25 under ChipsPurchase, while +25 posts 25
                            // under ChipsSale.
                            if (_amount_to_update < 0)
                            {
                                conceptId = (Int32)CageConceptId.ChipsPurchase;
                                _amount_to_update *= -1;

                            }

                            if (MovementType == (Int32)CageOperationType.ToCashier)
                            {
                                CageMeters.UpdateCageMeters(_amount_to_update,
                                                            0,
                                                            cageSessionId,
                                                            0,
                                                            conceptId,
                                                            _isoCode,
                                                            _cageCurrencyType,
                                                            UpdateCageMetersOperationType.I_D,
                                                            UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                            out dummy_0,
                                                            out dummy_1,
                                                            Trx);

                                cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Pay, ConceptId = conceptId, SourceTargetId =0 , CurrencyType = _cageCurrencyType , ISOCode = _isoCode });
                            }
                            else
                            {
                                CageMeters.UpdateCageMeters(0,
                                                            _amount_to_update,
                                                            cageSessionId,
                                                            0,
                                                            conceptId,
                                                            _isoCode,
                                                            _cageCurrencyType,
                                                            UpdateCageMetersOperationType.I_D,
                                                            UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                            out dummy_0,
                                                            out dummy_1,
                                                            Trx);

                                cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update, CancelType = CageConceptMovementCancelType.Collect, ConceptId = conceptId, SourceTargetId = 0, CurrencyType = _cageCurrencyType , ISOCode = _isoCode });
                            }
                        }

                    } // if
                } // foreach

                DataTable _dt_collect_currency = this.GetAllowedISOCodeWithoutColor(Trx, operationType);

                // Runs only when a tickets row had a zero total. With floor dual currency the
                // remaining-amount concepts supply the amounts; otherwise real_ticket_sum is
                // posted as bills in the national currency.
                if (IsBalanceWithoutTicketsOrChips)
                {
                    if (Bralavia.CommonExtended.CashierInfo.IsFloorDualCurrencyEnabled())
                    {
                        foreach (DataRow _dr in ConceptsData.Rows)
                        {

                            _isoCode = (String)_dr["CONCEPT_ISO_CODE"];
                            _cageCurrencyType = (CageCurrencyType)_dr["CONCEPT_CAGE_CURRENCY_TYPE"];

                            // Only update cage meters for total, remaining = 0
                            if ((CageConceptId)_dr["CONCEPT_ID"] == CageConceptId.ChipsSaleTotalRemainingAmount)
                            {
                                // Amounts are compared as Currency values, and only a non-zero
                                // remaining amount is posted, with concept 0.
                                if ((Currency)(Decimal)_dr["CONCEPT_AMOUNT"] != (Currency)0)
                                {
                                    _amount_to_update = (Decimal)_dr["CONCEPT_AMOUNT"];

                                    if (MovementType == (Int32)CageOperationType.ToCashier)
                                    {
                                        CageMeters.UpdateCageMeters(_amount_to_update,
                                                                    0,
                                                                    cageSessionId,
                                                                    sourceTargetId,
                                                                    0,
                                                                    _isoCode,
                                                                    _cageCurrencyType,
                                                                    UpdateCageMetersOperationType.I_D,
                                                                    UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                                    out dummy_0,
                                                                    out dummy_1,
                                                                    Trx);
                                        cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Pay, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType , ISOCode = _isoCode });
                                    }
                                    else
                                    {
                                        CageMeters.UpdateCageMeters(0,
                                                                    _amount_to_update,
                                                                    cageSessionId,
                                                                    sourceTargetId,
                                                                    0,
                                                                    _isoCode,
                                                                    _cageCurrencyType,
                                                                    UpdateCageMetersOperationType.I_D,
                                                                    UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                                    out dummy_0,
                                                                    out dummy_1,
                                                                    Trx);

                                        cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Collect, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType , ISOCode = _isoCode });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (MovementType == (Int32)CageOperationType.ToCashier)
                        {
                            CageMeters.UpdateCageMeters(real_ticket_sum,
                                                        0,
                                                        cageSessionId,
                                                        sourceTargetId,
                                                        0,
                                                        _national_currency,
                                                        CageCurrencyType.Bill,
                                                        UpdateCageMetersOperationType.I_D,
                                                        UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                        out dummy_0,
                                                        out dummy_1,
                                                        Trx);

                            cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = real_ticket_sum , CancelType = CageConceptMovementCancelType.Pay, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = CageCurrencyType.Bill , ISOCode = _national_currency });
                        }
                        else
                        {
                            CageMeters.UpdateCageMeters(0,
                                                        real_ticket_sum,
                                                        cageSessionId,
                                                        sourceTargetId,
                                                        0,
                                                        _national_currency,
                                                        CageCurrencyType.Bill,
                                                        UpdateCageMetersOperationType.I_D,
                                                        UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                        out dummy_0,
                                                        out dummy_1,
                                                        Trx);

                            cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = real_ticket_sum , CancelType = CageConceptMovementCancelType.Collect, ConceptId = 0, SourceTargetId = sourceTargetId, CurrencyType = CageCurrencyType.Bill , ISOCode =  _national_currency });
                        }
                    }
                }

                // Concept rows are posted last, each under its own concept id. A remaining-amount
                // row that the dual-currency branch above posted under concept 0 is posted here
                // again under its own id.
                foreach (DataRow _dr in ConceptsData.Rows)
                {
                    _isoCode = _dr["CONCEPT_ISO_CODE"].ToString();
                    _cageCurrencyType = (CageCurrencyType)_dr["CONCEPT_CAGE_CURRENCY_TYPE"];

                    // Don't update cage meters for concept Money Difference if movement is to cashier
                    if (sourceTargetId == (Int64)CageSourceTarget.Cashier && MovementType == (Int32)CageOperationType.ToCashier && (CageConceptId)_dr["CONCEPT_ID"] != CageConceptId.ChipsSaleTotalRemainingAmount)
                    {
                        // For a ToCashier movement whose source target is the cashier, only the
                        // remaining-amount concept is posted.
                        continue;
                    }

                    // Only update cage meters for total, remaining = 0
                    if ((CageConceptId)_dr["CONCEPT_ID"] == CageConceptId.ChipsSaleTotalRemainingAmount)
                    {
                        // A remaining amount that compares equal to 0 as a Currency is skipped
                        // before the exact decimal check below.
                        if ((Currency)(Decimal)_dr["CONCEPT_AMOUNT"] == (Currency)0)
                        {
                            continue;
                        }
                    }

                    _amount_to_update = (Decimal)_dr["CONCEPT_AMOUNT"];

                    // Any concept with an amount of exactly 0 posts nothing.
                    if (_amount_to_update == 0)
                    {
                        continue;
                    }

                    if (MovementType == (Int32)CageOperationType.ToCashier)
                    {
                        CageMeters.UpdateCageMeters(_amount_to_update,
                                                    0,
                                                    cageSessionId,
                                                    sourceTargetId,
                                                    (Int64)_dr["CONCEPT_ID"],
                                                    _isoCode,
                                                    _cageCurrencyType,
                                                    UpdateCageMetersOperationType.I_D,
                                                    UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                    out dummy_0,
                                                    out dummy_1,
                                                    Trx);

                        cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Pay, ConceptId = (Int64)_dr["CONCEPT_ID"], SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType, ISOCode = _isoCode });
                    }
                    else
                    {
                        CageMeters.UpdateCageMeters(0,
                                                    _amount_to_update,
                                                    cageSessionId,
                                                    sourceTargetId,
                                                    (Int64)_dr["CONCEPT_ID"],
                                                    _isoCode,
                                                    _cageCurrencyType,
                                                    UpdateCageMetersOperationType.I_D,
                                                    UpdateCageMetersgetGetSessionMode.CreateSessionIfNotExists,
                                                    out dummy_0,
                                                    out dummy_1,
                                                    Trx);

                        cageConceptMovementDetails.Add(new CageConceptMovementDetail() { TotalAmount = _amount_to_update , CancelType = CageConceptMovementCancelType.Collect, ConceptId = (Int64)_dr["CONCEPT_ID"], SourceTargetId = sourceTargetId, CurrencyType = _cageCurrencyType, ISOCode = _isoCode });
                    }

                } // foreach

                // The postings are merged by GroupCageConceptMovementList before they are
                // returned; the meters themselves were already updated row by row.
                cageConceptMovementDetails = CageMeters.GroupCageConceptMovementList(cageConceptMovementDetails);

            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        } // UpdateCageMeters

        #endregion

      
        /// <summary>
        /// Builds the currency table used for counting. It reads the denominations for the display
        /// mode, swaps the repository's N column for eight counting columns, sets each row's
        /// display text, and zeroes every quantity and total. It returns false if the repository
        /// read fails or any step throws.
        /// </summary>
        public Boolean InitCurrencyData(SqlTransaction Trx, String IsoCode, CageOperationType OperationType,
                                 out DataTable TableDenominations)
        {
           
            ShowDenominationsMode _show_denominations;
           

            // The empty text is reused for several rows, padded with one more leading space each
            // time, so successive labels never compare equal. For example, the first label has no
            // extra space, the second one and the third two.
            string _empty_text = Bralavia.I18N.Modules.GuiPlayerTracking.Resources.Legacy3372;
            Int32 _empty_text_index = 0;

            TableDenominations = new DataTable();

            //Get National Currency
            String _national_currency = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");

            // As in GetCurrencyDescription, terminal operations always show just totals.
            if (OperationType == CageOperationType.FromTerminal)
            {
                _show_denominations = ShowDenominationsMode.JustTotals;
            }
            else
            {
                _show_denominations = (ShowDenominationsMode)GeneralParam.GetInt32("Cage", "ShowDenominations", (Int32)ShowDenominationsMode.JustTotals);
            }

            try
            {

                if (!DataAccessManager.CageMovementRepository.InitCurrencyData(Trx, _show_denominations, _national_currency, IsoCode, OperationType, out TableDenominations ))
                {
                    return false;
                }

                // DataTableFields addresses columns by position, so removing N and adding the
                // eight columns in this order gives the positions that the loop below and
                // UpdateCageMeters read.
                TableDenominations.Columns.Remove("N"); // We don't need this field anymore.
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_DENOMINATION_WITH_SIMBOL", typeof(System.String));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_QUANTITY", typeof(System.Int32));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_TOTAL", typeof(System.Decimal));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_TOTAL_WITH_SIMBOL", typeof(System.String));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_CASHIER_QUANTITY", typeof(System.Int32));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_CASHIER_TOTAL", typeof(System.Decimal));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_QUANTITY_DIFFERENCE", typeof(System.String));
                TableDenominations.Columns.Add("DT_COLUMN_CURRENCY_TOTAL_DIFFERENCE", typeof(System.Decimal));

                foreach (DataRow _dr in TableDenominations.Rows)
                {
                    // The display column starts as the denomination and is only replaced for the
                    // special cases below.
                    _dr[(Int32)DataTableFields.ShowDenominationExpected] = _dr[(Int32)DataTableFields.CurrencyDenomination];

                    if (_show_denominations == ShowDenominationsMode.HideAllDenominations)
                    {
                        // In HideAllDenominations mode a chip row's denomination is set to 1, so
                        // that row always takes the padded empty text.
                        if (WELVOLIA.Common.FeatureChips.IsCurrencyExchangeTypeChips((CurrencyExchangeType)_dr[(Int32)DataTableFields.CurrencyType]))
                        {
                            _dr[(Int32)DataTableFields.CurrencyDenomination] = (Decimal)1;
                            if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] == 1)
                            {
                                _dr[(Int32)DataTableFields.ShowDenominationExpected] = _empty_text.PadLeft(_empty_text.Length + _empty_text_index);
                                _empty_text_index = _empty_text_index + 1;
                            }
                            else
                            {
                                if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] < 0)
                                {
                                    String _overallValueText;

                                    DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, (Int32)((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination]), _dr[(Int32)DataTableFields.CurrencyCode].ToString(), out _overallValueText);
                                    _dr[(Int32)DataTableFields.ShowDenominationExpected] = _overallValueText;
                                }
                            }
                        }
                        else
                        {
                            // For a non-chip row only negative denominations change: -100 takes
                            // the padded empty text, and other negatives take the repository's
                            // description for that denomination used as a type.
                            if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] < 0)
                            {
                                if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] == -100)
                                {
                                    _dr[(Int32)DataTableFields.ShowDenominationExpected] = _empty_text.PadLeft(_empty_text.Length + _empty_text_index);
                                    _empty_text_index = _empty_text_index + 1;
                                }
                                else
                                {
                                    String _overallValueText;
                                    DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, (Int32)((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination]), _dr[(Int32)DataTableFields.CurrencyCode].ToString(), out _overallValueText);

                                    _dr[(Int32)DataTableFields.ShowDenominationExpected] = _overallValueText;
                                }
                            }
                        }
                    }
                    else if (_show_denominations == ShowDenominationsMode.JustCoinsChipRep)
                    {
                        // In JustCoinsChipRep mode the non-chip rows follow the same rule as
                        // above, while chip rows keep their denominations and only negative ones
                        // are described.
                        if (!WELVOLIA.Common.FeatureChips.IsCurrencyExchangeTypeChips((CurrencyExchangeType)_dr[(Int32)DataTableFields.CurrencyType]))
                        {
                            if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] == -100)
                            {
                                _dr[(Int32)DataTableFields.ShowDenominationExpected] = _empty_text.PadLeft(_empty_text.Length + _empty_text_index);
                                _empty_text_index = _empty_text_index + 1;
                            }
                            else
                            {
                                if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] < 0)
                                {
                                    String _overallValueText;

                                    DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, (Int32)((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination]), _dr[(Int32)DataTableFields.CurrencyCode].ToString(), out _overallValueText);
                                    _dr[(Int32)DataTableFields.ShowDenominationExpected] = _overallValueText;
                                }
                            }
                        }
                        else
                        {
                            if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] < 0)
                            {
                                String _overallValueText;

                                DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, (Int32)((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination]), _dr[(Int32)DataTableFields.CurrencyCode].ToString(), out _overallValueText);
                                _dr[(Int32)DataTableFields.ShowDenominationExpected] = _overallValueText;
                            }
                        }
                    }
                    else
                    {
                        // In any other mode a null denomination is left as it is, and only
                        // negative ones are described.
                        if (!System.DBNull.Value.Equals(_dr[(Int32)DataTableFields.CurrencyDenomination]))
                        {
                            //only if denomination is not null
                            if ((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination] < 0)
                            {
                                String _overallValueText;
                                DataAccessManager.CageMovementRepository.GetCurrencyDescription(Trx, (Int32)((Decimal)_dr[(Int32)DataTableFields.CurrencyDenomination]), _dr[(Int32)DataTableFields.CurrencyCode].ToString(), out _overallValueText);
                                _dr[(Int32)DataTableFields.ShowDenominationExpected] = _overallValueText;


                            }
                        }
                    }

                    // Every row starts with zero quantities, totals and differences, and
                    // TotalWithSymbol receives the same 0.
                    _dr[(Int32)DataTableFields.Quantity] = 0;
                    _dr[(Int32)DataTableFields.Total] = 0;

                    _dr[(Int32)DataTableFields.TotalWithSymbol] = _dr[(Int32)DataTableFields.Total];
                    _dr[(Int32)DataTableFields.QuantityDifference] = 0;
                    _dr[(Int32)DataTableFields.CashierQuantity] = 0;
                    _dr[(Int32)DataTableFields.CashierTotal] =  0 ;
                    _dr[(Int32)DataTableFields.QuantityDifference] = 0;
                    _dr[(Int32)DataTableFields.TotalDifference] = 0;
                }

            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        } // InitCurrencyData

        /// <summary>
        /// Runs the movement update in its own DB_TRX with the default unassigned cage session and
        /// the current cashier user, and commits only when the repository update succeeds.
        /// </summary>
        public Boolean GetUpdateCageMovements(DataTable movements)
        {
            try
            {
                using (var trx = new DB_TRX())
                {
                    WELVOLIA.Common.Cage.GetCageDefaultSessionId(out Int64 cageSessionId, trx.SqlTransaction, VtsAssignation.Unassigned, 0);
                    if (!GetUpdateCageMovements(movements, CommonCashierInformation.UserId, cageSessionId, trx.SqlTransaction))
                    {
                        return false;
                    }
                    trx.Commit();
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }

            return false;
        }
    }
}
