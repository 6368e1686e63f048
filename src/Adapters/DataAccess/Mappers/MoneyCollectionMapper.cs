using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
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
      // The out values are reset first so a false return never leaves stale data. terminalIsoCode
      // stays empty unless its condition further down holds.
      cashierSessionId = 0;
      terminalIsoCode = string.Empty;
      moneyCollection = null;

      try
      {
        moneyCollection = new TYPE_NEW_COLLECTION
        {
          user_id = GetValue<int>(reader, null, 11),
          user_insertion_id = GetValue<int>(reader, null, 14),
          stacker_id = GetValue<long>(reader, null, 13),
          floor_id = GetValue<string>(reader, null, 23),
          money_collection_id = GetValue<long>(reader, null, 8),
          terminal_id = GetValue<int>(reader, null, 10),
          insertion_date = GetValue<DateTime>(reader, null, 9),
          extraction_date = GetValue<DateTime>(reader, null, 16),
          collection_date = GetValue<DateTime>(reader, null, 15),
          notes = GetValue<string>(reader, null, 12),
          terminal_name = GetValue<string>(reader, null, 1),
          user_name = GetValue<string>(reader, null, 0),
          user_full_name = GetValue<string>(reader, null, 24),
          real_ticket_count = GetValue<int>(reader, null, 7),
          real_ticket_sum = GetValue<decimal>(reader, null, 6),
          real_bills_count = GetValue<int>(reader, null, 5),
          real_bills_sum = GetValue<decimal>(reader, null, 4),
          theoretical_bills_sum = GetValue<decimal>(reader, null, 3),
          theoretical_ticket_sum = GetValue<decimal>(reader, null, 2),
          already_collected = ((GetValue<int>(reader, null, 17) & 3) != 0),
          note_counter_events = GetValue<string>(reader, null, 21),
          initial_meter = GetValue<string>(reader, null, 25),
          final_meter = GetValue<string>(reader, null, 26),
          status_reading_meter = GetValue<short>(reader, null, 27)
        };
        // Coin collection is decided in up to three steps, and each later check runs only while
        // the result is still false. First the flag at ordinal 20 is read, then ordinal 19 is
        // tested for being greater than zero, and in gaming hall mode ordinal 17 is tested for
        // being greater than zero.
        moneyCollection.is_coin_collection_enabled = GetValue<bool>(reader, null, 20);
        if (!moneyCollection.is_coin_collection_enabled)
        {
          moneyCollection.is_coin_collection_enabled = GetValue<decimal>(reader, null, 19) > 0;
        }
        if (IsGamingHallModeEnabled && !moneyCollection.is_coin_collection_enabled)
        {
          moneyCollection.is_coin_collection_enabled = GetValue<int>(reader, null, 17) > 0;
        }

        cashierSessionId = GetValue<long>(reader, null, 18);

        // The terminal ISO code is read only for terminal collections with floor dual currency
        // enabled. Otherwise it stays empty.
        if (IsFloorDualCurrencyEnabled && cageOperationType == CageOperationType.FromTerminal)
        {
          terminalIsoCode = GetValue<string>(reader, null, 22);
        }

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
    /// Mapea los datos del money collection.
    /// </summary>
    /// <param name="reader">Target reader.</param>
    public bool MapperGetMoneyCollectionDetail(IDataReader reader, out TYPE_MONEY_COLLECTION_DETAILS collectionDetails)
    {
      collectionDetails = null;
      try
      {
        collectionDetails = new TYPE_MONEY_COLLECTION_DETAILS
        {
          money_collection_id = GetValue<long>(reader, null, 1),
          type = GetValue<int>(reader, null, 0),
          ticket_validation_number = GetValue<long>(reader, null, 8),
          ticket_validation_number_formatted = GetValue<long>(reader, null, 8).ToString(),
          ticket_validation_type = GetValue<int>(reader, null, 10),
          ticket_amount = GetValue<decimal>(reader, null, 2),
          bill_denomination = GetValue<decimal>(reader, null, 3),
          bill_real_count = GetValue<decimal>(reader, null, 4),
          bill_theoretical_count = GetValue<decimal>(reader, null, 5),
          bill_real_vs_theo_count_diff = GetValue<decimal>(reader, null, 6),
          ticket_id = GetValue<long>(reader, null, 15),
          ticketd_collected_money_collection = GetValue<long>(reader, null, 9),
          ticket_terminal_expected = GetValue<string>(reader, null, 16),
          ticket_cage_movement_id = GetValue<long>(reader, null, 11),
          currency_type = (Bralavia.Enums.CageCurrencyType)GetValue<int>(reader, null, 12),
          ticket_amount_issue = GetValue<decimal>(reader, null, 13),
          ticket_currency_issue = GetValue<string>(reader, null, 14)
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
      // With zero rows the list stays null and the method still returns true, so callers must
      // treat null as empty. If any row fails to map, the list is reset to null and the method
      // returns false.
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
          if (!MapperGetMoneyCollectionDetail(reader, out collectionDetail))
          {
            moneyCollectionDetails = null;
            return false;
          }
          moneyCollectionDetails.Add(collectionDetail);
        }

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
      // The table is created before the try, so callers get an empty, non-null table even when
      // loading fails.
      MoneyCollection = new DataTable();
      try
      {
        MoneyCollection.Load(reader);
        // Load can mark columns read-only, so they are unlocked here so the caller can edit values
        // in the table.
        foreach (DataColumn clm in MoneyCollection.Columns)
        {
          clm.ReadOnly = false;
        }
        return true;
      }
      catch (Exception)
      {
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
