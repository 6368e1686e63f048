/*
 * Turns a money collection header table and its detail rows into a CageControlDto for one cage
 * control operation. Map first copies its scalar arguments into the DTO. Only when the header
 * table has exactly one row does it read that row into NewMoneyCollection and the DTO, and turn
 * each detail row into a TYPE_MONEY_COLLECTION_DETAILS entry. While walking the details it adds
 * ticket amounts to the real and theoretical ticket totals, depending on the operation type and
 * the TITO TicketsCollection general parameter. Any exception is logged and reported as false, and
 * the DTO stays partly filled.
 */
using System;
using System.Data;
using WELVOLIA.Common;
using WELVOLIA.Cage;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.UseCases.Mappers.Interface;
using Bralavia.Business.Cage.Domain.Dtos;
using Bralavia.Business.Cage.Domain.Entities.Old;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.UseCases.Mappers
{
  public class CageControlMapper : ICageControlMapper
  {

    /// <summary>
    /// The out DTO is created before the try block, so callers always receive an object, even when
    /// false is returned. If the header table has zero rows or several rows, the method returns
    /// true with only the argument values set and no details. A null header table throws inside the
    /// try, so the method returns false.
    /// </summary>
    public Boolean Map(
      DataTable DtMoneyCollection, 
      DataTable DtMoneyCollectionDetail, 
      Int64 moneyCollectionId,
      Int16 status, 
      Int64 cashierSessionId,
      Int16 operationType,
      Boolean newCollectionMode,
      Boolean promoboxOrAcceptor, 
      Int64 cageMovementId,
      out CageControlDto CageControl)
    {
      CageControl = new CageControlDto();
      CageControl.MoneyCollectionId = moneyCollectionId;
      CageControl.Status = status;
      CageControl.NewCollectionMode = newCollectionMode;
      CageControl.OperationType = operationType;
      // The header row's cashier session column replaces this value further down whenever that
      // column is not null.
      CageControl.CashierSessionId = cashierSessionId;
      CageControl.MovementId = cageMovementId;
      CageControl.PromoboxOrAcceptor = promoboxOrAcceptor;

      try
      {
        // Exactly one header row is required; with any other count no column is read and the
        // detail table is never touched.
        if (DtMoneyCollection.Rows.Count == 1)
        {
          #region MoneyCollection

          // Every cast below unboxes, so the stored type must match exactly (Int32, Decimal,
          // Int64, DateTime, String). A mismatch throws InvalidCastException and Map returns
          // false. A null terminal id, amount or count is written as 0.
          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ID_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.terminal_id = (Int32)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ID_EDIT_MODE];
          }
          else
          {
            CageControl.NewMoneyCollection.terminal_id = 0;
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_AMOUNT_IN_BILLS_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.theoretical_bills_sum = (Decimal)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_AMOUNT_IN_BILLS_EDIT_MODE];
          }
          else
          {
            CageControl.NewMoneyCollection.theoretical_bills_sum = 0;
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_AMOUNT_IN_TICKETS_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.theoretical_ticket_sum = (Decimal)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_AMOUNT_IN_TICKETS_EDIT_MODE];
          }
          else
          {
            CageControl.NewMoneyCollection.theoretical_ticket_sum = 0;
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_BILLS_COUNT_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.theoretical_bills_count = (Int32)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_BILLS_COUNT_EDIT_MODE];
          }
          else
          {
            CageControl.NewMoneyCollection.theoretical_bills_count = 0;
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TICKETS_COUNT_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.theoretical_ticket_count = (Int32)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TICKETS_COUNT_EDIT_MODE];
          }
          else
          {
            CageControl.NewMoneyCollection.theoretical_ticket_count = 0;
          }

          // Unlike the amounts and counts above, a null date, name, collection id or stacker id
          // leaves the field as the new DTO created it.
          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_INSERTED_DATE_TIME_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.insertion_date = (DateTime)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_INSERTED_DATE_TIME_EDIT_MODE];
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_EXTRACTION_DATE_TIME_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.extraction_date = (DateTime)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_EXTRACTION_DATE_TIME_EDIT_MODE];
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_NAME_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.terminal_name = (String)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_NAME_EDIT_MODE];
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_COLLECTION_ID_EDIT_MODE] != DBNull.Value)
          {
            // The detail loop compares ticket collection ids against this header id, not against
            // the moneyCollectionId argument.
            CageControl.NewMoneyCollection.money_collection_id = (Int64)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_COLLECTION_ID_EDIT_MODE];
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_STACKER_ID_EDIT_MODE] != DBNull.Value)
          {
            CageControl.NewMoneyCollection.stacker_id = (Int64)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_STACKER_ID_EDIT_MODE];
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_COIN_COLLECTION_EDIT_MODE] != DBNull.Value)
          {
            // Coin collection also counts as enabled when the flag is off but the expected coin
            // amount is above zero, so collected coins are not hidden.
            CageControl.NewMoneyCollection.is_coin_collection_enabled = (Boolean)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_COIN_COLLECTION_EDIT_MODE];

            // Example: a flag of false with an expected coin amount of 12.50 gives true, while an
            // expected amount of 0 or null keeps it false. A null flag column skips the whole
            // check.
            if (!CageControl.NewMoneyCollection.is_coin_collection_enabled)
            {
              if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_EXPECTED_COIN_COLLECTION_EDIT_MODE] != DBNull.Value)
              {
                if ((Decimal)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_EXPECTED_COIN_COLLECTION_EDIT_MODE] > 0)
                {
                  CageControl.NewMoneyCollection.is_coin_collection_enabled = true;
                }
              }
            }
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ID_ByPROMOBOX_EDIT_MODE] != DBNull.Value)
          {
            // The promobox terminal id is written when IsCountR is false. When IsCountR is true it
            // is written only if TerminalCashierId is still 0, so under IsCountR an existing
            // non-zero id is kept.
            if (!CageControl.IsCountR || CageControl.TerminalCashierId == 0)
            {
              CageControl.TerminalCashierId = (Int32)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ID_ByPROMOBOX_EDIT_MODE];
            }
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_CASHIER_SESSION_EDIT_MODE] != DBNull.Value)
          {
            CageControl.CashierSessionId = (Int64)DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_CASHIER_SESSION_EDIT_MODE];
          }

          // Starts with the national currency; the terminal currency replaces it only for the open
          // cashier dialog with floor dual currency on.
          CageControl.TerminalIsoCode = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();

          if (Bralavia.CommonExtended.CashierInfo.IsFloorDualCurrencyEnabled() && CageControl.OperationType == (Int16)CageControlOperationType.OpenCashierDialog)
          {
            // Even when the dual currency condition holds, a null ISO code column keeps the
            // national currency.
            if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE_EDIT_MODE] != DBNull.Value)
            {
              CageControl.TerminalIsoCode = DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE_EDIT_MODE].ToString();
            }
          }

          if (DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID_EDIT_MODE] != DBNull.Value)
          {
            // floor_id is stored as text through ToString, whatever type the column holds.
            CageControl.NewMoneyCollection.floor_id = DtMoneyCollection.Rows[0][MoneyCollectionConstants.SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID_EDIT_MODE].ToString();
          }

          #endregion

          #region MoneyCollectionTerminalDenominations

          // A null detail table throws here and Map returns false. An empty table adds no details
          // and leaves the ticket totals as the header row set them.
          foreach (DataRow _row in DtMoneyCollectionDetail.Rows)
          {
            TYPE_MONEY_COLLECTION_DETAILS _money_collection_detail = new TYPE_MONEY_COLLECTION_DETAILS();

            // Rows with a denomination of -50 that also carry a ticket theoretical value take the
            // else branch and only set coin_total_from_terminals. Every other row is mapped field
            // by field, including a -50 denomination whose value is null. For the comparison the
            // denomination is unboxed as Decimal and truncated to Int32.
            if (!((_row[MoneyCollectionConstants.SQL_COLUMN_DENOMINATION_EDIT_MODE] != DBNull.Value && (Int32)(Decimal)_row[MoneyCollectionConstants.SQL_COLUMN_DENOMINATION_EDIT_MODE] == -50) && _row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_VALUE_EDIT_MODE] != DBNull.Value))
            {
              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_OR_NOTE_EDIT_MODE] != DBNull.Value)
              {
                // A ticket_or_note value of 0 becomes the TITO type when the TicketsCollection
                // parameter is NoCollectAnyTickets; otherwise the column value is kept. A null
                // column leaves type unset, and the parameter is read again for each row.
                if ((Int32)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_OR_NOTE_EDIT_MODE] == 0 && GeneralParam.GetInt32("TITO", "TicketsCollection") == (Int32)TITOCollectonFilterMode.NoCollectAnyTickets)
                {
                  _money_collection_detail.type = (Int32)DataType.TITO;
                }
                else
                {
                  _money_collection_detail.type = (Int32)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_OR_NOTE_EDIT_MODE];
                }
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_NUMBER_EDIT_MODE] != DBNull.Value)
              {
                _money_collection_detail.ticket_validation_number_formatted = _row[MoneyCollectionConstants.SQL_COLUMN_TICKET_NUMBER_EDIT_MODE].ToString();
                // The ticket number is unboxed directly to long, so it must hold an Int64 or the
                // whole map fails.
                _money_collection_detail.ticket_validation_number = (long)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_NUMBER_EDIT_MODE];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_DENOMINATION_EDIT_MODE] != DBNull.Value)
              {
                _money_collection_detail.bill_denomination = (Decimal)_row[MoneyCollectionConstants.SQL_COLUMN_DENOMINATION_EDIT_MODE];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_VALUE_EDIT_MODE] != DBNull.Value)
              {
                _money_collection_detail.ticket_amount = (Decimal)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_VALUE_EDIT_MODE];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_THEORETICAL_QUANTITY_EDIT_MODE] != DBNull.Value)
              {
                // The column must hold a boxed Int32 before the widening to Decimal. A negative
                // count is only logged and is still used.
                _money_collection_detail.bill_theoretical_count = (Decimal)(Int32)_row[MoneyCollectionConstants.SQL_COLUMN_THEORETICAL_QUANTITY_EDIT_MODE];
                
                if (_money_collection_detail.bill_theoretical_count < 0)
                {
                  Log.Message("FillTheoreticalDetailsInEditMode Error in bill_theoretical_count negative value");
                }

                // The real count is taken as zero here, so the difference is minus the theoretical
                // count: 12 expected gives -12.
                _money_collection_detail.bill_real_vs_theo_count_diff = -_money_collection_detail.bill_theoretical_count;
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_MONEY_COLLECTION_ID] != DBNull.Value)
              {
                _money_collection_detail.money_collection_id = (Int64)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_MONEY_COLLECTION_ID];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_VALIDATION_TYPE_EDIT_MODE] != DBNull.Value)
              {
                _money_collection_detail.ticket_validation_type = (Int32)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_VALIDATION_TYPE_EDIT_MODE];
              }

              // A missing ticket id is marked with -1 instead of being left unset.
              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_ID] != DBNull.Value)
              {
                _money_collection_detail.ticket_id = (Int64)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_ID];
              }
              else
              {
                _money_collection_detail.ticket_id = -1;
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_REAL_MONEY_COLLECTION_ID] != DBNull.Value)
              {
                _money_collection_detail.ticketd_collected_money_collection = (Int64)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_REAL_MONEY_COLLECTION_ID];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_CAGE_MOVEMENT_ID] != DBNull.Value)
              {
                _money_collection_detail.ticket_cage_movement_id = (Int64)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_CAGE_MOVEMENT_ID];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_TYPE] != DBNull.Value)
              {
                _money_collection_detail.ticket_type = (Int32)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_TYPE];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_STATUS] != DBNull.Value)
              {
                _money_collection_detail.ticket_status = (TITO_TICKET_STATUS)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_STATUS];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_AMOUNT_ISSUE] != DBNull.Value)
              {
                _money_collection_detail.ticket_amount_issue = (Decimal)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_AMOUNT_ISSUE];
              }

              if (_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_CURRENCY_ISSUE] != DBNull.Value)
              {
                _money_collection_detail.ticket_currency_issue = (String)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_CURRENCY_ISSUE];
              }
            }

            else
            {
              // This row's ticket theoretical value is non-null, as the condition above ensures.
              // It goes into coin_total_from_terminals only, so ticket_amount is not set for this
              // row.
              _money_collection_detail.coin_total_from_terminals = (Decimal)_row[MoneyCollectionConstants.SQL_COLUMN_TICKET_THEORETICAL_VALUE_EDIT_MODE];
            }

            // Ticket totals change only for rows with a positive ticket amount during a money
            // collection, with or without chips change. The increments add to the theoretical
            // values already read from the header row. Example: a header with theoretical count 3
            // and sum 150, plus one 20 ticket whose collection id matches, gives 4 and 170.
            if ((CageControl.OperationType == (Int16)CageControlOperationType.MoneyCollection ||
                  CageControl.OperationType == (Int16)CageControlOperationType.MoneyCollectionWithChipsChange) &&
                (_money_collection_detail.ticket_amount > 0))
            {
              // - If the TITO TicketsCollection does not count the ticket, sum the amounts as real collected
              // - If the TITO TicketsCollection counts the ticket, sum the amount only if it was collected by the MoneyCollection
              if ((_money_collection_detail.ticketd_collected_money_collection == CageControl.NewMoneyCollection.money_collection_id)
                  || GeneralParam.GetInt32("TITO", "TicketsCollection") == (Int32)TITOCollectonFilterMode.NoCollectAnyTickets)
              {
                CageControl.NewMoneyCollection.real_ticket_count++;
                CageControl.NewMoneyCollection.real_ticket_sum += _money_collection_detail.ticket_amount;
              }

              // If the TITO TicketsCollection does not count the ticket all tickets collected by the money collection are assigned directly
              // If the TITO TicketsCollection counts the ticket, assign the ticket to its corresponding money collection
              if (_money_collection_detail.money_collection_id == CageControl.NewMoneyCollection.money_collection_id)
              {
                CageControl.NewMoneyCollection.theoretical_ticket_count++;
                CageControl.NewMoneyCollection.theoretical_ticket_sum += _money_collection_detail.ticket_amount;
              }
            }

            // In the open cashier dialog only rows typed TITO add to the real ticket totals; the
            // theoretical totals are left as they are.
            if (CageControl.OperationType == (Int16)CageControlOperationType.OpenCashierDialog && _money_collection_detail.ticket_amount > 0)
            {
              if (_money_collection_detail.type == (Int32)DataType.TITO)
              {
                CageControl.NewMoneyCollection.real_ticket_count++;
                CageControl.NewMoneyCollection.real_ticket_sum += _money_collection_detail.ticket_amount;
              }
            }

            // Every row, coin rows included, is appended in table order.
            CageControl.MoneyCollectionDetails.Add(_money_collection_detail);
          }

          #endregion
        }
      }
      catch (Exception _ex)
      {
        // The log entry has no collection id, and rows mapped before the failure remain in
        // MoneyCollectionDetails.
        Log.Exception(_ex);

        return false;
      }

      return true;
    }

  }
}
