/*
 * Converts data-reader results from money collection queries into collection objects. One row
 * becomes a TYPE_NEW_COLLECTION together with a cashier session id and a terminal ISO code;
 * another becomes a single detail record. The list method advances the reader itself and calls the
 * single-detail method on each current row, so the single-row methods expect the reader to be
 * positioned on a row already. The three DataTable methods load an entire result set. Every method
 * sets its out values first, catches any exception and returns false instead of throwing; all but
 * the soft count table method also log the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.Domain.Entities.Old;
using System.Reflection;
using Bralavia.Logger;
using Bralavia.Constants.Legacy.Cages;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
  /// <summary>
  /// This class receives the data from the database and turns it into domain entities.
  /// </summary>
  public class MoneyCollectionMapper : BaseMapper, IMoneyCollectionMapper, IBaseMapper
  {

    #region Public methods

    /// <summary>
    /// Mapea los datos del money collection para generar un NEW_COLLECTION, SQL: SQL_READ_COLLECTION_DETAILS_NEW_MODE.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetMoneyCollection(IDataReader reader, CageOperationType cageOperationType, out long cashierSessionId, out string terminalIsoCode, out TYPE_NEW_COLLECTION moneyCollection, bool IsFloorDualCurrencyEnabled, bool IsGamingHallModeEnabled)
    {
      // These defaults make every out value assigned on every path, including the catch. Once the
      // object below is built, though, a later failure returns false with moneyCollection already
      // set, so callers must test the return value rather than check for null.
      cashierSessionId = 0;
      terminalIsoCode = string.Empty;
      moneyCollection = null;

      try
      {
        // An object initializer assigns moneyCollection only after every listed read succeeds, so
        // a read that throws here leaves it null. Each read passes null as the second argument and
        // a column constant as the third.
        moneyCollection = new TYPE_NEW_COLLECTION
        {
          user_id = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_USER_ID),
          user_insertion_id = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_USER_INSERTION_ID),
          stacker_id = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_STACKER_ID),
          floor_id = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID),
          money_collection_id = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_COLLECTION_ID),
          terminal_id = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_TERMINAL_ID),
          insertion_date = GetValue<DateTime>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_INSERTED_DATE_TIME),
          extraction_date = GetValue<DateTime>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_EXTRACTION_DATE_TIME),
          collection_date = GetValue<DateTime>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_COLLECTED_DATE_TIME),
          notes = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_NOTES),
          terminal_name = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_TERMINAL_NAME),
          user_name = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_USER_NAME),
          user_full_name = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_USER_FULL_NAME),
          real_ticket_count = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_REAL_TICKET_COUNT),
          real_ticket_sum = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_REAL_TICKET_SUM),
          real_bills_count = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_REAL_BILLS_COUNT),
          real_bills_sum = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_REAL_BILLS_SUM),
          theoretical_bills_sum = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_THEORETICAL_BILLS_SUM),
          theoretical_ticket_sum = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_THEORETICAL_TICKET_SUM),
          already_collected = ((GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_STATUS) & 3) != 0),
          note_counter_events = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_EVENTS),
          initial_meter = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_INITIAL_METER),
          final_meter = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_FINAL_METER),
          status_reading_meter = GetValue<short>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_STATUS_READING_METER)
        };
        // Coin collection is decided in up to three steps, and each later check runs only while
        // the result is still false. First the coins collection flag is read, then the expected
        // coins collection is tested for being greater than zero, and in gaming hall mode the
        // status is tested for being greater than zero.
        moneyCollection.is_coin_collection_enabled = GetValue<bool>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_COINS_COLLECTION);
        // An expected amount of 0 or below leaves the flag false at this step.
        if (!moneyCollection.is_coin_collection_enabled)
        {
          moneyCollection.is_coin_collection_enabled = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_EXPECTED_COINS_COLLECTION) > 0;
        }
        // The status column is the one already masked for already_collected above. A status of 4,
        // for example, gives already_collected false, because 4 & 3 is 0, yet sets the coin flag
        // true here, because 4 is greater than 0.
        if (IsGamingHallModeEnabled && !moneyCollection.is_coin_collection_enabled)
        {
          moneyCollection.is_coin_collection_enabled = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_STATUS) > 0;
        }

        // The cashier session id is read in every mode, whatever the operation type or the flags.
        cashierSessionId = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_CASHIER_SESSION);

        // The ISO code is read only for FromTerminal operations while floor dual currency is
        // enabled. In any other case terminalIsoCode stays the empty string set at the start.
        if (IsFloorDualCurrencyEnabled && cageOperationType == CageOperationType.FromTerminal)
        {
          terminalIsoCode = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE);
        }

        return true;
      }
      catch (Exception ex)
      {
        // The log line names this class and method, then the exception follows. The method returns
        // false rather than rethrowing.
        Log.Message("Error: " + this.GetType().Name + " - " + MethodBase.GetCurrentMethod().Name);
        Log.Exception(ex);
        return false;
      }
    }

    /// <summary>
    /// Mapea los datos del money collection.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetMoneyCollectionDetail(IDataReader reader, out TYPE_MONEY_COLLECTION_DETAILS collectionDetails)
    {
      // Stays null if any read inside the initializer throws, because the object is assigned only
      // after the whole initializer completes.
      collectionDetails = null;
      try
      {
        // The ticket validation number column is read twice: the formatted field is just its long
        // value turned into text, so 12345 becomes "12345". currency_type is an int cast to
        // CageCurrencyType, and C# allows a cast from an int the enum does not define.
        collectionDetails = new TYPE_MONEY_COLLECTION_DETAILS
        {
          money_collection_id = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_MONEY_COLLECTION_ID),
          type = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TYPE),
          ticket_validation_number = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_NUMBER),
          ticket_validation_number_formatted = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_NUMBER).ToString(),
          ticket_validation_type = GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_TYPE),
          ticket_amount = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_AMOUNT),
          bill_denomination = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_BILL_DENOM),
          bill_real_count = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_BILLS_REAL_COUNT),
          bill_theoretical_count = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_BILLS_THEO_COUNT),
          bill_real_vs_theo_count_diff = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_BILLS_REAL_VS_THEO_COUNT),
          ticket_id = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_ID),
          ticketd_collected_money_collection = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_COLLECTED_TICKET_COLLECTION),
          ticket_terminal_expected = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_TERMINAL),
          ticket_cage_movement_id = GetValue<long>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_CM_ID),
          currency_type = (Bralavia.Enums.CageCurrencyType)GetValue<int>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_CURRENCY_TYPE),
          ticket_amount_issue = GetValue<decimal>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_AMOUNT_ISSUE),
          ticket_currency_issue = GetValue<string>(reader, null, sql_constants.SQL_COLUMN_COLLECTION_DETAILS_TICKET_CURRENCY_ISSUE)
        };
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + this.GetType().Name + " - " + MethodBase.GetCurrentMethod().Name);
        Log.Exception(ex);
        return false;
      }
    }

    /// <summary>
    /// Mapea los datos del money collection como una lista de details.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetMoneyCollectionDetails(IDataReader reader, out List<TYPE_MONEY_COLLECTION_DETAILS> moneyCollectionDetails)
    {
      // The list is created only when the first row arrives. A result set with no rows therefore
      // returns true with a null list, not an empty one.
      moneyCollectionDetails = null;
      TYPE_MONEY_COLLECTION_DETAILS collectionDetail;
      try
      {
        while (reader.Read())
        {
          if (moneyCollectionDetails == null)
          {
            moneyCollectionDetails = new List<TYPE_MONEY_COLLECTION_DETAILS>();
          }
          // If any row fails, the rows mapped so far are discarded and the method returns false.
          // The reader is left on the row that failed.
          if (!MapperGetMoneyCollectionDetail(reader, out collectionDetail))
          {
            moneyCollectionDetails = null;
            return false;
          }
          moneyCollectionDetails.Add(collectionDetail);
        }

        // A true result here may come with a null list, as noted above for zero rows.
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + this.GetType().Name + " - " + MethodBase.GetCurrentMethod().Name);
        Log.Exception(ex);
        return false;
      }
    }

    /// <summary>
    /// Mapea los datos de un money collection del soft count.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetSoftCountMoneyCollection(IDataReader reader, out DataTable MoneyCollection)
    {
      // Created before the try, so the out table is never null. After a failed load it may hold a
      // partial result.
      MoneyCollection = new DataTable();
      try
      {
        MoneyCollection.Load(reader);
        // Clears ReadOnly on every column the load produced, so callers can edit any cell of the
        // table, including columns that DataTable.Load marked read-only from the reader schema.
        foreach (DataColumn clm in MoneyCollection.Columns)
        {
          clm.ReadOnly = false;
        }
        return true;
      }
      catch (Exception)
      {
        // Unlike the other methods here, a failure returns false without logging.
        return false;
      }
    }

    /// <summary>
    /// Mapea los detalles de las recaudaciones a partir de la SP WSP_EditMoneyCollection en mode SQL_READ_COLLECTION_DETAILS_EDITION_MODE.
    /// </summary>
    public bool MapperGetCollectedMoneyCollectionDetails(IDataReader reader, out DataTable MoneyCollectionDetail)
    {
      MoneyCollectionDetail = new DataTable();
      try
      {
        // Columns keep whatever ReadOnly flags the load set; they are not cleared as they are in
        // the soft count method.
        MoneyCollectionDetail.Load(reader);
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + this.GetType().Name + " - " + MethodBase.GetCurrentMethod().Name);
        Log.Exception(ex);
        return false;
      }
    }

    /// <summary>
    /// Mapea los detalles de las recaudaciones a partir de la SP WSP_EditMoneyCollection en mode SQL_READ_THEORICAL_COLLECTION_NEW_MODE.
    /// </summary>
    public bool MapperGetExpectedMoneyCollectionDetails(IDataReader reader, out DataTable MoneyCollectionDetail)
    {
      MoneyCollectionDetail = new DataTable();
      try
      {
        // Same loading as the collected-details method above; only the query mode that produced
        // the reader differs.
        MoneyCollectionDetail.Load(reader);
        return true;
      }
      catch (Exception ex)
      {
        Log.Message("Error: " + this.GetType().Name + " - " + MethodBase.GetCurrentMethod().Name);
        Log.Exception(ex);
        return false;
      }
    }
    #endregion
  }
}
