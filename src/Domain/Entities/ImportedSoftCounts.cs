/*
 * Gathers the soft counts of one import in m_soft_count, keyed by a machine id string, and keeps
 * running totals of their bill and ticket amounts in m_total_bills and m_total_tickets. The add
 * methods update those totals as entries are added or replaced, while
 * RemoveSoftCountByCollectionId only removes entries. Public fields carry the import's metadata,
 * invalid or fixed tickets, warnings and three XML strings. Serialize turns the soft counts into
 * XML, and Deserialization rebuilds soft counts, money collection ids and warnings from those
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVOLIA.Common;
using Bralavia.Business.Cage.UseCases.Interfaces;
using System.Xml.Serialization;
using System.Data;
using System.IO;
using WELVOLIA.Common.Enums;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Logger;
using Bralavia.Constants.Legacy;
using Bralavia.Database;

namespace Bralavia.Business.Cage.Domain.Entities
{
  public class ImportedSoftCounts : IImported
  {
    #region Members
    private IDataAccessManager m_data_access_manager;
    public String m_file1_name;
    public Byte[] m_file1_binary;
    public String m_file2_name;
    public Byte[] m_file2_binary;
    public string m_name;
    public DateTime m_collection_datetime;
    public int m_collection_user_id;
    public DateTime m_import_datetime;
    public int m_import_user_id;
    public DateTime m_cancel_datetime;
    public int m_cancel_user_id;
    public DateTime m_delete_datetime;
    public int m_delete_user_id;
    public SoftCountStatus m_status;
    public DateTime m_working_day;
    public Int64 m_cage_session_id;
    public Int64 m_imported_soft_count_id;
    public Decimal m_total_bills;
    public Decimal m_total_tickets;
    public PartialCollectionType m_partial_type;
    public Int64 m_file1_id;
    public Int64 m_file2_id;
    public String m_currency;
    public List<long> m_tickets_currency_mismatch;
    public long m_tickets_count;
    public bool m_collection_gt;
    public string m_xml_soft_count;
    public string m_xml_money_collections;
    public string m_xml_warning_errors;

    /// <summary>
    /// Soft count list. Control by terminal id
    /// </summary>
    public Dictionary<String, SoftCount> m_soft_count;
    public Dictionary<Int32, DataTable> m_merged_details;
    public List<Int64> m_money_collection;
    /// <summary>
    /// Initialized at declaration, so these two exist whichever constructor is used, unlike the
    /// collections created only in the first constructor.
    /// </summary>
    public Dictionary<Int64, String> m_soft_count_invalid = new Dictionary<Int64, String>();
    public List<Int64> m_soft_count_use_expected_stacker = new List<Int64>();
    public List<String> m_warning_errors;

    #endregion

    #region Constructor

    public ImportedSoftCounts(IDataAccessManager DataAccessManager, SoftCountStatus Status = SoftCountStatus.Ok)
    {
      m_data_access_manager = DataAccessManager;
      m_soft_count = new Dictionary<String, SoftCount>();
      m_merged_details = new Dictionary<Int32, DataTable>();
      m_money_collection = new List<Int64>();
      m_warning_errors = new List<String>();
      m_tickets_currency_mismatch = new List<long>();
      m_status = Status;
    }

    /// <summary>
    /// Sets only the data access manager and id: m_soft_count, m_merged_details,
    /// m_money_collection, m_warning_errors and m_tickets_currency_mismatch stay null until
    /// something assigns them, such as an add method or Deserialization.
    /// </summary>
    public ImportedSoftCounts(IDataAccessManager DataAccessManager, Int64 SoftCountId)
    {
      m_data_access_manager = DataAccessManager;
      m_imported_soft_count_id = SoftCountId;
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Only the ticket number is recorded, and the list accepts the same number twice.
    /// </summary>
    public void AddTicketStackerExpectedFix(long ticketNumber, string rowData)
    {
      m_soft_count_use_expected_stacker.Add(ticketNumber);
    }

    /// <summary>
    /// A text already held in invalidTickets for the line replaces ticketLine: lineNumber 12 with
    /// invalidTickets {12: "B"} stores 12 → "B". Dictionary.Add throws, uncaught here, if that line
    /// number was already added.
    /// </summary>
    public void AddInvalidTicket(long lineNumber, string ticketLine, Dictionary<long, string> invalidTickets)
    {
      string line = ticketLine;
      if (invalidTickets.ContainsKey(lineNumber))
      {
        line = invalidTickets[lineNumber];
      }
      m_soft_count_invalid.Add(lineNumber, line);
    }

    /// <summary>
    /// Function to get the import type
    /// </summary>
    /// <returns></returns>
    public SharedDefinitions.ImportedType GetImportedType()
    {
      return SharedDefinitions.ImportedType.SoftCounts;
    }

    /// <summary>
    /// On replacement the old entry's amounts are taken out before the new ones go in: old bills
    /// 100 and new bills 150 raise m_total_bills by 50. Reading TicketList may validate tickets
    /// against the database on first access. m_collection_gt follows the last entry added; any
    /// exception is logged and returns false.
    /// </summary>
    public Boolean AddOrUpdateSoftCount(SoftCount Imported, String Id)
    {

      try
      {
        if (m_soft_count == null)
        {
          m_soft_count = new Dictionary<string, SoftCount>();
        }

        SoftCount _soft_count;
        if (m_soft_count.TryGetValue(Id, out _soft_count))
        {
          m_total_bills -= _soft_count.TotalBillsAmount;
          m_total_tickets -= _soft_count.TicketList.m_total_tickets_amount;
          m_soft_count[Id] = Imported;
          m_total_bills += Imported.TotalBillsAmount;
          m_total_tickets += Imported.TicketList.m_total_tickets_amount;

        }
        else
        {
          m_soft_count.Add(Id, Imported);
          m_total_bills += Imported.TotalBillsAmount;
          m_total_tickets += Imported.TicketList.m_total_tickets_amount;
        }

        m_collection_gt = Imported.m_collection_gt;


        return true;

      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);

        return false;
      }

    } // AddOrUpdateSoftCount

    /// <summary>
    /// Unlike AddOrUpdateSoftCount, a duplicate Id makes Add throw, which is caught and returns
    /// false. The ticket total comes from the AMOUNT of the first ticketsInfoDatatable row whose
    /// TICKETNUMBER equals the first ticket's number (filter "TICKETNUMBER = 123" for ticket 123),
    /// not from TicketList; with no match the entry is still added but neither total changes.
    /// </summary>
    public Boolean AddOrUpdateSoftCountImportFile(SoftCount Imported, String Id, DataTable ticketsInfoDatatable)
    {

      try
      {
        if (m_soft_count == null)
        {
          m_soft_count = new Dictionary<string, SoftCount>();
        }

        m_soft_count.Add(Id, Imported);

        DataRow[] _drNewTicketsInfo;
        _drNewTicketsInfo = ticketsInfoDatatable.Select(String.Format("TICKETNUMBER = {0}", Imported.m_tickets_list[0].Number));
        if (_drNewTicketsInfo != null && _drNewTicketsInfo.Length > 0)
        {
          m_total_bills += Imported.TotalBillsAmount;
          m_total_tickets += (decimal)_drNewTicketsInfo[0]["AMOUNT"];
        }

        m_collection_gt = Imported.m_collection_gt;


        return true;

      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);

        return false;
      }

    } // AddOrUpdateSoftCountImportFile

    /// <summary>
    /// Returns false and changes nothing when Id is already present; otherwise adds the entry and
    /// updates both totals.
    /// </summary>
    public Boolean AddSoftCount(SoftCount Imported, String Id)
    {
      try
      {
        if (m_soft_count == null)
        {
          m_soft_count = new Dictionary<string, SoftCount>();
        }

        SoftCount _soft_count;
        if (!m_soft_count.TryGetValue(Id, out _soft_count))
        {
          m_soft_count.Add(Id, Imported);
          m_total_bills += Imported.TotalBillsAmount;
          m_total_tickets += Imported.TicketList.m_total_tickets_amount;
        }
        else
        {
          return false;
        }


      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
        return false;
      }

      return true;
    }

    public void RemoveSoftCountByCollectionId(List<long> CollectionsListToRemove)
    {
      // Enumerates a copy because removing from the dictionary being enumerated would throw
      // InvalidOperationException. Every entry whose m_target_collection_id matches is removed,
      // and the running totals are left as they were.
      Dictionary<String, SoftCount> softCountList = new Dictionary<string, SoftCount>(m_soft_count);

      foreach (long collectionToRemove in CollectionsListToRemove)
      {
        foreach (KeyValuePair<String, SoftCount> softCountTemp in softCountList)
        {
          if (softCountTemp.Value.m_target_collection_id == collectionToRemove)
          {
            m_soft_count.Remove(softCountTemp.Key);
          }
        }
      }

      softCountList.Clear();
    } // RemoveSoftCountByCollectionId

    /// <summary>
    /// Get soft count by id
    /// </summary>
    /// <param name="Id"></param>
    /// <param name="Imported"></param>
    /// <returns></returns>
    public bool GetSoftCount(String Id, out SoftCount Imported)
    {
      // Throws NullReferenceException while m_soft_count is still null, as after the id-only
      // constructor before any add.
      return m_soft_count.TryGetValue(Id, out Imported);
    }

    /// <summary>
    /// Get soft count Ids list
    /// </summary>
    /// <returns>Keys list</returns>
    public List<String> GetSoftCountIds()
    {
      // Returns a copy of the keys, so the caller may change it without affecting m_soft_count.
      return new List<string>(m_soft_count.Keys);
    }

    /// <summary>
    /// Convert a the list of soft counts into a XML string
    /// </summary>
    /// <param name="softCount"></param>
    /// <returns></returns>
    public string SerializationSoftCount(Dictionary<string, SoftCount> softCount)
    {
      try
      {
        List<SoftCount> _soft_counts;
        _soft_counts = new List<SoftCount>(softCount.Values);

        return this.Serialize(_soft_counts);
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);

        return null;
      }
    } // SerializationSoftCount

    /// <summary>
    /// Serialize the specified object as an XML string
    /// </summary>
    /// <param name="_value"></param>
    /// <returns></returns>
    public String Serialize(Object _value)
    {
      XmlSerializer _serializer;

      // The serializer is built outside the try, so a null value or a type XmlSerializer cannot
      // handle throws to the caller, while failures during writing are logged and return null.
      _serializer = new XmlSerializer(_value.GetType());


      try
      {
        using (StringWriter _str_writer = new StringWriter())
        {
          _serializer.Serialize(_str_writer, _value);

          return _str_writer.ToString();
        }
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);

        return null;
      }
    } // Serialize

    /// <summary>
    /// Deserialize xml  an object
    /// </summary>
    /// <returns></returns>
    public Boolean Deserialization(Int64 SoftCountId)
    {
      XmlSerializer _serializer;
      StringReader _str_reader;
      List<SoftCount> _soft_counts = new List<SoftCount>();

      try
      {
        // A null m_xml_soft_count makes StringReader throw, so the error is logged and false is
        // returned.
        _str_reader = new StringReader(this.m_xml_soft_count);

        _serializer = new XmlSerializer(_soft_counts.GetType());

        _soft_counts = _serializer.Deserialize(_str_reader) as List<SoftCount>;

        foreach (SoftCount _soft_count in _soft_counts)
        {
          // The data access manager is attached before adding because AddOrUpdateSoftCount reads
          // TicketList, which validates tickets through it; each entry is keyed by its
          // m_soft_count_machine_id.
          _soft_count.AddDataAccess(this.m_data_access_manager);
          this.AddOrUpdateSoftCount(_soft_count, _soft_count.m_soft_count_machine_id);
        }

        // Set only after the soft counts were rebuilt, so a failure before this keeps the previous
        // id.
        this.m_imported_soft_count_id = SoftCountId;


        // m_xml_money_collections and m_xml_warning_errors must hold XML lists too; if either
        // fails, the soft counts already added stay in place and false is returned.
        this.m_money_collection = new List<Int64>();
        _str_reader = new StringReader(this.m_xml_money_collections);

        _serializer = new XmlSerializer(this.m_money_collection.GetType());

        this.m_money_collection = _serializer.Deserialize(_str_reader) as List<Int64>;

        this.m_warning_errors = new List<String>();
        _str_reader = new StringReader(this.m_xml_warning_errors);

        _serializer = new XmlSerializer(this.m_warning_errors.GetType());

        this.m_warning_errors = _serializer.Deserialize(_str_reader) as List<String>;

        return true;
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
        return false;
      }
    } // Deserialization

    #endregion
  }
}
