/*
 * Reads and writes cage movements, money and stacker collections, and cage stock rows using
 * ADO.NET commands. Every command runs on the caller's SqlTransaction and its connection. The
 * injected query provider builds the SQL text, and the injected mapper turns a scalar or reader
 * row into a CageMovement; this class binds parameters, executes, and copies results into out
 * values, DataTables or the passed DTO. The data methods report success as a bool: exceptions
 * raised while a command runs are logged through Log and give false, and out values keep the
 * defaults set on entry. The caller owns commit and rollback, so partial writes stay inside its
 * transaction until it decides.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Database;
using Bralavia.Cage.Application.Interfaces;
using Bralavia.CashierTerminal.Application.Interfaces;
using Bralavia.CommonExtended;
using Bralavia.Enums;
using Bralavia.Logger;
using Bralavia.Utilities;
using WELVOLIA.Common;
using WELVOLIA.Common.GamingHall;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    /// <summary>
    /// Repository for cage movements built on BaseRepository, whose GetValue helper is used below
    /// to read reader columns by name with a fallback argument.
    /// </summary>
    public class CageMovementRepository
        : BaseRepository, ICageMovementRepository
    {
        /// <summary>
        /// Gives the SQL text for every command. Some builders take ids or flags that change the
        /// statement, so the parameters bound here must match what each builder emits.
        /// </summary>
        private ICageMovementQuery Queries { get; }
        /// <summary>
        /// Turns a scalar id or the current reader row into a CageMovement for the two lookups that
        /// return one.
        /// </summary>
        private ICageMovementMapper Mappers { get; }

        /// <summary>
        /// Stores both collaborators as given. Neither is checked for null, so a missing one fails
        /// at its first use.
        /// </summary>
        public CageMovementRepository(
            ICageMovementQuery queries,
            ICageMovementMapper mappers
        )
        {
            // Set once here and read-only afterwards, so every call on this instance uses the same
            // query and mapper objects.
            Queries = queries;
            Mappers = mappers;
        }

        /// <summary>
        /// Looks up one scalar for the money collection and cashier movement, and maps it into a
        /// CageMovement. Four cashier movement type codes are passed as parameters so the SQL
        /// compares against them instead of literal values. A missing or NULL result still returns
        /// true with the empty CageMovement made on entry, so true does not mean a match was found.
        /// </summary>
        public bool GetOperationTypeFromMoneyCollection(long MoneyCollectionId, long CashierMovementId, SqlTransaction Trx, out CageMovement ClsCageMovement)
        {
            // Assigned before the try so the out parameter is never null, even when an exception
            // is logged and false is returned.
            ClsCageMovement = new CageMovement();

            try
            {
                using (var _sql_cmd = new SqlCommand(Queries.GetSqlOperationTypeFromMoneyCollection(), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;
                    _sql_cmd.Parameters.Add("@pMovementId", SqlDbType.BigInt).Value = CashierMovementId;
                    // The four movement codes are bound as BigInt. They are passed as named
                    // parameters so the query text can refer to them.
                    _sql_cmd.Parameters.Add("@pTerminalRefillHopper", SqlDbType.BigInt).Value = CASHIER_MOVEMENT.CASHIER_MOVEMENT_TERMINAL_REFILL_HOPPER;
                    _sql_cmd.Parameters.Add("@pSubWithdrawMoneyFromTerminal", SqlDbType.BigInt).Value = CASHIER_MOVEMENT.BILL_COLLECTION_TERMINAL;
                    _sql_cmd.Parameters.Add("@pCollectDropBoxTerminal", SqlDbType.BigInt).Value = CASHIER_MOVEMENT.COLLECT_DROPBOX_TERMINAL;
                    _sql_cmd.Parameters.Add("@pOperationalDepositsTerminal", SqlDbType.BigInt).Value = CASHIER_MOVEMENT.COLLECT_OPERATIONAL_DEPOSITS;

                    // ExecuteScalar gives the first column of the first row, null when there are
                    // no rows and DBNull when that cell is NULL.
                    var _result = _sql_cmd.ExecuteScalar();
                    if (_result != null && _result != DBNull.Value)
                    {
                        // Convert.ToInt64 accepts any numeric column type. For example, an int 7
                        // or a decimal 7 both become 7L before mapping.
                        ClsCageMovement = Mappers.MapperGetCageMovementFromMoneyCollection(Convert.ToInt64(_result));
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

        /// <summary>
        /// Returns false both when no row matches and on error; CageMovementId stays -1 in both
        /// cases. Compare ReadMovementIdByMoneyCollection, which returns true with -1 when nothing
        /// is found.
        /// </summary>
        public bool GetCageMovementFromMoneyCollectionId(long MoneyCollectionId, SqlTransaction Trx, out long CageMovementId)
        {
            CageMovementId = -1;

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMoneyCollectionID(), Trx.Connection, Trx))
                {

                    _sql_cmd.Parameters.Add("@pMoneyCollection", SqlDbType.BigInt).Value = MoneyCollectionId;

                    object _result = _sql_cmd.ExecuteScalar();

                    // A missing row or a NULL value gives false without logging, because only the
                    // catch block writes to the log.
                    if (_result == null || _result == DBNull.Value) return false;

                    // This is a direct unbox, so the column must come back as bigint. Any other
                    // type throws InvalidCastException, which is logged and gives false.
                    CageMovementId = (long)_result;

                }

                return true;
            }
            catch (Exception ex)
            {
                // Logs the class, the method and the collection id before the exception, so the
                // failing input can be found in the log.
                Log.Message(string.Format("Error: {0} - {1} : MoneyCollection: {2}",
                     GetType().Name, MethodBase.GetCurrentMethod().Name, MoneyCollectionId));

                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// The query is built from the id list and the flag, and no parameters are bound here.
        /// Whatever the builder produces for an empty list runs as is. The out parameter comes
        /// before the transaction here, unlike most methods in this class.
        /// </summary>
        public bool GetCageMovementFromMoneyCollectionIds(List<long> MoneyCollectionIds, bool CollectionGT, out DataTable CageMovements, SqlTransaction Trx)
        {
            CageMovements = new DataTable();
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetCageMovementFromMoneyCollectionIds(MoneyCollectionIds, CollectionGT), Trx.Connection, Trx))
                {
                    using (SqlDataAdapter _data_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _data_adapter.Fill(CageMovements);
                    }
                    // Returns true even when the adapter adds no rows, so an empty table is a
                    // normal result.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// CageMovement starts as null. When the reader finds no row, the method still returns true
        /// with null, so callers must check for null after a true. A mapper that reports failure on
        /// the row gives false.
        /// </summary>
        public bool GetCageMovement(long CageMovementId, bool ShowWithoutCageId, SqlTransaction Trx, out CageMovement CageMovement)
        {
            CageMovement = null;

            try
            {
                // ShowWithoutCageId changes the SQL text only; the single id parameter is the same
                // in both forms.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetCageMovement(ShowWithoutCageId), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pCagMovementId", SqlDbType.BigInt).Value = CageMovementId;

                    using (SqlDataReader _sql_rd = _sql_cmd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows returned by the query are
                        // ignored.
                        if (_sql_rd.Read())
                        {
                            // The mapper reads the current reader row and assigns the out value
                            // directly. Its bool return decides whether this method fails.
                            if (!Mappers.MapperGetCageMovement(_sql_rd, out CageMovement)) return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : CageMovementId: {2}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, CageMovementId));

                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Fills Table with the query's rows for one movement, passing the default ISO code as a
        /// parameter. No matching rows gives an empty table and true.
        /// </summary>
        public bool GetPartialInfoCageMovementByCageMovementId(long CageMovementId, string DefaultIsoCode, SqlTransaction Trx, out DataTable Table)
        {
            Table = new DataTable();
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetPartialInfoCageMovementByCageMovementId(), Trx.Connection, Trx))
                {
                    // NVarChar is bound without a size, so the provider infers the length from the
                    // string.
                    _sql_cmd.Parameters.Add("@pDefaultIsoCode", SqlDbType.NVarChar).Value = DefaultIsoCode;
                    _sql_cmd.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).Value = CageMovementId;

                    using (SqlDataAdapter _sql_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_adapter.Fill(Table);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : CageMovementId: {2}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, CageMovementId));

                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// The defaults are -1 and CLOSED. When the reader finds no row, both stay as they are and
        /// the method still returns true, so a -1 id marks "no movement" for the caller.
        /// </summary>
        public bool GetPartialCollectionValue(long CashierSessionId, SqlTransaction Trx, out long CageMovementId, out CASHIER_SESSION_STATUS CashierSessionStatus)
        {
            CageMovementId = -1;
            CashierSessionStatus = CASHIER_SESSION_STATUS.CLOSED;
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetPartialCollectionValue(), Trx.Connection, Trx))
                {
                    // The session id is bound with type NVarChar, so the provider sends its text
                    // form.
                    _sql_cmd.Parameters.Add("@pCashierSessionId", SqlDbType.NVarChar).Value = CashierSessionId;

                    using (SqlDataReader _sql_rd = _sql_cmd.ExecuteReader())
                    {
                        if (_sql_rd.Read())
                        {
                            // Reads the movement id by column name through the base helper.
                            CageMovementId = GetValue<long>(_sql_rd, "CGM_MOVEMENT_ID", -1);
                            // A NULL status reads as 0 before the cast (-1 is the index: the
                            // column is looked up by name).
                            CashierSessionStatus = (CASHIER_SESSION_STATUS) GetValue<int>(_sql_rd, "CS_STATUS", -1);
                        }
                    }
                }

                // Reached both when a row was read and when none was, so the out values are the
                // only sign of a match.
                return true;
            }
            catch (Exception ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : CashierSessionId: {2}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, CashierSessionId));

                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Reads the close-cage detail rows of the cage session for the operation type and the
        /// quadrature gains and losses.
        /// </summary>
        public bool GetCloseCageDetail(long CageMovementId, long CageSessionId, string IsoCode, string DefaultIsoCode, CageOperationType CageOperationType, SqlTransaction Trx, out DataTable Table)
        {
            Table = new DataTable();
            try
            {
                // The SQL text is chosen by the operation type. The same value is also bound below
                // as @pOperationType, next to the two quadrature type codes.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetCloseCageDetail(CageOperationType), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = IsoCode;
                    _sql_cmd.Parameters.Add("@pDefaultIsoCode", SqlDbType.NVarChar).Value = DefaultIsoCode;
                    _sql_cmd.Parameters.Add("@pOperationType", SqlDbType.Int).Value = CageOperationType;
                    _sql_cmd.Parameters.Add("@pCageOperationTypeGainQuadrature", SqlDbType.Int).Value = CageOperationType.GainQuadrature;
                    _sql_cmd.Parameters.Add("@pCageOperationTypeLostQuadrature", SqlDbType.Int).Value = CageOperationType.LostQuadrature;
                    _sql_cmd.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).Value = CageMovementId;
                    // This parameter has no "p" prefix, so the generated query must refer to
                    // @CageSessionId exactly.
                    _sql_cmd.Parameters.Add("@CageSessionId", SqlDbType.BigInt).Value = CageSessionId;

                    using (SqlDataAdapter _sql_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_adapter.Fill(Table);
                    }
                }

                // An empty result still returns true; callers test Table.Rows.Count.
                return true;
            }
            catch (Exception ex)
            {
                // Logs every input, including both ISO codes and the operation type, so a failing
                // combination can be reproduced from the log.
                Log.Message(string.Format("Error: {0} - {1} : CageMovementId: {2}, CageSessionId: {3}, IsoCode: {4}, DefaultIsoCode: {5}, CageOperationType: {6}",
                    GetType().Name, MethodBase.GetCurrentMethod().Name, CageMovementId, CageSessionId, IsoCode, DefaultIsoCode, CageOperationType));

                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Reads one status value for the terminal and money collection. A missing row or NULL
        /// gives false with status 0, and a value outside the short range makes Convert.ToInt16
        /// throw OverflowException, which is logged as false.
        /// </summary>
        public bool GetMovementStatus(long TerminalId, SqlTransaction Trx, long moneyCollectionId, out short status)
        {
            status = 0;

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMovementStatus(), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pTerminalId", SqlDbType.BigInt).Value = TerminalId;
                    _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = moneyCollectionId;
                    object _result = _sql_cmd.ExecuteScalar();

                    if (_result == null || _result == DBNull.Value) return false;

                    // Convert.ToInt16 accepts int, tinyint or decimal results. For example, a
                    // stored 2 becomes (short)2.
                    status = Convert.ToInt16(_result);

                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns true with MovementId -1 when no row is found, so callers must test the id rather
        /// than the return value. A NULL column also gives the -1 fallback passed to GetValue.
        /// </summary>
        public bool ReadMovementIdByMoneyCollection(long MoneyCollectionId, SqlTransaction Trx, out long MovementId)
        {
            MovementId = -1;

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlReadMovementIdByMoneyCollection(), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pMoneyCollection", SqlDbType.BigInt).Value = MoneyCollectionId;

                    using (SqlDataReader reader = _sql_cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            MovementId = GetValue<long>(reader, "CGM_MOVEMENT_ID", -1);
                        }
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

        /// <summary>
        /// The builder receives both ids and the promobox flag. An empty string from it means there
        /// is no statement for this combination, so the method returns false without running
        /// anything. The same ids are then bound as parameters as well.
        /// </summary>
        public bool ReadTheoreticalCollectionNewMode(long MoneyCollectionId, long CashierSessionId, bool Promobox, SqlTransaction Trx, out DataTable TableMoneyCollection)
        {
            TableMoneyCollection = new DataTable();
            try
            {
                var _sql_str = Queries.GetSqlReadTheoreticalCollectionNewMode(MoneyCollectionId, CashierSessionId, Promobox);
                // Compared with string.Empty, so a null string from the builder gets past this
                // test and fails later when the command runs.
                if (_sql_str == string.Empty) return false;

                using (var _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;
                    _sql_cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = CashierSessionId;

                    using (var _data_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _data_adapter.Fill(TableMoneyCollection);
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

        /// <summary>
        /// TableMoneyCollection must have at least one row. Its first row is read by position:
        /// column 10 as the stacker id, column 15 as the terminal ISO code in dual-currency mode,
        /// and column 3 as the movement date. An empty table throws IndexOutOfRangeException, which
        /// is logged and gives false.
        /// </summary>
        public bool ReadCollectionDetailsEditionMode(long MoneyCollectionId, Int16 OperationType, bool promo, long cashierSessionId, long cageMovementId, DataTable TableMoneyCollection, Int16 Status, SqlTransaction Trx, out DataTable TableMoneyCollectionDetail)
        {
            TableMoneyCollectionDetail = new DataTable();
            try
            {
                using (var _sql_cmd = new SqlCommand(Queries.GetSqlReadCollectionDetailsEditionMode(MoneyCollectionId, OperationType, promo), Trx.Connection, Trx))
                {
                    //Add stacker ID parameter
                    _sql_cmd.Parameters.Add("@pStackerId", SqlDbType.BigInt).Value = TableMoneyCollection.Rows[0][10] != null ? TableMoneyCollection.Rows[0][10] : null;
                    // The collection id is bound as a parameter and also passed to the query
                    // builder above.
                    _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;
                    // The session parameter is 0 for non-promo reads and the cashier session id
                    // for promo reads. For example, promo=false with session 55 still binds 0.
                    if (!promo)
                    {
                        _sql_cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = 0;
                    }
                    else
                    {
                        _sql_cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = cashierSessionId;
                    }

                    // API sessions bind the caller's Status as Int. Other sessions ignore Status
                    // and bind the OPEN collection status as Bit.
                    if (CommonCashierInformation.IsSessionFromApi)
                    {
                        _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = Status;
                    }
                    else
                    {
                        _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Bit).Value = TITO_MONEY_COLLECTION_STATUS.OPEN;
                    }
                    // In dual-currency mode the terminal ISO code comes from the collection row
                    // and the national currency is also bound. Otherwise the ISO code comes from
                    // the RegionalOptions/CurrencyISOCode general parameter and @pNationalCurrency
                    // is not added, so the query text for that mode must not use it.
                    if (CashierInfo.IsFloorDualCurrencyEnabled())
                    {
                        _sql_cmd.Parameters.Add("@pTerminalISOCode", SqlDbType.VarChar).Value = TableMoneyCollection.Rows[0][15].ToString();//ISO code
                        _sql_cmd.Parameters.Add("@pNationalCurrency", SqlDbType.VarChar).Value = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();
                    }
                    else
                    {
                        _sql_cmd.Parameters.Add("@pTerminalISOCode", SqlDbType.VarChar).Value = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode"); //ISO code
                    }
                    // The date parameter exists only for these two operation types. The cast needs
                    // column 3 to hold a DateTime; a DBNull there throws and gives false.
                    if (OperationType == (Int16)CageOperationType.CashInCashless || OperationType == (Int16)CageOperationType.FromCashierChipsSaleTotal)
                    {
                       _sql_cmd.Parameters.Add("@pCageMovementDate", SqlDbType.DateTime).Value = (DateTime)TableMoneyCollection.Rows[0][3];
                    }
                    // Bound last, after all conditional parameters. SqlParameter matches by name,
                    // so the order of adding does not matter to the query.
                    _sql_cmd.Parameters.Add("@pMovementId", SqlDbType.BigInt).Value = cageMovementId;
                    // Execute query ...
                    using (var _data_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _data_adapter.Fill(TableMoneyCollectionDetail);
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

        /// <summary>
        /// Sets the status of one cage movement, and optionally its cage user, cage session and
        /// collection. The query is built before the try, so an exception from the builder reaches
        /// the caller instead of being logged. Success needs exactly one affected row; zero or
        /// several give false, with any change left in the transaction for the caller to roll back.
        /// </summary>
        public bool UpdateMovement(CageStatus Status, SqlTransaction Trx, long MoneyCollectionId, long CageSessionId, long MovementId, bool UserCage = false, bool CageSession = false)
        {
            string _sql_str = Queries.UpdateMovement(MoneyCollectionId, Status, UserCage, CageSession);

            try
            {
                using (var _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                {
                    // The enum is cast to int before binding, so the stored value is the numeric
                    // status code.
                    _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = (int)Status;

                    // Both optional parameters are added only under the same flags given to the
                    // query builder, so text and parameters stay in step.
                    if (UserCage) _sql_cmd.Parameters.Add("@pUserCage", SqlDbType.BigInt).Value = CommonCashierInformation.UserId;
                    if (CageSession) _sql_cmd.Parameters.Add("@pCageSession", SqlDbType.BigInt).Value = CageSessionId;

                    _sql_cmd.Parameters.Add("@pMovementId", SqlDbType.BigInt).Value = MovementId;
                    // The collection parameter is added only for positive ids. The builder also
                    // receives MoneyCollectionId, so 0 or a negative id must produce text that
                    // does not refer to @pMcCollectionId.
                    if (MoneyCollectionId > 0)
                    {
                        _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;
                    }
                    // Only cancellation stamps the cancelling user and time.
                    if (Status == CageStatus.Canceled)
                    {
                        // The user id is bound as Int here but as BigInt for @pUserCage above.
                        _sql_cmd.Parameters.Add("@pCageIdLastModification", SqlDbType.Int).Value = CommonCashierInformation.UserId;
                        _sql_cmd.Parameters.Add("@pDatetimeLastModification", SqlDbType.DateTime).Value = WGDB.Now;
                    }

                    // Exactly one row is required, so a movement id that matches nothing (0 rows)
                    // returns false.
                    if (_sql_cmd.ExecuteNonQuery() != 1) return false;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts one cage movement described by CageControl and writes the new id back into
        /// CageControl.MovementId. Every case in the switch binds the same seven parameters: user
        /// cashier, terminal cashier, target type, source target, gaming table, table visits and
        /// collection. Each is given a value or DBNull, so a new case must bind all seven.
        /// CageControl.MovementDatetime is also overwritten with the database clock, even if the
        /// insert later fails.
        /// </summary>
        public bool InsertMovement(SqlTransaction Trx, CageControlDto CageControl)
        {
            // The text depends on RelatedMovementId. The matching @pRelatedMovementId parameter is
            // added below only when that id is non-zero.
            string sql_str = Queries.InsertMovement(CageControl.RelatedMovementId);
            try
            {
                using (var _sql_cmd = new SqlCommand(sql_str, Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pUserCage", SqlDbType.BigInt).Value = CommonCashierInformation.UserId;

                    switch ((CageOperationType)CageControl.OperationType)
                    {
                        // For user or table targets, the movement is recorded against the current
                        // user with no terminal. Any other target records the current terminal
                        // with no user. Only a Tables target carries a gaming table id.
                        case CageOperationType.FromTerminal:

                            if(CageControl.TargetType == (Int32)CageTargetType.User || CageControl.TargetType == (Int32)CageTargetType.Tables)
                            {
                                _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.Int).Value = CommonCashierInformation.UserId;
                                _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.BigInt).Value = DBNull.Value;
                            }
                            else
                            {
                                _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.Int).Value = DBNull.Value;
                                _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CommonCashierInformation.TerminalId;
                            }

                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = CageControl.TargetType;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;

                            if (CageControl.TargetType == (Int32)CageTargetType.Tables)
                            {
                                _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = CageControl.GamingTableId;
                            }
                            else
                            {
                                _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = DBNull.Value;
                            }

                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;

                        // The empty case label falls through to ToCashierUnderInvestigation, so
                        // both types bind the same values, with UserCustomId as the source target.
                        case CageOperationType.ToCashier:

                        case CageOperationType.ToCashierUnderInvestigation:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = CageControl.UserCustomId;
                            _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;

                        // Table deliveries carry the cashier terminal, the target type and the
                        // gaming table from the DTO; no user or collection is set.
                        case CageOperationType.ToGamingTables:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CageControl.TerminalCashierId;
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = CageControl.TargetType;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = CageControl.GamingTableId;
                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;

                        // Both chip-purchase types share this block. Table visits are bound only
                        // when ReceptionAndClose is set, otherwise NULL.
                        case CageOperationType.FromGamingTablesChipsPurchaseTotal:
                        case CageOperationType.FromGamingTablesChipsPurchase:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CageControl.TerminalCashierId;
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = CageControl.TargetType;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = CageControl.GamingTableId;
                            if (CageControl.ReceptionAndClose)
                            {
                                _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = CageControl.GamingTableVisits;
                            }
                            else
                            {
                                _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            }
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;

                        // Reads NewMoneyCollection, so that object must be set for this type. The
                        // terminal comes from the collection unless PromoboxOrAcceptor is set, in
                        // which case TerminalCashierId from the DTO is used.
                        case CageOperationType.FromCashier:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.BigInt).Value = CageControl.NewMoneyCollection.user_id;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;
                            if (!CageControl.PromoboxOrAcceptor)
                            {
                                _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CageControl.NewMoneyCollection.terminal_id;
                            }
                            else
                            {
                                _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CageControl.TerminalCashierId;
                            }
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = CageControl.NewMoneyCollection.money_collection_id;

                            break;

                        // Falls through to CashInCashless; both record only the cashier terminal
                        // and the target type.
                        case CageOperationType.FromCashierChipsSaleTotal:

                        case CageOperationType.CashInCashless:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = CageControl.TerminalCashierId;
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = CageControl.TargetType;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;

                        // Any other operation type stores NULL in all seven type-specific columns.
                        default:

                            _sql_cmd.Parameters.Add("@pUserCashier", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pSourceTargetId", SqlDbType.BigInt).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTerminalCashier", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pTargetType", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pGamingTableVisits", SqlDbType.Decimal).Value = DBNull.Value;
                            _sql_cmd.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).Value = DBNull.Value;

                            break;
                    }

                    // The common parameters after the switch are bound for every operation type.
                    _sql_cmd.Parameters.Add("@pOperationType", SqlDbType.Int).Value = CageControl.OperationType;
                    // The timestamp is taken once from WGDB.Now and reused, so the DTO and the
                    // inserted row hold the same value.
                    CageControl.MovementDatetime = WGDB.Now;
                    _sql_cmd.Parameters.Add("@pMovementDateTime", SqlDbType.DateTime).Value = CageControl.MovementDatetime;
                    _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = CageControl.Status;
                    _sql_cmd.Parameters.Add("@pCageSessionId", SqlDbType.BigInt).Value = CageControl.CageSessionId;
                    _sql_cmd.Parameters.Add("@pCashierSessionId", SqlDbType.BigInt).Value = CageControl.CashierSessionId;

                    // Zero means "no related movement" and leaves the parameter out, which matches
                    // the text chosen from the same value by InsertMovement.
                    if (CageControl.RelatedMovementId != 0)
                    {
                        _sql_cmd.Parameters.Add("@pRelatedMovementId", SqlDbType.BigInt).Value = CageControl.RelatedMovementId;
                    }

                    // An output parameter; its value is only filled once ExecuteNonQuery returns.
                    SqlParameter _param = _sql_cmd.Parameters.Add("@pMovementId", SqlDbType.BigInt);
                    _param.Direction = ParameterDirection.Output;

                    if (_sql_cmd.ExecuteNonQuery() != 1) return false;
                    // The unbox needs a non-NULL bigint output. If the statement leaves it NULL,
                    // InvalidCastException is logged and the method returns false after the row
                    // was inserted.
                    CageControl.MovementId = (long)_param.Value;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adjusts cage stock one denomination row at a time. Each selected row gets its own UPDATE
        /// built by GamingHall.CageStock, and each must affect exactly one row. The first failure
        /// returns false with earlier rows already changed in the transaction. Besides being
        /// checked for null, closingStocks is not read here.
        /// </summary>
        public bool UpdateCageStock(DataTable TableCurrencies, CageOperationType OperationType, SqlTransaction Trx, ClosingStocks closingStocks)
        {
            string _sql_str;
            decimal _new_quantity;
            decimal _new_cashier_quantity;
            // Fixed at false in this method. The trace below follows that value: subtracting types
            // negate the quantity, and ToTerminal writes the quantity back into the row.
            bool _is_main_cashier_session = false;
            int _rows_updated;

            // Only rows whose quantity or total is above zero are written. A row with both at 0,
            // negative or NULL is skipped, and an empty selection returns true without touching
            // the database.
            DataRow[] _rows_to_update = TableCurrencies.Select("DT_COLUMN_CURRENCY_QUANTITY > 0 OR DT_COLUMN_CURRENCY_TOTAL > 0");

            foreach (DataRow _row in _rows_to_update)
            {
                // Update
                _sql_str = GamingHall.CageStock.GetSqlCommandUpdateCageStock(FeatureChips.IsCurrencyExchangeTypeChips((CurrencyExchangeType)_row[CageControlConstants.DT_COLUMN_CURRENCY_CURRENCY_TYPE]), (decimal)_row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION], OperationType, _is_main_cashier_session, 0);

                // The try is inside the loop. An exception on one row logs and returns false at
                // once, and the remaining rows are not processed.
                try
                {
                    using (SqlCommand _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                    {
                        // The size is fixed to 3 characters; a longer string value is cut down to
                        // that size when the parameter is sent.
                        _sql_cmd.Parameters.Add("@pISOCode", SqlDbType.NVarChar, 3).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_ISO_CODE].ToString();
                        _sql_cmd.Parameters.Add("@pISOType", SqlDbType.Int).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_CURRENCY_TYPE];
                        _sql_cmd.Parameters.Add("@pDenomination", SqlDbType.Money).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION];
                        _sql_cmd.Parameters.Add("@pColor", SqlDbType.Int).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_CHIP_COLOR];
                        _sql_cmd.Parameters.Add("@pName", SqlDbType.NVarChar, 50).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_CHIP_NAME].ToString();
                        _sql_cmd.Parameters.Add("@pDrawing", SqlDbType.NVarChar, 50).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_CHIP_DRAWING].ToString();
                        // A chip id is bound only when positive, otherwise NULL. Convert.ToInt64
                        // on a DBNull cell throws InvalidCastException, which fails the whole
                        // call.
                        _sql_cmd.Parameters.Add("@pChipId", SqlDbType.BigInt).Value = Convert.ToInt64(_row[CageControlConstants.DT_COLUMN_CURRENCY_CHIP_ID]) > 0 ? _row[CageControlConstants.DT_COLUMN_CURRENCY_CHIP_ID] : DBNull.Value;

                        // Bills are stored with currency type 0. Other types are bound from the
                        // cell's text form.
                        if ((CageCurrencyType)_row[CageControlConstants.DT_COLUMN_CURRENCY_CURRENCY_TYPE] == CageCurrencyType.Bill)
                        {
                            _sql_cmd.Parameters.Add("@pCurrencyType", SqlDbType.Int).Value = 0;
                        }
                        else
                        {
                            _sql_cmd.Parameters.Add("@pCurrencyType", SqlDbType.Int).Value = _row[CageControlConstants.DT_COLUMN_CURRENCY_CURRENCY_TYPE].ToString();
                        }

                        // Table deliveries with closing stocks take the quantity from GetQuantity,
                        // which reads columns 10 and 15 of the row. The cashier quantity comes
                        // from its own column.
                        if (OperationType == CageOperationType.ToGamingTables && closingStocks != null)
                        {
                            _new_quantity = GetQuantity(_row);
                            _new_cashier_quantity = Convert.ToDecimal(GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_QUANTITY]));

                        }
                        else
                        {
                            // Negative denominations, except the tickets code, read their
                            // quantities from the total columns instead of the quantity columns.
                            // The same test decides the write-back further down.
                            if ((decimal)_row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION] < 0 && (decimal)_row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION] != CageControlConstants.TICKETS_CODE)
                            {
                                // For example, a denomination of -5 that is not the tickets code
                                // uses the total and cashier total columns as the quantity values.
                                _new_quantity = Convert.ToDecimal(GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_TOTAL]));
                                _new_cashier_quantity = Convert.ToDecimal(GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_TOTAL]));
                            }
                            else
                            {
                                _new_quantity = Convert.ToDecimal(GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_QUANTITY]));
                                _new_cashier_quantity = Convert.ToDecimal(GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_QUANTITY]));
                            }
                        }

                        // Types listed below negate the quantity. For example, ToCashier with
                        // quantity 5 binds -5. ToTerminal and any unlisted type keep it positive.
                        switch (OperationType)
                        {
                            // Subtracting
                            case CageOperationType.FromTerminal:
                            case CageOperationType.ToCashier:
                            case CageOperationType.ToGamingTables:
                            case CageOperationType.CashInCashless:
                            case CageOperationType.ToCashierUnderInvestigation:
                            case CageOperationType.FromGamingTablesChipsPurchaseTotal:
                            case CageOperationType.FromCashier:
                            case CageOperationType.FromGamingTablesChipsSale:
                            case CageOperationType.FromGamingTablesChipsSaleTotal:
                            case CageOperationType.FromCashierChipsSaleTotal:
                            case CageOperationType.FromGamingTablesChipsPurchase:

                                if (!_is_main_cashier_session)
                                {
                                    _new_quantity *= -1;
                                }
                                break;
                        }

                        // Chips
                        if (!FeatureChips.IsCurrencyExchangeTypeChips((CurrencyExchangeType)_row[CageControlConstants.DT_COLUMN_CURRENCY_CURRENCY_TYPE]))
                        {
                            // Non-chip quantities are bound as Money, so fractional amounts are
                            // kept.
                            _sql_cmd.Parameters.Add("@pQuantity", SqlDbType.Money).Value = _new_quantity;
                        }
                        else
                        {
                            // Chip quantities are cast to int, which drops the fraction. For
                            // example, 2.7 becomes 2.
                            _sql_cmd.Parameters.Add("@pQuantity", SqlDbType.Int).Value = (int)_new_quantity;
                        }

                        // This branch needs _is_main_cashier_session, which is false here, so the
                        // else branch binds the row's cashier total. An empty cell becomes 0
                        // through GetRowValue.
                        if (OperationType == CageOperationType.ToTerminal && _is_main_cashier_session)
                        {
                            if (_row[CageControlConstants.DT_COLUMN_CURRENCY_ISO_CODE].ToString() != CageControlConstants.CHIPS_COLOR)
                            {
                                _sql_cmd.Parameters.Add("@pCashierQuantity", SqlDbType.Money).Value = _new_cashier_quantity;
                            }
                            else
                            {
                                _sql_cmd.Parameters.Add("@pCashierQuantity", SqlDbType.Int).Value = (int)_new_cashier_quantity;
                            }
                        }
                        else
                        {
                            _sql_cmd.Parameters.Add("@pCashierQuantity", SqlDbType.Int).Value = GetRowValue(_row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_TOTAL]);
                        }
                        // Exactly one row must change for each denomination; 0 or several stops
                        // the loop with false.
                        _rows_updated = _sql_cmd.ExecuteNonQuery();
                        if (_rows_updated != 1)
                        {
                            return false;
                        }

                        // For ToTerminal, the applied quantity is written back into the row's
                        // cashier quantity column (the cashier total for negative denominations
                        // other than the tickets code). This lets the caller see the value that
                        // was used.
                        if (OperationType == CageOperationType.ToTerminal && !_is_main_cashier_session)
                        {
                            // This test matches the quantity-source test above, so the value goes
                            // back into the same column type it came from.
                            if ((decimal)_row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION] < 0 && (decimal)_row[CageControlConstants.DT_COLUMN_CURRENCY_DENOMINATION] != CageControlConstants.TICKETS_CODE)
                            {
                                _row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_TOTAL] = _new_quantity;
                            }
                            else
                            {
                                _row[CageControlConstants.DT_COLUMN_CURRENCY_CASHIER_QUANTITY] = _new_quantity;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);

                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Records one collection detail. A negative StackerCollectionId is a delete request: the
        /// details of collection -StackerCollectionId are deleted (for example -42 deletes
        /// collection 42) and the method returns true whatever the affected count. Otherwise
        /// tickets are updated and face values are inserted, and true needs exactly one affected
        /// row.
        /// </summary>
        public bool InsertStackerCollectionDetails(long StackerCollectionId, SqlTransaction Trx, bool IsTicket, TYPE_MONEY_COLLECTION_DETAILS Detail, long MovementId)
        {
            try
            {
                // The empty text is replaced in every branch before the command runs.
                using (SqlCommand _sql_cmd = new SqlCommand("", Trx.Connection, Trx))
                {
                    if (StackerCollectionId < 0)
                    {
                        _sql_cmd.CommandText = Queries.DeleteStackerCollectionDetails();
                        // The sign is flipped back so the stored positive collection id is
                        // matched.
                        _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = -StackerCollectionId;
                        _sql_cmd.ExecuteNonQuery();

                        return true;
                    }

                    if (IsTicket)
                    {
                        _sql_cmd.CommandText = Queries.UpdateStackerCollectionTicket();
                        // The same collection id is bound under two names because the ticket
                        // update text uses both.
                        _sql_cmd.Parameters.Add("@CollectedMoneyCollection", SqlDbType.BigInt).Value = Detail.money_collection_id;
                        _sql_cmd.Parameters.Add("@pTicketId", SqlDbType.BigInt).Value = Detail.ticket_id;
                        _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = Detail.money_collection_id;
                        _sql_cmd.Parameters.Add("@pMovementId", SqlDbType.BigInt).Value = MovementId;
                    }
                    else
                    {
                        _sql_cmd.CommandText = Queries.InsertStackerCollectionFaceValue();
                        _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = Detail.money_collection_id;
                        _sql_cmd.Parameters.Add("@pFaceValue", SqlDbType.Money).Value = Detail.bill_denomination;
                        _sql_cmd.Parameters.Add("@pNumCollected", SqlDbType.Money).Value = Detail.bill_real_count;

                        // For type R the expected count is set to the real count, so expected and
                        // collected are equal. For example, 12 real bills give 12 expected.
                        if (Detail.currency_type == CageCurrencyType.R)
                        {
                            _sql_cmd.Parameters.Add("@pNumExpected", SqlDbType.Money).Value = Detail.bill_real_count;
                        }
                        else
                        {
                            _sql_cmd.Parameters.Add("@pNumExpected", SqlDbType.Money).Value = Detail.bill_theoretical_count;
                        }

                        // Bills are stored as currency type 0, the same mapping UpdateCageStock
                        // uses.
                        if (Detail.currency_type == CageCurrencyType.Bill)
                        {
                            _sql_cmd.Parameters.Add("@pCurrencyType", SqlDbType.Int).Value = 0;
                        }
                        else
                        {
                            _sql_cmd.Parameters.Add("@pCurrencyType", SqlDbType.Int).Value = (Int32)Detail.currency_type;
                        }
                    }

                    if (_sql_cmd.ExecuteNonQuery() == 1)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return false;
        }

        /// <summary>
        /// Closes a stacker money collection with its counted totals and returns the statement's
        /// result row in Table. The validate-totals argument given to the builder is always false
        /// here. Success needs at least one result row whose first three columns are all non-NULL;
        /// anything else gives false with the table still filled.
        /// </summary>
        public bool UpdateStackerCollection(SqlTransaction Trx, CageControlDto CageControl, bool IsCashierCollection, out DataTable Table)
        {
            string _sql_str;
            Boolean _CASHIER_COLLECT_VALIDATE_TOTALS = false;
            Table = new DataTable();

            _sql_str = Queries.UpdateStackerCollectionMoneyCollection(IsCashierCollection, _CASHIER_COLLECT_VALIDATE_TOTALS, CageControl.PromoboxOrAcceptor);

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                {

                    _sql_cmd.Parameters.Add("@pUserId", SqlDbType.Int).Value = CageControl.NewMoneyCollection.user_id;
                    _sql_cmd.Parameters.Add("@pCollectionDateTime", SqlDbType.DateTime).Value = CageControl.NewMoneyCollection.collection_date;
                    _sql_cmd.Parameters.Add("@pNotes", SqlDbType.NVarChar, 200).Value = CageControl.NewMoneyCollection.notes;
                    _sql_cmd.Parameters.Add("@pStackerId", SqlDbType.BigInt).Value = CageControl.NewMoneyCollection.stacker_id;
                    _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = CageControl.NewMoneyCollection.money_collection_id;
                    // The new status is BALANCED or UNBALANCED from the DTO flag. The old status
                    // is always OPEN, and both codes are also bound separately for use in the SQL.
                    _sql_cmd.Parameters.Add("@pNewStatus", SqlDbType.Int).Value = CageControl.NewMoneyCollection.balanced ? TITO_MONEY_COLLECTION_STATUS.BALANCED : TITO_MONEY_COLLECTION_STATUS.UNBALANCED;
                    _sql_cmd.Parameters.Add("@pOldStatus", SqlDbType.Int).Value = TITO_MONEY_COLLECTION_STATUS.OPEN;
                    _sql_cmd.Parameters.Add("@pBalanced", SqlDbType.Int).Value = TITO_MONEY_COLLECTION_STATUS.BALANCED;
                    _sql_cmd.Parameters.Add("@pImbalanced", SqlDbType.Int).Value = TITO_MONEY_COLLECTION_STATUS.UNBALANCED;

                    _sql_cmd.Parameters.Add("@pBillAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_bills_sum;
                    _sql_cmd.Parameters.Add("@pBillCount", SqlDbType.Int).Value = CageControl.NewMoneyCollection.real_bills_count;
                    _sql_cmd.Parameters.Add("@pTicketAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_ticket_sum;
                    _sql_cmd.Parameters.Add("@pTicketCount", SqlDbType.Int).Value = CageControl.NewMoneyCollection.real_ticket_count;
                    _sql_cmd.Parameters.Add("@pReTicketAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_redeem_ticket_amount;
                    _sql_cmd.Parameters.Add("@pReTicketCount", SqlDbType.Int).Value = CageControl.NewMoneyCollection.real_redeem_ticket_count;
                    _sql_cmd.Parameters.Add("@pPromoReTicketAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_promo_redeem_ticket_amount;
                    _sql_cmd.Parameters.Add("@pPromoReTicketCount", SqlDbType.Int).Value = CageControl.NewMoneyCollection.real_promo_redeem_ticket_count;
                    _sql_cmd.Parameters.Add("@pPromoNRTicketAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_non_redeem_ticket_amount;
                    _sql_cmd.Parameters.Add("@pPromoNRTicketCount", SqlDbType.Int).Value = CageControl.NewMoneyCollection.real_non_redeem_ticket_count;
                    // An empty or null events string binds DBNull.Value.ToString(), which is an
                    // empty string, not a database NULL.
                    _sql_cmd.Parameters.Add("@pNoteCounterEvent", SqlDbType.Xml).Value = string.IsNullOrEmpty(CageControl.NewMoneyCollection.note_counter_events) ? DBNull.Value.ToString() : CageControl.NewMoneyCollection.note_counter_events;
                    _sql_cmd.Parameters.Add("@pCoinCollectionAmount", SqlDbType.Decimal).Value = CageControl.NewMoneyCollection.real_coins_collection_amount;

                    using (SqlDataAdapter _sql_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_adapter.Fill(Table);
                    }

                    // Any NULL among the first three result columns is treated as failure even
                    // though the update already ran in the transaction.
                    if (Table.Rows.Count == 0 || Table.Rows[0][0] == DBNull.Value || Table.Rows[0][1] == DBNull.Value || Table.Rows[0][2] == DBNull.Value)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Always reads the allowed currencies. The chip list is read only when IsoCode is null or
        /// empty; otherwise TableChip stays empty. Both queries are built from the strings
        /// themselves with no parameters, and an empty string from either builder gives false.
        /// </summary>
        public bool GetAllowedISOCode(string NationalCurrency, string IsoCode, SqlTransaction Trx, out DataTable TableCurrency, out DataTable TableChip)
        {
            TableCurrency = new DataTable();
            TableChip = new DataTable();

            try
            {
                //This is for currency
                var sql_str = Queries.GetSqlGetAllowedISOCodeCurrency(NationalCurrency, IsoCode);
                if (sql_str == string.Empty) return false;

                using (SqlCommand _sql_cmd = new SqlCommand(sql_str, Trx.Connection, Trx))
                {
                    using (SqlDataAdapter _sql_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _sql_adapter.Fill(TableCurrency);
                    }
                }

                // With an empty IsoCode, both tables are filled, so a false from the chip builder
                // discards a currency read that already succeeded.
                if(string.IsNullOrEmpty(IsoCode))
                {
                    //This is for chips
                    string sql_str2 = Queries.GetSqlGetAllowedISOCodeChip(NationalCurrency);

                    if (sql_str2 == string.Empty) return false;

                    using (SqlCommand _sql_cmd = new SqlCommand(sql_str2, Trx.Connection, Trx))
                    {
                        using (SqlDataAdapter _sql_adapter = new SqlDataAdapter(_sql_cmd))
                        {
                            _sql_adapter.Fill(TableChip);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the first column of the first row as the description. No row gives true with an
        /// empty string. A NULL value makes GetString throw, which is logged and gives false.
        /// </summary>
        public bool GetCurrencyDescription(SqlTransaction Trx, int Type, string ISOCode, out string Description)
        {
            Description = string.Empty;

            // Built before the try, so an exception from the builder reaches the caller.
            string _sql_str = Queries.GetSqlGetCurrencyDescription();

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pISOCode", SqlDbType.NVarChar).Value = ISOCode;
                    // The type is negated before binding. For example, Type 3 is sent as -3.
                    _sql_cmd.Parameters.Add("@pType", SqlDbType.Int).Value = Type * -1;

                    using (SqlDataReader _sql_rd = _sql_cmd.ExecuteReader())
                    {
                        if (_sql_rd.Read())
                        {
                            Description = _sql_rd.GetString(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills TableDenominations with the denominations chosen by the display mode, currencies
        /// and operation type, all folded into the query text. The builder runs before the try, so
        /// its exceptions are not logged here.
        /// </summary>
        public bool InitCurrencyData(SqlTransaction Trx, ShowDenominationsMode ShowDenominations, string NationalCurrency, string IsoCode,
          CageOperationType OperationType, out DataTable TableDenominations)
        {
            TableDenominations = new DataTable();
            string _sql_str = Queries.GetSqlInitCurrencyData(ShowDenominations, NationalCurrency, IsoCode, OperationType);

            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(_sql_str, Trx.Connection, Trx))
                {
                    using (var _data_adapter = new SqlDataAdapter(_sql_cmd))
                    {
                        _data_adapter.Fill(TableDenominations);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Each branch returns the column 15 value. For example, with 10 and 4 Math.Min gives 4;
        /// with 4 and 10 Math.Max gives 10; with equal values either column gives the same number.
        /// Empty cells read as 0 through GetRowValue, and non-numeric text makes Convert.ToDecimal
        /// throw.
        /// </summary>
        private decimal GetQuantity(DataRow Row)
        {
            decimal _initial_stock = Convert.ToDecimal(GetRowValue(Row[10]));
            decimal _final_stock = Convert.ToDecimal(GetRowValue(Row[15]));

            if (_final_stock < _initial_stock)
            {
                return Math.Min(_initial_stock, _final_stock);
            }

            if (_initial_stock == _final_stock)
            {
                return _initial_stock;
            }

            return Math.Max(_initial_stock, _final_stock);
        }

        /// <summary>
        /// Returns Value unless it is DBNull or its text is empty. In that case it returns 0, or
        /// null when ReturnNothing is set. A C# null Value throws NullReferenceException on
        /// ToString, but DataRow cells hold DBNull rather than null.
        /// </summary>
        public object GetRowValue(object Value, bool ReturnNothing = false)
        {
            object _amount;

            _amount = 0;
            if (ReturnNothing)
            {
                _amount = null;
            }

            // An empty string counts as missing, so "" gives 0 rather than a value
            // Convert.ToDecimal would reject.
            if (Value != DBNull.Value && !string.IsNullOrEmpty(Value.ToString()))
            {
                _amount = Value;
            }

            return _amount;
        }

        /// <summary>
        /// Saves the Movements rows through SqlDataAdapter.Update with only an UpdateCommand set.
        /// Only Modified rows run it; Added or Deleted rows make the adapter throw, which is logged
        /// as false. Per-row values come from the mapped source columns, and the rest are shared by
        /// all rows. A row that affects no records raises DBConcurrencyException; earlier rows
        /// already sent stay changed in the transaction.
        /// </summary>
        public bool GetUpdateCageMovements(DataTable Movements, Int32 UserId, long CageSession, bool CollectionGT, SqlTransaction Trx)
        {
            try
            {
                using (var _sql_cmd = new SqlCommand(Queries.GetSqlUpdateCageMovements(CollectionGT), Trx.Connection, Trx))
                {
                    // Command Update:
                    var _sql_adapter = new SqlDataAdapter();

                    _sql_adapter.UpdateCommand = _sql_cmd;

                    _sql_adapter.UpdateCommand.Parameters.Add("@pMcCollectionId", SqlDbType.BigInt).SourceColumn = "MC_COLLECTION_ID";
                    // The same UserId is written as both the cage user and the cashier user on
                    // every row.
                    _sql_adapter.UpdateCommand.Parameters.Add("@pUserCage", SqlDbType.Int).Value = UserId;
                    _sql_adapter.UpdateCommand.Parameters.Add("@pUserCashier", SqlDbType.Int).Value = UserId;
                    _sql_adapter.UpdateCommand.Parameters.Add("@pTerminalCashier", SqlDbType.BigInt).SourceColumn = "MC_TERMINAL_ID";
                    // CollectionGT picks the operation type for all rows: chips sale from gaming
                    // tables when set, otherwise FromCashier.
                    _sql_adapter.UpdateCommand.Parameters.Add("@pOperationType", SqlDbType.Int).Value = CollectionGT ? CageOperationType.FromGamingTablesChipsSale : CageOperationType.FromCashier;
                    // One timestamp is taken before the update, so every row in the batch gets the
                    // same movement time.
                    _sql_adapter.UpdateCommand.Parameters.Add("@pMovementDateTime", SqlDbType.DateTime).Value = WGDB.Now;
                    _sql_adapter.UpdateCommand.Parameters.Add("@pStatus", SqlDbType.BigInt).SourceColumn = "NEW_STATUS";
                    _sql_adapter.UpdateCommand.Parameters.Add("@pCageSessionId", SqlDbType.BigInt).Value = CageSession;
                    _sql_adapter.UpdateCommand.Parameters.Add("@pCashierSessionId", SqlDbType.BigInt).SourceColumn = "MC_CASHIER_SESSION_ID";
                    _sql_adapter.UpdateCommand.Parameters.Add("@pMovementId", SqlDbType.BigInt).SourceColumn = "CGM_MOVEMENT_ID";
                    _sql_adapter.UpdateCommand.Parameters.Add("@pOldStatus", SqlDbType.Int).SourceColumn = "CGM_STATUS";
                    // InputOutput sends each row's current movement id and, under the adapter's
                    // default row-source mapping, writes the value returned by the command back
                    // into that row's CGM_MOVEMENT_ID.
                    _sql_adapter.UpdateCommand.Parameters["@pMovementId"].Direction = ParameterDirection.InputOutput;

                    // Rows are sent one at a time in table order; a failure part-way leaves the
                    // earlier rows updated.
                    _sql_adapter.Update(Movements);

                    return true;
                }
            }
            catch (DBConcurrencyException dbEx)
            {
                // Logged separately from other exceptions, but both paths end in the same false
                // result.
                Log.Exception(dbEx);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return false;
        }
    }
}
