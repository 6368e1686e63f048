/*
 * Groups the state of one soft-count data set: the ImportedSoftCounts object, detail, terminal and
 * merged-collection DataTables, collection mode, machine id type, partial type, central money
 * collection ids, user, cage session and working day. Each is exposed through a plain get/set
 * property with no checks.
 */
using System;
using System.Collections.Generic;
using Bralavia.Business.Cage.UseCases.Interfaces;
using System.Data;
using WELVOLIA.Common;
using Bralavia.Database;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.Cage;
using Bralavia.Constants.Legacy.FileCollection;

namespace Bralavia.Business.Cage.Domain.Entities
{
  public class SoftCountData
  {
    #region Members
    private ImportedSoftCounts m_imported_soft_count_obj;
    private DataTable m_soft_counts_detail;
    private DataTable m_soft_counts_terminals;
    private ImportId m_machine_id_type;
    private DataTable m_merged_collection_soft_count;
    private string m_soft_counts_xml;
    private SoftCountDefinitions.COLLECTION_MODE m_mode_collected;
    private Int64 m_soft_count_id;
    private List<Int64> m_money_collection_central;
    private PartialCollectionType m_partial_type;
    private int m_user_id;
    private string m_user_name;
    private long m_cage_session;
    private DateTime m_working_day;
    private IDataAccessManager m_data_access_manager;

    #endregion //Members

    #region Properties

    public DataTable SoftCountsTerminals
    {
      get { return m_soft_counts_terminals; }
      set { m_soft_counts_terminals = value; }
    }

    public DataTable MergedCollectionSoftCount
    {
      get { return m_merged_collection_soft_count; }
      set { m_merged_collection_soft_count = value; }
    }

    public ImportedSoftCounts SoftCountObject
    {
      get { return m_imported_soft_count_obj; }
      set { m_imported_soft_count_obj = value; }
    }

    public SoftCountDefinitions.COLLECTION_MODE CollectionMode
    {
      get { return m_mode_collected; }
      set { m_mode_collected = value; }
    }

    /// <summary>
    /// Column name matching the machine id type: StackerId gives "STACKER_ID", TerminalId and
    /// TerminalName both give "TERMINAL_ID", and any other value gives an empty string.
    /// </summary>
    public string MergedField
    {
      get
      {
        switch (this.MachineIdType)
        {
          case ImportId.StackerId:

            return "STACKER_ID";

          case ImportId.TerminalId:
          case ImportId.TerminalName:

            return "TERMINAL_ID";
        }

        return String.Empty;

      }
    }

    public List<Int64> MoneyCollectionCentral
    {
      get { return m_money_collection_central; }
      set { m_money_collection_central = value; }
    }

    public ImportId MachineIdType
    {
      get { return m_machine_id_type; }
      set { m_machine_id_type = value; }
    }

    public PartialCollectionType PartialType
    {
      get { return m_partial_type; }
      set { m_partial_type = value; }
    }
    public DataTable SoftCountsDetail
    {
      get { return m_soft_counts_detail; }
      set { m_soft_counts_detail = value; }
    }

    public int UserId
    {
      get { return m_user_id; }
      set { m_user_id = value; }
    }

    public string UserName
    {
      get { return m_user_name; }
      set { m_user_name = value; }
    }

    public Int64 CageSession
    {
      get { return m_cage_session; }
      set { m_cage_session = value; }
    }

    public DateTime WorkingDay
    {
      get { return m_working_day; }
      set { m_working_day = value; }
    }

    #endregion // Properties

    #region Constructors

    /// <summary>
    /// Leaves every reference member null, so properties such as SoftCountObject and
    /// MoneyCollectionCentral must be set before use.
    /// </summary>
    public SoftCountData() { }

    /// <summary>
    /// The XML string and id are kept in private fields; the new ImportedSoftCounts gets the same
    /// id but not the XML.
    /// </summary>
    public SoftCountData(String SoftCountsXml, Int64 SoftCountId, IDataAccessManager DataAccessManager)
    {
      m_data_access_manager = DataAccessManager;

      SoftCountObject = new ImportedSoftCounts(m_data_access_manager, SoftCountId);
      // The id-only ImportedSoftCounts constructor leaves m_merged_details null, so an empty map
      // is assigned right after.
      SoftCountObject.m_merged_details = new Dictionary<Int32, DataTable>();
      MoneyCollectionCentral = new List<Int64>();
      // Defaults to StackerId, so MergedField returns "STACKER_ID" until MachineIdType is changed.
      MachineIdType = ImportId.StackerId;
      m_soft_counts_xml = SoftCountsXml;
      m_soft_count_id = SoftCountId;
    }

    #endregion
  }
}
