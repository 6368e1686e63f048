/*
 * Holds what was counted for one machine or stacker in an import: bill denominations with counts,
 * coins and ticket numbers, plus the terminal, stacker, floor, collection and gaming table they
 * belong to. AddBillDenomination keeps the bill totals current, whereas tickets are validated only
 * when TicketList is first read, through the tickets repository within a new database transaction,
 * and the result is cached. SoftCountDetails builds on first read a DataTable with one row per
 * bill denomination followed by one per validated ticket. An instance made by the parameterless
 * constructor, as XmlSerializer does, needs AddDataAccess before TicketList is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVOLIA.Common;
using Bralavia.Business.Cage.UseCases.Interfaces;
using System.Xml.Serialization;
using System.Data;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Constants.Legacy;
using Bralavia.Database;

namespace Bralavia.Business.Cage.Domain.Entities
{
  public class SoftCount
  {
    #region Members
    /// <summary>
    /// XmlSerializer writes only public fields and read-write properties, so these private fields
    /// stay out of the XML; the bill totals still travel through the public TotalBillsAmount and
    /// TotalBillsCount properties.
    /// </summary>
    [NonSerialized]
    private ValidatedTickets m_validated_tickets;
    [NonSerialized]
    private DataTable m_soft_count_details;
    private Decimal m_total_bills_amount;
    private Int64 m_total_bills_count;
    private IDataAccessManager m_data_access_manager;
    #endregion

    #region Variables
    public ImportId m_soft_sount_machine_id_type;
    public String m_soft_count_machine_id;
    public List<DenominationCount> m_bills_list;
    public List<DenominationCount> m_coins_list;
    public List<ImportedTicketNumber> m_tickets_list;
    /// <summary>
    /// Static, so one list is shared by every SoftCount, and each constructor replaces it with a
    /// new empty list; it is passed by ref to ValidateTickets.
    /// </summary>
    public static List<Int64> m_dup_tickets;    
    public Int64 m_target_terminal_id;
    public Int64 m_target_stacker_id;
    public String m_target_floor_id;
    public Int64 m_target_collection_id;
    public Boolean m_collection_gt;
    public Int32 m_target_gaming_table_id;
    #endregion


    #region Properties
    /// <summary>
    /// Built on the first get from the bill and ticket lists and cached; setting null makes the
    /// next get rebuild it. XmlIgnore keeps it out of the XML.
    /// </summary>
    [XmlIgnore]
    public DataTable SoftCountDetails
    {
      get
      {
        if (m_soft_count_details == null)
        {
          this.GetSoftCountDetailsDataTable();
        }

        return this.m_soft_count_details;
      }
      set
      {
        this.m_soft_count_details = value;
      }
    }

    /// <summary>
    /// The repository receives the ticket list, the shared duplicates list and the cache field by
    /// ref and may replace any of them. Once the cache is set it is returned as is, so tickets
    /// added later with AddTicket do not show here; while it stays null, each read validates again.
    /// A null data access manager throws NullReferenceException.
    /// </summary>
    public ValidatedTickets TicketList
    {
      get
      {
        if (this.m_validated_tickets == null)
        {
          using (Bralavia.Database.DB_TRX _db_trx = new Bralavia.Database.DB_TRX())
          {
            m_data_access_manager.TicketsRepository.ValidateTickets(ref m_tickets_list, ref m_dup_tickets, ref m_validated_tickets, _db_trx.SqlTransaction);
          }
        }

        return m_validated_tickets;
      }
    }

    /// <summary>
    /// Gets or sets the total bills amount
    /// </summary>
    public Decimal TotalBillsAmount
    {
      get
      {
        return m_total_bills_amount;
      }
      set
      {
        m_total_bills_amount = value;
      }
    }

    /// <summary>
    /// Gets or sets the total bills count
    /// </summary>
    public Int64 TotalBillsCount
    {
      get
      {
        return m_total_bills_count;
      }
      set
      {
        m_total_bills_count = value;
      }
    }

    #endregion

    #region Constructors
    public SoftCount(IDataAccessManager DataAccessManager)
    {
      m_data_access_manager = DataAccessManager;

      m_bills_list = new List<DenominationCount>();
      m_coins_list = new List<DenominationCount>();
      m_tickets_list = new List<ImportedTicketNumber>();
      m_dup_tickets = new List<long>();

      m_total_bills_amount = 0;
      m_total_bills_count = 0;
    }

    /// <summary>
    /// Needed by XmlSerializer, which requires a public parameterless constructor; call
    /// AddDataAccess afterwards.
    /// </summary>
    public SoftCount()
    {
      m_bills_list = new List<DenominationCount>();
      m_coins_list = new List<DenominationCount>();
      m_tickets_list = new List<ImportedTicketNumber>();
      m_dup_tickets = new List<long>();

      m_total_bills_amount = 0;
      m_total_bills_count = 0;
    }

    #endregion

    #region Public_Methods
    /// <summary>
    /// Get the denom from the list
    /// </summary>
    /// <param name="Index"></param>
    /// <returns></returns>
    public DenominationCount GetBill(int Index)
    {
      // An index out of range is logged and gives a zeroed DenominationCount, which a caller
      // cannot tell apart from a stored zero entry.
      try
      {
        return m_bills_list[Index];
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
        return new DenominationCount();
      }
    } // GetBill

    /// <summary>
    /// Returns the first bill whose denomination equals SearchDenom by decimal value, so 5 matches
    /// 5.00; on a miss Denom is a new zeroed DenominationCount, never null.
    /// </summary>
    public bool GetBillByDenom(Decimal SearchDenom, out DenominationCount Denom)
    {
      Denom = new DenominationCount();
      foreach (DenominationCount t in m_bills_list)
      {
        if (t.Denomination == SearchDenom)
        {
          Denom = t;
          return true;
        }
      }

      return false;

    }

    /// <summary>
    /// Same lookup over m_tickets_list by Number; on a miss Ticket is a new ImportedTicketNumber
    /// with Ticket_Collected -1.
    /// </summary>
    public bool GetTicketByValidationNumber(long ValidationNumber, out ImportedTicketNumber Ticket)
    {
      Ticket = new ImportedTicketNumber();
      foreach (ImportedTicketNumber t in m_tickets_list)
      {
        if (t.Number == ValidationNumber)
        {
          Ticket = t;
          return true;
        }
      }

      return false;

    }

    /// <summary>
    /// Get the Ticket from the list
    /// </summary>
    /// <param name="Index"></param>
    /// <returns></returns>
    public ImportedTicketNumber GetTicket(int Index)
    {
      // An index out of range is logged and yields an empty ImportedTicketNumber.
      try
      {
        return m_tickets_list[Index];
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
        return new ImportedTicketNumber();
      }
    } // GetTicket

    /// <summary>
    /// Add a bill to the list
    /// </summary>
    /// <param name="Denom"></param>
    public void AddBillDenomination(DenominationCount Denom)
    {
      try
      {
        m_bills_list.Add(Denom);
        // Count 3 of Denomination 20 adds 60 to the amount and 3 to the count; coins are not part
        // of these totals.
        m_total_bills_amount += Denom.Count * Denom.Denomination;
        m_total_bills_count += Denom.Count;
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
      }
    } // AddBillDenomination

    /// <summary>
    /// Add a ticket to the list
    /// </summary>
    /// <param name="Ticket"></param>
    public void AddTicket(ImportedTicketNumber Ticket)
    {
      try
      {
        // Tickets are only listed here; validation happens when TicketList is first read.
        m_tickets_list.Add(Ticket);
      }
      catch (Exception _ex)
      {
        Bralavia.Logger.Log.Exception(_ex);
      }
    } // AddTicket

    /// <summary>
    /// Creates a new Soft Count Detail DataTable.
    /// </summary>
    /// <returns>A new Soft Count Detail DataTable.</returns>
    public DataTable CreateSoftCountDetailsDatatable()
    {
      // Bill rows fill DENOMINATION, DENOMINATION_NUMERIC and the COLLECTED_BILLS columns, ticket
      // rows fill TICKET_ID, TICKET_NUMBER, TICKET_AMOUNT and TICKET_COLLECTED, and both fill
      // COLLECTION_ID and STACKER_ID; GetSoftCountDetailsDataTable leaves the EXPECTED columns,
      // TICKET_VALIDATION_TYPE, TICKET_STATUS, CAGE_MOVEMENT_ID and COLLECTED_MODIFIED as DBNull.
      DataTable _soft_count_details;
      _soft_count_details = new DataTable();

      _soft_count_details.Columns.Add("TYPE", Type.GetType("System.Int32"));                                             // 0. Changes depending on the Denomination/Ticket  
      _soft_count_details.Columns.Add("TICKET_NUMBER", Type.GetType("System.Decimal"));                                  // 1. When Type = 0. Ticket Id 
      _soft_count_details.Columns.Add("TICKET_AMOUNT", Type.GetType("System.Decimal"));                                  // 2. When Type = 0. Ticket amount. 
      _soft_count_details.Columns.Add("TICKET_VALIDATION_TYPE", Type.GetType("System.Int16"));                           // 3. When Type = 0. Ticket validation type. 
      _soft_count_details.Columns.Add("TICKET_STATUS", Type.GetType("System.Int16"));                                    // 4. When Type = 0. Ticket status: Valid, Cancelled, Redeemed... 
      _soft_count_details.Columns.Add("DENOMINATION", Type.GetType("System.String"));                                    // 5. When Type = 1. Bill denomination.
      _soft_count_details.Columns.Add("COLLECTED_BILLS_DENOMINATION_QUANTITY", Type.GetType("System.Decimal"));          // 6. When Type = 1. Collected bills quantity. 
      _soft_count_details.Columns.Add("COLLECTED_BILLS_TOTAL_AMOUNT", Type.GetType("System.Decimal"));                   // 7. When Type = 1. Collected bills total amount. 
      _soft_count_details.Columns.Add("EXPECTED_BILLS_DENOMINATION_QUANTITY", Type.GetType("System.Decimal"));           // 8. When Type = 1. Expected bills quantity. 
      _soft_count_details.Columns.Add("EXPECTED_BILLS_TOTAL_AMOUNT", Type.GetType("System.Decimal"));                    // 9. When Type = 1. Expected bills total amount. 
      _soft_count_details.Columns.Add("COLLECTION_ID", Type.GetType("System.Int64"));                                    // 10. Common. 
      _soft_count_details.Columns.Add("STACKER_ID", Type.GetType("System.Int64"));                                       // 11. Common. 
      _soft_count_details.Columns.Add("DENOMINATION_NUMERIC", Type.GetType("System.Decimal"));                           // 12. When Type = 1. Bill denomination.
      _soft_count_details.Columns.Add("TICKET_COLLECTED", Type.GetType("System.Int64"));                                 // 13. Indicates if ticket is collected (1), not collected (0), not expected (-1).
      _soft_count_details.Columns.Add("TICKET_ID", Type.GetType("System.Int64"));                                        // 14. Ticket primary key on tickets table.
      _soft_count_details.Columns.Add("CAGE_MOVEMENT_ID", Type.GetType("System.Int64"));                                 // 15. Cage closed menu completion.
      _soft_count_details.Columns.Add("COLLECTED_MODIFIED", Type.GetType("System.Boolean"));

      return _soft_count_details;
    } // CreateSoftCountDetailsDatatable

    /// <summary>
    /// Add Data Access
    /// </summary>
    /// <param name="DataAccessManager"></param>
    public void AddDataAccess(IDataAccessManager DataAccessManager)
    {
      // Needed after XML deserialization, since the data access manager is not part of the XML and
      // TicketList uses it.
      m_data_access_manager = DataAccessManager;
    }

    #endregion

    #region Database_Methods
    /// <summary>
    /// Builds the soft count details table from the bills and tickets lists
    /// </summary>
    private void GetSoftCountDetailsDataTable()
    {
      // Each call replaces the table with a fresh one, so rows never accumulate across rebuilds.
      m_soft_count_details = CreateSoftCountDetailsDatatable();
      DataRow _row;

      foreach (DenominationCount Denom in m_bills_list)
      {
        _row = m_soft_count_details.NewRow();

        _row["TYPE"] = (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL;
        // The text form uses the current culture, so 20.5 may read "20.5" or "20,5";
        // DENOMINATION_NUMERIC keeps the exact value.
        _row["DENOMINATION"] = Denom.Denomination.ToString();
        _row["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = Denom.Count;
        // Denomination 20 and Count 3 store 60.
        _row["COLLECTED_BILLS_TOTAL_AMOUNT"] = (decimal)(Denom.Denomination * Denom.Count);
        _row["STACKER_ID"] = m_target_stacker_id;
        _row["COLLECTION_ID"] = m_target_collection_id;
        _row["DENOMINATION_NUMERIC"] = Denom.Denomination;

        m_soft_count_details.Rows.Add(_row);
      }


      // Tickets come from TicketList, the validated list, not m_tickets_list, so building the
      // table triggers validation on first use.
      for (int _idx_ticket = 0; _idx_ticket < this.TicketList.Count; _idx_ticket++)
      {
        ImportedTicketNumber _ticket = TicketList.GetTicket(_idx_ticket);

        _row = m_soft_count_details.NewRow();

        _row["TYPE"] = (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET;
        _row["TICKET_ID"] = _ticket.TicketId;
        _row["TICKET_NUMBER"] = _ticket.Number;
        _row["TICKET_AMOUNT"] = _ticket.Amount;
        // -1 here means the ticket was not read from the database.
        _row["TICKET_COLLECTED"] = _ticket.Ticket_Collected;
        _row["STACKER_ID"] = m_target_stacker_id;
        _row["COLLECTION_ID"] = m_target_collection_id;

        m_soft_count_details.Rows.Add(_row);
      }
    } // GetSoftCountDetailsDataTable

    public void CheckOmittedTickets(SoftCountStatus Status)
    {
      // Uses the cache field directly, so TicketList must have been read first or this throws
      // NullReferenceException.
      m_validated_tickets.CheckOmittedTickets(Status, m_target_collection_id);
    }
    #endregion

  }
}
