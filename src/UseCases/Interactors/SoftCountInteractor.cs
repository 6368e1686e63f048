/*
 * Drives soft-count import and collection for the cage. It matches the stacker counts held in an
 * ImportedSoftCounts object against money collections in the database, builds merged and detail
 * tables that compare the two, and posts a chosen set of collections as collected.
 * GetSoftCountCollections builds the merged table that later calls look up by COLLECTION_ID and
 * IMPORT_INDEX. GetSoftCountCollectionsDetail builds the bill and ticket detail of one collection,
 * and EditSoftCountMergedRows moves a file entry to another collection row. CollectSoftCounts then
 * runs a fixed chain of steps inside the caller's DB_TRX. The ImportedSoftCounts object is state
 * shared across all these calls: its m_soft_count dictionary, keyed by stacker id, base name or
 * floor id, and its m_merged_details cache are read and rewritten along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using WELVOLIA.Common;
using WELVOLIA.Common.TITO;
using WELVOLIA.Common.Utilities.Extensions;
using Bralavia.Database;
using Bralavia.Logger;
using Bralavia.Business.Cage.Constants;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants;
using Bralavia.Constants.Legacy;
using Cages = Bralavia.Constants.Legacy.Cages;
using FileCollection = Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Enums;
using Bralavia.Cage.Application.Interfaces.Controllers.Interfaces;
using Bralavia.Cage.Application.Controllers;
using Bralavia.CashierTerminal.Application.Controllers.Interfaces;
using Bralavia.CashierTerminal.Application.Controllers;
using Bralavia.TicketsTITO.Application.Controllers;
using Bralavia.CommonExtended;
using Bralavia.Business.Cage.UseCases.Interactors.Interfaces;
using Bralavia.Business.Cage.UseCases.Interfaces;
using System.Data.SqlClient;
using Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Enums;
using Bralavia.Domain.Dtos.BusinessLayer.Cage.CageSessions;
using Log = Bralavia.Logger.Log;

namespace Bralavia.Business.Cage.UseCases.Interactors
{
    public partial class SoftCountInteractor : BaseInteractor, ISoftCountInteractor
    {
        /// <summary>
        /// Keeps the data access manager; its repositories serve every database read and write made
        /// in this class.
        /// </summary>
        public SoftCountInteractor(IDataAccessManager DataAccessManager)
        {
            this.DataAccessManager = DataAccessManager;
        }

        /// <summary>
        /// Reads the detail rows already stored for a collection, using a DB_TRX opened only for
        /// this read. KeepingImportData is passed to the repository unchanged.
        /// GetSoftCountCollectionsDetail uses the result as the stored partial state it merges with
        /// the expected rows.
        /// </summary>
        public bool GetSoftCountPartialMoneyCollectionDetails(Int64 CollectionId, out DataTable MoneyCollection, FileCollection.PartialCollectionType KeepingImportData)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.MoneyCollectionRepository.GetCollectedMoneyCollectionDetails(CollectionId, _db_trx.SqlTransaction, out MoneyCollection, KeepingImportData);
            }
        }

        /// <summary>
        /// Returns the expected bill and ticket rows of one money collection as a new table with
        /// the source schema. FillSoftCountMoneyCollectionDetail is given a list that holds only
        /// CollectionId. The rows are still filtered by COLLECTION_ID before they are copied, so
        /// rows of other collections never reach the caller.
        /// </summary>
        private bool GetSoftCountMoneyCollectionDetailDataTable(Int64 CollectionId, SoftCountDefinitions.COLLECTION_MODE CollectionMode, out DataTable SoftCountDetail)
        {
            DataRow[] _rows;
            DataRow _new_row;
            DataTable _collection_datatable;
            DataTable _source_datatable = new DataTable();
            List<Int64> _collection_ids = new List<Int64>();

            _collection_ids.Add(CollectionId);
            // Assigned before the try so that the caller gets a usable empty table on every false
            // return.
            SoftCountDetail = new DataTable();

            try
            {
                // A null result or a table without a COLLECTION_ID column counts as failure,
                // because the filter below needs that column.
                if (FillSoftCountMoneyCollectionDetail(CollectionId, _collection_ids, CollectionMode, ref _source_datatable))
                {
                    if (_source_datatable == null)
                    {
                        return false;
                    }
                    if (!_source_datatable.Columns.Contains("COLLECTION_ID"))
                    {
                        return false;
                    }
                    // Clone gives an empty table with the same columns in the same order, so the
                    // index-based copy loop below lines up.
                    _collection_datatable = _source_datatable.Clone();
                    _collection_datatable.Rows.Clear();

                    // The filter keeps only the rows of this collection, for example
                    // "COLLECTION_ID = 42".
                    _rows = _source_datatable.Select("COLLECTION_ID = " + CollectionId);
                    foreach (DataRow _source_row in _rows)
                    {
                        _new_row = _collection_datatable.NewRow();
                        // NewRow plus Rows.Add gives each copied row the Added state in the result
                        // table, whatever state the source row had.
                        for (int i = 0; i < _source_datatable.Columns.Count; i++)
                        {
                            _new_row[i] = _source_row[i];
                        }
                        _collection_datatable.Rows.Add(_new_row);
                    }

                    SoftCountDetail = _collection_datatable;

                    return true;
                }
            }
            catch (Exception _ex)
            {
                // Any failure is logged with the collection id and ends in false, leaving
                // SoftCountDetail empty.
                Log.Message(string.Format("Error: {0} - {1} : CollectionId: {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, CollectionId));
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Finds a terminal id by floor id first and then by base name, and returns -1 when neither
        /// matches or the lookup fails. The terminal table is passed by ref and loaded only while
        /// it is null, so a caller that loops over many entries, as GetSoftCountImportFile does,
        /// loads all terminals once and reuses them.
        /// </summary>
        private Int64 GetSoftCountOneTerminalId(String FloorId, String BaseName, ref DataTable SoftCountTerminals)
        {

            try
            {
                if (SoftCountTerminals == null)
                {
                    FillSoftCountAllTerminals(ref SoftCountTerminals);
                }

                if (SoftCountTerminals != null && SoftCountTerminals.Rows.Count > 0)
                {
                    DataRow[] DtSearchRows;

                    // An empty FloorId skips the floor lookup. GetSoftCountImportFile passes
                    // String.Empty for the key it does not have.
                    if (FloorId != string.Empty)
                    {
                        // Single quotes are doubled so the value stays one string literal in the
                        // filter expression; a floor id A'1 becomes 'A''1'.
                        DtSearchRows = SoftCountTerminals.Select("FLOOR_ID = '" + (FloorId == null ? null : FloorId.Replace("'", "''")) + "'");
                        if (DtSearchRows != null && DtSearchRows.Length > 0)
                        {
                            // Only the first match is used. TERMINAL_ID is unboxed as Int32 and
                            // widened to the Int64 result, so a column of any other type throws,
                            // is logged, and gives -1.
                            return (Int32)DtSearchRows[0]["TERMINAL_ID"];
                        }
                    }
                    if (BaseName != string.Empty)
                    {
                        DtSearchRows = SoftCountTerminals.Select("BASE_NAME = '" + (BaseName == null ? null : BaseName.Replace("'", "''")) + "'");
                        if (DtSearchRows != null && DtSearchRows.Length > 0)
                        {
                            return (Int32)DtSearchRows[0]["TERMINAL_ID"];
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : FloorId: " + FloorId);
                Log.Exception(_ex);
            }

            return -1;
        }

        /// <summary>
        /// Reports whether any imported SoftCount is already bound to the given money collection
        /// through m_target_collection_id. It scans m_soft_count in a linear pass and returns false
        /// on error.
        /// </summary>
        private bool IsMoneyCollectionCollected(ImportedSoftCounts SoftCountObject, Int64 MoneyCollectionId)
        {
            try
            {
                foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCountObject.m_soft_count)
                {
                    if (_sc_id.Value.m_target_collection_id == MoneyCollectionId)
                    {
                        return true;
                    }
                }
            }
            catch (Exception _ex)
            {
                Log.Message(string.Format("Error: {0} - {1} : MoneyCollectionId: {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, MoneyCollectionId));
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Classifies a ticket detail row against CollectionId from its COLLECTION_ID and
        /// TICKET_COLLECTED columns; the branches are tested in order. With CollectionId 50: both
        /// columns null gives ALLOW_COLLECTION. TICKET_COLLECTED 50 gives ALLOW_COLLECTION.
        /// COLLECTION_ID 50 with TICKET_COLLECTED null gives ALLOW_COLLECTION when
        /// TicketsAlreadyCollected is false and NOT_ALLOW_COLLECTION when it is true. COLLECTION_ID
        /// 50 with TICKET_COLLECTED 49 gives NOT_ALLOW_COLLECTION only when the flag is true, and
        /// DO_NOT_EXIST otherwise. COLLECTION_ID 49 gives DO_NOT_EXIST.
        /// </summary>
        private SoftCountDefinitions.STATUS_TICKET GetStatusTicket(DataRow DrDetailTicket, Int64 CollectionId, bool TicketsAlreadyCollected)
        {

            try
            {
                if (DrDetailTicket.IsNull("COLLECTION_ID") && DrDetailTicket.IsNull("TICKET_COLLECTED"))
                {
                    return SoftCountDefinitions.STATUS_TICKET.ALLOW_COLLECTION;
                }
                else if (!DrDetailTicket.IsNull("TICKET_COLLECTED") && (Int64)DrDetailTicket["TICKET_COLLECTED"] == CollectionId)
                {
                    return SoftCountDefinitions.STATUS_TICKET.ALLOW_COLLECTION;
                }
                else if (!DrDetailTicket.IsNull("COLLECTION_ID") && (Int64)DrDetailTicket["COLLECTION_ID"] == CollectionId &&
                        (!TicketsAlreadyCollected && DrDetailTicket.IsNull("TICKET_COLLECTED") || 
                        (TicketsAlreadyCollected && !DrDetailTicket.IsNull("TICKET_COLLECTED") && (Int64)DrDetailTicket["TICKET_COLLECTED"] == CollectionId)))
                {
                    return SoftCountDefinitions.STATUS_TICKET.ALLOW_COLLECTION;
                }
                else if (TicketsAlreadyCollected && !DrDetailTicket.IsNull("COLLECTION_ID") && (Int64)DrDetailTicket["COLLECTION_ID"] == CollectionId &&
                       (DrDetailTicket.IsNull("TICKET_COLLECTED") || (!DrDetailTicket.IsNull("TICKET_COLLECTED") && !((Int64)DrDetailTicket["TICKET_COLLECTED"] == CollectionId))))
                {
                    return SoftCountDefinitions.STATUS_TICKET.NOT_ALLOW_COLLECTION;
                }
                else
                {
                    return SoftCountDefinitions.STATUS_TICKET.DO_NOT_EXIST;
                }
            }
            catch (Exception _ex)
            {
                // A column that holds a type other than Int64 makes the unboxing casts throw. The
                // error is logged and the row falls through to DO_NOT_EXIST.
                Log.Message(string.Format("Error: {0} - {1} : CollectionId: {2}", this.GetType().Name, System.Reflection.MethodBase.GetCurrentMethod().Name, CollectionId));
                Log.Exception(_ex);
            }

            return SoftCountDefinitions.STATUS_TICKET.DO_NOT_EXIST;
        }

        /// <summary>
        /// Rebuilds the summary table of a stored soft count. It deserialises soft count
        /// SoftCountId into SoftCountObject and writes one row per SoftCount with its collected
        /// totals; expected amounts stay 0 because the money collection rows supply them later.
        /// MachineIdType is taken from the first SoftCount and returned through ref. With no
        /// SoftCounts it keeps the value passed in.
        /// </summary>
        private Boolean GetSoftCountImportFile(ImportedSoftCounts SoftCountObject, ref FileCollection.ImportId MachineIdType, Int64 SoftCountId, Boolean CollectionGT, out DataTable SoftCountData)
        {
            SoftCountData = new DataTable();
            try
            {
                Boolean IsFirst = true;
                Int64 _terminal_id = 0;
                DataTable TerminalInfoDT = null;
                // The schema is fixed here. GetSoftCountCollections finds these rows by STACKER_ID
                // or TERMINAL_ID and copies the COLLECTED_* columns by name, so renaming a column
                // breaks that merge.
                SoftCountData.Columns.Add("STACKER_ID", Type.GetType("System.Int64"));
                SoftCountData.Columns.Add("FLOOR_ID", Type.GetType("System.String"));
                SoftCountData.Columns.Add("TERMINAL_ID", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("BASE_NAME", Type.GetType("System.String"));
                SoftCountData.Columns.Add("INSERTION", Type.GetType("System.DateTime"));
                SoftCountData.Columns.Add("EXTRACTION", Type.GetType("System.DateTime"));
                SoftCountData.Columns.Add("WORKING_DAY", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_BILLS", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("COLLECTED_TICKETS", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("EXPECTED_BILLS", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("EXPECTED_TICKETS", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("COLLECTION_ID", Type.GetType("System.Int64"));
                SoftCountData.Columns.Add("NON_IMPORT", Type.GetType("System.Boolean"));
                SoftCountData.Columns.Add("CHECKED", Type.GetType("System.Boolean"));
                SoftCountData.Columns.Add("IMPORT_INDEX", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("EXPECTED_BILL_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("EXPECTED_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("EXPECTED_RE_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("EXPECTED_RE_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("EXPECTED_PROMO_RE_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("EXPECTED_PROMO_RE_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("EXPECTED_PROMO_NR_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("EXPECTED_PROMO_NR_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_BILL_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_RE_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("COLLECTED_RE_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_PROMO_RE_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("COLLECTED_PROMO_RE_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTED_PROMO_NR_TICKET_AMOUNT", Type.GetType("System.Decimal"));
                SoftCountData.Columns.Add("COLLECTED_PROMO_NR_TICKET_COUNT", Type.GetType("System.Int32"));
                SoftCountData.Columns.Add("COLLECTION_STATUS", Type.GetType("System.Int32"));

                // Deserialization fills m_soft_count and the partial fields that the next line
                // reads, so it must run first.
                SoftCountObject.Deserialization(SoftCountId);
                // Omitted tickets are checked against m_status for every SoftCount. The check is
                // skipped only for a partial ticket import whose m_file1_id is above 0.
                if (SoftCountObject.m_partial_type != FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS ||
                   SoftCountObject.m_file1_id <= 0)
                {

                    foreach (SoftCount _sc in SoftCountObject.m_soft_count.Values)
                    {
                        _sc.CheckOmittedTickets(SoftCountObject.m_status);
                    }
                }

                foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCountObject.m_soft_count)
                {

                    DataRow _map_dr = SoftCountData.NewRow();
                    // Only the first SoftCount decides the id type. The switch below then applies
                    // that type to every entry.
                    if (IsFirst)
                    {
                        MachineIdType = _sc_id.Value.m_soft_sount_machine_id_type;
                        IsFirst = false;
                    }

                    // For slot machines the key columns depend on the id type: the stacker id
                    // itself, or a terminal looked up by base name or by floor id. Any other type
                    // leaves STACKER_ID, FLOOR_ID and TERMINAL_ID null.
                    if (!CollectionGT)
                    {
                        switch (MachineIdType)
                        {
                            case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                                _map_dr["STACKER_ID"] = _sc_id.Value.m_soft_count_machine_id;
                                break;

                            case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                                if (MachineIdType == FileCollection.ImportId.SOFT_COUNT_ID_NAME)
                                {
                                    // Base name lookup: FloorId is passed empty so that only
                                    // BASE_NAME is searched, and the dictionary key is stored as
                                    // BASE_NAME.
                                    _terminal_id = GetSoftCountOneTerminalId(String.Empty, _sc_id.Value.m_soft_count_machine_id, ref TerminalInfoDT);
                                    _map_dr["BASE_NAME"] = _sc_id.Key;
                                }
                                else
                                {
                                    _terminal_id = GetSoftCountOneTerminalId(_sc_id.Value.m_soft_count_machine_id, String.Empty, ref TerminalInfoDT);
                                }
                                // Both id types store the raw machine id in FLOOR_ID. TERMINAL_ID
                                // gets the terminal found, or -1 when no terminal matched.
                                _map_dr["FLOOR_ID"] = _sc_id.Value.m_soft_count_machine_id;
                                _map_dr["TERMINAL_ID"] = _terminal_id;
                                break;
                        }
                    }
                    else
                    {
                        // Gaming table entries use the target gaming table id as both STACKER_ID
                        // and TERMINAL_ID, and the import time of the soft count as EXTRACTION.
                        _map_dr["STACKER_ID"] = _sc_id.Value.m_target_gaming_table_id;
                        _map_dr["TERMINAL_ID"] = _sc_id.Value.m_target_gaming_table_id;
                        _map_dr["EXTRACTION"] = SoftCountObject.m_import_datetime;
                    }

                    _map_dr["COLLECTION_ID"] = _sc_id.Value.m_target_collection_id;
                    // Collected amounts and counts come from the SoftCount's bill totals and its
                    // ticket list, broken down into the regular, promo RE and promo NR ticket
                    // kinds.
                    _map_dr["COLLECTED_BILLS"] = _sc_id.Value.TotalBillsAmount;
                    _map_dr["COLLECTED_BILL_COUNT"] = _sc_id.Value.TotalBillsCount;
                    _map_dr["COLLECTED_TICKETS"] = _sc_id.Value.TicketList.m_total_tickets_amount;
                    _map_dr["COLLECTED_TICKET_COUNT"] = _sc_id.Value.TicketList.m_total_tickets_count;
                    _map_dr["COLLECTED_RE_TICKET_AMOUNT"] = _sc_id.Value.TicketList.m_total_ticket_re_amount;
                    _map_dr["COLLECTED_RE_TICKET_COUNT"] = _sc_id.Value.TicketList.m_total_ticket_re_count;
                    _map_dr["COLLECTED_PROMO_RE_TICKET_AMOUNT"] = _sc_id.Value.TicketList.m_total_ticket_promo_re_amount;
                    _map_dr["COLLECTED_PROMO_RE_TICKET_COUNT"] = _sc_id.Value.TicketList.m_total_ticket_promo_re_count;
                    _map_dr["COLLECTED_PROMO_NR_TICKET_AMOUNT"] = _sc_id.Value.TicketList.m_total_ticket_promo_nr_amount;
                    _map_dr["COLLECTED_PROMO_NR_TICKET_COUNT"] = _sc_id.Value.TicketList.m_total_ticket_promo_nr_count;
                    // Zeros rather than nulls let CheckToDeleteIfOnlyFileAndZeroValue add up the
                    // amounts of file-only rows with Convert.ToDecimal, which throws on DBNull.
                    _map_dr["EXPECTED_BILLS"] = 0;
                    _map_dr["EXPECTED_TICKETS"] = 0;

                    SoftCountData.Rows.Add(_map_dr);
                }
                return true;
            }
            catch (Exception _ex)
            {
                // Any failure, including one inside Deserialization, is logged and reported as
                // false. SoftCountData may then hold only some of its rows.
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Records one invalid ticket of a soft count in the caller's transaction. SaveImported
        /// calls it for each entry of m_soft_count_invalid.
        /// </summary>
        private Boolean InsertInvalidTicket(Int64 softCountId, Int64 userId, String ticketNumber, String rowFileId, SqlTransaction transaction)
        {             
            return DataAccessManager.SoftCountRepository.InsertInvalidTicket(softCountId, userId, ticketNumber, rowFileId, transaction);
        }

      

        /// <summary>
        /// SaveImported calls this only when m_imported_soft_count_id is 0, and calls
        /// UpdateSoftCount otherwise.
        /// </summary>
        private Boolean InsertNewSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {              
            return DataAccessManager.SoftCountRepository.InsertNewSoftCount(Trx, ref SoftCountData);
        }

        /// <summary>
        /// Used by SaveImported for a soft count that already has an id. The public UpdateSoftCount
        /// overload further down takes an id and opens its own transaction instead.
        /// </summary>
        private Boolean UpdateSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {
            return DataAccessManager.SoftCountRepository.UpdateSoftCount(Trx, ref SoftCountData);
        }

        /// <summary>
        /// Binds each SoftCount to its target money collection before the count is saved as
        /// collected. For slot machines, each id in MoneyCollections must match exactly one merged
        /// row and a SoftCount found by that row's stacker key, or the call returns false; the
        /// collection, stacker, terminal and floor are then copied onto the SoftCount. For gaming
        /// tables only the checked merged rows are used. They are matched to SoftCounts by gaming
        /// table id, and only the collection and floor are set.
        /// </summary>
        private Boolean UpdateSoftCountClass(ref DataTable MergedCollection, ref ImportedSoftCounts SoftCountObject, List<Int64> MoneyCollections, FileCollection.ImportId MachineIdType, Boolean CollectionGT)
        {
            try
            {
                if (!CollectionGT)
                {
                    DataRow[] datarows;
                    String _stacker;
                    SoftCount _soft_count;

                    foreach (Int64 moneyCollectionId in MoneyCollections)
                    {
                        datarows = MergedCollection.Select("COLLECTION_ID = " + moneyCollectionId);
                        // Zero rows or several rows for one collection stop the binding with
                        // false. SoftCounts bound earlier in the loop stay bound.
                        if (datarows.Length != 1)
                        {
                            return false;
                        }

                        // GetStackerByMC reads STACKER_ID, BASE_NAME or FLOOR_ID according to
                        // MachineIdType, which is how m_soft_count is keyed.
                        _stacker = GetStackerByMC(ref MergedCollection, (Int64)datarows[0]["COLLECTION_ID"], MachineIdType);
                        if (!SoftCountObject.GetSoftCount(_stacker, out _soft_count))
                        {
                            return false;
                        }

                        _soft_count.m_target_collection_id = (Int64)datarows[0]["COLLECTION_ID"];
                        // A null STACKER_ID becomes 0. TERMINAL_ID and FLOOR_ID are taken as they
                        // are, so a null TERMINAL_ID throws and the call returns false.
                        _soft_count.m_target_stacker_id = Convert.ToInt64(datarows[0].IsNull("STACKER_ID") ? 0 : datarows[0]["STACKER_ID"]);
                        _soft_count.m_target_terminal_id = Convert.ToInt64(datarows[0]["TERMINAL_ID"]);
                        _soft_count.m_target_floor_id = datarows[0]["FLOOR_ID"].ToString();
                    }
                }
                else
                {
                    // RowFilter is set on the table's DefaultView, so the filter also stays on the
                    // caller's table view. ToTable copies only the rows whose CHECKED is true.
                    DataView _dv = MergedCollection.DefaultView;
                    _dv.RowFilter = "CHECKED = 1";
                    DataTable _filtered_merged_collection = _dv.ToTable();
                    DataTable _gamingTables = new DataTable();
                    FillSoftCountAllGamingTables(ref _gamingTables);
                    foreach (DataRow _terminal in _filtered_merged_collection.Rows)
                    {
                        // Every SoftCount whose target gaming table equals the row's TERMINAL_ID
                        // takes that row's collection and floor. A SoftCount with no matching row
                        // keeps its old target.
                        foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCountObject.m_soft_count)
                        {
                            Int64 terminal = Convert.ToInt64(_terminal["TERMINAL_ID"]);

                            if (terminal == _sc_id.Value.m_target_gaming_table_id)
                            {
                                _sc_id.Value.m_target_collection_id = Convert.ToInt64(_terminal["COLLECTION_ID"]);
                                _sc_id.Value.m_target_floor_id = _terminal["FLOOR_ID"].ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                // An error stops the binding part way through. SoftCounts changed before the error
                // keep their new targets.
                Log.Exception(_ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether a collection whose totals balance still differs in its detail. It builds
        /// the detail in collect mode, with RemoveWithOutCollectionId true and the slot machine
        /// path, and sets SendedDifferences at the first bill or ticket row that disagrees. It
        /// leaves Sended when no row disagrees, and returns false when the detail cannot be built.
        /// </summary>
        private Boolean CheckBalanceUnBalanceDetail(SOFT_COUNT_DATA_DETAIL SoftCountDataDetail, FileCollection.ImportId MachineIdType, ImportedSoftCounts SoftCountObject, SoftCountDefinitions.COLLECTION_MODE CollectionMode, FileCollection.SoftCountStatus SoftCountStatus, out Cages.CageStatus _status_collection)
        {
            _status_collection = Cages.CageStatus.Sended;
            DataTable _softcount_detail = new DataTable();

            try
            {
                if (GetSoftCountCollectionsDetail(SoftCountDataDetail, true, MachineIdType, SoftCountObject, ref _softcount_detail, SoftCountStatus, CollectionMode, false))
                {
                    foreach (DataRow _dr in _softcount_detail.Rows)
                    {
                        // TYPE is compared as text against the enum's numeric value, so the column
                        // can hold either an integer or its string form.
                        if (_dr["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL).ToString())
                        {
                            // A bill row differs when only one side has a quantity and that
                            // quantity is above zero, for example expected null and collected 3.
                            if ((_dr.IsNull("EXPECTED_BILLS_DENOMINATION_QUANTITY") && !_dr.IsNull("COLLECTED_BILLS_DENOMINATION_QUANTITY") && Convert.ToInt32(_dr["COLLECTED_BILLS_DENOMINATION_QUANTITY"]) > 0)
                                || (_dr.IsNull("COLLECTED_BILLS_DENOMINATION_QUANTITY") && !_dr.IsNull("EXPECTED_BILLS_DENOMINATION_QUANTITY") && Convert.ToInt32(_dr["EXPECTED_BILLS_DENOMINATION_QUANTITY"]) > 0))
                            {
                                _status_collection = Cages.CageStatus.SendedDifferences;
                                return true;
                            }
                            else
                            {
                                // When both sides are present, a collected quantity above zero
                                // that is not equal to the expected one is a difference; for
                                // example, 4 collected against 5 expected for one denomination.
                                if (Convert.ToInt32(_dr["COLLECTED_BILLS_DENOMINATION_QUANTITY"]) > 0 && !(Convert.ToInt32(_dr["COLLECTED_BILLS_DENOMINATION_QUANTITY"]) == Convert.ToInt32(_dr["EXPECTED_BILLS_DENOMINATION_QUANTITY"])))
                                {
                                    _status_collection = Cages.CageStatus.SendedDifferences;
                                    return true;
                                }
                            }
                        }
                        if (_dr["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).ToString())

                        {
                            // Only ticket rows whose TICKET_COLLECTED is null or not above 0 are
                            // checked. Any status other than ALLOW_COLLECTION then marks the
                            // collection as having differences.
                            if (_dr.IsNull("TICKET_COLLECTED") || ( !_dr.IsNull("TICKET_COLLECTED") && !(Convert.ToInt64(_dr["TICKET_COLLECTED"]) > 0)))
                            {
                                // TICKET_STATUS is unboxed straight to the enum, so it must hold
                                // the enum or Int32 value that GetSoftCountCollectionsDetail
                                // writes.
                                if ((SoftCountDefinitions.STATUS_TICKET)_dr["TICKET_STATUS"] != SoftCountDefinitions.STATUS_TICKET.ALLOW_COLLECTION)
                                {
                                    _status_collection = Cages.CageStatus.SendedDifferences;
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Chooses the merge status of a row after an edit. An empty collection id, which includes
        /// a null COLLECTION_ID turned into text, gives IMPORTED_NO_COLLECTOR, and a row that was
        /// NON_IMPORT becomes IMPORTED. Otherwise the row is IMPORTED only when FileId is still a
        /// key of m_soft_count, and NON_IMPORT if not. Errors also fall back to NON_IMPORT.
        /// </summary>
        private SoftCountDefinitions.STATUS_DATA_CENTRAL GetNewStatusCollection(String FileId, String CollectionId, SoftCountDefinitions.STATUS_DATA_CENTRAL StatusOld, ImportedSoftCounts SoftCountObject)
        {
            try
            {
                if (String.IsNullOrEmpty(CollectionId))
                {
                    return SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR;
                }
                if (StatusOld == SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT)
                {
                    return SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED;
                }

                // TryGetValue overwrites the new SoftCount; only its boolean result is used here.
                SoftCount _sc = new SoftCount(DataAccessManager);
                if (SoftCountObject.m_soft_count.TryGetValue(FileId, out _sc))
                {
                    return SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED;
                }
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT;
        }

        /// <summary>
        /// Re-keys m_soft_count after a file entry moves to another row. When both ids are present
        /// the two SoftCounts swap keys and machine ids, so A to x and B to y become A to y and B
        /// to x. When only PreviousId is present, its SoftCount moves under NewId. When PreviousId
        /// is absent nothing changes and true is still returned.
        /// </summary>
        private Boolean EditSoftCountObj(String PreviousId, String NewId, ref ImportedSoftCounts SoftCountObject)
        {
            try
            {
                SoftCount sc_new_aux = new SoftCount(DataAccessManager);
                SoftCount sc_old_aux = new SoftCount(DataAccessManager);
                if (SoftCountObject.m_soft_count.TryGetValue(NewId, out sc_new_aux) && SoftCountObject.m_soft_count.TryGetValue(PreviousId, out sc_old_aux))
                {
                    sc_new_aux.m_soft_count_machine_id = PreviousId;
                    sc_old_aux.m_soft_count_machine_id = NewId;
                    // Both keys are removed before either is added, because Dictionary.Add throws
                    // when the key already exists.
                    SoftCountObject.m_soft_count.Remove(NewId);
                    SoftCountObject.m_soft_count.Remove(PreviousId);
                    SoftCountObject.m_soft_count.Add(NewId, sc_old_aux);
                    SoftCountObject.m_soft_count.Add(PreviousId, sc_new_aux);


                }
                else if (SoftCountObject.m_soft_count.TryGetValue(PreviousId, out sc_new_aux))
                {
                    sc_new_aux.m_soft_count_machine_id = NewId;
                    SoftCountObject.m_soft_count.Remove(PreviousId);
                    SoftCountObject.m_soft_count.Add(NewId, sc_new_aux);
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Records one ticket as discarded against a soft count and a money collection. A TICKET_ID
        /// that is null or not an Int64 number gives false without a database call, and
        /// CollectSoftCounts then stops.
        /// </summary>
        private Boolean InsertDiscardedTickets(DataRow DataRow, Int64 SoftCountId, Int64 MoneyCollectionId, SqlTransaction Trx)
        {
            Int64 _ticket_id;

            try
            {
                if (Int64.TryParse(DataRow["TICKET_ID"].ToString(), out _ticket_id))
                {
                    return DataAccessManager.TicketsRepository.InsertDiscardedTickets(_ticket_id, SoftCountId, MoneyCollectionId, Trx);
                }


            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        #region Update cage movements and soft counts.
        /// <summary>
        /// Runs the cage movement step of a collection in order. It reads the movements of the
        /// given collections, sets NEW_STATUS on each one from the balance check, and writes them
        /// with the user and cage session. Each step must succeed before the next runs.
        /// CageMovements goes back to the caller, which later uses it for ticket updates and gaming
        /// table detail inserts.
        /// </summary>
        private bool UpdateCageMovements(List<Int64> MoneyCollections, Int32 UserId, Int64 CageSession, out DataTable CageMovements, FileCollection.ImportId MachineIdType, String MergedField, ref ImportedSoftCounts SoftCountObject, ref DataTable MergedCollection, SoftCountDefinitions.COLLECTION_MODE CollectionMode, FileCollection.SoftCountStatus SoftCountStatus, DB_TRX Trx, bool CollectionGT)
        {
            if (GetSoftCountCageMovements(MoneyCollections, CollectionGT, out CageMovements, Trx.SqlTransaction))
            {
                if (ProcessCageMovements(CageMovements, MoneyCollections, MachineIdType, MergedField, ref SoftCountObject, ref MergedCollection, CollectionMode, SoftCountStatus, CollectionGT))
                {
                    if (UpdateCageMovements(CageMovements, UserId, CageSession, CollectionGT, Trx.SqlTransaction))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Reads the cage movements linked to the given money collections in the caller's
        /// transaction. CollectionGT is passed through to the repository.
        /// </summary>
        private bool GetSoftCountCageMovements(List<Int64> MoneyCollections, Boolean CollectionGT, out DataTable CageMovements, SqlTransaction SqlTrx)
        {
            return DataAccessManager.CageMovementRepository.GetCageMovementFromMoneyCollectionIds(MoneyCollections, CollectionGT, out CageMovements, SqlTrx);
        }
        /// <summary>
        /// Fills NEW_STATUS on every cage movement row. All rows must be in PENDING, OK or the
        /// literal -1 status, and the MC_COLLECTION_ID of every movement must have a status from
        /// GetCollectedSoftCountWithStatus. The first failure returns false and leaves the rows
        /// filled up to that point.
        /// </summary>
        private bool ProcessCageMovements(DataTable CageMovements
                                         , List<Int64> MoneyCollections
                                         , FileCollection.ImportId MachineIdType
                                         , String MergedField
                                         , ref ImportedSoftCounts SoftCountObject
                                         , ref DataTable MergedCollection
                                         , SoftCountDefinitions.COLLECTION_MODE CollectionMode
                                         , FileCollection.SoftCountStatus SoftCountStatus
                                         , Boolean CollectionGT)
        {
            // The enum values are written as numbers into a DataTable filter. Comparing the
            // filtered count with the full row count shows whether any movement has another
            // status.
            string query = " CGM_STATUS IN ( " + (Int32)CAGE_MOVEMENT_STATUS.PENDING + " , " + (Int32)CAGE_MOVEMENT_STATUS.OK + ", -1) ";
            try
            {
                //Validate status of CageMovements
                if (CageMovements.Select(query).Length != (CageMovements.Rows.Count))
                {
                    return false;
                }
                Dictionary<Int64, Cages.CageStatus> cageInformationList;
                if (!GetCollectedSoftCountWithStatus(MoneyCollections, MachineIdType, MergedField, ref MergedCollection, SoftCountObject, CollectionMode, SoftCountStatus, CollectionGT, out cageInformationList))
                {
                    return false;
                }

                Cages.CageStatus _status;

                foreach (DataRow row in CageMovements.Rows)
                {
                    // MC_COLLECTION_ID must hold Int64 for the unboxing cast. The status is stored
                    // as its int value.
                    if (cageInformationList.TryGetValue((Int64)row["MC_COLLECTION_ID"], out _status))
                        row["NEW_STATUS"] = (int)_status;
                    else
                        return false;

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
        /// Writes the movements with their NEW_STATUS, the user and the cage session in the
        /// caller's transaction.
        /// </summary>
        private bool UpdateCageMovements(DataTable Movements, Int32 UserId, Int64 CageSession, Boolean CollectionGT, SqlTransaction SqlTrx)
        {
            return DataAccessManager.CageMovementRepository.GetUpdateCageMovements(Movements, UserId, CageSession, CollectionGT, SqlTrx);
        }

        /// <summary>
        /// Runs the money collection step. It reads the collections, fills each row's new status,
        /// collected totals, partial type and working day, and writes them with the file ids. As in
        /// the cage movement step, each stage must succeed before the next one runs.
        /// </summary>
        private bool UpdateSoftCountsMoneyCollections(List<Int64> MoneyCollections,
                                                      FileCollection.PartialCollectionType PartialType,
                                                      FileCollection.PartialCollectionType KeepingImportData,
                                                      Int64 File1,
                                                      Int64 File2,
                                                      Int32 UserId,
                                                      FileCollection.ImportId MachineIdType,
                                                      String MergedField,
                                                      ImportedSoftCounts SoftCountObject,
                                                      ref DataTable MergedCollectionSoftCount,
                                                      SoftCountDefinitions.COLLECTION_MODE CollectionMode,
                                                      FileCollection.SoftCountStatus SoftCountStatus,
                                                      DateTime WorkingDay,
                                                      DB_TRX Trx,
                                                      Boolean CollectionGT)
        {
            DataTable _dt_money_collections;
            if (GetSoftCountMoneyCollections(MoneyCollections, out _dt_money_collections, Trx.SqlTransaction))
            {
                if (ProcessMoneyCollections(MoneyCollections,
                                            _dt_money_collections,
                                            ref MergedCollectionSoftCount,
                                            PartialType,
                                            UserId,
                                            MachineIdType,
                                            MergedField,
                                            SoftCountObject,
                                            CollectionMode,
                                            KeepingImportData,
                                            SoftCountStatus,
                                            WorkingDay,
                                            CollectionGT))
                {
                    if (UpdateMoneyCollections(_dt_money_collections, KeepingImportData, PartialType, File1, File2, UserId, Trx.SqlTransaction))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the MC_* rows of the given collections in the caller's transaction.
        /// ProcessMoneyCollections edits them in memory before they are written.
        /// </summary>
        private bool GetSoftCountMoneyCollections(List<Int64> MoneyCollections, out DataTable DTMoneyCollections, SqlTransaction SqlTrx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollections(MoneyCollections, out DTMoneyCollections, SqlTrx);
        }
        /// <summary>
        /// Computes the values written to each money collection. Every collection must still be
        /// OPEN, except for gaming table collections in cage auto mode. For each row the SoftCount
        /// is found by the merged row's key, and the status comes from the balance check. Collected
        /// amounts start from the SoftCount totals; under partial close they may be replaced by the
        /// PARTIAL_COLLECTED_* values of the merged row.
        /// </summary>
        private bool ProcessMoneyCollections(List<Int64> MoneyCollectionIds,
                                             DataTable MoneyCollections,
                                             ref DataTable MergedCollectionSoftCount,
                                             FileCollection.PartialCollectionType PartialType,
                                             Int32 UserId,
                                             FileCollection.ImportId MachineIdType,
                                             String MergedField,
                                             ImportedSoftCounts SoftCountObject,
                                             SoftCountDefinitions.COLLECTION_MODE CollectionMode,
                                             FileCollection.PartialCollectionType KeepingImportData,
                                             FileCollection.SoftCountStatus SoftCountStatus,
                                             DateTime WorkingDay,
                                             Boolean CollectionGT)
        {
            DataRow[] datarows;
            SoftCount _soft_count;
            String _stacker;
            Dictionary<Int64,Cages.CageStatus> cageInformationList;
            Cages.CageStatus _status;

            FileCollection.PartialCollectionType _partial_type;

            decimal _collected_bills = 0;
            Int64 _collected_bills_count = 0;
            decimal _collected_tickets = 0;
            decimal _collected_tickets_count = 0;

            // Filter for rows still OPEN. Comparing its count with Rows.Count shows whether any
            // row is in another status.
            String query = " MC_STATUS = " + (Int32)TITO_MONEY_COLLECTION_STATUS.OPEN;
            try
            {
                // Only gaming table collections in cage auto mode skip the OPEN check.
                if (!CollectionGT || !WELVOLIA.Common.Cage.IsCageAutoMode())
                {
                    //Validate that all are Open
                    if (MoneyCollections.Select(query).Length != (MoneyCollections.Rows.Count))
                    {
                        return false;
                    }
                }
                //Validate status
                if (!GetCollectedSoftCountWithStatus(MoneyCollectionIds, MachineIdType, MergedField, ref MergedCollectionSoftCount, SoftCountObject, CollectionMode, SoftCountStatus, CollectionGT, out cageInformationList))
                {
                    return false;
                }

                foreach (DataRow dr in MoneyCollections.Rows)
                {
                    // MC_COLLECTION_ID is formatted straight into the filter, for example
                    // "COLLECTION_ID = 42". A collection with no merged row stops the step.
                    datarows = MergedCollectionSoftCount.Select("COLLECTION_ID = " + dr["MC_COLLECTION_ID"]);
                    // A null MC_PARTIAL_TYPE means NONE, and a PARTIAL_NON_IMPORT call overrides
                    // whatever the row holds.
                    _partial_type = dr.IsNull("MC_PARTIAL_TYPE") ? FileCollection.PartialCollectionType.NONE : (FileCollection.PartialCollectionType)dr["MC_PARTIAL_TYPE"];
                    _partial_type = PartialType == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT ? PartialType : _partial_type;
                    if (datarows.Length == 0)
                    {
                        return false;
                    }

                    switch (MachineIdType)
                    {
                        case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                            // The key must match how m_soft_count was keyed: gaming tables use
                            // TABLE_CODE, and slot machines use STACKER_ID, BASE_NAME or FLOOR_ID.
                            // An unknown id type fails the step.
                            _stacker = CollectionGT ? datarows[0]["TABLE_CODE"].ToString() : datarows[0]["STACKER_ID"].ToString();
                            break;

                        case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            _stacker = datarows[0]["BASE_NAME"].ToString();
                            break;

                        case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                            _stacker = datarows[0]["FLOOR_ID"].ToString();
                            break;

                        default:
                            return false;
                    }

                    if (!SoftCountObject.GetSoftCount(_stacker, out _soft_count))
                    {
                        return false;
                    }

                    if (!cageInformationList.TryGetValue((Int64)dr["MC_COLLECTION_ID"], out _status))
                    {
                        return false;
                    }

                    // These defaults are the full imported totals. Only the partial branches below
                    // replace them.
                    _collected_bills = _soft_count.TotalBillsAmount;
                    _collected_bills_count = _soft_count.TotalBillsCount;
                    _collected_tickets = _soft_count.TicketList.m_total_tickets_amount;
                    _collected_tickets_count = _soft_count.TicketList.m_total_tickets_count;

                    // Partial adjustments apply only when partial close is enabled and the call
                    // itself is partial. KeepingImportData, when it is not NONE, takes the place
                    // of the row's partial type.
                    if (WELVOLIA.CommonA.Misc.IsSoftCountPartialClose() && PartialType != FileCollection.PartialCollectionType.NONE)
                    {
                        _partial_type = KeepingImportData != FileCollection.PartialCollectionType.NONE ? KeepingImportData : _partial_type;
                        switch (_partial_type)
                        {
                            // With no stored type, the type comes from the SoftCount's lists.
                            // Bills only gives PARTIAL_IMPORT_BILLS, tickets only gives
                            // PARTIAL_IMPORT_TICKETS, and both or neither keeps NONE.
                            case FileCollection.PartialCollectionType.NONE:

                                if (_soft_count.m_bills_list.Count > 0 && _soft_count.m_tickets_list.Count == 0)
                                {
                                    _partial_type = FileCollection.PartialCollectionType.PARTIAL_IMPORT_BILLS;
                                }
                                else if (_soft_count.m_bills_list.Count == 0 && _soft_count.m_tickets_list.Count > 0)
                                {
                                    _partial_type = FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS;
                                }

                                break;

                            case FileCollection.PartialCollectionType.PARTIAL_IMPORT_BILLS:
                                // A bill partial becomes PARTIAL_IMPORT_AND_MANUAL unless import
                                // data is being kept, and its bill totals come from the merged
                                // row. TryParse writes 0 when the text does not parse, which
                                // replaces the SoftCount total.
                                _partial_type = (KeepingImportData == FileCollection.PartialCollectionType.NONE ? FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL : _partial_type);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_BILL_AMOUNT"].ToString(), out _collected_bills);
                                Int64.TryParse(datarows[0]["PARTIAL_COLLECTED_BILL_COUNT"].ToString(), out _collected_bills_count);
                                break;
                            case FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS:
                                // Same pattern for tickets: amount and count come from the merged
                                // row's PARTIAL_COLLECTED_TICKETS_* columns, and a value that does
                                // not parse becomes 0.
                                _partial_type = (KeepingImportData == FileCollection.PartialCollectionType.NONE ? FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL : _partial_type);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_TICKETS_AMOUNT"].ToString(), out _collected_tickets);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_TICKETS_COUNT"].ToString(), out _collected_tickets_count);
                                // The ticket breakdowns are written straight into the shared
                                // SoftCount, so later readers see the partial values.
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_RE_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_re_amount);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_RE_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_re_count);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_re_amount);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_re_count);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_nr_amount);
                                Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_nr_count);
                                break;
                            case FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT:
                                // For a manual partial, the file ids decide which side comes from
                                // the merged row. A first file id of 0 with a second id takes
                                // bills, and a first id with no second takes tickets. With both
                                // ids set, or neither, the imported totals stay.
                                _partial_type = (KeepingImportData == FileCollection.PartialCollectionType.NONE ? FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL : _partial_type);
                                if (SoftCountObject.m_file1_id == 0 && SoftCountObject.m_file2_id > 0)//Bill
                                {
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_BILL_AMOUNT"].ToString(), out _collected_bills);
                                    Int64.TryParse(datarows[0]["PARTIAL_COLLECTED_BILL_COUNT"].ToString(), out _collected_bills_count);
                                }
                                else if (SoftCountObject.m_file1_id > 0 && SoftCountObject.m_file2_id == 0)//Ticket
                                {
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_TICKETS_AMOUNT"].ToString(), out _collected_tickets);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_TICKETS_COUNT"].ToString(), out _collected_tickets_count);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_RE_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_re_amount);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_RE_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_re_count);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_re_amount);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_re_count);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_nr_amount);
                                    Decimal.TryParse(datarows[0]["PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT"].ToString(), out _soft_count.TicketList.m_total_ticket_promo_nr_count);
                                }
                                break;
                        }
                    }

                    // All changes here are made in memory on the fetched rows;
                    // UpdateMoneyCollections writes them afterwards.
                    dr["MC_USER_ID"] = UserId;
                    dr["MC_COLLECTION_DATETIME"] = WGDB.Now;
                    // NEW_STATUS holds the money collection status mapped from the cage status;
                    // for example, SendedDifferences becomes CLEARED_WITH_DIFFERENCES.
                    dr["NEW_STATUS"] = (int)ConvertCageStatusToMoneyCollectionStatus(_status);
                    dr["MC_COLLECTED_BILL_AMOUNT"] = _collected_bills;
                    dr["MC_COLLECTED_BILL_COUNT"] = _collected_bills_count;
                    dr["MC_COLLECTED_TICKET_AMOUNT"] = _collected_tickets;
                    dr["MC_COLLECTED_TICKET_COUNT"] = _collected_tickets_count;
                    dr["MC_COLLECTED_RE_TICKET_AMOUNT"] = _soft_count.TicketList.m_total_ticket_re_amount;
                    dr["MC_COLLECTED_RE_TICKET_COUNT"] = _soft_count.TicketList.m_total_ticket_re_count;
                    dr["MC_COLLECTED_PROMO_RE_TICKET_AMOUNT"] = _soft_count.TicketList.m_total_ticket_promo_re_amount;
                    dr["MC_COLLECTED_PROMO_RE_TICKET_COUNT"] = _soft_count.TicketList.m_total_ticket_promo_re_count;
                    dr["MC_COLLECTED_PROMO_NR_TICKET_AMOUNT"] = _soft_count.TicketList.m_total_ticket_promo_nr_amount;
                    dr["MC_COLLECTED_PROMO_NR_TICKET_COUNT"] = _soft_count.TicketList.m_total_ticket_promo_nr_count;
                    dr["MC_PARTIAL_TYPE"] = (int)_partial_type;
                    // The working day is stored as the integer formed by its yyyyMMdd digits.
                    dr["MC_WORKING_DAY"] = Int32.Parse(WorkingDay.ToString("yyyyMMdd"));
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }

        }
        /// <summary>
        /// Maps a cage result onto a money collection status: Sended gives CLEARED, either
        /// difference status gives CLEARED_WITH_DIFFERENCES, and any other value gives OPEN.
        /// </summary>
        private TITO_MONEY_COLLECTION_STATUS ConvertCageStatusToMoneyCollectionStatus(Cages.CageStatus _cage_status)
        {
            switch (_cage_status)
            {
                case Cages.CageStatus.Sended:
                    return TITO_MONEY_COLLECTION_STATUS.CLEARED;
                case Cages.CageStatus.SendedDifferences:
                case Cages.CageStatus.SendedClosedDifferences:
                    return TITO_MONEY_COLLECTION_STATUS.CLEARED_WITH_DIFFERENCES;
            }

            return TITO_MONEY_COLLECTION_STATUS.OPEN;
        }

        /// <summary>
        /// Writes the edited money collection rows, with the partial settings and file ids, in the
        /// caller's transaction.
        /// </summary>
        private bool UpdateMoneyCollections(DataTable MoneyCollections, FileCollection.PartialCollectionType KeepingImportData, FileCollection.PartialCollectionType PartialType, Int64 File1, Int64 File2, Int32 UserId, SqlTransaction SqlTrx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetUpdateMoneyCollections(MoneyCollections, KeepingImportData, PartialType, File1, File2, UserId, SqlTrx);
        }

        /// <summary>
        /// Inserts the bill and ticket detail rows in the caller's transaction. A concurrency error
        /// and any other error are both logged and give false.
        /// </summary>
        private bool InsertMoneyCollectionDetails(DataTable CollectionDetails, System.Data.SqlClient.SqlTransaction _sql_trx)
        {
            try
            {
                return DataAccessManager.MoneyCollectionRepository.InsertMoneyCollectionDetails(CollectionDetails, _sql_trx);
            }
            catch (DBConcurrencyException _ex)
            {
                Log.Exception(_ex);
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }
        /// <summary>
        /// Used only for gaming tables: inserts detail rows linked to the cage movements, in the
        /// soft count's currency.
        /// </summary>
        private bool InsertCageMovementDetails(DataTable CollectionDetails, DataTable CageMovements, String IsoCode, System.Data.SqlClient.SqlTransaction _sql_trx)
        {
            try
            {
                return DataAccessManager.MoneyCollectionRepository.InsertCageMovementDetails(CollectionDetails, CageMovements, IsoCode, _sql_trx);
            }
            catch (DBConcurrencyException _ex)
            {
                Log.Exception(_ex);
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Used only for gaming tables: passes the whole merged table and the working day to the
        /// repository's pending-to-collect processing, in the caller's transaction.
        /// </summary>
        private bool ProcessPendingToCollectMoneyCollectionAndCageMovements(DataTable MergedCollection, DateTime WorkingDay, System.Data.SqlClient.SqlTransaction _sql_trx)
        {
            try
            {
                return DataAccessManager.MoneyCollectionRepository.ProcessPendingToCollectMoneyCollectionAndCageMovements(MergedCollection, WorkingDay, _sql_trx);
            }
            catch (DBConcurrencyException _ex)
            {
                Log.Exception(_ex);
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Finds the SoftCount for one detail entry and returns a copy of its detail table. The key
        /// is built the same way m_soft_count is keyed: stacker id, or the terminal's base name or
        /// floor id, for slot machines, and the gaming table's code, name or floor id otherwise.
        /// When no SoftCount has that key, the method returns false with a fresh SoftCount and an
        /// empty detail table that has the right columns.
        /// </summary>
        private Boolean GetSoftCountImportFileDetail(SOFT_COUNT_DATA_DETAIL DataDetailEntry, FileCollection.ImportId MachineIdType, ImportedSoftCounts SoftCountData, Boolean CollectionGT, out DataTable SoftCountDataDetail, out SoftCount ProcessedSoftCount)
        {
            SoftCountDataDetail = new DataTable();
            Int64 _terminal_id = 0;
            String _base_name = string.Empty;
            String _floor_id = string.Empty;
            String _stacker_id = string.Empty;
            ProcessedSoftCount = new SoftCount(DataAccessManager);

            try
            {
                if (!CollectionGT)
                {
                    switch (MachineIdType)
                    {
                        case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                            // StackerId is turned into text so it matches the dictionary keys; for
                            // example, 1234 becomes "1234".
                            _stacker_id = DataDetailEntry.StackerId.ToString();
                            break;
                        case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            _terminal_id = DataDetailEntry.TerminalId;
                            // A terminal that is not found leaves the key empty, and the lookup
                            // below then decides.
                            if (GetSoftCountOneTerminalBaseNameFloorId(_terminal_id, out _base_name, out _floor_id))
                            {
                                _stacker_id = _base_name;
                            }
                            break;
                        case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                            _terminal_id = DataDetailEntry.TerminalId;
                            if (GetSoftCountOneTerminalBaseNameFloorId(_terminal_id, out _base_name, out _floor_id))
                            {
                                _stacker_id = _floor_id;
                            }
                            break;
                    }
                }
                else
                {
                    DataTable SoftCountAllGamingTables = new DataTable();
                    FillSoftCountAllGamingTables(ref SoftCountAllGamingTables);
                    // If no gaming table has that id, _rows[0] throws. The error is logged and
                    // false is returned with the empty table set at the start.
                    DataRow[] _rows = SoftCountAllGamingTables.Select("GAMING_TABLE_ID = " + DataDetailEntry.TerminalId);

                    switch (MachineIdType)
                    {
                        case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                            _stacker_id = _rows[0]["TABLE_CODE"].ToString();
                            break;
                        case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            _stacker_id = _rows[0]["NAME"].ToString();
                            break;
                        default:
                            _stacker_id = _rows[0]["FLOOR_ID"].ToString();
                            break;
                    }
                }

                if (!SoftCountData.m_soft_count.TryGetValue(_stacker_id, out ProcessedSoftCount))
                {
                    ProcessedSoftCount = new SoftCount(DataAccessManager);
                    SoftCountDataDetail = ProcessedSoftCount.CreateSoftCountDetailsDatatable();

                    return false;
                }
                else
                {
                    // Copy gives the caller its own table, so the edits
                    // GetSoftCountCollectionsDetail makes never reach the SoftCount's stored
                    // details.
                    SoftCountDataDetail = ProcessedSoftCount.SoftCountDetails.Copy();
                }


                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        #region Update collected tickets and cage movements.
        /// <summary>
        /// Stamps each ticket row with the cage movement of its collection. The movement map is
        /// keyed by MC_COLLECTION_ID, so two movements for one collection make Add throw. A ticket
        /// whose COLLECTION_ID has no movement fails the whole step.
        /// </summary>
        private Boolean AddCageMovementToCollectedTickets(DataTable Tickets, DataTable CageMovements)
        {
            Dictionary<Int64, Int64> _movementsDictionary = new Dictionary<Int64, Int64>();
            try
            {
                Int64 _movement_id;
                foreach (DataRow _row in CageMovements.Rows)
                {
                    _movementsDictionary.Add((Int64)_row["MC_COLLECTION_ID"], (Int64)_row["CGM_MOVEMENT_ID"]);
                }
                foreach (DataRow _row in Tickets.Rows)
                {
                    if (!_movementsDictionary.TryGetValue((Int64)_row["COLLECTION_ID"], out _movement_id))
                    {
                        return false;
                    }
                    _row["CAGE_MOVEMENT_ID"] = _movement_id;
                }
                return true;

            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }
        /// <summary>
        /// Updates the collected tickets after tagging them with their cage movements. Before the
        /// update, copies of rows whose TICKET_COLLECTED is above 0 go into TicketErrors, so that
        /// after a failure the caller can tell that some tickets were already claimed. The time of
        /// each phase is logged, and the last two timings are logged in the finally block whatever
        /// the outcome.
        /// </summary>
        private bool UpdateCollectedTickets(DataTable Tickets, DataTable CageMovements, SqlTransaction SqlTrx, out DataTable TicketErrors)
        {
            Stopwatch _sw_button;
            Stopwatch _total;

            _total = Stopwatch.StartNew();
            _sw_button = Stopwatch.StartNew();
            Log.Message("   ----------------------------------------------------------------");
            Log.Message("   08.UpdateCollectedTickets - Start");
            // Clone gives TicketErrors the same columns and no rows. It is returned even when the
            // update fails.
            TicketErrors = Tickets.Clone();

            try
            {
                // ISNULL treats a null TICKET_COLLECTED as 0, so only rows with a positive value
                // match.
                foreach (DataRow row in Tickets.Select("ISNULL(TICKET_COLLECTED,0) >0"))
                {
                    TicketErrors.ImportRow(row);
                }
                _sw_button.Stop();
                Log.Message(string.Format("   08.UpdateCollectedTickets - 01.ImportRow - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                _sw_button = Stopwatch.StartNew();
                if (!AddCageMovementToCollectedTickets(Tickets, CageMovements))
                {
                    return false;
                }
                _sw_button.Stop();
                Log.Message(string.Format("   08.UpdateCollectedTickets - 02.SetCageMovementId - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                _sw_button = Stopwatch.StartNew();
                // The stopwatch restarted just above is stopped and logged in the finally block as
                // phase 03.
                return DataAccessManager.TicketsRepository.UpdateCollectedTickets(Tickets, CageMovements, SqlTrx);
            }
            catch (DBConcurrencyException _ex)
            {
                Log.Exception(_ex);
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            finally
            {
                _sw_button.Stop();
                Log.Message(string.Format("   08.UpdateCollectedTickets - 03.UpdateCollectedTickets - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                _total.Stop();
                Log.Message(string.Format("   08.UpdateCollectedTickets - End - TotalEllapsed:{0} ms.", _total.ElapsedMilliseconds));
                Log.Message("   ----------------------------------------------------------------");
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Writes the denomination totals summed by GetAllSumCollectionDenom in the caller's
        /// transaction.
        /// </summary>
        private bool UpdateCageStock(DataTable CageStock, System.Data.SqlClient.SqlTransaction SqlTrx)
        {
            return DataAccessManager.CageStockRepository.GetUpdateCageStock(CageStock, SqlTrx);
        }

        /// <summary>
        /// Used only for slot machines: posts the collected money to the cashier side in a fixed
        /// order. It loads the cashier rows for the collections, fills their amounts from the
        /// SoftCounts, inserts mobile bank and cashier deposit movements, updates the cage meters
        /// and then closes the sessions. The first failure stops the chain.
        /// </summary>
        private Boolean UpdateMobileBankCashierMovementsAndCageMeters(List<Int64> MoneyCollectionsIds, ref DataTable MergedCollection, ref ImportedSoftCounts SoftCountObject, FileCollection.ImportId MachineIdType, Int32 UserID, String UserName, System.Data.SqlClient.SqlTransaction Trx)
        {
            DataTable _money_collections;

            if (!GetMBMoneyCollections(MoneyCollectionsIds, out _money_collections, Trx))
            {
                return false;
            }

            if (!FillMBAndCMData(_money_collections, ref MergedCollection, ref SoftCountObject, MachineIdType))
            {
                return false;
            }

            if (!InsertMBAndCashierMovements(_money_collections, Trx))
            {
                return false;
            }

            if (!UpdateCageMeters(_money_collections, Trx))
            {
                return false;
            }

            if (!CloseAllCollectedCashierSessions(_money_collections, UserID, UserName, Trx))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the SoftCount's bill total into AMOUNT_TO_DEPOSIT and COLLECTED_BILL_AMOUNT, and
        /// its ticket total into COLLECTED_TICKET_AMOUNT. The deposit therefore covers bills only,
        /// while the cage meters receive both amounts. A row whose stacker key has no SoftCount
        /// returns false.
        /// </summary>
        private Boolean FillMBAndCMData(DataTable MBAndCMData, ref DataTable MergedCollection, ref ImportedSoftCounts SoftCountObject, FileCollection.ImportId MachineIdType)
        {
            SoftCount _sc;

            foreach (DataRow _dr in MBAndCMData.Rows)
            {
                if (!SoftCountObject.GetSoftCount(GetStackerByMC(ref MergedCollection, (Int64)_dr["COLLECTION_ID"], MachineIdType), out _sc))
                {
                    return false;
                }

                _dr["AMOUNT_TO_DEPOSIT"] = _sc.TotalBillsAmount;
                _dr["COLLECTED_BILL_AMOUNT"] = _sc.TotalBillsAmount;
                _dr["COLLECTED_TICKET_AMOUNT"] = _sc.TicketList.m_total_tickets_amount;
            }

            return true;
        }

        /// <summary>
        /// Makes one deposit per row. The casts need SESSION_ID as Int64, TERMINAL_ID as Int32,
        /// USER_TYPE as Int16 and AMOUNT_TO_DEPOSIT as Decimal; a mismatch throws, is logged, and
        /// gives false.
        /// </summary>
        private Boolean InsertMBAndCashierMovements(DataTable CollectionTotals, SqlTransaction Trx)
        {
            try
            {
                foreach (DataRow _dr in CollectionTotals.Rows)
                {
                    if (!NACashDeposit((Int64)_dr["SESSION_ID"], (Int32)_dr["TERMINAL_ID"], (GU_USER_TYPE)(Int16)_dr["USER_TYPE"], (Currency)((Decimal)_dr["AMOUNT_TO_DEPOSIT"]), Trx))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Records one deposit into a cashier session as two movements. The first is a mobile bank
        /// movement of type NoteInAcceptor that goes from 0 to the amount. The second is an
        /// MB_DEPOSIT cashier movement that raises the session balance. The mobile bank account is
        /// found by user type and terminal name, and the session's user and terminal are read from
        /// the session itself.
        /// </summary>
        private Boolean NACashDeposit(Int64 CashierSessionId, Int32 TerminalId, GU_USER_TYPE UserType, Currency AmountToDeposit, SqlTransaction Trx)
        {
            Int64 _mb_movement_id = 0;
            Int32 _user_id = 0;
            String _user_name = "";
            Int32 _terminal_id = 0;
            String _terminal_name = "";
            Currency _session_balance = 0;
            CashierSessionInfo _cashier_session_info;
            CashierMovementsTable _cashier_movement;
            String _terminal_name_empty = "";
            MB_USER_TYPE _user_type;
            Int64 _mb_account_id;
            String _mb_holder_name = "";
            Int64 _mb_terminal_id;

            try
            {
                // A terminal id of 0 or less skips the name lookup and leaves the name empty.
                if (TerminalId > 0)
                {
                    if (!WELVOLIA.CommonA.Misc.GetTerminalName(TerminalId, out _terminal_name_empty, Trx))
                    {
                        return false;
                    }
                }

                // USER maps to SYS_ACCEPTOR, SYS_PROMOBOX stays SYS_PROMOBOX, and any other type
                // searches with ANY.
                switch (UserType)
                {
                    case GU_USER_TYPE.USER:
                        _user_type = MB_USER_TYPE.SYS_ACCEPTOR;
                        break;

                    case GU_USER_TYPE.SYS_PROMOBOX:
                        _user_type = MB_USER_TYPE.SYS_PROMOBOX;
                        break;

                    default:
                        _user_type = MB_USER_TYPE.ANY;
                        break;
                }

                // No mobile bank account for this user type and terminal name ends the deposit
                // with false.
                if (!Cashier.ReadMobileBankNoteUser(Trx, _user_type, out _mb_account_id, out _mb_holder_name, out _mb_terminal_id, _terminal_name_empty))
                {
                    return false;
                }

                //Insert movements in tables MB_MOVEMENTS and CASHIER_MOVEMENTS
                if (!WELVOLIA.Common.Cashier.GetCashierInfoBySession(CashierSessionId, Trx, out _user_id, out _user_name, out _terminal_id, out _terminal_name, out _session_balance))
                {
                    return false;
                }
                MBMovementData _mb_movement_data = new MBMovementData();
                _mb_movement_data.CashierId = _terminal_id;
                _mb_movement_data.CardId = _mb_account_id;
                _mb_movement_data.Type = MBMovementType.NoteInAcceptor;  // this type inserts a movement type Deposit in mb movements 
                _mb_movement_data.CashierSessionId = CashierSessionId;
                // The movement is recorded as starting from 0, so FinalBalance equals the deposit;
                // a deposit of 250 goes from 0 to 250.
                _mb_movement_data.InitialBalance = 0;
                _mb_movement_data.SubAmount = 0;
                _mb_movement_data.AddAmount = AmountToDeposit;
                _mb_movement_data.FinalBalance = AmountToDeposit;
                _mb_movement_data.CashierName = _terminal_name_empty;
                WELVOLIA.Common.MobileBank.DB_InsertMBCardMovement(_mb_movement_data, out _mb_movement_id, Trx);

                //Create movement in CASHIER_MOVEMENTS table to update balance to session, do not update MB account
                _cashier_session_info = new CashierSessionInfo();
                _cashier_session_info.CashierSessionId = CashierSessionId;
                _cashier_session_info.TerminalId = _terminal_id;
                _cashier_session_info.UserId = _user_id;
                _cashier_session_info.TerminalName = _terminal_name;
                _cashier_session_info.UserName = _user_name;
                // The session's own user is recorded as the one who authorized the movement.
                _cashier_session_info.AuthorizedByUserId = _cashier_session_info.UserId;
                _cashier_session_info.AuthorizedByUserName = _cashier_session_info.UserName;
                _cashier_movement = new CashierMovementsTable(_cashier_session_info);
                // Promobox deposits on a dual currency floor carry the terminal's currency, or the
                // national currency when the terminal has none.
                if (CashierInfo.IsFloorDualCurrencyEnabled() && UserType == GU_USER_TYPE.SYS_PROMOBOX)
                {
                    WELVOLIA.Common.Terminal.TerminalInfo _terminalInfo;
                    WELVOLIA.Common.Terminal.Terminal.Trx_GetTerminalInfo(TerminalId, out _terminalInfo, Trx);
                    if (string.IsNullOrEmpty(_terminalInfo.CurrencyCode))
                    {
                        _terminalInfo.CurrencyCode = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();
                    }
                    _cashier_movement.Add(0, CASHIER_MOVEMENT.MB_DEPOSIT, AmountToDeposit, _mb_account_id,
                        _mb_holder_name, "", _terminalInfo.CurrencyCode);
                }
                else
                {
                    _cashier_movement.Add(0, CASHIER_MOVEMENT.MB_DEPOSIT, AmountToDeposit, _mb_account_id,
                        _mb_holder_name);
                }

                // Save takes the caller's transaction; false here stops the deposit chain.
                if (!_cashier_movement.Save(Trx))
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

        /// <summary>
        /// Adds each row's collected bill and ticket amounts to the cage meters of its cashier
        /// session, with two meter updates per amount in the regional currency. Amounts of 0 or
        /// less are skipped, and the first failed update returns false.
        /// </summary>
        private Boolean UpdateCageMeters(DataTable MoneyCollections, SqlTransaction Trx)
        {
            try
            {
                Decimal _value;
                Decimal _level;

                foreach (DataRow _dr in MoneyCollections.Rows)
                {
                    //MBCageManualDeposit: Bills
                    if ((Decimal)_dr["COLLECTED_BILL_AMOUNT"] > 0)
                    {
                        // The two bill updates differ only in their fifth argument, 0 here and 10
                        // in the next call. The ticket updates use 0 and 9.
                        if (!DataAccessManager.CageMetersRepository.UpdateCageMeters((Decimal)_dr["COLLECTED_BILL_AMOUNT"], Decimal.Zero, (Int64)_dr["SESSION_ID"], 12, 0, GeneralParam.GetString("RegionalOptions", "CurrencyISOCode"), CageCurrencyType.Bill, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersOperationType.ADD, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersgetGetSessionMode.ByParameterId, out _value, out _level, Trx))
                        {
                            return false;
                        }

                        //GetCashDesk: Bills
                        if (!DataAccessManager.CageMetersRepository.UpdateCageMeters((Decimal)_dr["COLLECTED_BILL_AMOUNT"], Decimal.Zero, (Int64)_dr["SESSION_ID"], 12, 10, GeneralParam.GetString("RegionalOptions", "CurrencyISOCode"), CageCurrencyType.Bill, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersOperationType.ADD, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersgetGetSessionMode.ByParameterId, out _value, out _level, Trx))
                        {
                            return false;
                        }
                    }

                    //MBCageManualDeposit: Ticket
                    if ((Decimal)_dr["COLLECTED_TICKET_AMOUNT"] > 0)
                    {
                        if (!DataAccessManager.CageMetersRepository.UpdateCageMeters((Decimal)_dr["COLLECTED_TICKET_AMOUNT"], Decimal.Zero, (Int64)_dr["SESSION_ID"], 12, 0, GeneralParam.GetString("RegionalOptions", "CurrencyISOCode"), CageCurrencyType.Bill, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersOperationType.ADD, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersgetGetSessionMode.ByParameterId, out _value, out _level, Trx))
                        {
                            return false;
                        }

                        //GetCashDesk: Ticket
                        if (!DataAccessManager.CageMetersRepository.UpdateCageMeters((Decimal)_dr["COLLECTED_TICKET_AMOUNT"], Decimal.Zero, (Int64)_dr["SESSION_ID"], 12, 9, GeneralParam.GetString("RegionalOptions", "CurrencyISOCode"), CageCurrencyType.Bill, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersOperationType.ADD, Bralavia.Constants.Legacy.CageMeters.UpdateCageMetersgetGetSessionMode.ByParameterId, out _value, out _level, Trx))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Closes the cashier session of each row in turn. The first failure stops the loop and
        /// returns false; sessions closed before it stay closed within the transaction.
        /// </summary>
        private Boolean CloseAllCollectedCashierSessions(DataTable CashierSessions, Int32 UserID, String UserName, SqlTransaction Trx)
        {
            Int32 _terminal_id = 0;
            foreach (DataRow _dr in CashierSessions.Rows)
            {
                // The terminal id is used only to pick a currency on dual currency floors inside
                // CloseCashierSession.
                if (!_dr.IsNull("TERMINAL_ID"))
                {
                    _terminal_id = (Int32)_dr["TERMINAL_ID"];
                }
                if (!CloseCashierSession((Int64)_dr["SESSION_ID"], UserID, UserName, _terminal_id, Trx))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Closes one cashier session from this machine. It finds the terminal registered for the
        /// machine name, sets the cashier information, writes a CLOSE_SESSION movement and then
        /// closes the session. The terminal comes from Environment.MachineName, so a machine with
        /// no terminal (id 0) makes this return false.
        /// </summary>
        private Boolean CloseCashierSession(Int64 CashierSessionId, Int32 UserID, String UserName, Int32 TerminalIdParam, SqlTransaction Trx)
        {

            try
            {
                #region Get terminal id by machine name
                String _machineName = Environment.MachineName;
                Int32 _terminalId;
                // New controllers are built on every call, only to read the terminal id.
                Bralavia.Cage.Application.Interfaces.Controllers.Interfaces.ICageVaultController _cageVaultController = new Bralavia.Cage.Application.Controllers.CageVaultController(Bralavia.Logger.Log.GetLogger());
                ICashierController _cashierController = new CashierController(Bralavia.Logger.Log.GetLogger("GUI"), _cageVaultController);
                _terminalId = _cashierController.CashierBusinessLogic.ReadTerminalId(_machineName, GU_USER_TYPE.NOT_ASSIGNED, null, Trx).TerminalIdResponse;

                if (_terminalId == 0)
                {
                    return false;
                }
                #endregion

                // On a dual currency floor the user id is replaced by the numeric value of
                // GU_USER_TYPE.SYS_PROMOBOX.
                if (CashierInfo.IsFloorDualCurrencyEnabled())
                {
                    UserID = (Int32)GU_USER_TYPE.SYS_PROMOBOX;
                }

                // SetCashierInformation sets the values that CashierSessionInfo() reads a few
                // lines below, so the two calls must stay in this order.
                CommonCashierInformation.SetCashierInformation(CashierSessionId, UserID, UserName, _terminalId, _machineName);

                CashierSessionInfo _cashier_session_info;
                CashierMovementsTable _cashier_movements;
                //Insert a cashier movement
                _cashier_session_info = CommonCashierInformation.CashierSessionInfo();
                _cashier_session_info.UserType = GU_USER_TYPE.SYS_PROMOBOX;
                _cashier_movements = new CashierMovementsTable(_cashier_session_info);
                if (CashierInfo.IsFloorDualCurrencyEnabled())
                {
                    WELVOLIA.Common.Terminal.TerminalInfo _terminalInfo;
                    // TerminalIdParam is used only here, to look up the currency of the collected
                    // terminal.
                    WELVOLIA.Common.Terminal.Terminal.Trx_GetTerminalInfo(TerminalIdParam, out _terminalInfo, Trx);
                    if (string.IsNullOrEmpty(_terminalInfo.CurrencyCode))
                    {
                        _terminalInfo.CurrencyCode = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();
                    }
                    _cashier_movements.Add(0, CASHIER_MOVEMENT.CLOSE_SESSION, 0, 0, "",
                        "", _terminalInfo.CurrencyCode);
                }
                else
                {
                    _cashier_movements.Add(0, CASHIER_MOVEMENT.CLOSE_SESSION, 0, 0, "");
                }

                // The CLOSE_SESSION movement is saved before the session is closed; if either call
                // fails the method returns false.
                if (!_cashier_movements.Save(Trx))
                {
                    return false;
                }

                // Close Cashier Session
                if (!Cashier.CashierSessionCloseById(CashierSessionId, _terminalId, _machineName, Trx,true))
                {
                    return false;
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Builds the merged table shown to the user. It holds one row per money collection and, in
        /// TOTAL mode, one row per file entry left without a collection. The method loads and
        /// deserialises the soft count, reads the money collections of its working day and keeps
        /// those that fit the partial mode. It copies collected totals from file rows matched by
        /// MergedField, sets NON_IMPORT and CHECKED, and then assigns COLOR_ORDER and sorts.
        /// MergedField and MoneyCollectionCentral are returned for later calls.
        /// </summary>
        public Boolean GetSoftCountCollections(FileCollection.PartialCollectionType PartialType, SoftCountDefinitions.COLLECTION_MODE CollectionMode, ref FileCollection.ImportId MachineIdType, ref String MergedField, Int64 SoftCountId, ref ImportedSoftCounts SoftCountObject, ref DataTable MergedCollectionSoftCount, ref List<long> MoneyCollectionCentral, Boolean CollectionGT)
        {
            DataTable SoftCountImport, MoneyCollections;
            DataRow[] drSoftcountImport = null;
            DataRow[] datarows;
            DataRow NonImportFile;
            Int32 _imp_index;
            SoftCount _soft_count = new SoftCount(DataAccessManager);
            String _merged_field = string.Empty;
            Int32 _partial_type = 0;

            _imp_index = 0;
            SoftCountImport = new DataTable();
            try
            {
                // The soft count is loaded and deserialised in a short transaction. When
                // LoadSoftCount returns false, SoftCountImport stays an empty table with no
                // columns.
                using (DB_TRX _db_trx = new DB_TRX())
                {
                    if (LoadSoftCount(_db_trx.SqlTransaction, ref SoftCountObject))
                    {
                        if (!GetSoftCountImportFile(SoftCountObject, ref MachineIdType, SoftCountId, CollectionGT, out SoftCountImport))
                        {
                            Log.Message("An error occurred in function GetSoftCountCollections (GetSoftCountImportFile).");
                            return false;
                        }
                    }
                }

                // Uses the working day and money collection list that LoadSoftCount and
                // Deserialization placed on SoftCountObject.
                if (!GetSoftCountMoneyCollection(CollectionMode, SoftCountObject.m_working_day, SoftCountObject.m_money_collection, CollectionGT, out MoneyCollections))
                {
                    Log.Message("An error occurred in function GetSoftCountCollections (GetSoftCountMoneyCollection).");
                    return false;
                }

                // A call that is not PARTIAL_NON_IMPORT drops the collections marked
                // PARTIAL_NON_IMPORT, while a PARTIAL_NON_IMPORT call keeps only those.
                if (PartialType != FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT)
                {
                    drSoftcountImport = MoneyCollections.Select("PARTIAL_TYPE = " + (Int32)FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT);
                }
                else if (PartialType == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT)
                {
                    drSoftcountImport = MoneyCollections.Select("PARTIAL_TYPE <> " + (Int32)FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT);
                }

                // Select returned a separate array, so removing its rows does not disturb this
                // loop.
                foreach (DataRow dr in drSoftcountImport)
                {
                    MoneyCollections.Rows.Remove(dr);
                }

                // MoneyCollectionCentral is rebuilt from scratch. It ends up holding every kept
                // collection that has a MergedField value and did not become
                // IMPORTED_NO_COLLECTOR.
                MoneyCollectionCentral.Clear();

                // Two different columns are in play. MergedField (STACKER_ID or TERMINAL_ID)
                // matches money collection rows to file rows, while _merged_field (STACKER_ID,
                // BASE_NAME or FLOOR_ID) reads the file row value used as the m_soft_count key.
                MergedField = GetMergedField(MachineIdType);

                if (!CollectionGT)
                {
                    switch (MachineIdType)
                    {
                        case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                            _merged_field = "STACKER_ID";
                            break;
                        case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            _merged_field = "BASE_NAME";
                            break;
                        case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                            _merged_field = "FLOOR_ID";
                            break;
                    }
                }
                else
                {
                    _merged_field = "BASE_NAME";
                }

                foreach (DataRow dr in MoneyCollections.Rows)
                {

                    // In pending mode, or for a PARTIAL_IMPORT_AND_MANUAL call, collections that
                    // no file entry is bound to are dropped. Delete marks these rows, and
                    // AcceptChanges below removes them from the table.
                    if ((CollectionMode == SoftCountDefinitions.COLLECTION_MODE.PENDING
                        || PartialType == FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL)
                        && !IsMoneyCollectionCollected(SoftCountObject, (Int64)dr["COLLECTION_ID"])
                        )
                    {
                        dr.Delete();
                    }
                    else
                    {
                        // IMPORT_INDEX numbers the kept rows 0, 1, 2 and so on in table order. It
                        // is the key of m_merged_details and of row edits, and the file-only rows
                        // added below continue the same sequence.
                        dr["IMPORT_INDEX"] = _imp_index;

                        _imp_index++;

                        //Missing stacker file
                        if (dr.IsNull(MergedField))
                        {
                            // A collection with no MergedField value cannot be matched to any file
                            // entry, so it is shown as NON_IMPORT and left unchecked.
                            dr["NON_IMPORT"] = SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT;
                            dr["CHECKED"] = false;
                        }
                        else
                        {
                            // The value goes into the filter unquoted, which works for the numeric
                            // STACKER_ID and TERMINAL_ID columns; for example, "TERMINAL_ID =
                            // 305".
                            datarows = SoftCountImport.Select(MergedField + " = " + dr[MergedField]);

                            if (datarows != null && datarows.Length > 0)
                            {
                                // For a PARTIAL_TYPE from 1 to 3, the matched file entry must be
                                // the SoftCount bound to this collection. Otherwise the row
                                // becomes IMPORTED_NO_COLLECTOR, the file row is consumed without
                                // copying totals, and the collection is not added to
                                // MoneyCollectionCentral. A PARTIAL_TYPE that does not parse
                                // counts as 0 and skips this check.
                                int.TryParse(dr["PARTIAL_TYPE"].ToString(), out _partial_type);
                                //Should exist and is diferent. Tecnically allow different file omit
                                if (_partial_type > 0 && _partial_type< 4 && (!(SoftCountObject.m_soft_count.TryGetValue(datarows[0][_merged_field].ToString(), out _soft_count) && _soft_count != null && _soft_count.m_target_collection_id == (Int64)dr["COLLECTION_ID"])))
                                {
                                    dr["NON_IMPORT"] = SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR;
                                    dr["CHECKED"] = false;
                                    SoftCountImport.Rows.Remove(datarows[0]);
                                    continue;
                                }
                                // Collected totals and counts come from the file row, while the
                                // expected values already on the collection row stay as they are.
                                dr["COLLECTED_BILLS"] = datarows[0]["COLLECTED_BILLS"];
                                dr["COLLECTED_TICKETS"] = datarows[0]["COLLECTED_TICKETS"];

                                dr["COLLECTED_BILL_COUNT"] = datarows[0]["COLLECTED_BILL_COUNT"];
                                dr["COLLECTED_TICKET_COUNT"] = datarows[0]["COLLECTED_TICKET_COUNT"];
                                dr["COLLECTED_RE_TICKET_AMOUNT"] = datarows[0]["COLLECTED_RE_TICKET_AMOUNT"];
                                dr["COLLECTED_RE_TICKET_COUNT"] = datarows[0]["COLLECTED_RE_TICKET_COUNT"];
                                dr["COLLECTED_PROMO_RE_TICKET_AMOUNT"] = datarows[0]["COLLECTED_PROMO_RE_TICKET_AMOUNT"];
                                dr["COLLECTED_PROMO_RE_TICKET_COUNT"] = datarows[0]["COLLECTED_PROMO_RE_TICKET_COUNT"];
                                dr["COLLECTED_PROMO_NR_TICKET_AMOUNT"] = datarows[0]["COLLECTED_PROMO_NR_TICKET_AMOUNT"];
                                dr["COLLECTED_PROMO_NR_TICKET_COUNT"] = datarows[0]["COLLECTED_PROMO_NR_TICKET_COUNT"];
                                // For a PARTIAL_IMPORT_AND_MANUAL call on a collection bound to
                                // this file entry, one side takes the amounts stored with the
                                // earlier partial collection. Bills are replaced when only the
                                // second file id is set, and tickets when only the first is.
                                if (PartialType == FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL && (SoftCountObject.m_soft_count.TryGetValue(datarows[0][_merged_field].ToString(), out _soft_count) && _soft_count != null && _soft_count.m_target_collection_id == (Int64)dr["COLLECTION_ID"]))
                                {
                                    if (SoftCountObject.m_file1_id == 0 && SoftCountObject.m_file2_id > 0)//Bill
                                    {
                                        dr["COLLECTED_BILL_COUNT"] = dr["PARTIAL_COLLECTED_BILL_COUNT"];
                                        dr["COLLECTED_BILLS"] = dr["PARTIAL_COLLECTED_BILL_AMOUNT"];
                                    }
                                    else if (SoftCountObject.m_file1_id > 0 && SoftCountObject.m_file2_id == 0)//Ticket
                                    {
                                        dr["COLLECTED_TICKETS"] = dr["PARTIAL_COLLECTED_TICKETS_AMOUNT"];
                                        dr["COLLECTED_TICKET_COUNT"] = dr["PARTIAL_COLLECTED_TICKETS_COUNT"];
                                        dr["COLLECTED_RE_TICKET_AMOUNT"] = dr["PARTIAL_COLLECTED_RE_TICKETS_AMOUNT"];
                                        dr["COLLECTED_RE_TICKET_COUNT"] = dr["PARTIAL_COLLECTED_RE_TICKETS_COUNT"];
                                        dr["COLLECTED_PROMO_RE_TICKET_AMOUNT"] = dr["PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT"];
                                        dr["COLLECTED_PROMO_RE_TICKET_COUNT"] = dr["PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT"];
                                        dr["COLLECTED_PROMO_NR_TICKET_AMOUNT"] = dr["PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT"];
                                        dr["COLLECTED_PROMO_NR_TICKET_COUNT"] = dr["PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT"];
                                    }
                                }
                                // Each file row is removed once matched, so the rows left in
                                // SoftCountImport afterwards are file entries with no collection.
                                SoftCountImport.Rows.Remove(datarows[0]);
                            }
                            else
                            {
                                //Missing collection
                                dr["NON_IMPORT"] = SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT;
                                dr["CHECKED"] = false;
                            }

                            // Matched rows and rows with no file entry are both listed here. Rows
                            // that became IMPORTED_NO_COLLECTOR above never reach this line
                            // because of the continue.
                            MoneyCollectionCentral.Add((Int64)dr["COLLECTION_ID"]);
                        }
                    }
                }

                // AcceptChanges removes the rows marked by Delete and commits the edits, so later
                // loops and row counts see only the kept collections.
                MoneyCollections.AcceptChanges();

                // In TOTAL mode every file entry still unmatched becomes its own row, flagged
                // IMPORTED_NO_COLLECTOR and unchecked. Its partial columns are zeroed and its cage
                // movement id and status are 0.
                if (CollectionMode == SoftCountDefinitions.COLLECTION_MODE.TOTAL)
                {
                    foreach (DataRow _tmp_dt_r in SoftCountImport.Rows)
                    {
                        NonImportFile = MoneyCollections.NewRow();
                        NonImportFile["COLLECTION_ID"] = _tmp_dt_r["COLLECTION_ID"];
                        NonImportFile["STACKER_ID"] = _tmp_dt_r["STACKER_ID"];
                        NonImportFile["FLOOR_ID"] = _tmp_dt_r["FLOOR_ID"];
                        NonImportFile["TERMINAL_ID"] = _tmp_dt_r["TERMINAL_ID"];
                        NonImportFile["COLLECTED_BILLS"] = _tmp_dt_r["COLLECTED_BILLS"];
                        NonImportFile["COLLECTED_BILL_COUNT"] = _tmp_dt_r["COLLECTED_BILL_COUNT"];
                        NonImportFile["COLLECTED_TICKETS"] = _tmp_dt_r["COLLECTED_TICKETS"];
                        NonImportFile["COLLECTED_TICKET_COUNT"] = _tmp_dt_r["COLLECTED_TICKET_COUNT"];
                        NonImportFile["EXPECTED_BILLS"] = _tmp_dt_r["EXPECTED_BILLS"];
                        NonImportFile["EXPECTED_TICKETS"] = _tmp_dt_r["EXPECTED_TICKETS"];
                        NonImportFile["COLLECTION_ID"] = _tmp_dt_r["COLLECTION_ID"];
                        NonImportFile["INSERTION"] = _tmp_dt_r["INSERTION"];
                        NonImportFile["EXTRACTION"] = _tmp_dt_r["EXTRACTION"];
                        NonImportFile["WORKING_DAY"] = _tmp_dt_r["WORKING_DAY"];
                        NonImportFile["NON_IMPORT"] = SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR;
                        NonImportFile["CHECKED"] = false;

                        NonImportFile["PARTIAL_TYPE"] = FileCollection.PartialCollectionType.NONE;
                        NonImportFile["PARTIAL_COLLECTED_BILL_COUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_BILL_AMOUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_TICKETS_COUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_TICKETS_AMOUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_RE_TICKETS_COUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_RE_TICKETS_AMOUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT"] = 0;
                        NonImportFile["PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT"] = 0;

                        // The running _imp_index keeps IMPORT_INDEX unique across the collection
                        // rows and these file-only rows.
                        NonImportFile["IMPORT_INDEX"] = _imp_index;
                        NonImportFile["CAGE_MOVEMENT_ID"] = 0;
                        NonImportFile["CAGE_MOVEMENT_STATUS"] = 0;
                        _imp_index++;
                        MoneyCollections.Rows.Add(NonImportFile);
                    }
                }
                else
                {
                    MoneyCollections.AcceptChanges();
                }

                // The column is added with no type, so it holds strings. The values used are
                // single digits, so text order matches numeric order in the sort below.
                MoneyCollections.Columns.Add("COLOR_ORDER");

                // Slot machine rows get a COLOR_ORDER from their merge status. Gaming table rows
                // are instead looked up in the gaming table list.
                if (!CollectionGT)
                {
                    DataTable SoftCountAllTerminals = new DataTable();
                    FillSoftCountAllTerminals(ref SoftCountAllTerminals);

                    foreach (DataRow tmpRow in MoneyCollections.Rows)
                    {
                        // For asset number imports, a missing BASE_NAME is filled from the
                        // terminal list by TERMINAL_ID; other id types leave it empty.
                        if((SoftCountAllTerminals != null && SoftCountAllTerminals.Rows.Count > 0) 
                            && (String.IsNullOrEmpty(Convert.ToString(tmpRow["BASE_NAME"]))))
                        {
                            switch (MachineIdType)
                            {
                                case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                                    Int32 _terminal_id = Convert.ToInt32(tmpRow["TERMINAL_ID"]);
                                    DataRow[] _rows = SoftCountAllTerminals.Select("TERMINAL_ID = '" + _terminal_id + "'");
                                    
                                    if(_rows != null && _rows.Length > 0)
                                    {
                                        tmpRow["BASE_NAME"] = _rows[0]["BASE_NAME"];
                                    }                                    
                                    break;
                            }
                        }

                        // NON_IMPORT is switched on only when it is stored as Int32. A row whose
                        // value has another type gets no COLOR_ORDER.
                        object _non_import = tmpRow["NON_IMPORT"];
                        if (_non_import is Int32)
                        {
                            switch ((SoftCountDefinitions.STATUS_DATA_CENTRAL)(Int32)_non_import)
                            {
                                // For example, 500 collected against 500 expected in bills with 80
                                // against 100 in tickets gives diffTick -20 and order 2.
                                case SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED:

                                    Double diffBill, diffTick, collectedBill, expectedBill, collectedTick, expectedTick;

                                    collectedBill = Convert.ToDouble(tmpRow["COLLECTED_BILLS"]);
                                    expectedBill = Convert.ToDouble(tmpRow["EXPECTED_BILLS"]);
                                    collectedTick = Convert.ToDouble(tmpRow["COLLECTED_TICKETS"]);
                                    expectedTick = Convert.ToDouble(tmpRow["EXPECTED_TICKETS"]);

                                    // A row is green only when the collected bills and tickets
                                    // amounts equal the expected ones.
                                    diffBill = collectedBill - expectedBill;
                                    diffTick = collectedTick - expectedTick;

                                    if ((diffBill == 0 && diffTick == 0))
                                    {
                                        tmpRow["COLOR_ORDER"] = 1;//ok
                                    }
                                    else
                                    {
                                        tmpRow["COLOR_ORDER"] = 2;//red
                                    }
                                    break;
                                // Collections with no file entry sort third, and file entries with
                                // no collection sort fourth.
                                case SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT:
                                    tmpRow["COLOR_ORDER"] = 3;
                                    break;
                                case SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR:
                                    tmpRow["COLOR_ORDER"] = 4;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Gaming table rows get TABLE_CODE, name and floor from the gaming table list,
                    // and the remaining data from the repository, all inside one transaction. A
                    // row whose table is not found is marked 0 and later removed.
                    DataTable SoftCountAllGamingTables = new DataTable();
                    FillSoftCountAllGamingTables(ref SoftCountAllGamingTables);

                    MoneyCollections.Columns.Add("TABLE_CODE", Type.GetType("System.String"));
                    using (DB_TRX _db_trx = new DB_TRX())
                    {
                        for (int i = 0; i < MoneyCollections.Rows.Count; i++)
                        {
                            DataRow[] _rows = SoftCountAllGamingTables.Select("GAMING_TABLE_ID = " + MoneyCollections.Rows[i]["TERMINAL_ID"]);
                            if (_rows != null && _rows.Length > 0)
                            {
                                MoneyCollections.Rows[i]["TABLE_CODE"] = _rows[0]["TABLE_CODE"];
                                MoneyCollections.Rows[i]["BASE_NAME"] = _rows[0]["NAME"];
                                MoneyCollections.Rows[i]["FLOOR_ID"] = _rows[0]["FLOOR_ID"];
                                // The repository fills the row in place. A failure stops the whole
                                // build with false.
                                if (!GetMoneyCollectionRemainingDataForGamingTable(_db_trx.SqlTransaction, Convert.ToInt32(_rows[0]["GAMING_TABLE_ID"]), SoftCountObject.m_working_day, MoneyCollections.Rows[i]))
                                {
                                    Log.Message("An error occurred in function GetSoftCountCollections (GetRemainingDataForGamingTable).");
                                    return false;
                                }

                                // A row whose cage movement is already in a sent status is marked
                                // 0 so that it is removed. Other rows sort as 1 when COLLECTION_ID
                                // is positive and as 2 otherwise.
                                if (!MoneyCollections.Rows[i].IsNull("CAGE_MOVEMENT_ID") && (Int64)MoneyCollections.Rows[i]["CAGE_MOVEMENT_ID"] > 0
                                    && !MoneyCollections.Rows[i].IsNull("CAGE_MOVEMENT_STATUS")
                                    && ((Int32)MoneyCollections.Rows[i]["CAGE_MOVEMENT_STATUS"] == (Int32)Cages.CageStatus.Sended
                                        || (Int32)MoneyCollections.Rows[i]["CAGE_MOVEMENT_STATUS"] == (Int32)Cages.CageStatus.SendedClosedDifferences
                                        || (Int32)MoneyCollections.Rows[i]["CAGE_MOVEMENT_STATUS"] == (Int32)Cages.CageStatus.SendedDifferences))
                                {
                                    MoneyCollections.Rows[i]["COLOR_ORDER"] = 0; //Already sent => removed
                                }
                                else
                                {
                                    if (Convert.ToInt64(MoneyCollections.Rows[i]["COLLECTION_ID"]) > 0)
                                    {
                                        MoneyCollections.Rows[i]["COLOR_ORDER"] = 1; //ok
                                    }
                                    else
                                    {
                                        MoneyCollections.Rows[i]["COLOR_ORDER"] = 2; //red
                                    }
                                }
                            }
                            else
                            {
                                MoneyCollections.Rows[i]["COLOR_ORDER"] = 0;
                            }
                        }
                    }
                    // Rows are removed after the loop because the loop reads Rows by position.
                    DataRow[] removeRows = MoneyCollections.Select("COLOR_ORDER = 0");

                    foreach (DataRow tmpRow in removeRows)
                    {
                        MoneyCollections.Rows.Remove(tmpRow);
                    }
                }

                // Rows sort by COLOR_ORDER, then NON_IMPORT, TERMINAL_ID and EXTRACTION. ToTable
                // hands the caller a new table in that order.
                MoneyCollections.DefaultView.Sort = "COLOR_ORDER ASC, NON_IMPORT ASC,TERMINAL_ID ASC, EXTRACTION ASC";
                MergedCollectionSoftCount = MoneyCollections.DefaultView.ToTable();


                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the stored status of a soft count, with its XML through Xml, read in a
        /// transaction of its own.
        /// </summary>
        public FileCollection.SoftCountStatus GetSoftCountStatus(Int64 IdSoftCount, out String Xml)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.SoftCountRepository.GetSoftCountStatus(IdSoftCount, _db_trx.SqlTransaction, out Xml);
            }
        }

        /// <summary>
        /// Marks a soft count as pending through the repository, using a transaction opened only
        /// for this call.
        /// </summary>
        public Boolean SetSoftCountToPending(Int64 IdSoftCount)
        {

            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.SoftCountRepository.SetSoftCountToPending(_db_trx.SqlTransaction, IdSoftCount);
            }
        }

        /// <summary>
        /// After an edit, drops file-only rows that carry no money at all. An IMPORTED_NO_COLLECTOR
        /// row whose collected and expected bills and tickets add up to 0 or less becomes
        /// NON_IMPORT_NOT_COLLECTION in DtResult, and its merged row, found by IMPORT_INDEX, is
        /// deleted. For example, 0 + 0 + 0 + 0 qualifies, while 0 + 5 + 0 + 0 does not. Errors are
        /// only logged.
        /// </summary>
        public void CheckToDeleteIfOnlyFileAndZeroValue(ref DataTable MergedCollection, DataTable DtResult)
        {
            try
            {
                foreach (DataRow _dr in DtResult.Rows)
                {
                    if ((SoftCountDefinitions.STATUS_DATA_CENTRAL)_dr["NON_IMPORT"] == SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR)
                    {
                        if ((Convert.ToDecimal(_dr["COLLECTED_BILLS"]) + Convert.ToDecimal(_dr["COLLECTED_TICKETS"]) 
                            + Convert.ToDecimal(_dr["EXPECTED_BILLS"]) + Convert.ToDecimal(_dr["EXPECTED_TICKETS"])) <= 0)
                        {
                            _dr["NON_IMPORT"] = SoftCountDefinitions.STATUS_DATA_CENTRAL.NON_IMPORT_NOT_COLLECTION;
                            DataRow[] _dr_mc = MergedCollection.Select("IMPORT_INDEX = " + _dr["IMPORT_INDEX"].ToString());
                            if (_dr_mc != null && _dr_mc.Length > 0)
                            {
                                // Only the first merged row with that IMPORT_INDEX is deleted.
                                _dr_mc[0].Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
        }

        /// <summary>
        /// Returns the m_soft_count key stored in a collection's merged row: STACKER_ID, BASE_NAME
        /// or FLOOR_ID, depending on the id type. It returns "-1" when the collection has no row or
        /// several rows, or when the type is unknown, and String.Empty after an error. A null
        /// column gives an empty string.
        /// </summary>
        public String GetStackerByMC(ref DataTable MergedCollection, Int64 MoneyCollectionID, FileCollection.ImportId MachineIdType)
        {
            DataRow[] datarows;
            String _stacker;
            try
            {
                _stacker = "-1";
                datarows = MergedCollection.Select("COLLECTION_ID = " + MoneyCollectionID);
                if (datarows.Length != 1)
                {
                    return _stacker;
                }

                switch (MachineIdType)
                {
                    case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                        _stacker = datarows[0]["STACKER_ID"].ToString();
                        break;

                    case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                        _stacker = datarows[0]["BASE_NAME"].ToString();
                        break;

                    case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                        _stacker = datarows[0]["FLOOR_ID"].ToString();
                        break;

                    default:
                        _stacker = "-1";
                        break;
                }

                return _stacker;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return String.Empty;
        }

        /// <summary>
        /// Reads TE_ISO_CODE from the single merged row of a collection. A missing row, several
        /// rows, an error or a null value all give an empty string.
        /// </summary>
        public String GetTerminalIsoCodeByMC(ref DataTable MergedCollection, Int64 MoneyCollectionID)
        {
            DataRow[] datarows;
            String _isocode;
            try
            {

                datarows = MergedCollection.Select("COLLECTION_ID = " + MoneyCollectionID);
                if (datarows.Length != 1)
                {
                    return string.Empty;
                }
                _isocode = Convert.ToString(datarows[0]["TE_ISO_CODE"]);

                return _isocode;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads TERMINAL_ID from the single merged row of a collection as Int32, or returns -1
        /// when the row is missing, duplicated or unreadable.
        /// </summary>
        public Int32 GetTerminalIdByMC(ref DataTable MergedCollection, Int64 MoneyCollectionID)
        {
            DataRow[] datarows;
            Int32 _terminal_id;
            try
            {

                datarows = MergedCollection.Select("COLLECTION_ID = " + MoneyCollectionID);
                if (datarows.Length != 1)
                {
                    return -1;
                }
                _terminal_id = Convert.ToInt32(datarows[0]["TERMINAL_ID"]);

                return _terminal_id;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return -1;
        }

        /// <summary>
        /// Gets all collection denomination 
        /// </summary>
        /// <param name="SoftCountDataDetail">Data Detail Entry</param>
        /// <param name="Denominations">Collection denominations</param>
        /// <param name="SumDenominations">Collection to give back</param>
        /// <param name="cageSessionId">Cage session</param>
        /// <returns>Returns true if correct</returns>
        public Boolean GetAllSumCollectionDenom(SOFT_COUNT_DATA_DETAIL SoftCountDataDetail, DataTable Denominations, ref DataTable SumDenominations, Int64 cageSessionId)
        {
            DataRow[] rows;
            DataRow row;
            Int32 _index, _add;
            Decimal _current_denomination;
            ICageSessionsController _cage_session_controller;
            Int32 _vault_id;
            try
            {
                _current_denomination = 0;
                _add = 0;

                // SumDenominations is created on the first call only. GetAllCollectionDetails
                // passes the same table for every collection, so quantities add up across
                // collections.
                if (SumDenominations == null)
                {
                    SumDenominations = new DataTable();
                    SumDenominations.Columns.Add("ISO_CODE", Type.GetType("System.String"));
                    SumDenominations.Columns.Add("DENOMINATION", Type.GetType("System.Decimal"));
                    SumDenominations.Columns.Add("QUANTITY", Type.GetType("System.Decimal"));
                    SumDenominations.Columns.Add("VAULT_ID", Type.GetType("System.Int32"));
                }

                // The vault id comes from the first cage session returned for cageSessionId. An
                // empty result makes [0] throw, and the method then returns false.
                _cage_session_controller = new CageSessionsController(Log.GetLogger());                
                _vault_id = 0;
                using(DB_TRX _transaction = new DB_TRX())
                {
                    var cage_session =_cage_session_controller.CageSessionsBusinessLogic.GetCageSessions(new GetCageSessionsRequestDto()
                    {
                        CageSessionId = cageSessionId,
                        IsVaultUser = false,
                        UserId = -1
                    }, _transaction.SqlTransaction)[0];
                    _vault_id = cage_session.CageVaultId;
                   
                }
                
                foreach (DataRow _drDenomination in Denominations.Rows)
                {
                    // Only bill and ticket rows are summed; total rows and other types are
                    // skipped.
                    if (_drDenomination["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL).ToString()
                        || _drDenomination["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).ToString())
                    {
                        // Bills take their denomination from DENOMINATION_NUMERIC after local
                        // number conversion. All tickets share TICKETS_CODE as their denomination,
                        // so they fall into one row. A value that does not parse aborts the whole
                        // sum.
                        if ((_drDenomination["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL).ToString() && !Decimal.TryParse(Format.LocalNumberToDBNumber(_drDenomination["DENOMINATION_NUMERIC"].ToString()), out _current_denomination)) || (_drDenomination["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).ToString() && !Decimal.TryParse(Format.LocalNumberToDBNumber(CageControlConstants.TICKETS_CODE.ToString()), out _current_denomination)))
                        {
                            Log.Message("An error occurred in GetAllSumCollectionDenom().");
                            return false;
                        }


                        // Rows are looked up by denomination alone, so each denomination keeps one
                        // row whatever ISO code it first came with.
                        rows = SumDenominations.Select("DENOMINATION = " + _current_denomination);
                        if (rows != null && rows.Length > 0)
                        {
                            _index = SumDenominations.Rows.IndexOf(rows[0]);
                        }
                        else
                        {
                            row = SumDenominations.NewRow();
                            // On dual currency floors the detail's own ISO code is used when it is
                            // present; otherwise the regional currency is used.
                            if ((CashierInfo.IsFloorDualCurrencyEnabled() ||
                                CashierInfo.IsFloorDualCurrencyEnabledLKT()) &&
                                !string.IsNullOrEmpty(SoftCountDataDetail.IsoCode))
                            {
                                row["ISO_CODE"] = SoftCountDataDetail.IsoCode;
                            }
                            else
                            {
                                row["ISO_CODE"] = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");
                            }
                            row["VAULT_ID"] = _vault_id;
                            row["DENOMINATION"] = _current_denomination;
                            row["QUANTITY"] = 0;
                            SumDenominations.Rows.Add(row);

                        }

                        // The lookup is repeated so that a row just added is found the same way as
                        // an existing one.
                        rows = SumDenominations.Select("DENOMINATION = " + _current_denomination);
                        if (rows != null && rows.Length > 0)
                        {
                            _index = SumDenominations.Rows.IndexOf(rows[0]);
                            // Bill quantities are added together; an existing 3 for denomination
                            // 20 plus 4 collected gives 7.
                            if (_drDenomination["TYPE"].ToString() == ((Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL).ToString())
                            {
                                _add = Convert.ToInt32(SumDenominations.Rows[_index]["QUANTITY"]);
                                if (!_drDenomination.IsNull("COLLECTED_BILLS_DENOMINATION_QUANTITY"))
                                {
                                    _add += Convert.ToInt32((_drDenomination["COLLECTED_BILLS_DENOMINATION_QUANTITY"]));
                                }
                            }
                            else
                            {
                                _add += Convert.ToInt32(SumDenominations.Rows[_index]["QUANTITY"]);
                            }
                            SumDenominations.Rows[_index]["QUANTITY"] = _add;
                        }

                    }
                    // _add is reset for every row, so a value from one row never carries into the
                    // next.
                    _add = 0;
                }
                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the money collection that a machine id of a soft count is bound to, read in a
        /// transaction of its own.
        /// </summary>
        public Int64 GetTargetMoneyCollectionId(Int64 SoftCountId, String MachineId)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.SoftCountRepository.GetTargetMoneyCollectionId(_db_trx.SqlTransaction, SoftCountId, MachineId);
            }
        }

        /// <summary>
        /// Reads the money collections of a working day for the given mode and ids, in a
        /// transaction of its own. GetSoftCountCollections passes the values taken from the loaded
        /// soft count.
        /// </summary>
        public Boolean GetSoftCountMoneyCollection(SoftCountDefinitions.COLLECTION_MODE CollectionMode, DateTime WorkingDay, List<Int64> MoneyCollectionIds, Boolean CollectionGT, out DataTable MoneyCollection)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.MoneyCollectionRepository.GetSoftCountMoneyCollection(_db_trx.SqlTransaction, CollectionMode, WorkingDay, MoneyCollectionIds, CollectionGT, out MoneyCollection);
            }
        }

        /// <summary>
        /// Fills the given row with the remaining gaming table data, using the caller's
        /// transaction.
        /// </summary>
        public Boolean GetMoneyCollectionRemainingDataForGamingTable(SqlTransaction dbTrx, Int32 GamingTableId, DateTime WorkingDay, DataRow Row)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMoneyCollectionRemainingDataForGamingTable(dbTrx, GamingTableId, WorkingDay, Row);
        }

        /// <summary>
        /// Marks the soft count as collected in memory and saves it unless import data is being
        /// kept. It records the money collections, user and cage session and resets m_partial_type
        /// to NONE. When partial close is on and the call is partial, it then chooses a partial
        /// type from which file names are set. With KeepingImportData other than NONE nothing is
        /// written and true is returned.
        /// </summary>
        public Boolean SetCollectedStatus(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData, Int32 UserId
                                         , Int64 CageSession, List<long> MoneyCollections, FileCollection.PartialCollectionType KeepingImportData
                                         , FileCollection.PartialCollectionType PartialType = FileCollection.PartialCollectionType.NONE)
        {
            SoftCountData.m_money_collection = MoneyCollections;
            SoftCountData.m_collection_user_id = UserId;
            SoftCountData.m_cage_session_id = CageSession;
            SoftCountData.m_status = FileCollection.SoftCountStatus.COLLECTED;
            SoftCountData.m_partial_type = FileCollection.PartialCollectionType.NONE;

            // For example, a PARTIAL_IMPORT_BILLS call with only m_file1_name set gives
            // PARTIAL_IMPORT_BILLS, or PARTIAL_NON_IMPORT when that is what is being kept. With
            // both names set it gives PARTIAL_IMPORT_AND_MANUAL.
            if (WELVOLIA.CommonA.Misc.IsSoftCountPartialClose() && PartialType != FileCollection.PartialCollectionType.NONE)
            {
                // A PARTIAL_NON_IMPORT call becomes PARTIAL_IMPORT_AND_MANUAL whatever the file
                // names are.
                if (PartialType == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT)
                {
                    SoftCountData.m_partial_type = FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL;
                }
                else if (!String.IsNullOrEmpty(SoftCountData.m_file1_name) && String.IsNullOrEmpty(SoftCountData.m_file2_name))
                {
                    SoftCountData.m_partial_type = (KeepingImportData == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT ? KeepingImportData : FileCollection.PartialCollectionType.PARTIAL_IMPORT_BILLS);
                }
                else if (String.IsNullOrEmpty(SoftCountData.m_file1_name) && !String.IsNullOrEmpty(SoftCountData.m_file2_name))
                {
                    SoftCountData.m_partial_type = (KeepingImportData == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT ? KeepingImportData : FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS);
                }
                else if (!String.IsNullOrEmpty(SoftCountData.m_file1_name) && !String.IsNullOrEmpty(SoftCountData.m_file2_name))
                {
                    SoftCountData.m_partial_type = FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL;
                }
            }

            // SaveImported runs in Trx, the caller's transaction. The XML it returns is not needed
            // here.
            if (KeepingImportData == FileCollection.PartialCollectionType.NONE)
            {
                String _xml;
                return SaveImported(Trx, ref SoftCountData, out _xml);
            }
            return true;
        }

        /// <summary>
        /// For a partial soft count, clears one side in memory before the repository deletes the
        /// soft count. When File1 is greater than File2 the bill totals and bill list are reset,
        /// when it is smaller the ticket lists are reset, and when the two are equal nothing is
        /// cleared. A non-partial call goes straight to the repository.
        /// </summary>
        public Boolean DeleteSoftCount(Int64 IdSoftCount, Int64 File1, Int64 File2, Int32 CurrentUserId, ref ImportedSoftCounts SoftCounts, FileCollection.PartialCollectionType PartialType)
        {
            try
            {
                if (PartialType > FileCollection.PartialCollectionType.NONE)
                {
                    if (File1 > File2) //Bills
                    {
                        foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCounts.m_soft_count)
                        {
                            _sc_id.Value.TotalBillsAmount = 0;
                            _sc_id.Value.TotalBillsCount = 0;
                            _sc_id.Value.m_bills_list = new List<DenominationCount>();
                        }
                    }
                    else if (File1 < File2) //Tickets
                    {
                        foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCounts.m_soft_count)
                        {
                            _sc_id.Value.m_tickets_list = new List<ImportedTicketNumber>();
                        }
                    }

                    
                }
                using(DB_TRX _db_trx = new DB_TRX())
                {
                    return DataAccessManager.SoftCountRepository.DeleteSoftCount(_db_trx.SqlTransaction, IdSoftCount, File1, File2, CurrentUserId, ref SoftCounts, PartialType);
                }
                
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Unbinds every SoftCount from its target before the repository cancels the soft count.
        /// For a partial soft count this happens only while one of the file ids is 0, and it also
        /// clears the floor id. A non-partial soft count is always unbound, and its floor id is
        /// left as it is.
        /// </summary>
        public Boolean CancelSoftCount(Int64 IdSoftCount, Int64 File1, Int64 File2, ref ImportedSoftCounts SoftCounts, FileCollection.PartialCollectionType PartialType)
        {
            try
            {
                if (PartialType > FileCollection.PartialCollectionType.NONE)
                {
                    if (File1 == 0 || File2 == 0) // Validate finish
                    {
                        foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCounts.m_soft_count)
                        {
                            _sc_id.Value.m_target_collection_id = 0;
                            _sc_id.Value.m_target_terminal_id = 0;
                            _sc_id.Value.m_target_stacker_id = 0;
                            _sc_id.Value.m_target_floor_id = null;
                        }
                    }
                }
                else
                {
                    foreach (KeyValuePair<String, SoftCount> _sc_id in SoftCounts.m_soft_count)
                    {
                        _sc_id.Value.m_target_collection_id = 0;
                        _sc_id.Value.m_target_terminal_id = 0;
                        _sc_id.Value.m_target_stacker_id = 0;
                    }
                }
                using(DB_TRX _db_trx = new DB_TRX())
                {
                    return DataAccessManager.SoftCountRepository.CancelSoftCount(_db_trx.SqlTransaction, IdSoftCount, File1, File2, ref SoftCounts, PartialType);
                }
                
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Saves SoftCounts under IdSoftCount in a transaction of its own. The private overload
        /// above serves SaveImported inside the caller's transaction instead.
        /// </summary>
        public Boolean UpdateSoftCount(Int64 IdSoftCount, ImportedSoftCounts SoftCounts)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.SoftCountRepository.UpdateSoftCount(_db_trx.SqlTransaction, IdSoftCount, SoftCounts);
            }
        }

        /// <summary>
        /// Builds the bill and ticket detail of one collection by merging what was expected with
        /// what the file counted. RemoveWithOutCollectionId selects the mode. False is display
        /// mode: it serves and fills the m_merged_details cache and adds a total row. True is
        /// collect mode, used by the balance check and GetAllCollectionDetails: it skips the cache
        /// and reverses the expected and collected ticket quantities. Expected rows are matched to
        /// file rows by denomination or ticket number, matched file rows are consumed, and the file
        /// rows left over are appended.
        /// </summary>
        public Boolean GetSoftCountCollectionsDetail(SOFT_COUNT_DATA_DETAIL DataDetailEntry, Boolean RemoveWithOutCollectionId, FileCollection.ImportId MachineIdType, ImportedSoftCounts SoftCountObject, ref DataTable SoftCountDataBillsTicketsDetail, FileCollection.SoftCountStatus SoftCountStatus, SoftCountDefinitions.COLLECTION_MODE CollectionMode, Boolean CollectionGT, FileCollection.PartialCollectionType KeepingImportData = FileCollection.PartialCollectionType.NONE)
        {
            DataTable dtSoftCountImportDetail, dtCollectionDetail;
            DataRow[] _filterImport;
            DataRow row;
            SoftCount _processedSoftCount;
            DataTable _currentStatus;
            Int64 _collection_id;
            Int64 _total_tickets;
            Decimal _denom_current;
            Boolean _processed, _creating_partial, _creating_partial_tickets, _file_type_correct, _creating_total, _already_created, _only_not_confirmed_file;


            try
            {
                SoftCountDataBillsTicketsDetail = new DataTable();

                _collection_id = 0;
                _total_tickets = 0;

                _processed = false;
                _creating_partial = false;
                _creating_partial_tickets = false;
                _file_type_correct = false;
                _creating_total = false;
                _already_created = false;
                _only_not_confirmed_file = false;
                // The return value is ignored. When no SoftCount matches, the file detail is
                // simply empty and _processedSoftCount is a fresh SoftCount.
                GetSoftCountImportFileDetail(DataDetailEntry, MachineIdType, SoftCountObject, CollectionGT, out dtSoftCountImportDetail, out _processedSoftCount);

                // In display mode a cached result for this IMPORT_INDEX is returned unchanged.
                // EditSoftCountMergedRows removes cache entries when rows change.
                if (!RemoveWithOutCollectionId && SoftCountObject.m_merged_details.TryGetValue(DataDetailEntry.ImportIndex, out SoftCountDataBillsTicketsDetail))
                {
                    return true;
                }

                if (!CollectionGT)
                {
                    // Slot machines start from the expected detail of the collection. Gaming
                    // tables start from the empty table built in the else branch below.
                    if (!GetSoftCountMoneyCollectionDetailDataTable(DataDetailEntry.CollectionId, CollectionMode, out dtCollectionDetail))
                    {
                        Log.Message("An error occurred in function GetSoftCountCollectionsDetail (GetSoftCountMoneyCollectionDetailDataTable).");
                        return false;
                    }

                    // _total_tickets is the number of expected ticket rows; 12 expected tickets
                    // give 12.
                    _total_tickets = dtCollectionDetail.Select("TYPE = " + (Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).Length;

                    // For a partial soft count, the rows already stored for this collection
                    // (_currentStatus) are merged in first, for one side only.
                    if (SoftCountObject.m_partial_type != FileCollection.PartialCollectionType.NONE)
                    {
                        if (!GetSoftCountPartialMoneyCollectionDetails(DataDetailEntry.CollectionId, out _currentStatus, KeepingImportData))
                        {
                            Log.Message("An error occurred in function GetSoftCountCollectionsDetail (GetSoftCountPartialMoneyCollectionDetails).");
                            return false;
                        }

                        // The file ids decide which side is merged. _creating_partial keeps stored
                        // bill rows, and _creating_partial_tickets keeps stored ticket rows.
                        // _creating_total is set when a first file exists and no ticket rows are
                        // stored yet; found tickets are then marked NOT_ALLOW_COLLECTION.
                        if (SoftCountObject.m_partial_type == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT ||
                            (SoftCountObject.m_partial_type == FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL && 
                            (SoftCountObject.m_file1_id == 0 || SoftCountObject.m_file2_id == 0 )))
                        {
                            // A first file id of 0 with a second id set selects the bill side; a
                            // first id with no second selects the ticket side.
                            if (SoftCountObject.m_file1_id == 0 && SoftCountObject.m_file2_id > 0) //Bills
                            {
                                _creating_partial = true;
                                _only_not_confirmed_file = SoftCountObject.m_file2_id == 0 && SoftCountStatus == FileCollection.SoftCountStatus.NO_COLLECTED;
                            }
                            else if (SoftCountObject.m_file2_id == 0 && SoftCountObject.m_file1_id > 0) //Tickets
                            {
                                _creating_partial_tickets = true;
                                _creating_total = SoftCountObject.m_file1_id > 0 && (_currentStatus.Rows.Count == 0 || _currentStatus.Select("TYPE = " + (Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).Length == 0);
                                _only_not_confirmed_file = SoftCountObject.m_file1_id == 0 && SoftCountStatus == FileCollection.SoftCountStatus.NO_COLLECTED;
                            }
                        }
                        else
                        {
                            // Otherwise the smaller non-zero file id decides. For example,
                            // m_file1_id 7 with m_file2_id 9 selects the bill side, and 9 with 7
                            // selects the ticket side.
                            if (SoftCountObject.m_file1_id > 0 && (SoftCountObject.m_file2_id == 0 || SoftCountObject.m_file1_id < SoftCountObject.m_file2_id))
                            {
                                _creating_partial = true;
                                _only_not_confirmed_file = SoftCountObject.m_file2_id == 0 && SoftCountStatus == FileCollection.SoftCountStatus.NO_COLLECTED;
                            }
                            else if (SoftCountObject.m_file2_id > 0 && (SoftCountObject.m_file1_id == 0 || SoftCountObject.m_file2_id < SoftCountObject.m_file1_id))
                            {
                                _creating_partial_tickets = true;
                                _creating_total = SoftCountObject.m_file1_id > 0 && (_currentStatus.Rows.Count == 0 || _currentStatus.Select("TYPE = " + (Int32)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET).Length == 0);
                                _only_not_confirmed_file = SoftCountObject.m_file1_id == 0 && SoftCountStatus == FileCollection.SoftCountStatus.NO_COLLECTED;
                            }
                        }

                        // Stored rows of the other side are removed from _currentStatus so that
                        // only one side is merged. They are gathered in a list first, because rows
                        // cannot be removed while Rows is being enumerated.
                        if (_creating_partial || _creating_partial_tickets)
                        {
                            List<DataRow> rm_rows = new List<DataRow>();
                            foreach (DataRow row_cs in _currentStatus.Rows)
                            {
                                if ((_creating_partial && (SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET)
                                    || (_creating_partial_tickets && (SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL))
                                {
                                    rm_rows.Add(row_cs);
                                }
                            }

                            foreach (DataRow row_rm in rm_rows)
                            {
                                _currentStatus.Rows.Remove(row_rm);
                            }
                        }

                        foreach (DataRow row_cs in _currentStatus.Rows)
                        {
                            DataRow[] filterImportArray = null;

                            // Stored bill rows match expected rows by DENOMINATION_NUMERIC, and
                            // stored tickets match by TICKET_ID. Any other type only sets
                            // _file_type_correct and is skipped.
                            switch ((SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"])
                            {
                                case SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL:
                                    filterImportArray = dtCollectionDetail.Select("DENOMINATION_NUMERIC = " + row_cs["DENOMINATION"]);
                                    break;
                                case SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET:
                                    filterImportArray = dtCollectionDetail.Select("TICKET_ID = " + row_cs["TICKET_ID"]);
                                    break;
                                default:
                                    _file_type_correct = true;
                                    continue;
                            }

                            if (filterImportArray != null && filterImportArray.Length > 0)
                            {
                                //If they are the same, we do not modify
                                if (Equals(filterImportArray[0]["COLLECTED_BILLS_DENOMINATION_QUANTITY"], row_cs["COLLECTED_BILLS_DENOMINATION_QUANTITY"])
                                    && Equals(filterImportArray[0]["COLLECTED_BILLS_TOTAL_AMOUNT"], row_cs["COLLECTED_BILLS_TOTAL_AMOUNT"]))
                                {
                                    // COLLECTED_MODIFIED false tells the second loop to read this
                                    // row from the file rather than from _currentStatus.
                                    filterImportArray[0]["COLLECTED_MODIFIED"] = false;
                                }
                                else
                                {
                                    // On the ticket side a stored ticket gets 0 in its amount
                                    // column. Every other stored value is copied, and the row is
                                    // marked as modified.
                                    if (_creating_partial_tickets && (SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET)
                                    {
                                        filterImportArray[0]["COLLECTED_BILLS_TOTAL_AMOUNT"] = 0;
                                    }
                                    else
                                    {
                                        filterImportArray[0]["COLLECTED_BILLS_TOTAL_AMOUNT"] = row_cs["COLLECTED_BILLS_TOTAL_AMOUNT"];
                                    }
                                    filterImportArray[0]["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = row_cs["COLLECTED_BILLS_DENOMINATION_QUANTITY"];
                                    filterImportArray[0]["TICKET_NUMBER"] = row_cs["TICKET_NUMBER"];
                                    filterImportArray[0]["TICKET_AMOUNT"] = row_cs["TICKET_AMOUNT"];
                                    filterImportArray[0]["TICKET_VALIDATION_TYPE"] = row_cs["TICKET_VALIDATION_TYPE"];
                                    filterImportArray[0]["TICKET_COLLECTED"] = row_cs["TICKET_COLLECTED"];
                                    filterImportArray[0]["TICKET_ID"] = row_cs["TICKET_ID"];
                                    filterImportArray[0]["CAGE_MOVEMENT_ID"] = row_cs["CAGE_MOVEMENT_ID"];
                                    filterImportArray[0]["COLLECTION_ID"] = row_cs["COLLECTION_ID"];
                                    filterImportArray[0]["TICKET_STATUS"] = row_cs["TICKET_STATUS"];
                                    filterImportArray[0]["COLLECTED_MODIFIED"] = true;
                                    // A bill copied from storage sets _already_created, which
                                    // later zeroes the collected values of rows appended from the
                                    // file.
                                    if (_creating_partial && (SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL)
                                    {
                                        _already_created = true;
                                    }
                                }
                            }
                            else
                            {
                                //We will create a voucher that has not returned the terminal
                                DataRow NewRow = dtCollectionDetail.NewRow();
                                // A stored row that the expected detail lacks is added. If it is a
                                // ticket, DO_NOT_EXIST is first written onto the stored row and
                                // then copied with its other values.
                                if (row_cs["TICKET_NUMBER"] != DBNull.Value)
                                {
                                    row_cs["TICKET_STATUS"] = SoftCountDefinitions.STATUS_TICKET.DO_NOT_EXIST;
                                }
                                NewRow["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = row_cs["COLLECTED_BILLS_DENOMINATION_QUANTITY"];
                                NewRow["COLLECTED_BILLS_TOTAL_AMOUNT"] = row_cs["COLLECTED_BILLS_TOTAL_AMOUNT"];
                                NewRow["DENOMINATION"] = row_cs["DENOMINATION"];
                                NewRow["TYPE"] = row_cs["TYPE"];
                                NewRow["TICKET_NUMBER"] = row_cs["TICKET_NUMBER"];
                                NewRow["TICKET_AMOUNT"] = row_cs["TICKET_AMOUNT"];
                                NewRow["TICKET_VALIDATION_TYPE"] = row_cs["TICKET_VALIDATION_TYPE"];
                                NewRow["TICKET_STATUS"] = row_cs["TICKET_STATUS"];
                                NewRow["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = row_cs["EXPECTED_BILLS_DENOMINATION_QUANTITY"];
                                NewRow["EXPECTED_BILLS_TOTAL_AMOUNT"] = row_cs["EXPECTED_BILLS_TOTAL_AMOUNT"];
                                NewRow["COLLECTION_ID"] = row_cs["COLLECTION_ID"];
                                NewRow["STACKER_ID"] = row_cs["STACKER_ID"];
                                NewRow["DENOMINATION_NUMERIC"] = row_cs["DENOMINATION_NUMERIC"];
                                NewRow["TICKET_COLLECTED"] = row_cs["TICKET_COLLECTED"];
                                NewRow["TICKET_ID"] = row_cs["TICKET_ID"];
                                NewRow["CAGE_MOVEMENT_ID"] = row_cs["CAGE_MOVEMENT_ID"];
                                NewRow["COLLECTED_MODIFIED"] = true;

                                if (_creating_partial && (SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL)
                                {
                                    _already_created = true;
                                }
                                dtCollectionDetail.Rows.Add(NewRow);

                            }

                            // A stored bill also consumes the file row of its denomination, so
                            // that denomination is not appended again later.
                            if ((SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_cs["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL)
                            {
                                DataRow[] removeRows = dtSoftCountImportDetail.Select("DENOMINATION_NUMERIC = " + row_cs["DENOMINATION"]);
                                if (removeRows != null && removeRows.Length > 0)
                                {
                                    dtSoftCountImportDetail.Rows.Remove(removeRows[0]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no partial type there is nothing stored to merge, so every row
                        // reads from the file.
                        _currentStatus = null;
                    }
                    foreach (DataRow row_ctb in dtCollectionDetail.Rows)
                    {

                        // _processed picks the source for this row: the stored data when the first
                        // loop modified the row, and the file otherwise. With no partial type the
                        // source is always the file.
                        _processed = SoftCountObject.m_partial_type != FileCollection.PartialCollectionType.NONE ? Convert.ToBoolean(row_ctb["COLLECTED_MODIFIED"]) : false;

                        if ((SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_ctb["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET)
                        {
                            //Get all tickets expected and found
                            _filterImport = _processed ? _currentStatus.Select("TICKET_NUMBER = " + row_ctb["TICKET_NUMBER"])
                                : dtSoftCountImportDetail.Select("TICKET_NUMBER = " + row_ctb["TICKET_NUMBER"]);

                            // A found ticket keeps a status it already has. Otherwise it gets
                            // NOT_ALLOW_COLLECTION when _creating_total is set, or else the
                            // GetStatusTicket result. The already-collected flag passed to
                            // GetStatusTicket is true only on the ticket side, when
                            // _only_not_confirmed_file is false and KeepingImportData is not
                            // PARTIAL_IMPORT_TICKETS.
                            if (_filterImport != null && _filterImport.Length > 0)
                            {
                                if (string.IsNullOrEmpty(row_ctb["TICKET_STATUS"].ToString()))
                                {
                                    row_ctb["TICKET_STATUS"] = _creating_total ? SoftCountDefinitions.STATUS_TICKET.NOT_ALLOW_COLLECTION
                                        : GetStatusTicket(row_ctb, DataDetailEntry.CollectionId,
                                        _creating_partial_tickets && !_only_not_confirmed_file
                                        && !(KeepingImportData == FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS));

                                }
                                row_ctb["COLLECTION_ID"] = DataDetailEntry.CollectionId;
                                row_ctb["DENOMINATION"] = CageControlConstants.TICKETS_CODE;
                                row_ctb["DENOMINATION_NUMERIC"] = CageControlConstants.TICKETS_CODE;

                                // Display mode shows each ticket as 1 expected against the total.
                                // Collect mode stores the reverse. For example, with 12 expected
                                // tickets a found ticket is 1 expected and 12 collected in display
                                // mode, and 12 expected and 1 collected in collect mode.
                                if (!RemoveWithOutCollectionId)
                                {
                                    row_ctb["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = 1;
                                    row_ctb["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = _total_tickets;
                                }
                                else
                                {
                                    row_ctb["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = _total_tickets;
                                    row_ctb["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = 1;
                                }

                                // Even when the data came from storage, the file row with this
                                // ticket number is looked up and removed so that it is not
                                // appended again.
                                if (_processed)
                                {
                                    _filterImport = dtSoftCountImportDetail.Select("TICKET_NUMBER = " + row_ctb["TICKET_NUMBER"]);
                                }
                                if (_filterImport != null && _filterImport.Length > 0)
                                {
                                    dtSoftCountImportDetail.Rows.Remove(_filterImport[0]);
                                }
                                // _collection_id counts the tickets found. It becomes the
                                // collected quantity of the total row; it is not a collection id.
                                _collection_id++;
                            }
                            else
                            {
                                // An expected ticket missing from the file is not allowed for
                                // collection. In display mode its collected quantity is 0.
                                row_ctb["TICKET_STATUS"] = SoftCountDefinitions.STATUS_TICKET.NOT_ALLOW_COLLECTION;
                                row_ctb["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = _total_tickets;
                                if (!RemoveWithOutCollectionId)
                                {
                                    row_ctb["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = 0;
                                }

                                row_ctb["DENOMINATION"] = CageControlConstants.TICKETS_CODE;
                                row_ctb["DENOMINATION_NUMERIC"] = CageControlConstants.TICKETS_CODE;
                            }
                        }

                        // DENOMINATION_NUMERIC passes through LocalNumberToDBNumber before
                        // parsing. A value that does not parse leaves the row untouched.
                        if ((SoftCountDefinitions.TYPE_ROW_TICKET_BILL)row_ctb["TYPE"] == SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL
                            && Decimal.TryParse(Format.LocalNumberToDBNumber(row_ctb["DENOMINATION_NUMERIC"].ToString()), out _denom_current))
                        {
                            row_ctb["DENOMINATION"] = _denom_current;
                            _filterImport = _processed ? _currentStatus.Select("DENOMINATION_NUMERIC = " + _denom_current)
                                : dtSoftCountImportDetail.Select("DENOMINATION_NUMERIC = " + _denom_current);


                            // A matching file or stored row supplies the collected quantity and
                            // amount, and the file row of that denomination is consumed.
                            if (_filterImport != null && _filterImport.Length > 0)
                            {
                                row_ctb["DENOMINATION_NUMERIC"] = _filterImport[0]["DENOMINATION_NUMERIC"];
                                row_ctb["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = _filterImport[0]["COLLECTED_BILLS_DENOMINATION_QUANTITY"];
                                row_ctb["COLLECTED_BILLS_TOTAL_AMOUNT"] = _filterImport[0]["COLLECTED_BILLS_TOTAL_AMOUNT"];

                                row_ctb["COLLECTION_ID"] = DataDetailEntry.CollectionId;
                                if (_processed)
                                {
                                    _filterImport = dtSoftCountImportDetail.Select("DENOMINATION_NUMERIC = " + _denom_current);
                                }
                                if (_filterImport != null && _filterImport.Length > 0)
                                {
                                    dtSoftCountImportDetail.Rows.Remove(_filterImport[0]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Gaming tables have no expected detail. This empty table gives the appended
                    // file rows the columns they need.
                    dtCollectionDetail = new DataTable();
                    dtCollectionDetail.Columns.Add("TYPE", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("TICKET_NUMBER", Type.GetType("System.Int64"));
                    dtCollectionDetail.Columns.Add("TICKET_AMOUNT", Type.GetType("System.Decimal"));
                    dtCollectionDetail.Columns.Add("TICKET_VALIDATION_TYPE", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("TICKET_STATUS", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("DENOMINATION", Type.GetType("System.String"));
                    dtCollectionDetail.Columns.Add("COLLECTED_BILLS_DENOMINATION_QUANTITY", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("COLLECTED_BILLS_TOTAL_AMOUNT", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("EXPECTED_BILLS_DENOMINATION_QUANTITY", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("EXPECTED_BILLS_TOTAL_AMOUNT", Type.GetType("System.Decimal"));
                    dtCollectionDetail.Columns.Add("COLLECTION_ID", Type.GetType("System.Int64"));
                    dtCollectionDetail.Columns.Add("STACKER_ID", Type.GetType("System.Int32"));
                    dtCollectionDetail.Columns.Add("DENOMINATION_NUMERIC", Type.GetType("System.Decimal"));
                    dtCollectionDetail.Columns.Add("TICKET_COLLECTED", Type.GetType("System.Int64"));
                    dtCollectionDetail.Columns.Add("TICKET_ID", Type.GetType("System.Int64"));
                    dtCollectionDetail.Columns.Add("CAGE_MOVEMENT_ID", Type.GetType("System.Int64"));
                    dtCollectionDetail.Columns.Add("COLLECTED_MODIFIED", Type.GetType("System.Int32"));
                }


                //We add the tickets that do not include the terminal
                foreach (DataRow dr in dtSoftCountImportDetail.Rows)
                {
                    // On the ticket side, leftover ticket rows are skipped once a first file
                    // exists or the soft count is collected. For slot machines with no partial
                    // type or PARTIAL_IMPORT_AND_MANUAL, every leftover row is skipped once the
                    // soft count is collected.
                    if (_creating_partial_tickets && (SoftCountObject.m_file1_id > 0 || SoftCountStatus == FileCollection.SoftCountStatus.COLLECTED) && (int)dr["TYPE"] == (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET)
                    {
                        continue;
                    }
                    else if (!CollectionGT && (SoftCountObject.m_partial_type == FileCollection.PartialCollectionType.NONE ||
                        SoftCountObject.m_partial_type == FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL) 
                        && SoftCountStatus == FileCollection.SoftCountStatus.COLLECTED)
                    {
                        continue;
                    }

                    // In collect mode a leftover row with COLLECTION_ID 0 is assigned to this
                    // collection. The edit lands in the copied file detail, not in the SoftCount's
                    // stored details.
                    if (Convert.ToInt64(dr["COLLECTION_ID"]) == 0 & RemoveWithOutCollectionId) { dr["COLLECTION_ID"] = DataDetailEntry.CollectionId; }

                    row = dtCollectionDetail.NewRow();



                    // Columns are copied by position, so the file detail table's columns must be
                    // in the same order as the first columns of dtCollectionDetail.
                    for (int i = 0; i < dtSoftCountImportDetail.Columns.Count; i++)
                    {
                        row[i] = dr[i];
                    }

                    switch ((int)dr["TYPE"])
                    {
                        // A leftover ticket is set as system-validated, belongs to the tickets
                        // denomination, and counts as 1 collected, with the SoftCount's total
                        // ticket count as the expected quantity.
                        case (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET:
                            row["TICKET_STATUS"] = GetStatusTicket(row, DataDetailEntry.CollectionId,
                                _creating_partial_tickets && !_only_not_confirmed_file
                                && !(KeepingImportData == FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS));
                            row["TICKET_VALIDATION_TYPE"] = TITO_VALIDATION_TYPE.SYSTEM;
                            row["DENOMINATION"] = CageControlConstants.TICKETS_CODE;
                            row["DENOMINATION_NUMERIC"] = CageControlConstants.TICKETS_CODE;
                            row["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = _processedSoftCount.TicketList.m_total_tickets_count;
                            row["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = 1;
                            // The found-ticket counter goes up unless ticket discarding is on, the
                            // soft count is not yet collected, and the ticket already has a
                            // positive TICKET_COLLECTED.
                            if (!(GeneralParam.GetBoolean("TITO", "DiscardTicket.Collection", false) &&
                                SoftCountStatus == FileCollection.SoftCountStatus.NO_COLLECTED) || !(!row.IsNull("TICKET_COLLECTED") && (Int64)row["TICKET_COLLECTED"] > 0))
                            {
                                _collection_id++;
                            }
                            break;
                    }

                    // On the bill side, once stored rows have been merged (_already_created) or a
                    // stored row of another type was seen, file rows appended here get zero
                    // collected values and are marked as modified.
                    if (_creating_partial && (_file_type_correct || _already_created))
                    {
                        if (Convert.ToInt64(row["COLLECTED_BILLS_DENOMINATION_QUANTITY"]) != 0 || Convert.ToDecimal(row["COLLECTED_BILLS_TOTAL_AMOUNT"]) != 0)
                        {
                            row["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = 0;
                            row["COLLECTED_BILLS_TOTAL_AMOUNT"] = 0;
                            row["COLLECTED_MODIFIED"] = true;
                        }

                    }


                    dtCollectionDetail.Rows.Add(row);

                }

                // Display mode appends a total row: collected is the number of tickets found, and
                // expected is the number of expected tickets.
                if (!RemoveWithOutCollectionId)
                {
                    row = dtCollectionDetail.NewRow();
                    row["TYPE"] = SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TOTAL;
                    row["DENOMINATION"] = Resource.String("STR_TITO_FILE_COLLECTION_TOTAL_TICKETS");
                    row["COLLECTED_BILLS_DENOMINATION_QUANTITY"] = _collection_id;
                    row["EXPECTED_BILLS_DENOMINATION_QUANTITY"] = _total_tickets;
                    row["COLLECTION_ID"] = DataDetailEntry.CollectionId;
                    dtCollectionDetail.Rows.Add(row);

                }

                // Sorting by DENOMINATION_NUMERIC in descending order puts the highest
                // denominations first; ToTable makes that order the final table.
                dtCollectionDetail.DefaultView.Sort = "DENOMINATION_NUMERIC DESC";
                dtCollectionDetail = dtCollectionDetail.DefaultView.ToTable();

                // Add would throw for an index already cached, but the cache check near the start
                // returns earlier in that case.
                if (!RemoveWithOutCollectionId)
                {
                    //We saved the information for future searches
                    SoftCountObject.m_merged_details.Add(DataDetailEntry.ImportIndex, dtCollectionDetail);
                }

                SoftCountDataBillsTicketsDetail = dtCollectionDetail;

                return true;

            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;
        }

        /// <summary>
        /// Computes the cage status of each listed collection that the merged table holds. Partial
        /// rows first have COLLECTED_BILLS or COLLECTED_TICKETS overwritten in the merged table
        /// with their partial amounts. For slot machines, differing totals give
        /// SendedClosedDifferences, and equal totals go to the detail check for Sended or
        /// SendedDifferences. Gaming tables always get Sended. Collections missing from the table
        /// get no entry, so callers that need them fail.
        /// </summary>
        public bool GetCollectedSoftCountWithStatus(List<Int64> CollectionIdList, FileCollection.ImportId MachineIdType, String MergedField, ref DataTable MergedCollection, ImportedSoftCounts SoftCountObject, SoftCountDefinitions.COLLECTION_MODE CollectionMode, FileCollection.SoftCountStatus SoftCountStatus, Boolean CollectionGT, out Dictionary<Int64, Cages.CageStatus> CollectionForCollect)
        {
            CollectionForCollect = new Dictionary<Int64, Cages.CageStatus>();
            DataRow[] datarows;
            String _stacker;
            SOFT_COUNT_DATA_DETAIL DataDetailEntry;
            SoftCount _soft_count;
            Cages.CageStatus _status;

            try
            {
                _soft_count = new SoftCount(DataAccessManager);
                _stacker = string.Empty;
                // One SOFT_COUNT_DATA_DETAIL is reused for every collection; only CollectionId,
                // StackerId and TerminalId are set each time.
                DataDetailEntry = new SOFT_COUNT_DATA_DETAIL();

                foreach (Int64 _cid in CollectionIdList)
                {
                    _status = Cages.CageStatus.Sended;
                    datarows = MergedCollection.Select("COLLECTION_ID = " + _cid);
                    if (datarows != null && datarows.Length > 0)
                    {
                        DataDetailEntry.CollectionId = Convert.ToInt64(datarows[0]["COLLECTION_ID"]);
                        DataDetailEntry.StackerId = Convert.ToInt64(datarows[0].IsNull("STACKER_ID") ? 0 : datarows[0]["STACKER_ID"]);
                        DataDetailEntry.TerminalId = Convert.ToInt32(datarows[0]["TERMINAL_ID"]);
                        _stacker = datarows[0][MergedField].ToString();

                        // PARTIAL_TYPE is unboxed straight to the enum, so a null value there
                        // throws and the call returns false.
                        if ((FileCollection.PartialCollectionType)datarows[0]["PARTIAL_TYPE"] == FileCollection.PartialCollectionType.PARTIAL_IMPORT_BILLS)
                        {
                            datarows[0]["COLLECTED_BILLS"] = datarows[0]["PARTIAL_COLLECTED_BILL_AMOUNT"];
                        }
                        else if ((FileCollection.PartialCollectionType)datarows[0]["PARTIAL_TYPE"] == FileCollection.PartialCollectionType.PARTIAL_IMPORT_TICKETS)
                        {
                            datarows[0]["COLLECTED_TICKETS"] = datarows[0]["PARTIAL_COLLECTED_TICKETS_AMOUNT"];
                        }
                        else if ((FileCollection.PartialCollectionType)datarows[0]["PARTIAL_TYPE"] == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT)
                        {
                            if (SoftCountObject.m_file1_id == 0 && SoftCountObject.m_file2_id > 0)//Bill
                            {
                                datarows[0]["COLLECTED_BILLS"] = datarows[0]["PARTIAL_COLLECTED_BILL_AMOUNT"];
                            }
                            else if (SoftCountObject.m_file2_id == 0 && SoftCountObject.m_file1_id > 0)//Ticket
                            {
                                datarows[0]["COLLECTED_TICKETS"] = datarows[0]["PARTIAL_COLLECTED_TICKETS_AMOUNT"];
                            }
                        }

                        if (!CollectionGT)
                        {
                            // For example, 1000 in collected bills against 950 expected gives
                            // SendedClosedDifferences without any look at the detail.
                            if (Convert.ToDecimal(datarows[0]["COLLECTED_BILLS"]) != Convert.ToDecimal(datarows[0]["EXPECTED_BILLS"]) ||
                                Convert.ToDecimal(datarows[0]["COLLECTED_TICKETS"]) != Convert.ToDecimal(datarows[0]["EXPECTED_TICKETS"]))
                            {
                                _status = Cages.CageStatus.SendedClosedDifferences;
                            }
                            else
                            {
                                if (!CheckBalanceUnBalanceDetail(DataDetailEntry, MachineIdType, SoftCountObject, CollectionMode, SoftCountStatus, out _status))
                                {
                                    Log.Message("An error occurred in CheckBalanceUnBalanceByDenomination() function.");
                                    return false;
                                }
                            }
                        }
                        // Add throws on a collection id listed twice, so a duplicate makes the
                        // whole call return false.
                        CollectionForCollect.Add(_cid, _status);
                    }
                }

                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Posts a soft count as collected through one chain of steps inside the caller's DB_TRX.
        /// This method never commits _trx, so the caller decides what happens to the transaction
        /// after a false. Steps 01 to 04 bind the SoftCounts, save the soft count, and set cage
        /// movement and money collection statuses. Step 05 builds all details and the cage stock.
        /// Steps 06 to 11 split off discarded tickets and insert details, then update tickets,
        /// stock and the cashier side and insert discarded tickets. Gaming tables skip the ticket,
        /// cashier and discard steps but insert cage movement details.
        /// </summary>
        public bool CollectSoftCounts(ref DataTable MergedCollection, ref ImportedSoftCounts SoftCountObject, List<long> MoneyCollections, Int32 UserID, String UserName, Int64 CageSessionID, out DataTable TicketErrors, DB_TRX _trx, FileCollection.PartialCollectionType PartialType, FileCollection.PartialCollectionType KeepingImportData, Int64 File1, Int64 File2, FileCollection.ImportId MachineIdType, String ModifiedField, SoftCountDefinitions.COLLECTION_MODE CollectionMode, out DataTable DiscardedTickets, DateTime WorkingDay, Boolean CollectionGT)
        {
            DataTable CollectionDetails;
            DataTable CageMovements;
            DataTable CageStock;
            FileCollection.SoftCountStatus _soft_count_status;
            Stopwatch _sw_button;
            Stopwatch _total;

            _total = Stopwatch.StartNew();
            Log.Message("****************************************************************");
            Log.Message("CollectSoftCounts - Start");
            if (CollectionGT)
            {
                Log.Message("CollectSoftCounts - Gaming table collection: true");
            }
            TicketErrors = new DataTable();
            DiscardedTickets = new DataTable();
            // The status is captured before SetCollectedStatus changes it to COLLECTED, so later
            // steps see the status the soft count had when collection started.
            _soft_count_status = SoftCountObject.m_status;

            _sw_button = Stopwatch.StartNew();
            // Must run before SetCollectedStatus, which serialises the SoftCounts with the targets
            // set here.
            if (!UpdateSoftCountClass(ref MergedCollection, ref SoftCountObject, MoneyCollections, MachineIdType, CollectionGT))
            {
                Log.Message("An error occurred in CollectSoftCounts() -UpdateSoftCountClass()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 01.UpdateSoftCountClass - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));

            _sw_button = Stopwatch.StartNew();
            // SetCollectedStatus gets the caller's transaction, so the saved soft count belongs to
            // the same unit of work as the later steps.
            if (!SetCollectedStatus(_trx.SqlTransaction, ref SoftCountObject, UserID, CageSessionID, MoneyCollections, KeepingImportData, PartialType))
            {
                Log.Message("An error occurred in CollectSoftCounts() -SetCollectedStatus()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 02.SetCollectedStatus - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            _sw_button = Stopwatch.StartNew();
            // Cage movements go before money collections. Both steps compute their statuses with
            // GetCollectedSoftCountWithStatus from the same merged table.
            if (!UpdateCageMovements(MoneyCollections, UserID, CageSessionID, out CageMovements, MachineIdType, ModifiedField, ref SoftCountObject, ref MergedCollection, CollectionMode, _soft_count_status, _trx, CollectionGT))
            {
                Log.Message("An error occurred in CollectSoftCounts() -UpdateCageMovements()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 03.UpdateCageMovements - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            _sw_button = Stopwatch.StartNew();
            if (!UpdateSoftCountsMoneyCollections(MoneyCollections, PartialType, KeepingImportData, File1, File2, UserID, MachineIdType, ModifiedField, SoftCountObject, ref MergedCollection, CollectionMode, _soft_count_status, WorkingDay, _trx, CollectionGT))
            {
                Log.Message("An error occurred in CollectSoftCounts() -UpdateSoftCountsMoneyCollections()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 04.UpdateSoftCountsMoneyCollections - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));

            _sw_button = Stopwatch.StartNew();
            // Builds the details and sums the cage stock for every collection. CageStock stays
            // null when MoneyCollections is empty.
            if (!GetAllCollectionDetails(MoneyCollections, MachineIdType, SoftCountObject, ref MergedCollection, out CollectionDetails, out CageStock, _soft_count_status, CollectionMode, CollectionGT, CageSessionID, KeepingImportData))
            {
                Log.Message("An error occurred in CollectSoftCounts() -GetAllCollectionDetails()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 05.GetAllCollectionDetails - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));

            if (!CollectionGT)
            {
                _sw_button = Stopwatch.StartNew();
                // When discarding is on, tickets already collected move from the details into
                // DiscardedTickets. This is skipped for PARTIAL_IMPORT_AND_MANUAL calls whose
                // second file id is lower than the first, and for PARTIAL_NON_IMPORT calls.
                if(GeneralParam.GetBoolean("TITO", "DiscardTicket.Collection") && !(PartialType == FileCollection.PartialCollectionType.PARTIAL_IMPORT_AND_MANUAL && SoftCountObject.m_file2_id < SoftCountObject.m_file1_id) 
                    && !(PartialType == FileCollection.PartialCollectionType.PARTIAL_NON_IMPORT))
                {

                    DiscardedTickets = CollectionDetails.Clone();
                    DiscardedTickets.Clear();

                    // Select returns an array, so rows can be removed from CollectionDetails while
                    // the loop runs.
                    foreach (DataRow _dr in CollectionDetails.Select("ISNULL(TICKET_COLLECTED,0) >0"))
                    {
                        DiscardedTickets.ImportRow(_dr);
                        CollectionDetails.Rows.Remove(_dr);
                    }
                }
                _sw_button.Stop();
                Log.Message(string.Format("CollectSoftCounts - 06.DiscardedTickets - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            }
            else
            {
                Log.Message("CollectSoftCounts - 06.DiscardedTickets - Not applicable - TotalEllapsed:0 ms.");
            }
            _sw_button = Stopwatch.StartNew();
            if (!InsertMoneyCollectionDetails(CollectionDetails, _trx.SqlTransaction))
            {
                Log.Message("An error occurred in CollectSoftCounts() -InsertMoneyCollectionDetails()-");
                return false;
            }
            // Gaming tables also link the details to their cage movements and run the
            // pending-to-collect processing at this point.
            if (CollectionGT)
            {
                if (!InsertCageMovementDetails(CollectionDetails, CageMovements, SoftCountObject.m_currency, _trx.SqlTransaction))
                {
                    Log.Message("An error occurred in CollectSoftCounts() -InsertCageMovementDetails()-");
                    return false;
                }
                if (!ProcessPendingToCollectMoneyCollectionAndCageMovements(MergedCollection, SoftCountObject.m_working_day, _trx.SqlTransaction))
                {
                    Log.Message("An error occurred in CollectSoftCounts() -ProcessPendingToCollectMoneyCollectionAndCageMovements()-");
                    return false;
                }
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 07.InsertMoneyCollectionDetails - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            if (!CollectionGT)
            {
                _sw_button = Stopwatch.StartNew();

                // On failure, a TicketErrors table with rows means some tickets were already
                // collected; those rows were copied before the update.
                if (!UpdateCollectedTickets(CollectionDetails, CageMovements, _trx.SqlTransaction, out TicketErrors))
                {
                    if (TicketErrors.Rows.Count > 0)
                    {
                        Log.Message("An error occurred in CollectSoftCounts() -UpdateCollectedTickets()-  Some tickets are already Claimed");
                    }
                    else
                    {
                        Log.Message("An error occurred in CollectSoftCounts() -UpdateCollectedTickets()- ");
                    }
                    return false;
                }
                _sw_button.Stop();
                Log.Message(string.Format("CollectSoftCounts - 08.UpdateCollectedTickets - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            }
            else
            {
                Log.Message("CollectSoftCounts - 08.UpdateCollectedTickets - Not applicable - TotalEllapsed:0 ms.");
            }
            _sw_button = Stopwatch.StartNew();
            // Cage stock is updated for both slot machines and gaming tables.
            if (!UpdateCageStock(CageStock, _trx.SqlTransaction))
            {
                Log.Message("An error occurred in CollectSoftCounts() -UpdateCageStock()-");
                return false;
            }
            _sw_button.Stop();
            Log.Message(string.Format("CollectSoftCounts - 09.UpdateCageStock - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            if (!CollectionGT)
            {
                _sw_button = Stopwatch.StartNew();
                if (!UpdateMobileBankCashierMovementsAndCageMeters(MoneyCollections, ref MergedCollection, ref SoftCountObject, MachineIdType, UserID, UserName, _trx.SqlTransaction))
                {
                    Log.Message("An error occurred in CollectSoftCounts() -UpdateMobileBankCashierMovementsAndCageMeters()-");
                    return false;
                }
                _sw_button.Stop();
                Log.Message(string.Format("CollectSoftCounts - 10.UpdateMobileBankCashierMovementsAndCageMeters - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));

                _sw_button = Stopwatch.StartNew();
                // Discarded tickets are recorded one by one against the saved soft count id. When
                // discarding was off earlier, DiscardedTickets is an empty table and this loop
                // does nothing.
                if (GeneralParam.GetBoolean("TITO", "DiscardTicket.Collection"))
                {
                    foreach (DataRow _dr in DiscardedTickets.Select())
                    {
                        Int64 _mc = 0;
                        if (!_dr.IsNull("COLLECTION_ID"))
                        {
                            // Each discarded ticket is linked to the money collection of its own
                            // detail row.
                            _mc = Convert.ToInt64(_dr["COLLECTION_ID"]);
                        }
                        if (!InsertDiscardedTickets(_dr, SoftCountObject.m_imported_soft_count_id, _mc, _trx.SqlTransaction))
                        {
                            Log.Message("An error occurred in CollectSoftCounts() -InsertDiscardedTickets()-");
                            return false;
                        }

                    }
                }
                _sw_button.Stop();
                Log.Message(string.Format("CollectSoftCounts - 11.InsertDiscardedTickets - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
            }
            else
            {
                Log.Message("CollectSoftCounts - 10.UpdateMobileBankCashierMovementsAndCageMeters - Not applicable - TotalEllapsed:0 ms.");
                Log.Message("CollectSoftCounts - 11.InsertDiscardedTickets - Not applicable - TotalEllapsed:0 ms.");
            }
            _total.Stop();
            Log.Message(string.Format("CollectSoftCounts - End - TotalEllapsed:{0} ms.", _total.ElapsedMilliseconds));
            Log.Message("****************************************************************");
            return true;
        }

        /// <summary>
        /// Moves a file entry to another collection row by swapping data between two merged rows:
        /// the row whose MergedField equals NewSoftCountId, and the row at IMPORT_INDEX Index.
        /// Expected amounts, terminal, floor, collection and MergedField are exchanged. Both rows
        /// get a new NON_IMPORT and CHECKED, their cached details are dropped, and the SoftCount
        /// keys are swapped to match. The two updated rows come back in DtResult.
        /// </summary>
        public SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT EditSoftCountMergedRows(String NewSoftCountId, Int32 Index, String MergedField, DataTable MergedCollectionSoftCount, ref ImportedSoftCounts SoftCountObject, out DataTable DtResult)
        {
            DtResult = new DataTable();
            DataTable DtAux = new DataTable();
            DataRow drChange, drChangeNew;
            DataRow[] dr, drR;
            String _pserver_sc_id = String.Empty;
            Int32 _imp_index = -1;
            SoftCountDefinitions.STATUS_DATA_CENTRAL _status_changed = SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED;
            Boolean _changed_saved = false;

            drChange = null;
            drChangeNew = null;
            dr = null;
            try
            {
                // Sorting and ToTable replace the local reference with a new table, so the rows
                // edited below belong to that copy. The caller sees the changes through DtResult
                // and SoftCountObject.
                MergedCollectionSoftCount.DefaultView.Sort = "COLLECTION_ID ASC";
                MergedCollectionSoftCount = MergedCollectionSoftCount.DefaultView.ToTable();


                DtAux = MergedCollectionSoftCount.Clone();
                // NewSoftCountId goes unquoted into the filter, so it must be numeric like the
                // STACKER_ID or TERMINAL_ID merged field.
                dr = MergedCollectionSoftCount.Select(MergedField + " = " + NewSoftCountId);

                if (dr != null && dr.Length > 0)//Non import, remains the same
                {
                    // ImportRow copies both rows into DtAux, so the live rows can be overwritten
                    // below while their old values stay readable. drChangeNew is row 0 and
                    // drChange is row 1.
                    DtAux.ImportRow(dr[0]);
                    drChangeNew = DtAux.Rows[0];

                    MergedCollectionSoftCount.DefaultView.Sort = "IMPORT_INDEX ASC";
                    MergedCollectionSoftCount = MergedCollectionSoftCount.DefaultView.ToTable();
                    dr = MergedCollectionSoftCount.Select("IMPORT_INDEX = " + Index);



                    if (dr != null && dr.Length > 0)//filterImport changed but must exists
                    {
                        if (!dr[0].IsNull(MergedField))
                        {
                            DtAux.ImportRow(dr[0]);
                            drChange = DtAux.Rows[1];

                            // Two rows that are both file entries without a collection are not
                            // swapped; the call returns NON_IMPORT_ROW_MISSING.
                            if ((SoftCountDefinitions.STATUS_DATA_CENTRAL)drChangeNew["NON_IMPORT"] == SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR
                                && (SoftCountDefinitions.STATUS_DATA_CENTRAL)drChange["NON_IMPORT"] == SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED_NO_COLLECTOR)
                            {
                                return SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.NON_IMPORT_ROW_MISSING;
                            }

                            // _pserver_sc_id keeps the old key of the edited row for the SoftCount
                            // re-keying below.
                            _pserver_sc_id = drChange[MergedField].ToString();

                            _imp_index = (Int32)drChangeNew["IMPORT_INDEX"];


                            DtResult = MergedCollectionSoftCount.Clone();
                            // drR is the live row in the sorted copy. It takes the other row's
                            // values, read from the DtAux copy.
                            drR = MergedCollectionSoftCount.Select("IMPORT_INDEX = " + drChange["IMPORT_INDEX"]);
                            //NonImportFile
                            drR[0]["EXPECTED_BILLS"] = drChangeNew["EXPECTED_BILLS"];
                            drR[0]["EXPECTED_TICKETS"] = drChangeNew["EXPECTED_TICKETS"];
                            drR[0]["TERMINAL_ID"] = drChangeNew["TERMINAL_ID"];
                            drR[0]["FLOOR_ID"] = drChangeNew["FLOOR_ID"];
                            drR[0]["COLLECTION_ID"] = drChangeNew["COLLECTION_ID"];
                            drR[0][MergedField] = drChangeNew[MergedField];

                            //DrChange
                            _status_changed = GetNewStatusCollection(drChangeNew[MergedField].ToString(), drChangeNew["COLLECTION_ID"].ToString(), (SoftCountDefinitions.STATUS_DATA_CENTRAL)drChangeNew["NON_IMPORT"], SoftCountObject);
                            // CHECKED follows the new status: only IMPORTED rows are checked.
                            drR[0]["NON_IMPORT"] = _status_changed;
                            drR[0]["CHECKED"] = _status_changed == SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED ? true : false;

                            // The cached details of both rows are dropped so that
                            // GetSoftCountCollectionsDetail rebuilds them for the new pairing.
                            SoftCountObject.m_merged_details.Remove((Int32)drChange["IMPORT_INDEX"]);

                            DtResult.ImportRow(drR[0]);
                            drR = MergedCollectionSoftCount.Select("IMPORT_INDEX = " + drChangeNew["IMPORT_INDEX"]);

                            //DrChangeNew
                            drR[0]["EXPECTED_BILLS"] = drChange["EXPECTED_BILLS"];
                            drR[0]["EXPECTED_TICKETS"] = drChange["EXPECTED_TICKETS"];
                            drR[0]["TERMINAL_ID"] = drChange["TERMINAL_ID"];
                            drR[0]["FLOOR_ID"] = drChange["FLOOR_ID"];
                            drR[0]["COLLECTION_ID"] = drChange["COLLECTION_ID"];
                            drR[0][MergedField] = drChange[MergedField];


                            // The SoftCount keys are swapped after the first row's status is
                            // computed and before the second row's, so only the second status sees
                            // the new keys.
                            if (EditSoftCountObj(_pserver_sc_id, NewSoftCountId, ref SoftCountObject))
                            {
                                _changed_saved = true;
                            }

                            _status_changed = GetNewStatusCollection(drChange[MergedField].ToString(), drChange["COLLECTION_ID"].ToString(), (SoftCountDefinitions.STATUS_DATA_CENTRAL)drChange["NON_IMPORT"], SoftCountObject);
                            drR[0]["NON_IMPORT"] = _status_changed;
                            drR[0]["CHECKED"] = _status_changed == SoftCountDefinitions.STATUS_DATA_CENTRAL.IMPORTED ? true : false;
                            SoftCountObject.m_merged_details.Remove((Int32)drChangeNew["IMPORT_INDEX"]);
                            DtResult.ImportRow(drR[0]);

                            MergedCollectionSoftCount.DefaultView.Sort = "STACKER_ID DESC, COLLECTION_ID DESC";
                            MergedCollectionSoftCount = MergedCollectionSoftCount.DefaultView.ToTable();

                            // Only a successful re-keying runs the zero-value cleanup and reports
                            // SOFT_COUNT_CORRECT; otherwise control falls through to ROWS_MISSING.
                            if (_changed_saved)
                            {
                                CheckToDeleteIfOnlyFileAndZeroValue(ref MergedCollectionSoftCount, DtResult);
                                return SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.SOFT_COUNT_CORRECT;
                            }
                        }
                    }//Error rows missing
                    return SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.ROWS_MISSING;
                }//Error NonImportFile missing
                return SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.NON_IMPORT_ROW_MISSING;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.ROWS_MISSING;
        }

        /// <summary>
        /// Builds the collect-mode detail of every listed collection, adds its bills and tickets to
        /// the shared CageStock table, and merges all details into CollectionDetails. The time of
        /// each step is logged. The first collection that fails stops the loop with false.
        /// </summary>
        public Boolean GetAllCollectionDetails(List<Int64> Moneycollections, FileCollection.ImportId MachineIdType, ImportedSoftCounts SoftCountObject, ref DataTable MergeCollections, out DataTable CollectionDetails, out DataTable CageStock, FileCollection.SoftCountStatus SoftCountStatus, SoftCountDefinitions.COLLECTION_MODE CollectionMode, Boolean CollectionGT, Int64 cageSessionId, FileCollection.PartialCollectionType KeepingImportData = FileCollection.PartialCollectionType.NONE)
        {
            SOFT_COUNT_DATA_DETAIL DataDetailEntry;
            DataTable _collection_dt;
            Stopwatch _sw_button;
            Stopwatch _total;

            _total = Stopwatch.StartNew();
            Log.Message("   ----------------------------------------------------------------");
            Log.Message("   05.GetAllCollectionDetails - Start");
            CollectionDetails = new DataTable();
            // DataDetailEntry is reused across collections, so a field not set for the current id
            // type keeps its value from the previous collection.
            DataDetailEntry = new SOFT_COUNT_DATA_DETAIL();
            _collection_dt = new DataTable();
            CageStock = null;


            try
            {
                _sw_button = Stopwatch.StartNew();
                foreach (Int64 cid in Moneycollections)
                {
                    DataDetailEntry.CollectionId = cid;
                    if (!CollectionGT)
                    {
                        switch (MachineIdType)
                        {
                            case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                                // The stacker key string is parsed back into a number. A key that
                                // is not numeric throws, and the call ends with false.
                                DataDetailEntry.StackerId = Convert.ToInt64(GetStackerByMC(ref MergeCollections, cid, MachineIdType));
                                DataDetailEntry.IsoCode = GetTerminalIsoCodeByMC(ref MergeCollections, cid);
                                break;

                            case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                            case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                                DataDetailEntry.TerminalId = GetTerminalIdByMC(ref MergeCollections, cid);
                                DataDetailEntry.IsoCode = GetTerminalIsoCodeByMC(ref MergeCollections, cid);
                                break;

                            default:
                                DataDetailEntry.StackerId = -1;
                                DataDetailEntry.TerminalId = -1;
                                DataDetailEntry.IsoCode = string.Empty;
                                break;
                        }
                    }
                    else
                    {
                        // Gaming tables are found by terminal id alone.
                        DataDetailEntry.TerminalId = GetTerminalIdByMC(ref MergeCollections, cid);
                    }
                    _sw_button.Stop();
                    Log.Message(string.Format("   05.GetAllCollectionDetails - 01.Switch - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                    _sw_button = Stopwatch.StartNew();
                    if (!GetSoftCountCollectionsDetail(DataDetailEntry, true, MachineIdType, SoftCountObject, ref _collection_dt, SoftCountStatus, CollectionMode, CollectionGT, KeepingImportData))
                    {
                        Log.Message("An error occurred in function GetSoftCountCollectionsDetail().");
                        return false;
                    }
                    _sw_button.Stop();
                    Log.Message(string.Format("   05.GetAllCollectionDetails - 02.GetSoftCountCollectionsDetail - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));

                    _sw_button = Stopwatch.StartNew();
                    if (!GetAllSumCollectionDenom(DataDetailEntry, _collection_dt, ref CageStock, cageSessionId))
                    {
                        Log.Message("An error occurred in function GetAllSumCollectionDenom().");
                        return false;
                    }
                    _sw_button.Stop();
                    Log.Message(string.Format("   05.GetAllCollectionDetails - 03.GetAllSumCollectionDenom - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                    _sw_button = Stopwatch.StartNew();
                    // Merge appends the rows of each collection. The first merge also gives
                    // CollectionDetails its columns.
                    CollectionDetails.Merge(_collection_dt);
                    _sw_button.Stop();
                    Log.Message(string.Format("   05.GetAllCollectionDetails - 04.Merge - TotalEllapsed:{0} ms.", _sw_button.ElapsedMilliseconds));
                }
                _total.Stop();
                Log.Message(string.Format("   05.GetAllCollectionDetails - End - TotalEllapsed:{0} ms.", _total.ElapsedMilliseconds));
                Log.Message("----------------------------------------------------------------");
                return true;
            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }
            return false;
        }

        /// <summary>
        /// Names the column that links a money collection row to a file row: STACKER_ID for stacker
        /// ids, TERMINAL_ID for name and asset number imports, and an empty string for any other
        /// type.
        /// </summary>
        private String GetMergedField(FileCollection.ImportId MachineIdType)
        {
            switch (MachineIdType)
            {
                case FileCollection.ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER:
                    return "STACKER_ID";
                case FileCollection.ImportId.SOFT_COUNT_ID_NAME:
                case FileCollection.ImportId.SOFT_COUNT_ID_ASSET_NUMBER:
                    return "TERMINAL_ID";
            }
            return string.Empty;
        }

        #region UpdateMobileBankCashierMovementsAndCageMeters
        /// <summary>
        /// Reads the cashier rows of the collections, with SESSION_ID, TERMINAL_ID, USER_TYPE and
        /// the amount columns, in the caller's transaction.
        /// </summary>
        public Boolean GetMBMoneyCollections(List<Int64> MoneyCollectionIds, out DataTable MBCMAndCageMetersData, SqlTransaction Trx)
        {
            return DataAccessManager.MoneyCollectionRepository.GetMBMoneyCollections(MoneyCollectionIds, out MBCMAndCageMetersData, Trx);
        }
        #endregion
        /// <summary>
        /// Asks the repository to validate the imported ticket numbers in a transaction of its own.
        /// The ticket list, the duplicate list and the validation result are passed by reference.
        /// </summary>
        public Boolean ValidateTickets(List<ImportedTicketNumber> TicketsList)
        {
            List<Int64> _dup_tickets = new List<Int64>();
            ValidatedTickets _validated_tickets = null;

            using (DB_TRX _db_trx = new DB_TRX())
            {
                // True only when every ticket of the list was found.
                return DataAccessManager.TicketsRepository.ValidateTickets(ref TicketsList, ref _dup_tickets, ref _validated_tickets, _db_trx.SqlTransaction)
                    && TicketsList.TrueForAll(_ticket => _dup_tickets.Contains(_ticket.Number));
            }
        }

        /// <summary>
        /// Loads the stored soft count into SoftCountData within the caller's transaction.
        /// GetSoftCountCollections calls it before Deserialization.
        /// </summary>
        public Boolean LoadSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {
            return DataAccessManager.SoftCountRepository.LoadSoftCount(Trx, ref SoftCountData);
            
        }

        /// <summary>
        /// Reads the expected detail rows for the listed collections in a transaction of its own.
        /// MoneyCollectionId and CollectionMode are passed to the repository unchanged.
        /// </summary>
        public Boolean FillSoftCountMoneyCollectionDetail(Int64 MoneyCollectionId, List<Int64> MoneyCollections
            , SoftCountDefinitions.COLLECTION_MODE CollectionMode, ref DataTable MoneyCollection)
        {

            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.MoneyCollectionRepository.GetExpectedMoneyCollectionDetails(MoneyCollectionId, MoneyCollections
                    , CollectionMode, _db_trx.SqlTransaction, out MoneyCollection);
            }
        }

        /// <summary>
        /// Loads every terminal in a new transaction on each call. GetSoftCountOneTerminalId keeps
        /// the table between lookups, while GetSoftCountOneTerminalBaseNameFloorId reloads it every
        /// time.
        /// </summary>
        public Boolean FillSoftCountAllTerminals(ref DataTable SoftCountTerminals)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.TerminalRepository.GetAllTerminals(_db_trx.SqlTransaction, out SoftCountTerminals);
            }
 
        }

        /// <summary>
        /// Loads every gaming table in a transaction of its own. Callers read its GAMING_TABLE_ID,
        /// TABLE_CODE, NAME and FLOOR_ID columns.
        /// </summary>
        public Boolean FillSoftCountAllGamingTables(ref DataTable SoftCountGamingTables)
        {
            using (DB_TRX _db_trx = new DB_TRX())
            {
                return DataAccessManager.TerminalRepository.GetAllGamingTables(_db_trx.SqlTransaction, out SoftCountGamingTables);
            }
        }

        /// <summary>
        /// Serialises the soft count and saves it, then writes a ticket exception audit and the
        /// invalid tickets. The three XML fields are refreshed first, and Xml returns the soft
        /// count XML even when the save then fails. Every step runs even after an earlier one has
        /// failed, and the result is false if any of them did.
        /// </summary>
        public Boolean SaveImported(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData, out String Xml)
        {
            Xml = String.Empty;

            try
            {
                Boolean _error;

                SoftCountData.m_xml_soft_count = SoftCountData.SerializationSoftCount(SoftCountData.m_soft_count);
                SoftCountData.m_xml_money_collections = SoftCountData.Serialize(SoftCountData.m_money_collection);
                SoftCountData.m_xml_warning_errors = SoftCountData.Serialize(SoftCountData.m_warning_errors);

                Xml = SoftCountData.m_xml_soft_count;

                // A soft count with no id yet is not saved as COLLECTED. SetCollectedStatus, which
                // sets COLLECTED first, therefore works only on a soft count that is already
                // stored.
                if (SoftCountData.m_imported_soft_count_id == 0 && SoftCountData.m_status == FileCollection.SoftCountStatus.COLLECTED)
                {
                    return false;
                }

                _error = false;
                // A non-zero id updates the stored record, and 0 inserts a new one.
                if (SoftCountData.m_imported_soft_count_id != 0)
                {
                    if (!UpdateSoftCount(Trx, ref SoftCountData))
                    {
                        _error = true;
                    }
                }
                else
                {
                    if (!InsertNewSoftCount(Trx, ref SoftCountData))
                    {
                        _error = true;
                    }
                }

                TicketsAuditController _ticketsAuditController;


                _ticketsAuditController = new TicketsAuditController(Log.GetLogger());


                // The audit uses its own DB_TRX and is committed separately from Trx. Each save
                // takes a fresh group value from the sequence.
                using (DB_TRX _db_trx = new DB_TRX())
                {
                    Int64 _new_value;
                    WELVOLIA.Common.Sequences.GetValue(_db_trx.SqlTransaction, WELVOLIA.Common.SequenceId.TicketsAuditGroupValue, out _new_value);
                    Boolean _ticketsAuditResult = _ticketsAuditController.TicketsAuditBusinessLogic.InsertTicketExceptionAudit(new Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Dtos.InsertTicketExceptionAuditRequestDto()
                    {
                        CurrentUserId = SoftCountData.m_import_user_id,
                        GroupValue = _new_value,
                        TicketException = TicketExceptionsType.MachineMeterComparisonError1,
                        TicketIds = null,
                        TicketsValidationNumber = SoftCountData.m_soft_count_use_expected_stacker
                    }, _db_trx.SqlTransaction);
                    // Only a successful audit insert commits this transaction.
                    if (_ticketsAuditResult)
                    {
                        _db_trx.Commit();
                    }
                    else
                    {
                        _error = true;
                    }
                }





                // Invalid tickets are stored as "fileId,ticket" or as a bare ticket. For example,
                // "3,1234" gives row file id "3" and ticket "1234". IndexOf > 0 means a leading
                // comma is not split and stays part of the ticket.
                foreach (KeyValuePair<Int64, String> _soft_count_inv in SoftCountData.m_soft_count_invalid)
                {
                    String _soft_count_inv_ticket = _soft_count_inv.Value;
                    String _row_file_id = null;

                    if (_soft_count_inv_ticket.IndexOf(",") > 0)
                    {
                        String[] ticketsInfo = _soft_count_inv_ticket.Split(',');
                        _soft_count_inv_ticket = ticketsInfo[1];
                        _row_file_id = ticketsInfo[0];
                    }

                    // Empty ticket text is skipped rather than stored.
                    if (!String.IsNullOrEmpty(_soft_count_inv_ticket) && !InsertInvalidTicket(SoftCountData.m_imported_soft_count_id, SoftCountData.m_import_user_id, _soft_count_inv_ticket, _row_file_id, Trx))
                    {
                        _error = true;
                    }
                }

                return !_error;

            }
            catch (Exception _ex)
            {
                Log.Exception(_ex);
            }

            return false;

        }

        /// <summary>
        /// Looks up a terminal's base name and floor id in a freshly loaded terminal list. True
        /// means the list loaded, even when the terminal was not found, in which case both outs
        /// stay empty; null columns also leave them empty.
        /// </summary>
        public Boolean GetSoftCountOneTerminalBaseNameFloorId(Int64 TerminalId, out String BaseName, out String FloorId)
        {
            DataRow[] SearchRows;
            DataTable Terminals = new DataTable();
            BaseName = String.Empty;
            FloorId = String.Empty;

            try
            {
                if (FillSoftCountAllTerminals(ref Terminals))
                {
                    SearchRows = Terminals.Select("TERMINAL_ID = " + TerminalId);

                    if (SearchRows != null && SearchRows.Length > 0)
                    {
                        if (!SearchRows[0].IsNull("FLOOR_ID"))
                        {
                            FloorId = (String)SearchRows[0]["FLOOR_ID"];
                        }
                        if (!SearchRows[0].IsNull("BASE_NAME"))
                        {
                            BaseName = (String)SearchRows[0]["BASE_NAME"];
                        }
                    }

                    return true;
                }
            }
            catch (Exception _ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " : FloorId: " + FloorId);
                Log.Exception(_ex);
            }

            return false;
        }
    }
}
