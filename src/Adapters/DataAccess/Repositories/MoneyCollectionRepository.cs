/*
 * Reads and writes money collection data for the cage and soft count. It runs SQL text built by an
 * injected query provider and turns readers into entities through an injected mapper. Most read
 * methods come in pairs: one runs inside the caller's SqlTransaction, and an overload without one
 * opens a DB_TRX and delegates to it, so callers that pass a transaction can share it across
 * several calls. Methods report success as a Boolean and set out values to defaults first; most
 * catch and log every exception, but the last three write methods catch only
 * DBConcurrencyException. The soft count writes push DataTable rows through SqlDataAdapter.Update,
 * binding parameters to row columns so the command runs once per row, and they log the time of
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Database;
using Bralavia.Logger;


namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{

  /// <summary>
  /// Holds only the two injected collaborators; all database work runs on a connection taken from a
  /// SqlTransaction, either the caller's or one from a DB_TRX the method opens itself.
  /// </summary>
  public class MoneyCollectionRepository : BaseRepository, IMoneyCollectionRepository
  {
    /// <summary>
    /// Supplies the SQL text for each command; several of its builders take flags or id lists from
    /// the caller, so the text varies with those arguments.
    /// </summary>
    private IMoneyCollectionQuery Queries { get; }
    /// <summary>
    /// Turns open data readers into the legacy collection entities and reports a mapping failure as
    /// false.
    /// </summary>
    private IMoneyCollectionMapper Mappers { get; }

    public MoneyCollectionRepository(IMoneyCollectionQuery queries, IMoneyCollectionMapper mappers)
    {
      Queries = queries;
      Mappers = mappers;
    }

    #region GetMoneyCollection
    public bool GetMoneyCollection(Int64 moneyCollectionId, CageOperationType operationType, Boolean isFillOutMovement, Int64 cageMovementId, SqlTransaction trx, out TYPE_NEW_COLLECTION moneyCollectionData, out Int64 cashierSessionId, 
      out String terminalIsoCode, Boolean IsFloorDualCurrencyEnabled, Boolean IsGamingHallModeEnabled, Int64 cashierSession = -1)
    {
      // Out values get defaults before any work, so a caller sees an empty collection, session 0
      // and an empty ISO code when the method fails early.
      moneyCollectionData = new TYPE_NEW_COLLECTION();
      cashierSessionId = 0;
      terminalIsoCode = string.Empty;
      List<TYPE_MONEY_COLLECTION_DETAILS> _collection_details;

      try
      {
        _collection_details = new List<TYPE_MONEY_COLLECTION_DETAILS>();

        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMoneyCollection(operationType, IsFloorDualCurrencyEnabled), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pStackerCollectionId", SqlDbType.BigInt).Value = moneyCollectionId;
          _sql_cmd.Parameters.Add("@pSessionId", SqlDbType.BigInt).Value = cashierSession;

          using (var _reader = _sql_cmd.ExecuteReader())
          {
            // When the query returns no row, the mapper is not called and the method carries on
            // with the defaults above; only a row the mapper rejects ends the call with false.
            if (_reader.Read()&& !Mappers.MapperGetMoneyCollection(_reader, operationType, out cashierSessionId, out terminalIsoCode, out moneyCollectionData, IsFloorDualCurrencyEnabled, IsGamingHallModeEnabled))
            {
              return false;
            }
          }
        } // Using _sql_cmd

        // A non-positive id skips the details query and keeps the empty list created above; for
        // example, id 0 returns true with no details.
        if (moneyCollectionId > 0 && !GetMoneyCollectionDetails(moneyCollectionId, operationType, isFillOutMovement, cageMovementId, terminalIsoCode, trx, out _collection_details, IsFloorDualCurrencyEnabled))
        {
          return false;
        }

        // Set after mapping because the mapper assigns moneyCollectionData through its out
        // parameter, which replaces the instance created at the start.
        moneyCollectionData.collection_details = _collection_details;
        return (true);
      }
      catch (Exception ex)
      {
        // Failures are logged with the collection id and reported as false rather than thrown.
        Log.Message(String.Format("Error: {0} - {1} : MoneyCollection: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, moneyCollectionId));
        Log.Exception(ex);
      }

      return (false);
    } // GetMoneyCollection

    /// <summary>
    /// Runs the transactional overload inside a DB_TRX that lives only for this call and is
    /// disposed on return.
    /// </summary>
    public Boolean GetMoneyCollection(Int64 moneyCollectionId, CageOperationType operationType, Boolean isFillOutMovement, Int64 cageMovementId, out TYPE_NEW_COLLECTION moneyCollectionData, out Int64 cashierSessionId, out String terminalIsoCode, Boolean isFloorDualCurrencyEnabled, Boolean IsGamingHallModeEnabled,Int64 cashierSession = -1)
    {
      using (DB_TRX _db_trx = new DB_TRX())
      {
        return GetMoneyCollection(moneyCollectionId, operationType, isFillOutMovement, cageMovementId, _db_trx.SqlTransaction, out moneyCollectionData, out cashierSessionId, out terminalIsoCode, isFloorDualCurrencyEnabled, IsGamingHallModeEnabled, cashierSession);
      }
    } // GetMoneyCollection

    /// <summary>
    /// Fills moneyCollectionDetails from one reader; the query text depends on the operation type,
    /// the fill-out flag and the dual-currency flag.
    /// </summary>
    public Boolean GetMoneyCollectionDetails(Int64 moneyCollectionId, CageOperationType operationType, Boolean isFillOutMovement, Int64 cageMovementId, String terminalIsoCode, SqlTransaction trx, out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails, Boolean isFloorDualCurrencyEnabled)
    {
      moneyCollectionDetails = new List<TYPE_MONEY_COLLECTION_DETAILS>();

      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMoneyCollectionDetails(operationType, isFillOutMovement, isFloorDualCurrencyEnabled), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pStackerCollectionId", SqlDbType.BigInt).Value = moneyCollectionId;
          _sql_cmd.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).Value = cageMovementId;
          // The terminal and national currency parameters are needed only by the dual-currency
          // query used for reading from a terminal.
          if (isFloorDualCurrencyEnabled && operationType == CageOperationType.FromTerminal)
          {
            _sql_cmd.Parameters.Add("@pTerminalISOCode", SqlDbType.NVarChar).Value = terminalIsoCode;
            _sql_cmd.Parameters.Add("@pNationalCurrency", SqlDbType.NVarChar).Value = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();
          }
          
          using (SqlDataReader _reader = _sql_cmd.ExecuteReader())
          {
            // The whole reader, with any number of rows, goes to the mapper; whether zero rows is
            // a failure is the mapper's decision.
            if (!Mappers.MapperGetMoneyCollectionDetails(_reader, out moneyCollectionDetails))
            {
              return false;
            }
          }
        } // using _sql_cmd

        return true;
      }
      catch (Exception _ex)
      {
        // Logged with the collection id; the out list keeps whatever value it held when the
        // exception was thrown.
        Log.Message(String.Format("Error: {0} - {1} : moneyCollectionId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, moneyCollectionId));
        Log.Exception(_ex);
      }

      return false;
    } // GetMoneyCollectionDetails

    #endregion

    #region GetMoneyCollectionIdPending
    /// <summary>
    /// Looks up the pending collection for a stacker, optionally narrowed by floor. It returns true
    /// with id -1 when no such collection exists; false means the query itself failed.
    /// </summary>
    public Boolean GetPendingMoneyCollectionId(Int64 stackerId, String floorId, SqlTransaction trx, out Int64 moneyCollectionId)
    {
      Object _object;

      moneyCollectionId = -1;

      try
      {
        using (SqlCommand _cmd = new SqlCommand(Queries.GetSqlGetPendingMoneyCollectionId(stackerId, floorId), trx.Connection, trx))
        {
          _cmd.Parameters.Add("@pStackerId", SqlDbType.BigInt).Value = stackerId;
          // A null or empty floor id is sent as DBNull, so null and an empty string are treated
          // alike.
          if (string.IsNullOrEmpty(floorId))
          {
            _cmd.Parameters.Add("@pFloorId", SqlDbType.NVarChar).Value = DBNull.Value;
          }
          else
          {
            _cmd.Parameters.Add("@pFloorId", SqlDbType.NVarChar).Value = floorId;
          }
          _cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT;
          _object = _cmd.ExecuteScalar();
          // ExecuteScalar gives null for no rows and DBNull for a NULL value, and both leave the
          // id at -1. The unboxing cast needs the first column to come back as a bigint; any other
          // type throws and is logged below.
          if (_object != null && _object != DBNull.Value)
          {
            moneyCollectionId = (Int64)_object;
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        Log.Message(String.Format("Error: {0} - {1} : stackerId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, stackerId));
        Log.Exception(ex);
      }

      return false;
    } // GetPendingMoneyCollectionId

    /// <summary>
    /// Same wrapper pattern: a DB_TRX scoped to this one lookup.
    /// </summary>
    public Boolean GetPendingMoneyCollectionId(Int64 stackerId, String floorId, out Int64 moneyCollectionId)
    {
      using (DB_TRX _db_trx = new DB_TRX())
      {
        return GetPendingMoneyCollectionId(stackerId, floorId, _db_trx.SqlTransaction, out moneyCollectionId);
      }
    } // GetMoneyCollectionId

    #endregion

    #region CollectionAndCashierMovementsCage
    /// <summary>
    /// Runs the sp_cage_get_all_collection_data stored procedure and loads every result set it
    /// returns into dataSet, one DataTable each. Both ids default to -1, so a caller may pass one
    /// id and leave the other at its default.
    /// </summary>
    public Boolean GetInfoDataByCageMovementIdOrCashierMovementId(out DataSet dataSet, Int64 cageMovementId = -1, Int64 cashierMovementId = -1)
    {
      String _sql_col;
      dataSet = new DataSet();

      _sql_col = "sp_cage_get_all_collection_data";
      try
      {
        // Unlike the paired methods, this one always opens its own DB_TRX and has no overload that
        // takes a caller's transaction.
        using (DB_TRX _db_trx = new DB_TRX())
        {
          using (SqlCommand _cmd = new SqlCommand(_sql_col, _db_trx.SqlConnection, _db_trx.SqlTransaction))
          {
            _cmd.CommandType = CommandType.StoredProcedure;
            _cmd.Parameters.AddRange(new SqlParameter[] {
          new SqlParameter() { ParameterName = "@pCageMovementId", Value = cageMovementId, SqlDbType = SqlDbType.BigInt },
          new SqlParameter() { ParameterName = "@pCashierMovementId", Value = cashierMovementId, SqlDbType = SqlDbType.BigInt },
          });

            using (SqlDataAdapter _adap = new SqlDataAdapter())
            {
              _adap.SelectCommand = _cmd;
              _adap.Fill(dataSet);
            }
          }
        }
      }
      catch (Exception _ex)
      {
        // Unlike most methods here, no message with the ids is logged before the exception.
        Log.Exception(_ex);
        return false;
      }

      return true;
    } // GetInfoDataByCageMovementIdOrCashierMovementId

    /// <summary>
    /// Finds the collection linked to a cashier movement with the same contract as
    /// GetPendingMoneyCollectionId: true with -1 when nothing matches, false only on error.
    /// </summary>
    public Boolean GetMoneyCollectionIdFromCashierMovementId(out Int64 moneyCollectionId, Int64 cashierMovementId, SqlTransaction trx)
    {
      Object _object;

      moneyCollectionId = -1;

      try
      {
        using (SqlCommand _cmd = new SqlCommand(Queries.GetSqlGetMoneyCollectionIdFromCashierMovementId(), trx.Connection, trx))
        {
          _cmd.Parameters.Add("@pCashierMovementId", SqlDbType.BigInt).Value = cashierMovementId;
          _object = _cmd.ExecuteScalar();

          if (_object != null && _object != DBNull.Value)
          {
            moneyCollectionId = (Int64)_object;
          }
        }

        return true;
      }
      catch (Exception _ex)
      {
        Log.Message(String.Format("Error: {0} - {1} : cashierMovementId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, cashierMovementId));
        Log.Exception(_ex);
      }

      return false;
    } // GetMoneyCollectionIdFromCashierMovementId

    /// <summary>
    /// Wraps the transactional overload in a DB_TRX disposed when the call returns.
    /// </summary>
    public Boolean GetMoneyCollectionIdFromCashierMovementId(out Int64 moneyCollectionId, Int64 cashierMovementId)
    {
      using (DB_TRX _db_trx = new DB_TRX())
      {
        return GetMoneyCollectionIdFromCashierMovementId(out moneyCollectionId, cashierMovementId, _db_trx.SqlTransaction);
      }
    } // GetMoneyCollectionIdFromCashierMovementId
    #endregion

    #region SoftCount
    /// <summary>
    /// Loads the rows for the given collection ids into a DataTable; the ids reach the database
    /// only through the query text, because no parameters are added.
    /// </summary>
    public Boolean GetMoneyCollections(List<Int64> MoneyCollectionIds, out System.Data.DataTable DTMoneyCollections, System.Data.SqlClient.SqlTransaction Trx)
    {
      DTMoneyCollections = new System.Data.DataTable();

      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMoneyCollections(MoneyCollectionIds), Trx.Connection, Trx))
        {
          using (SqlDataAdapter _da = new SqlDataAdapter(_sql_cmd))
          {
            _da.Fill(DTMoneyCollections);
          }

          return true;
        } // using _sql_cmd
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
        return false;
      }
    } // GetMoneyCollections

    /// <summary>
    /// Loads meter data for the given collections and succeeds only when exactly one row comes back
    /// per id; for example, 3 ids and 2 rows return false without logging. An empty id list returns
    /// true with an empty table and runs no query.
    /// </summary>
    public Boolean GetMBMoneyCollections(List<Int64> MoneyCollectionIds, out System.Data.DataTable MBCMAndCageMetersData, System.Data.SqlClient.SqlTransaction Trx)
    {
      MBCMAndCageMetersData = new System.Data.DataTable();

      if (MoneyCollectionIds.Count > 0)
      {
        try
        {
          using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlGetMBMoneyCollections(MoneyCollectionIds), Trx.Connection, Trx))
          {
            using (SqlDataAdapter _da = new SqlDataAdapter(_sql_cmd))
            {
              _da.Fill(MBCMAndCageMetersData);
            }
            if (MBCMAndCageMetersData.Rows.Count != MoneyCollectionIds.Count)
            {
              return false;
            }
          } // using _sql_cmd
        }
        catch (Exception _ex)
        {
          Log.Exception(_ex);
          return false;
        }
      }

      return true;
    } // GetMBMoneyCollections

    /// <summary>
    /// Writes the caller's edited collection rows back through SqlDataAdapter.Update. Each row in
    /// Modified state runs the update command once with its own column values, and unchanged rows
    /// are skipped. Only UpdateCommand is set, so the table must hold no Added or Deleted rows;
    /// otherwise Update throws and the method returns false.
    /// </summary>
    public Boolean GetUpdateMoneyCollections(System.Data.DataTable MoneyCollections, PartialCollectionType KeepingImportData, PartialCollectionType PartialType, Int64 File1, Int64 File2, Int32 UserId, System.Data.SqlClient.SqlTransaction Trx)
    {
      try
      {
        using (SqlCommand _update_cmd = new SqlCommand(Queries.GetSqlUpdateMoneyCollections(KeepingImportData,PartialType,File1,File2), Trx.Connection, Trx))
        {
          SqlDataAdapter _data_adapter = new SqlDataAdapter();
          _data_adapter.UpdateCommand = _update_cmd;
          // Parameters given a Value are shared by every row, so the user id and the single
          // WGDB.Now taken here mark all rows of the batch alike.
          _data_adapter.UpdateCommand.Parameters.Add("@pUserId", SqlDbType.Int).Value = UserId;
          _data_adapter.UpdateCommand.Parameters.Add("@pCollectionDateTime", SqlDbType.DateTime).Value = WGDB.Now;
          // SourceColumn binds the parameter to that column of the row being written, so
          // NEW_STATUS and the collected counts and amounts come from each row.
          _data_adapter.UpdateCommand.Parameters.Add("@pNewStatus", SqlDbType.Int).SourceColumn = "NEW_STATUS";
          _data_adapter.UpdateCommand.Parameters.Add("@pBillAmount", SqlDbType.Decimal).SourceColumn = "MC_COLLECTED_BILL_AMOUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pBillCount", SqlDbType.Int).SourceColumn = "MC_COLLECTED_BILL_COUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pTicketAmount", SqlDbType.Decimal).SourceColumn = "MC_COLLECTED_TICKET_AMOUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pTicketCount", SqlDbType.Int).SourceColumn = "MC_COLLECTED_TICKET_COUNT";

          _data_adapter.UpdateCommand.Parameters.Add("@pReTicketAmount", SqlDbType.Decimal).SourceColumn = "MC_COLLECTED_RE_TICKET_AMOUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pReTicketCount", SqlDbType.Int).SourceColumn = "MC_COLLECTED_RE_TICKET_COUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pPromoReTicketAmount", SqlDbType.Decimal).SourceColumn = "MC_COLLECTED_PROMO_RE_TICKET_AMOUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pPromoReTicketCount", SqlDbType.Int).SourceColumn = "MC_COLLECTED_PROMO_RE_TICKET_COUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pPromoNRTicketAmount", SqlDbType.Decimal).SourceColumn = "MC_COLLECTED_PROMO_NR_TICKET_AMOUNT";
          _data_adapter.UpdateCommand.Parameters.Add("@pPromoNRTicketCount", SqlDbType.Int).SourceColumn = "MC_COLLECTED_PROMO_NR_TICKET_COUNT";

          // The collection id, old status, partial type and working day also come from the row,
          // using its current values.
          _data_adapter.UpdateCommand.Parameters.Add("@pCollectionId", SqlDbType.BigInt).SourceColumn = "MC_COLLECTION_ID";
          _data_adapter.UpdateCommand.Parameters.Add("@pOldStatus", SqlDbType.Int).SourceColumn = "MC_STATUS";
          _data_adapter.UpdateCommand.Parameters.Add("@pPartialCollectionType", SqlDbType.Int).SourceColumn = "MC_PARTIAL_TYPE";
          _data_adapter.UpdateCommand.Parameters.Add("@pWorkingDay", SqlDbType.Int).SourceColumn = "MC_WORKING_DAY";
          // The enum codes go in as parameters, each with one value shared by all rows.
          _data_adapter.UpdateCommand.Parameters.Add("@pPartialCollectionTypeBoth", SqlDbType.Int).Value = PartialCollectionType.BOTH;
          _data_adapter.UpdateCommand.Parameters.Add("@pPartialCollectionTypeOnlyTickets", SqlDbType.Int).Value = PartialCollectionType.ONLY_TICKETS;
          _data_adapter.UpdateCommand.Parameters.Add("@pPartialCollectionTypeOnlyCash", SqlDbType.Int).Value = PartialCollectionType.ONLY_CASH;
          _data_adapter.UpdateCommand.Parameters.Add("@pPartialCollectionTypeUnknown", SqlDbType.Int).Value = PartialCollectionType.UNKNOWN;

          _data_adapter.UpdateCommand.Parameters.Add("@pStatusClosedImbalance", SqlDbType.BigInt).Value = (Int32)WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_IMBALANCE;
          _data_adapter.UpdateCommand.Parameters.Add("@pStatusClosedBalanced", SqlDbType.BigInt).Value = (Int32)WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;

          _data_adapter.Update(MoneyCollections);

          return true;
        } // using _update_cmd
      }
      catch (DBConcurrencyException _dbce)
      {
        // Update throws DBConcurrencyException when a row's command reports zero rows affected.
        // The exception is logged and the call returns false; rows written before it stay in the
        // transaction unless the caller rolls it back.
        Log.Exception(_dbce);
        return false;
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
        return false;
      }
    } // GetUpdateMoneyCollections

    /// <summary>
    /// Loads the detail rows of one collection; KeepingImportData changes the query text built for
    /// it.
    /// </summary>
    public Boolean GetCollectedMoneyCollectionDetails(Int64 CollectionId
                                                    , System.Data.SqlClient.SqlTransaction trx
                                                    , out System.Data.DataTable MoneyCollectionDetail
                                                    , PartialCollectionType KeepingImportData)
    {

      MoneyCollectionDetail = new System.Data.DataTable();

      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlCollectedMoneyCollectionDetails(CollectionId, KeepingImportData), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pCollectionId", SqlDbType.BigInt).Value = CollectionId;

          using (SqlDataAdapter _da = new SqlDataAdapter(_sql_cmd))
          {
            _da.Fill(MoneyCollectionDetail);
          }
        }

        return true;
      }
      catch (Exception ex)
      {
        Log.Message(String.Format("Error: {0} - {1} : CollectionId: {2}", GetType().Name, MethodBase.GetCurrentMethod().Name, CollectionId));
        Log.Exception(ex);
      }

      return false;
    } // GetCollectedMoneyCollectionDetails

    /// <summary>
    /// Loads expected detail rows for one collection or a list of them, using the query text for
    /// the given collection mode.
    /// </summary>
    public Boolean GetExpectedMoneyCollectionDetails(Int64 MoneyCollectionId, List<Int64> MoneyCollections, SoftCountDefinitions.COLLECTION_MODE CollectionMode, SqlTransaction trx, out DataTable MoneyCollectionDetail)
    {
      MoneyCollectionDetail = new DataTable();

      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSqlExpectedMoneyCollectionDetails(MoneyCollectionId, MoneyCollections, CollectionMode), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT;
          _sql_cmd.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).Value = MoneyCollectionId;

          // Gaming tables match only pending collections. Other modes match collections already
          // closed, balanced or imbalanced.
          if (CollectionMode == SoftCountDefinitions.COLLECTION_MODE.GAMING_TABLE)
          {
            _sql_cmd.Parameters.Add("@pStatus1", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT;
            _sql_cmd.Parameters.Add("@pStatus2", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT;
          }
          else
          {
            _sql_cmd.Parameters.Add("@pStatus1", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;
            _sql_cmd.Parameters.Add("@pStatus2", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_IMBALANCE;
          }

          // Both partial types, ONLY_CASH and ONLY_TICKETS, go in as parameters whatever the mode.
          _sql_cmd.Parameters.Add("@pPartialType1", SqlDbType.Int).Value = PartialCollectionType.ONLY_CASH;
          _sql_cmd.Parameters.Add("@pPartialType2", SqlDbType.Int).Value = PartialCollectionType.ONLY_TICKETS;
          using (SqlDataAdapter _da = new SqlDataAdapter(_sql_cmd))
          {
            _da.Fill(MoneyCollectionDetail);
          }

          return true;
        }
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
      }

      return false;
    } // GetExpectedMoneyCollectionDetails

    /// <summary>
    /// Loads the soft count collections for a working day. The id list is joined into
    /// comma-separated text for the query builder: for example, [5, 12, 40] becomes "5,12,40", and
    /// an empty list becomes an empty string.
    /// </summary>
    public Boolean GetSoftCountMoneyCollection(SqlTransaction trx, SoftCountDefinitions.COLLECTION_MODE CollectionMode, DateTime WorkingDay, List<Int64> MoneyCollectionIds, Boolean CollectionGT, out DataTable MoneyCollection)
    {
      MoneyCollection = new DataTable();

      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSoftCountMoneyCollection(CollectionMode, String.Join(",", MoneyCollectionIds.ConvertAll<string>(l => l.ToString()).ToArray()), WorkingDay, CollectionGT), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pStatus1", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.PENDING_TO_COLLECT;
          _sql_cmd.Parameters.Add("@pStatus2", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_IMBALANCE;
          _sql_cmd.Parameters.Add("@pStatus3", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;
          _sql_cmd.Parameters.Add("@pWorkingDay", SqlDbType.DateTime).Value = WorkingDay;
          // The margin is read from general parameters under SoftCount and GDW.Margin on each
          // call.
          _sql_cmd.Parameters.Add("@pMargin", SqlDbType.Int).Value = WELVOLIA.Common.GeneralParam.GetInt32("SoftCount", "GDW.Margin", 0);
          using (SqlDataAdapter _da = new SqlDataAdapter(_sql_cmd))
          {
            _da.Fill(MoneyCollection);
            return true;
          }
        }
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
      }

      return false;
    } // GetSoftCountMoneyCollection

    /// <summary>
    /// Copies the first matching row's collection id, movement time, movement id and movement
    /// status into the caller's Row. When nothing matches, Row keeps its values and the method
    /// still returns true. The working day goes in as separate year, month and day values.
    /// </summary>
    public Boolean GetMoneyCollectionRemainingDataForGamingTable(SqlTransaction trx, Int32 GamingTableId, DateTime WorkingDay, DataRow Row)
    {
      try
      {
        using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetMoneyCollectionRemainingDataForGamingTable(), trx.Connection, trx))
        {
          _sql_cmd.Parameters.Add("@pCageMovementType", SqlDbType.Int).Value = (Int32)CageOperationType.FromGamingTableFillerInChipsSale;
          _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = GamingTableId;
          _sql_cmd.Parameters.Add("@pYear", SqlDbType.Int).Value = WorkingDay.Year;
          _sql_cmd.Parameters.Add("@pMonth", SqlDbType.Int).Value = WorkingDay.Month;
          _sql_cmd.Parameters.Add("@pDay", SqlDbType.Int).Value = WorkingDay.Day;
          _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = (Int32)CageStatus.Sent;
          _sql_cmd.Parameters.Add("@pStatusMoneyCollection", SqlDbType.Int).Value = (Int32)MoneyCollectionsStatus.ClosedBalanced;

          using (SqlDataReader _reader = _sql_cmd.ExecuteReader())
          {
            if (_reader.Read())
            {
              // Row must already have these four columns and the reader values must be non-null;
              // otherwise the indexer or the Get call throws and the method returns false.
              Row["COLLECTION_ID"] = _reader.GetInt64(_reader.GetOrdinal("MC_COLLECTION_ID"));
              Row["INSERTION"] = _reader.GetDateTime(_reader.GetOrdinal("CGM_MOVEMENT_DATETIME"));
              Row["CAGE_MOVEMENT_ID"] = _reader.GetInt64(_reader.GetOrdinal("CGM_MOVEMENT_ID"));
              Row["CAGE_MOVEMENT_STATUS"] = _reader.GetInt32(_reader.GetOrdinal("CGM_STATUS"));
            }
          }

          return true;
        }
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
      }

      return false;
    } // GetMoneyCollectionRemainingDataForGamingTable

    /// <summary>
    /// Rewrites bill and ticket details for the collections in CollectionDetails in two steps. The
    /// first runs the DeleteAllBillsAndTickets query once per distinct COLLECTION_ID. The second
    /// runs MergeAllBillsAndTicketsDetails for each bill row and each ticket row whose status is
    /// pending validate or pending download. Only DBConcurrencyException is caught, so any other
    /// exception reaches the caller.
    /// </summary>
    public Boolean InsertMoneyCollectionDetails(DataTable CollectionDetails, SqlTransaction Trx)
    {
      System.Diagnostics.Stopwatch _sw;
      // _total_sw times the whole method and _sw is restarted for each step; both only feed the
      // log lines.
      System.Diagnostics.Stopwatch _total_sw = System.Diagnostics.Stopwatch.StartNew();

      _sw = System.Diagnostics.Stopwatch.StartNew();
      Log.Message("   ----------------------------------------------------------------");
      Log.Message("   07.InsertMoneyCollectionDetails - Start");
      try
      {
        DataView _dt = new DataView(CollectionDetails);
        // ToTable with distinct set keeps one row per id; for example, detail rows for collections
        // 7, 7 and 9 give two rows, 7 and 9. Those rows are in Added state, which is why the query
        // is set as InsertCommand: Update runs InsertCommand for Added rows.
        DataTable _distinct_CollectionId = _dt.ToTable(true, new String[] { "COLLECTION_ID" });

        SqlDataAdapter _da = new SqlDataAdapter();
        _da.InsertCommand = new SqlCommand(Queries.DeleteAllBillsAndTickets(), Trx.Connection, Trx);
        _da.InsertCommand.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).SourceColumn = "COLLECTION_ID";

        _da.Update(_distinct_CollectionId);

        _sw.Stop();
        Log.Message(String.Format("   07.InsertMoneyCollectionDetails - 01.DeleteAllBillsAndTickets - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));

        _sw = System.Diagnostics.Stopwatch.StartNew();

        _da = new SqlDataAdapter();
        _da.InsertCommand = new SqlCommand(Queries.MergeAllBillsAndTicketsDetails(), Trx.Connection, Trx);
        _da.InsertCommand.Parameters.Add("@pMoneyCollectionId", SqlDbType.BigInt).SourceColumn = "COLLECTION_ID";
        _da.InsertCommand.Parameters.Add("@pFaceValue", SqlDbType.Decimal).SourceColumn = "DENOMINATION_NUMERIC";
        _da.InsertCommand.Parameters.Add("@pExpected", SqlDbType.Int).SourceColumn = "EXPECTED_BILLS_DENOMINATION_QUANTITY";
        _da.InsertCommand.Parameters.Add("@pCollected", SqlDbType.Int).SourceColumn = "COLLECTED_BILLS_DENOMINATION_QUANTITY";
        _da.InsertCommand.Parameters.Add("@pType", SqlDbType.Int).Value =  (int)MoneyCollectionDetailsType.TICKET;

        // Update runs the merge only for selected rows in Added state in the caller's table;
        // Unchanged rows in this selection are skipped.
        DataRow[] _filtered = CollectionDetails.Select("( (TYPE = " + (int)MoneyCollectionDetailsType.BILL
                                    + ") OR (TYPE = " + (int)MoneyCollectionDetailsType.TICKET
                                    + " AND TICKET_STATUS" + " IN (" + (int)MoneyCollectionDetailsType.TicketCollectedStatus.Pending_validate
                                    + "," + (int)MoneyCollectionDetailsType.TicketCollectedStatus.Pending_download + ")))");

        _da.Update(_filtered);

        _sw.Stop();
        Log.Message(String.Format("   07.InsertMoneyCollectionDetails - 02.MergeAllBillsAndTicketsDetails - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));

        _total_sw.Stop();
        Log.Message(String.Format("   07.InsertMoneyCollectionDetails - End - TotalEllapsed:{0} ms.", _total_sw.ElapsedMilliseconds));
        Log.Message("   ----------------------------------------------------------------");
        return true;
      }
      catch (DBConcurrencyException ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
        return false;
      }
    } // InsertMoneyCollectionDetails

    /// <summary>
    /// Replaces the bill details of the cage movements with the collected bill counts. It runs the
    /// DeleteAllBillsCageMovement query once per distinct movement id, then
    /// MergeAllBillsDetailsCageMovement once per detail row with a positive collected quantity.
    /// Only DBConcurrencyException is caught.
    /// </summary>
    public Boolean InsertCageMovementDetails(DataTable CollectionDetails, DataTable CageMovements, String IsoCode, SqlTransaction Trx)
    {
      System.Diagnostics.Stopwatch _sw;
      System.Diagnostics.Stopwatch _total_sw = System.Diagnostics.Stopwatch.StartNew();

      _sw = System.Diagnostics.Stopwatch.StartNew();
      Log.Message("   ----------------------------------------------------------------");
      Log.Message("   07.InsertCageMovementDetails - Start");
      try
      {
        SqlDataAdapter _da;

        _da = new SqlDataAdapter();
        _da.InsertCommand = new SqlCommand(Queries.DeleteAllBillsCageMovement(), Trx.Connection, Trx);
        _da.InsertCommand.Parameters.Add("@pCageMovementId", SqlDbType.BigInt).SourceColumn = "CGM_MOVEMENT_ID";
        // A distinct table of movement ids, whose rows are Added, so each movement gets one delete.
        _da.Update(new DataView(CageMovements).ToTable(true, new String[] { "CGM_MOVEMENT_ID" }));
        
        _sw.Stop();
        Log.Message(String.Format("   07.InsertCageMovementDetails - 01.DeleteAllBillsCageMovement - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));

        _sw = System.Diagnostics.Stopwatch.StartNew();

        DataView _dw = CollectionDetails.DefaultView;
        // The filter is set on the caller's DefaultView and stays set after return. ToTable copies
        // the filtered rows into a new table as Added rows, so Update below runs the insert
        // command for each one; for example, quantities 3, 0 and 5 leave two rows.
        _dw.RowFilter = "COLLECTED_BILLS_DENOMINATION_QUANTITY > 0";
        DataTable _final_data = _dw.ToTable();
        _final_data.Columns.Add("CGM_MOVEMENT_ID", Type.GetType("System.Int64"));
        
        foreach (DataRow _row in _final_data.Rows)
        {
          // Each detail row takes the movement id of the first CageMovements row with the same
          // collection id; for example, COLLECTION_ID 9 gets the CGM_MOVEMENT_ID of the row with
          // MC_COLLECTION_ID 9. A collection with no movement row makes [0] throw, and that
          // exception is not caught here.
          _row["CGM_MOVEMENT_ID"] = Convert.ToInt64(CageMovements.Select("MC_COLLECTION_ID = " + _row["COLLECTION_ID"].ToString())[0]["CGM_MOVEMENT_ID"]);
        }

        _da = new SqlDataAdapter();
        _da.InsertCommand = new SqlCommand(Queries.MergeAllBillsDetailsCageMovement(), Trx.Connection, Trx);
        _da.InsertCommand.Parameters.Add("@pMovementId", SqlDbType.BigInt).SourceColumn = "CGM_MOVEMENT_ID";
        _da.InsertCommand.Parameters.Add("@pQuantity", SqlDbType.BigInt).SourceColumn = "COLLECTED_BILLS_DENOMINATION_QUANTITY";
        _da.InsertCommand.Parameters.Add("@pDenomination", SqlDbType.Money).SourceColumn = "DENOMINATION";
        // The ISO code and currency type are the same for every row written.
        _da.InsertCommand.Parameters.Add("@pIsoCode", SqlDbType.NVarChar).Value = IsoCode;
        _da.InsertCommand.Parameters.Add("@pCageCurrencyType", SqlDbType.Int).Value = Bralavia.Enums.CageCurrencyType.Bill;

        _da.Update(_final_data);

        _sw.Stop();
        Log.Message(String.Format("   07.InsertCageMovementDetails - 02.MergeAllBillsDetailsCageMovement - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));

        _total_sw.Stop();
        Log.Message(String.Format("   07.InsertCageMovementDetails - End - TotalEllapsed:{0} ms.", _total_sw.ElapsedMilliseconds));
        Log.Message("   ----------------------------------------------------------------");
        return true;
      }
      catch (DBConcurrencyException ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
        return false;
      }
    } // InsertCageMovementDetails

    /// <summary>
    /// Queries each checked row's gaming table with the Sent cage status and the working day, and
    /// gathers the CGM_CASHIER_SESSION_ID values returned. It then runs the update query once per
    /// session with the closed balanced collection status and the collection pending cage status.
    /// </summary>
    public Boolean ProcessPendingToCollectMoneyCollectionAndCageMovements(DataTable MergedCollection, DateTime WorkingDay, SqlTransaction Trx)
    {
      System.Diagnostics.Stopwatch _sw;
      System.Diagnostics.Stopwatch _total_sw = System.Diagnostics.Stopwatch.StartNew();

      _sw = System.Diagnostics.Stopwatch.StartNew();
      Log.Message("   ----------------------------------------------------------------");
      Log.Message("   07.ProcessPendingToCollectMoneyCollectionAndCageMovements - Start");
      try
      {
        List<Int64> _cashier_sessions = new List<Int64>();
        // The TERMINAL_ID of each row with CHECKED = 1 is used as the gaming table id; unchecked
        // rows issue no query.
        foreach (DataRow _rowCollected in MergedCollection.Select("CHECKED = 1"))
        {
          using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetPendingToCollectMoneyCollectionsAndCageMovements(), Trx.Connection, Trx))
          {
            _sql_cmd.Parameters.Add("@pCageMovementType", SqlDbType.Int).Value = (Int32)CageOperationType.FromGamingTableFillerInChipsSale;
            _sql_cmd.Parameters.Add("@pGamingTableId", SqlDbType.Int).Value = _rowCollected["TERMINAL_ID"];
            _sql_cmd.Parameters.Add("@pYear", SqlDbType.Int).Value = WorkingDay.Year;
            _sql_cmd.Parameters.Add("@pMonth", SqlDbType.Int).Value = WorkingDay.Month;
            _sql_cmd.Parameters.Add("@pDay", SqlDbType.Int).Value = WorkingDay.Day;
            _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = (Int32)CageStatus.Sent;

            using (SqlDataReader _reader = _sql_cmd.ExecuteReader())
            {
              // All reads finish before any update runs, so no reader is open on the connection
              // while the update commands execute; a connection without MARS cannot run another
              // command while a reader is open.
              while (_reader.Read())
              {
                _cashier_sessions.Add(_reader.GetInt64(_reader.GetOrdinal("CGM_CASHIER_SESSION_ID")));
              }
            }
          }
        }
        _sw.Stop();
        Log.Message(String.Format("   07.ProcessPendingToCollectMoneyCollectionAndCageMovements - 01.GetPendingToCollectMoneyCollectionsAndCageMovements - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));
        _sw = System.Diagnostics.Stopwatch.StartNew();

        // The list is not deduplicated, so a session returned for two tables is updated twice. An
        // empty list runs no update and the method still returns true.
        foreach (Int64 _cashier_session in _cashier_sessions)
        {
          using (SqlCommand _sql_cmd = new SqlCommand(Queries.UpdatePendingToCollectMoneyCollectionsAndCageMovements(), Trx.Connection, Trx))
          {
            _sql_cmd.Parameters.Add("@pCollectionStatus", SqlDbType.Int).Value = WELVOLIA.Common.TITO_MONEY_COLLECTION_STATUS.CLOSED_BALANCED;
            _sql_cmd.Parameters.Add("@pCashierSessionId", SqlDbType.BigInt).Value = _cashier_session;
            _sql_cmd.Parameters.Add("@pCageStatus", SqlDbType.Int).Value = (Int32)CageStatus.CollectionPending;
            // WGDB.Now is read for each session, so sessions in one call can get slightly
            // different collection times.
            _sql_cmd.Parameters.Add("@pCollectionDateTime", SqlDbType.DateTime).Value = WGDB.Now;
            _sql_cmd.Parameters.Add("@pCageMovementType", SqlDbType.Int).Value = (Int32)CageOperationType.FromGamingTableFillerInChipsSale;
            _sql_cmd.ExecuteNonQuery();
          }
        }

        _sw.Stop();
        Log.Message(String.Format("   07.ProcessPendingToCollectMoneyCollectionAndCageMovements - 02.UpdatePendingToCollectMoneyCollectionsAndCageMovements - TotalEllapsed:{0} ms.", _sw.ElapsedMilliseconds));

        _total_sw.Stop();
        Log.Message(String.Format("   07.ProcessPendingToCollectMoneyCollectionAndCageMovements - End - TotalEllapsed:{0} ms.", _total_sw.ElapsedMilliseconds));
        Log.Message("   ----------------------------------------------------------------");
        return true;
      } catch (DBConcurrencyException ex)
      {
        Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
        Log.Exception(ex);
        return false;
      }
    } // ProcessPendingToCollectMoneyCollectionAndCageMovements

    #endregion
  }
}
