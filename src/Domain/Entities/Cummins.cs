/*
 * Imports a soft count from a currency file and, except for gaming table collections, a ticket
 * file, reporting progress, errors and warnings through ImportedReadEvent. The constructor reads
 * the import format, identifier type and denomination lists from general parameters. Validate
 * reads each file and keeps the lines that pass the format checks in m_validated_currency_lines
 * and m_validated_ticket_lines, each at its own line index. It can also rewrite ticket lines from
 * the repository's expected terminal data. Import then turns those arrays into SoftCount entries
 * on m_imported_softcounts, applying currency, duplicate and partial collection rules, and raises
 * the finished ImportedSoftCounts through the same event. Without a prior Validate the arrays stay
 * null, and Import raises only that empty result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Bralavia.Constants.Legacy;
using Bralavia.Database;
using Bralavia.Logger;
using Bralavia.Business.Cage.Common;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.CommonExtended;
using WELVOLIA.Common;
using Bralavia.Business.Cage.Events;
using Bralavia.Business.Cage.UseCases.Interfaces;
using static Bralavia.Constants.Legacy.ImportInfo;
using static WELVOLIA.Common.SharedGamingTable;
using WELVOLIA.Common.Terminal;
using Bralavia.I18N.Modules.GuiPlayerTracking;
using FileCollection = Bralavia.Constants.Legacy.FileCollection;
using FileType = Bralavia.Constants.Legacy.FileType;
using SoftCountDefinitions = Bralavia.Constants.Legacy.SoftCountDefinitions;
using Log = Bralavia.Logger.Log;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// State builds up across Validate and Import: m_ticket_lines_invalid and m_imported_softcounts
  /// are never reset by the methods shown here.
  /// </summary>
  class Cummins : Business.Cage.UseCases.Interfaces.IImportCollectionFile
  {
    /// <summary>
    /// The event is invoked directly, so a handler must be attached before Validate or Import. It
    /// receives ImportedEvent progress steps, ImportedError and ImportedWarning items, and finally
    /// the ImportedSoftCounts result.
    /// </summary>
    public event ImportedReadEventHandler ImportedReadEvent;

    #region Constants

    /// <summary>
    /// Zero-based field positions per import format. ID columns hold the machine identifier;
    /// CURRENCY columns give the first denomination value, with one further column after it for
    /// each configured denomination.
    /// </summary>
    private const int POS_COLUMN_ID_CD3 = 0;
    private const int POS_COLUMN_ID_CD8 = 5;
    private const int POS_COLUMN_ID_CD11 = 1;
    private const int POS_COLUMN_CURRENCY_CD3 = 1;
    private const int POS_COLUMN_CURRENCY_CD8 = 6;
    private const int POS_COLUMN_CURRENCY_CD11 = 5;
    /// <summary>
    /// Compared against the upper-cased fourth field of CD8 lines, so "bill" in any letter case
    /// passes.
    /// </summary>
    private const string BILL = "BILL";

    #endregion

    #region Members

    private ImportInfo m_import_info;
    /// <summary>
    /// Number of configured denominations in the primary and dual lists. ValidateCurrencyLine and
    /// ParseCurrencyLine pick one of them by whether the import currency is the national one.
    /// </summary>
    private int m_currency_num_items;
    private int m_currency_num_items_dual;
    /// <summary>
    /// Parsed denomination values in file column order; index x pairs with the x-th value column of
    /// a currency line.
    /// </summary>
    private decimal[] m_defined_denominations;
    private decimal[] m_defined_denominations_dual;
    /// <summary>
    /// Each array has the same length as the file that was read. An entry stays null where its line
    /// failed validation, so consumers skip null or empty entries instead of working on a compacted
    /// array.
    /// </summary>
    private string[] m_validated_currency_lines;
    private string[] m_validated_ticket_lines;
    /// <summary>
    /// m_imported_id_type decides whether machine ids are matched as floor id, terminal name or
    /// stacker id; m_import_format selects the column layout.
    /// </summary>
    private FileCollection.ImportId m_imported_id_type;
    private SoftCountImportFormat m_import_format;
    private ImportedSoftCounts m_imported_softcounts;
    /// <summary>
    /// Set when reading or parsing the configuration throws; Validate then reports one
    /// configuration error and reads no file.
    /// </summary>
    private Boolean m_error_gp;
    private String m_currency_iso_code;
    private SoftCountData m_soft_count_data;
    private IDataAccessManager m_data_access_manager;

    #region Match/Out Finding Tickets

    /// <summary>
    /// Maps the zero-based line index to the raw line text for ticket lines rejected during
    /// validation; it is passed to AddInvalidTicket during import.
    /// </summary>
    private Dictionary<long, String> m_ticket_lines_invalid = new Dictionary<long, string>();

    #endregion

    #endregion

    public Cummins(ImportInfo Info, IDataAccessManager DataAccessManager)
    {
      m_import_info = Info;
      String[] _denominations;
      String[] _denominations_dual;

      // Gaming table collections read every setting from the SoftCountGT group instead.
      String _general_params_group_key = "SoftCount";

      try
      {
        m_data_access_manager = DataAccessManager;
        m_error_gp = false;

        if (Info.CollectionGT)
        {
          _general_params_group_key = "SoftCountGT";
        }

        m_currency_iso_code = GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");
        // A missing setting gives format 1.
        m_import_format = (SoftCountImportFormat)(GeneralParam.GetInt32(_general_params_group_key, "Import.Format", 1));
        // Setting names embed the format as three digits, so a format value of 8 reads
        // Format008.Identifier. The same prefix is used for both denomination lists below.
        m_imported_id_type = (FileCollection.ImportId)GeneralParam.GetInt32(_general_params_group_key,
                                                             "Format" + ((Int32)m_import_format).ToString("000") +
                                                             ".Identifier", 1);

        // Denominations are separated by ';'. An empty setting splits into one empty entry, which
        // decimal.Parse rejects below, so the error flag is set.
        _denominations = GeneralParam.GetString(_general_params_group_key, "Format" + ((Int32)m_import_format).ToString("000") +
                                                             ".Denominations", "").Split(';');
        _denominations_dual = GeneralParam.GetString(_general_params_group_key, "Format" + ((Int32)m_import_format).ToString("000") +
                                                             ".DualCurrencyDenominations", "").Split(';');
        m_currency_num_items = _denominations.Length;
        m_currency_num_items_dual = _denominations_dual.Length;
        m_defined_denominations = new decimal[_denominations.Length];
        m_defined_denominations_dual = new decimal[_denominations_dual.Length];
        // Created here so that ReadFileLines can store the raw file bytes on it during Validate.
        m_imported_softcounts = new ImportedSoftCounts(m_data_access_manager, FileCollection.SoftCountStatus.PartialCount);
        m_soft_count_data = new SoftCountData();

        // decimal.Parse uses the current culture, so the decimal separator in these settings
        // follows it.
        for (int i = 0; i < _denominations.Length; i++)
        {
          m_defined_denominations[i] = decimal.Parse(_denominations[i]);
        }
        for (int i = 0; i < _denominations_dual.Length; i++)
        {
          m_defined_denominations_dual[i] = decimal.Parse(_denominations_dual[i]);
        }
      }
      catch (Exception _ex)
      {
        // Fields assigned before the failing statement keep their values; the rest stay at their
        // defaults.
        Log.Exception(_ex);

        m_error_gp = true;
      }
    }

    public void Validate(Boolean UseExpectedInfo)
    {
      if(m_error_gp)
      {
        var _error = new ImportedError();
        _error.Line = 1;
        _error.Error = Resource.String("STR_SOFT_COUNT_CONFIGURATION_VALIDATION_ERROR");
        ImportedReadEvent(_error);

        return;
      }

      ImportedEvent _import_event;
      

      // FileReadSuccess is raised only when the currency file path is set and the file could be
      // read; invalid lines alone do not prevent it.
      if (ValidateFile(m_import_info.File1, FileType.CurrencyFile))
      {
        _import_event = new ImportedEvent();
        _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.FileReadSuccess;
        ImportedReadEvent(_import_event);
      }

      // GT files has no tickets, they has the same format of soft count files with only one file.
      if (! m_import_info.CollectionGT && ValidateFile(m_import_info.File2, FileType.TicketFile))
      {
        // When requested, ticket lines are matched against the repository's expected terminal
        // data, rewritten, and written to a temporary file.
        if (UseExpectedInfo)
        {
          String[] _date;
          String _path_file_fix = "";
          if (FillExpectedInfo(ref _path_file_fix))
          {
            // Reading the rewritten file back replaces the stored second-file bytes and name on
            // m_imported_softcounts. The lines used for import come from m_validated_ticket_lines,
            // which FillExpectedInfo has already updated.
            ReadFileLines(_path_file_fix, FileType.TicketFile, out _date);

            // The temporary file is removed once its bytes are held in memory.
            File.Delete(_path_file_fix);
          }
        }
        _import_event = new ImportedEvent();
        _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.FileTicketReadSuccess;
        ImportedReadEvent(_import_event);
      }
    }
    public Boolean Import()
    {
      ImportedEvent _import_event;

      // Tickets are imported before currency only when the ticket file is already uploaded and the
      // currency file is not; otherwise currency goes first. The order matters because each step
      // looks up SoftCount entries in m_imported_softcounts that the other step may already have
      // added.
      if (!m_import_info.File1AlreadyUploaded && m_import_info.File2AlreadyUploaded)
      {
        ImportTicketFile();
        if (m_validated_ticket_lines != null)
        {
          _import_event = new ImportedEvent();
          _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.TicketsImported;
          ImportedReadEvent(_import_event);
        }

        ImportCurrencyFile();
        if (m_validated_currency_lines != null)
        {
          _import_event = new ImportedEvent();
          _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.CurrencyImported;
          ImportedReadEvent(_import_event);
        }

      }
      else
      {
        ImportCurrencyFile();
        if (m_validated_currency_lines != null)
        {
          _import_event = new ImportedEvent();
          _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.CurrencyImported;
          ImportedReadEvent(_import_event);
        }

        ImportTicketFile();
        if (m_validated_ticket_lines != null)
        {
          _import_event = new ImportedEvent();
          _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.TicketsImported;
          ImportedReadEvent(_import_event);
        }
      }

      // The result is raised even when nothing was imported, and the method returns true in every
      // case; problems are reported only through the event.
      ImportedReadEvent(m_imported_softcounts);

      return true;
    }

    /// <summary>
    /// Must follow a successful ticket validation, since it walks m_validated_ticket_lines without
    /// a null check.
    /// </summary>
    public Boolean FillExpectedInfo(ref String PathFileFixed)
    {
      DataTable _terminals_tickets;
      DataTable _data_fixed;
      DataRow[] _rows = null;
      List<String> _validated_ticket_lines_edited;
      String _terminal = null;

      _validated_ticket_lines_edited = new List<String>();

      // The transaction scope covers only this read and is disposed before the lines are
      // processed.
      using (var _db_trx = new DB_TRX())
      {
        _terminals_tickets = m_data_access_manager.TicketsRepository.GetFixTerminalTickets(_db_trx.SqlTransaction);
      }

      // With no rows from the repository the loop is skipped, yet the temporary file below is
      // still written from the unchanged lines.
      if (_terminals_tickets != null && _terminals_tickets.Rows.Count > 0)
      {
        foreach (var _tick in m_validated_ticket_lines)
        {
          // A line whose comma sits at position 0, or that has no comma, leaves _rows null and
          // goes to the not-matched branch. _terminal holds the second field, the ticket number.
          if (_tick != null && _tick.IndexOf(",") > 0)
          {
            _terminal = _tick.Split(',')[1];
            long _ticket_number = 0;
            if (Int64.TryParse(_terminal, out _ticket_number))
            {
              // Only a line whose second field parses as Int64 is looked up, and the parsed value
              // forms the filter.
              _rows = _terminals_tickets.Select("TI_VALIDATION_NUMBER = " + _ticket_number);
            }
          }

          // Only a unique match is used; zero or several matching rows keep the line unchanged and
          // raise a warning.
          if (_rows != null && _rows.Length == 1 && _terminal != null)
          {
            // The line becomes the first column of the matching row followed by the ticket number.
            // For example, "A12,1000456" with a row whose first column is "B07" becomes
            // "B07,1000456".
            var _validated_ticket_line_edited = _rows[0].ItemArray[0] + "," + _terminal;
            _validated_ticket_lines_edited.Add(_validated_ticket_line_edited);

            // Only lines whose text actually changes, ignoring surrounding spaces, are recorded
            // through AddTicketStackerExpectedFix, with the ticket number and the new first field.
            if (_validated_ticket_line_edited.Trim() != _tick.Trim())
            {
              m_imported_softcounts.AddTicketStackerExpectedFix(Convert.ToInt64(_terminal), _rows[0].ItemArray[0].ToString());
            }
          }
          else
          {
            // Null entries, which are lines that failed validation, also land here: they stay null
            // in the list and raise the warning.
            _validated_ticket_lines_edited.Add(_tick);
            var _warning = new ImportedWarning();
            _warning.Warning = Resource.String("STR_FRM_COLLECTION_FILE_IMPORT_TICKET_WARNING_NOT_MATCH", _terminal);
            ImportedReadEvent(_warning);
          }
          // Reset so that a line without a match cannot reuse the previous line's rows.
          _rows = null;
        }
        // The validated ticket lines are replaced by the edited list; with no rows from the
        // repository they stay as they are.
        m_validated_ticket_lines = _validated_ticket_lines_edited.ToArray();
      }

      // The table holds two text columns, EGM and TicketNumber, with one row per non-null ticket
      // line in file order.
      _data_fixed = new DataTable();
      _data_fixed.Columns.Add("EGM", typeof(String));
      _data_fixed.Columns.Add("TicketNumber", typeof(String));
      
      // Each non-null entry splits into at least two fields, since it either passed
      // ValidateTicketLine or was rebuilt above with a comma.
      foreach(var _tick in m_validated_ticket_lines)
        if (_tick != null)
          _data_fixed.Rows.Add(_tick.Split(',')[0], _tick.Split(',')[1]);

      // PathFileFixed receives the written path, which Validate reads back and then deletes. The
      // method returns true even when no line changed.
      GenerateFixedFileTicket(_data_fixed, ref PathFileFixed);
      return true;
    }

    private void GenerateFixedFileTicket(DataTable Data, ref String PathFileFixed)
    {
      Boolean _can_write;
      Int32 _row_num;
      Int16 _num_to_concat = 0;
      Boolean _files_exist = true;

      Data = SortTerminalTickets(Data);
      _can_write = true;
      _row_num = 1;

      // The name is built from the current date in yyyyMMdd digits and the tick count, in the
      // parent of the working directory; the loop below then appends a counter.
      PathFileFixed = "..\\FileFixed_" + DateTime.Now.Year.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") +
              "_" + DateTime.Now.Ticks + ".DAT";

      // Counters from _0 upward are tried until one names a file that does not exist; for example,
      // if "_0.DAT" exists, the path ends in "_1.DAT". The replacement is applied to the base path
      // each time, so suffixes do not pile up.
      while (_files_exist)
      {
        _files_exist = File.Exists(PathFileFixed.Replace(".DAT", string.Format("_{0}.DAT", _num_to_concat)));
        if (!_files_exist)
          PathFileFixed = PathFileFixed.Replace(".DAT", string.Format("_{0}.DAT", _num_to_concat));

        _num_to_concat++;
      }

      // An existing file at the chosen path would be overwritten, since append is false.
      using (var _sw = new StreamWriter(PathFileFixed, false, System.Text.Encoding.UTF8))
      {
        for (int _x = 0; _x < Data.Rows.Count; _x++)
        {
          _can_write = true;
          String _line = String.Empty;
          _row_num++;
          // Cells are joined with commas in column order, giving the same two-field layout as the
          // ticket file, for example "B07,1000456".
          for (int _head = 0; _head <= Data.Columns.Count - 1; _head++)
          {
            // A row with an empty cell is left out whole.
            if (Data.Rows[_x][_head].ToString() == string.Empty)
            {
              _can_write = false;
              break;
            }
            _line += Data.Rows[_x][_head].ToString();
            if (_head != Data.Columns.Count - 1)
              _line += ",";
          }
          if (_can_write)
            _sw.WriteLine(_line);
        }
      }
    }

    /// <summary>
    /// Returns a copy ordered by FloorId, or by TerminalId when only that column exists. A table
    /// with neither, such as the EGM/TicketNumber table from FillExpectedInfo, keeps its row order.
    /// </summary>
    private DataTable SortTerminalTickets(DataTable TerminalTickets)
    {
      DataView _dv = new DataView(TerminalTickets);
      if (_dv.Table.Columns.Contains("FloorId"))
        _dv.Sort = "FloorId";
      else if (_dv.Table.Columns.Contains("TerminalId"))
        _dv.Sort = "TerminalId";

      return _dv.ToTable();
    }
    #region PrivateFunctions

    private void ImportTicketFile()
    {
      String[] _ticket_line;
      SoftCount _soft_count = null;
      List<long> _tickets_in_file = new List<long>();
      Boolean _can_Add = true;

      // Nothing is imported when the ticket file was not read in Validate or the collection is for
      // gaming tables.
      if (m_validated_ticket_lines == null)
        return;

      // The count is the array length, so it includes entries left null by failed validation.
      m_imported_softcounts.m_tickets_count = m_validated_ticket_lines.Length;
      var _import_event = new ImportedEvent();
      _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.ReadingFileTickets;
      ImportedReadEvent(_import_event);
      ImportedWarning _warning;
      var _terminal_stackers_duplicated = new List<string>();
      if(m_imported_softcounts == null)
      {
        m_imported_softcounts = new ImportedSoftCounts(m_data_access_manager, FileCollection.SoftCountStatus.PartialCount);
      }
      using (var _db_trx = new DB_TRX())
      {
        List<String> _tickets_numbers = new List<string>();
        DataTable _tickets_by_ids_from_db = new DataTable();
        long _i = 0;
        // The first pass gathers the ticket numbers of non-total lines and loads their ids and
        // currencies from the repository in batches. The batches are merged into one table, which
        // the currency checks and AddOrUpdateSoftCountImportFile use.
        for (; _i < m_validated_ticket_lines.Length; _i++)
        {
          if (!string.IsNullOrEmpty(m_validated_ticket_lines[_i]))
          {
            _ticket_line = m_validated_ticket_lines[_i].Split(',');
            long _ticket_number_tmp;
            if (_ticket_line[0].Trim().ToUpper() != "TOTAL" && Int64.TryParse(_ticket_line[1], out _ticket_number_tmp))
            {
              _tickets_numbers.Add(_ticket_number_tmp.ToString());
              _tickets_in_file.Add(_ticket_number_tmp);
            }
          }
          if (_tickets_numbers.Count > 0 &&
            ((_i > 0 && (_i + 1) % 3000 == 0) ||
            _i + 1 == m_validated_ticket_lines.Length))
          {
            _tickets_by_ids_from_db.Merge(m_data_access_manager.TicketsRepository.GetTicketIdAndCurrencyByList(_tickets_numbers, _db_trx.SqlTransaction));
            _tickets_numbers.Clear();
          }
        }
        // The second pass attaches each valid line's ticket to the SoftCount of its machine id,
        // creating one when absent, subject to the partial collection and currency checks.
        for (_i = 0; _i < m_validated_ticket_lines.Length; _i++)
        {
          ImportedTicketNumber _ticket_number;
          if (!string.IsNullOrEmpty(m_validated_ticket_lines[_i]))
          {
            _ticket_number = new ImportedTicketNumber();
            _ticket_line = m_validated_ticket_lines[_i].Split(',');
            // Entries that passed ValidateTicketLine split into exactly two fields. An empty or
            // non-numeric second field, as in "M01,", fails here and the line is recorded as
            // invalid.
            if (!long.TryParse(_ticket_line[1], out _ticket_number.Number))
            {
              var _error = new ImportedError();
              _error.Line = _i + 1;
              _error.Error = Resource.String("STR_SOFT_COUNT_TICKET_PARSER_ERROR");
              ImportedReadEvent(_error);
              m_imported_softcounts.AddInvalidTicket(_i, m_validated_ticket_lines[_i], m_ticket_lines_invalid);
            }
            else
            {
              if (_ticket_line[0].Trim().ToUpper() != "TOTAL") //Exclude the total due
              {
                if (m_imported_softcounts.GetSoftCount(_ticket_line[0], out _soft_count))
                {
                  if (_soft_count != null)
                  {
                    // A target id of 0 is what marks the machine as ignored below, in a partial
                    // import whose currency file was uploaded earlier.
                    _soft_count.m_target_collection_id = m_data_access_manager.SoftCountRepository.GetTargetMoneyCollectionId(_db_trx.SqlTransaction, m_import_info.SoftCountId, _ticket_line[0]);
                  }
                  // In such a partial collection, tickets for a machine without a target
                  // collection are not added; the machine is listed once and warned about at the
                  // end.
                  if (m_import_info.PartialType != FileCollection.PartialCollectionType.FullCollection
                    && m_import_info.File1AlreadyUploaded && _soft_count != null && _soft_count.m_target_collection_id == 0)
                  {
                    if (!_terminal_stackers_duplicated.Contains(_ticket_line[0]))
                    {
                      _terminal_stackers_duplicated.Add(_ticket_line[0]);
                    }
                  }
                  else
                  {
                    if (_soft_count != null)
                    {
                      // On a dual currency floor each ticket must match both the import currency
                      // and its terminal's currency. On other floors _can_Add keeps its initial
                      // true.
                      if (CashierInfo.IsFloorDualCurrencyEnabled())
                      {
                        _can_Add = ValidateTicketCurrencyMatch(_ticket_line[0], _ticket_number.Number, _i, _tickets_by_ids_from_db, _db_trx);
                      }
                      if (_can_Add)
                      {
                        _soft_count.AddTicket(_ticket_number);
                      }
                    }
                  }
                }
                else
                {
                  // The same partial rule applies to a machine with no SoftCount yet: its tickets
                  // are ignored instead of creating one.
                  if (m_import_info.PartialType != FileCollection.PartialCollectionType.FullCollection
                    && m_import_info.File1AlreadyUploaded)
                  {
                    if (!_terminal_stackers_duplicated.Contains(_ticket_line[0]))
                    {
                      _terminal_stackers_duplicated.Add(_ticket_line[0]);
                    }
                  }
                  else
                  {
                    if (CashierInfo.IsFloorDualCurrencyEnabled())
                    {
                      _can_Add = ValidateTicketCurrencyMatch(_ticket_line[0], _ticket_number.Number, _i, _tickets_by_ids_from_db, _db_trx);
                    }
                    // The new entry is built only when the ticket passes, so a machine whose first
                    // ticket fails is created by a later ticket that passes.
                    if (_can_Add)
                    {
                      _soft_count = new SoftCount(m_data_access_manager);
                      _soft_count.m_soft_sount_machine_id_type = m_imported_id_type;
                      _soft_count.m_soft_count_machine_id = _ticket_line[0];
                      _soft_count.AddTicket(_ticket_number);
                      m_imported_softcounts.AddOrUpdateSoftCountImportFile(_soft_count, _soft_count.m_soft_count_machine_id, _tickets_by_ids_from_db);
                    }
                  }
                }
              }
            }
          }
          else
          {
            // Null entries, which are lines rejected by ValidateTicketLine, are reported again
            // here with the parser message and passed to AddInvalidTicket.
            var _error = new ImportedError();
            _error.Line = _i + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_TICKET_PARSER_ERROR");
            ImportedReadEvent(_error);
            m_imported_softcounts.AddInvalidTicket(_i, m_validated_ticket_lines[_i], m_ticket_lines_invalid);
          }
        }
      }

      // Ticket numbers missing from the database are reported per line, each at its own line.
      if (_tickets_in_file.Count > 0)
      {
        // All collected numbers are checked against the database as one list. When the counts
        // differ, NotFoundTickets decides line by line which numbers are absent.
        IList<long> tickets_in_file_validated = GetTicketsInDb(_tickets_in_file);
        if (!(tickets_in_file_validated.Count == _tickets_in_file.Count))
        {
          var _list_error_lines = NotFoundTickets(tickets_in_file_validated, m_validated_ticket_lines);
          foreach (var Index in _list_error_lines)
          {
            var _error = new ImportedError();
            _error.Line = Index + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_INVALID_VALIDATION_NUMBER");
            ImportedReadEvent(_error);
            m_imported_softcounts.AddInvalidTicket(Index, m_validated_ticket_lines[Index], m_ticket_lines_invalid);
          }
        }
      }

      // Each ignored machine id gets one warning, in the order it was first met.
      if (m_import_info.PartialType != FileCollection.PartialCollectionType.FullCollection)
      {
        foreach (var _ticket in _terminal_stackers_duplicated)
        {
          _warning = new ImportedWarning();
          _warning.Warning = String.Format("[{0}] {1}", _ticket, Resource.String("STR_FRM_COLLECTION_FILE_IMPORT_STACKER_IGNORED_MESSAGE"));
          ImportedReadEvent(_warning);
        }
      }
    }

    /// <summary>
    /// Returns the index of the first non-null entry that contains valorBuscado as a substring, or
    /// -1. Because the match is by substring, "45" also finds "M01,1045".
    /// </summary>
    public int GetIndexValue(string[] arreglo, string valorBuscado)
    {
      for (int i = 0; i < arreglo.Length; i++)
      {
        if (arreglo[i] != null && arreglo[i].Contains(valorBuscado))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Sends the whole list in one call, unlike the batched lookup in ImportTicketFile.
    /// </summary>
    private IList<long> GetTicketsInDb(IList<long> tickets)
    {
      return m_data_access_manager.TicketsRepository.GetTicketsInDb(tickets);
    }

    /// <summary>
    /// Lines whose text after the first comma is not a number are silently skipped, and so are null
    /// entries, which raise inside the try, and TOTAL lines. The index of each remaining line is
    /// returned when its number is not in the found list.
    /// </summary>
    private static List<int> NotFoundTickets(IList<long> ticksOk, string[] TicksAll)
    {
      List<int> notFoundTicks = new List<int>();

      for (int _idx = 0; _idx < TicksAll.Length; _idx++)
      {
        string tick = TicksAll[_idx];
        try
        {
          if (tick.Split(',')[0].Trim().ToUpper() == "TOTAL")
          {
            continue;
          }
          // Without a comma, IndexOf gives -1 and the whole line is parsed; Convert.ToInt64
          // accepts surrounding spaces and a sign.
          long ticket = Convert.ToInt64(tick.Substring(tick.IndexOf(",") + 1));
          bool isFound = false;

          // Linear search, so the cost grows with the number of lines times the number of found
          // tickets.
          foreach (long ok in ticksOk)
          {
            if (ok == ticket)
            {
              isFound = true;
              break;
            }
          }

          if (!isFound)
          {
            notFoundTicks.Add(_idx);
          }
        }
        catch
        {
        }
      }

      return notFoundTicks;
    }

    /// <summary>
    /// Checks for currency mismatches between the ticket's terminal/gaming table and the ticket itself.
    /// </summary>
    private bool ValidateTicketCurrencyMatch(string machineId, long ticketNumber, long lineIndex, DataTable ticketsInfoDatatable, DB_TRX dbTrx)
    {
      bool _isValidTicketCurrency = true;

      // Called once per ticket line, so each ticket line loads the terminal list again.
      TerminalInfo _terminalInfo = GetTerminalInfo(machineId, dbTrx);

      // Checked first: a terminal whose currency differs from the import currency rejects the
      // ticket without looking at the ticket's own currency.
      if (m_import_info.Currency != _terminalInfo.CurrencyCode)
      {
        var _error = new ImportedError();
        _error.Line = lineIndex + 1;
        _error.Error = Resources.terminal_currency_mismatch_selected_currency.Replace("%1", _terminalInfo.Name);
        ImportedReadEvent(_error);
        return false;
      }

      // The ticket number goes into the filter as a long and is matched against the TICKETNUMBER
      // column of the table merged in ImportTicketFile.
      DataRow[] _ticketInfo = ticketsInfoDatatable.Select(string.Format("TICKETNUMBER = {0}", ticketNumber));
      if (_ticketInfo != null && _ticketInfo.Length > 0)
      {
        long _ticketId = (long)_ticketInfo[0]["ID"];
        string _currency = (string)_ticketInfo[0]["CURRENCY"];

        // Mismatching ticket ids are kept on m_imported_softcounts.m_tickets_currency_mismatch as
        // well as reported.
        if (_terminalInfo.CurrencyCode != _currency)
        {
          m_imported_softcounts.m_tickets_currency_mismatch.Add(_ticketId);
          var _error = new ImportedError();
          _error.Line = lineIndex + 1;
          _error.Error = Resources.terminal_currency_mismatch_ticket_currency.Replace("%1", ticketNumber.ToString());
          ImportedReadEvent(_error);
          return false;
        }
      }
      else
      {
        // A ticket absent from the lookup table is rejected without an error of its own.
        return false;
      }

      return _isValidTicketCurrency;
    }

    /// <summary>
    /// All terminals are loaded on every call and filtered by the configured identifier type, with
    /// machineId quoted as a literal of the filter expression. A machine that matches no terminal
    /// gets an empty terminal, whose currency matches none.
    /// </summary>
    private TerminalInfo GetTerminalInfo(string machineId, DB_TRX dbTrx)
    {
      DataTable _terminals;
      m_data_access_manager.TerminalRepository.GetAllTerminals(dbTrx.SqlTransaction, out _terminals);

      DataRow[] _terminalRows;
      // m_imported_id_type picks the column compared with machineId; any type other than FloorId
      // and TerminalName compares STACKER_ID.
      switch (m_imported_id_type)
      {
        case FileCollection.ImportId.FloorId:
          // Single quotes are doubled so that an id containing one stays a single string literal
          // in the filter.
          _terminalRows = _terminals.Select("FLOOR_ID = '" + machineId.Replace("'", "''") + "'");
          break;
        case FileCollection.ImportId.TerminalName:
          _terminalRows = _terminals.Select("BASE_NAME = '" + machineId.Replace("'", "''") + "'");
          break;
        default:
          _terminalRows = _terminals.Select("STACKER_ID = '" + machineId.Replace("'", "''") + "'");
          break;
      }

      var _terminalInfo = new TerminalInfo();
      // With several matching rows, the first one is used.
      if (_terminalRows.Length > 0)
      {
        _terminalInfo.Name = _terminalRows[0]["EXTERNAL_ID"].ToString();
        _terminalInfo.CurrencyCode = _terminalRows[0]["ISO_CODE"].ToString();
      }

      return _terminalInfo;
    }

    private void ImportCurrencyFile()
    {
      SoftCount _soft_count = null;
      ImportedError _error;
      String _currency_line;
      ImportedEvent _import_event;
      ImportedWarning _warning;
      String[] _currency_line_items;
      List<String> _duplicated_machine_ids;
      Boolean _soft_count_exists;
      Int32 _imported_file_idx_machine_id;
      TerminalInfo _terminal_info;
      GamingTableInfo _gaming_table_info = null;
      String _national_currency = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();

      if (m_validated_currency_lines == null)
        return;

      _import_event = new ImportedEvent();
      _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.ReadingFileCurrency;

      ImportedReadEvent(_import_event);

      _duplicated_machine_ids = new List<String>();

      if (m_imported_softcounts == null)
      {
        m_imported_softcounts = new ImportedSoftCounts(m_data_access_manager, FileCollection.SoftCountStatus.PartialCount);
      }

      // Formats other than CD8 and CD11 read the machine id from the Default column.
      switch (m_import_format)
      {
        case SoftCountImportFormat.Default:
          _imported_file_idx_machine_id = POS_COLUMN_ID_CD3;
          break;
        case SoftCountImportFormat.CD8:
          _imported_file_idx_machine_id = POS_COLUMN_ID_CD8;
          break;
        case SoftCountImportFormat.CD11:
          _imported_file_idx_machine_id = POS_COLUMN_ID_CD11;
          break;
        default:
          _imported_file_idx_machine_id = POS_COLUMN_ID_CD3;
          break;
      }

      // Each line is processed on its own with short transactions, so a row that fails leaves the
      // rows before it in m_imported_softcounts.
      for (Int64 _idx_currency_line = 0; _idx_currency_line < m_validated_currency_lines.Length; _idx_currency_line++)
      {
        //Allow empty lines
        _currency_line = m_validated_currency_lines[_idx_currency_line];

        // Null entries are lines that failed ValidateFormat and were already reported; they are
        // skipped like blank lines.
        if (string.IsNullOrEmpty(_currency_line))
        {
          continue;
        }

        _currency_line_items = _currency_line.Split(',');

        // _soft_count_exists records whether m_imported_softcounts already holds this machine; a
        // non-null SoftCount returned here is the one updated below.
        _soft_count_exists = m_imported_softcounts.GetSoftCount(_currency_line_items[_imported_file_idx_machine_id], out _soft_count);
        // For gaming table collections the id column is matched as floor id, name or table code
        // according to m_imported_id_type. The table data comes from Trx_GetGamingTableInfo in its
        // own transaction.
        if (m_import_info.CollectionGT)
        {
          GamingTableInfo _gtable_info = new GamingTableInfo();
          switch (m_imported_id_type)
          {
            case FileCollection.ImportId.FloorId:
              _gtable_info.FloorId = _currency_line_items[_imported_file_idx_machine_id];
              break;
            case FileCollection.ImportId.TerminalName:
              _gtable_info.Name = _currency_line_items[_imported_file_idx_machine_id];
              break;
            default:  //ImportId.StackerId:
              _gtable_info.TableCode = _currency_line_items[_imported_file_idx_machine_id];
              break;
          }
          using (DB_TRX _db_trx = new DB_TRX())
          {
            _gaming_table_info = Trx_GetGamingTableInfo(_gtable_info, _db_trx.SqlTransaction);
          }
        }

        if (_soft_count != null)
        {
          using (DB_TRX _db_trx = new DB_TRX())
          {
            _soft_count.m_target_collection_id = m_data_access_manager.SoftCountRepository.GetTargetMoneyCollectionId(_db_trx.SqlTransaction, m_import_info.SoftCountId, _currency_line_items[_imported_file_idx_machine_id]);
          }
        }

        // Applies in a partial collection whose ticket file was uploaded earlier. A machine with
        // no entry, or with an entry lacking a target collection, is skipped when its id is not
        // yet listed. The id is then listed, so the warning at the end names it once.
        if (m_import_info.File2AlreadyUploaded && (!_soft_count_exists || (_soft_count_exists && _soft_count != null && _soft_count.m_target_collection_id == 0)) && m_import_info.PartialType != FileCollection.PartialCollectionType.FullCollection &&
          !_duplicated_machine_ids.Contains(_currency_line_items[_imported_file_idx_machine_id]))
        {
          _duplicated_machine_ids.Add(_currency_line_items[_imported_file_idx_machine_id]);
          continue;
        }
        // A new SoftCount takes the gaming table id for gaming table collections and 0 otherwise;
        // ParseCurrencyLine sets its machine id.
        if (_soft_count == null)
        {
          _soft_count = new SoftCount(m_data_access_manager);
          _soft_count.m_collection_gt = m_import_info.CollectionGT;
          _soft_count.m_target_gaming_table_id = m_import_info.CollectionGT ? _gaming_table_info.GamingTableId : 0;
        }
        // An existing entry is reported as a duplicate, but the line is still parsed and passed to
        // AddOrUpdateSoftCount.
        if (_soft_count_exists)
        {
          _error = new ImportedError();
          _error.Line = _idx_currency_line + 1;
          if (_soft_count.m_collection_gt)
            _error.Error = Resource.String("STR_SOFT_COUNT_DUPLICATED_GAMING_TABLE_ERROR", _gaming_table_info.Name);
          else
            _error.Error = Resource.String("STR_SOFT_COUNT_DUPLICATED_TERMINAL_ERROR", _soft_count.m_soft_count_machine_id);
          ImportedReadEvent(_error);
        }

        Boolean _use_dual_denominations = false;
        Boolean _ignore_row = false;
        // On a dual currency floor, the terminal or table must use the import currency or the row
        // is ignored. Dual denominations apply when that currency is not the national one.
        if (CashierInfo.IsFloorDualCurrencyEnabled())
        {
          if (m_import_info.CollectionGT)
          {
            if (m_import_info.Currency != _gaming_table_info.CurrencyCode)
            {
              _error = new ImportedError();
              _error.Line = _idx_currency_line + 1;
              _error.Error = Resource.String("STR_SOFT_COUNT_TERMINAL_CURRENCY_GT_ERROR", _gaming_table_info.Name);
              ImportedReadEvent(_error);
              _ignore_row = true;
            }

            _use_dual_denominations = _national_currency != _gaming_table_info.CurrencyCode;
          }
          else
          {
            // GetTerminalInfo loads all terminals again for each currency line.
            using (DB_TRX _db_trx = new DB_TRX())
            {
              _terminal_info = GetTerminalInfo(_currency_line_items[_imported_file_idx_machine_id], _db_trx);
            }
            if (m_import_info.Currency != _terminal_info.CurrencyCode)
            {
              _error = new ImportedError();
              _error.Line = _idx_currency_line + 1;
              _error.Error = Resource.String("STR_SOFT_COUNT_TERMINAL_CURRENCY_ERROR", _currency_line_items[_imported_file_idx_machine_id]);
              ImportedReadEvent(_error);
              _ignore_row = true;
            }

            _use_dual_denominations = _national_currency != _terminal_info.CurrencyCode;
          }
        }

        if (!_ignore_row)
        {
          // ParseCurrencyLine sets the machine id and adds denomination counts to _soft_count. On
          // failure nothing is added to m_imported_softcounts, though counts already parsed remain
          // on the object.
          if (ParseCurrencyLine(_currency_line, _use_dual_denominations, ref _soft_count))
          {
            // A false result from AddOrUpdateSoftCount is reported as a duplicated collection for
            // the machine.
            if (!m_imported_softcounts.AddOrUpdateSoftCount(_soft_count, _soft_count.m_soft_count_machine_id))
            {
              _error = new ImportedError();
              _error.Line = _idx_currency_line + 1;
              _error.Error = Resource.String("STR_SOFT_COUNT_DUPLICATED_COLLECTION_ERROR", _soft_count.m_soft_count_machine_id);
              ImportedReadEvent(_error);
              _error = new ImportedError();
            }
          }
          else
          {
            _error = new ImportedError();
            _error.Line = _idx_currency_line + 1;
            if (_soft_count.m_collection_gt)
              _error.Error = Resource.String("STR_SOFT_COUNT_CURRENCY_GT_PARSER_ERROR", _gaming_table_info.Name);
            else
              _error.Error = Resource.String("STR_SOFT_COUNT_CURRENCY_PARSER_ERROR", _soft_count.m_soft_count_machine_id);
            ImportedReadEvent(_error);
          }
        }
      }
      // Each skipped machine id gets one warning after all lines have been processed.
      if (m_import_info.PartialType != FileCollection.PartialCollectionType.FullCollection)
      {
        foreach (var _machine_id in _duplicated_machine_ids)
        {
          _warning = new ImportedWarning();
          _warning.Warning = String.Format("[{0}] {1}", _machine_id, Resource.String("STR_FRM_COLLECTION_FILE_IMPORT_STACKER_IGNORED_MESSAGE"));
          ImportedReadEvent(_warning);
        }
      }
    }

    /// <summary>
    /// Returns false for any unparsable value or, in the Default format, for an amount that is not
    /// a whole number of notes. Exceptions are logged and also give false.
    /// </summary>
    private Boolean ParseCurrencyLine(String Line, Boolean UseDualDenominations, ref SoftCount SC)
    {
      String[] _items;
      Decimal _parsed_count;
      DenominationCount _den_count;
      Int32 _num_items = 0;
      Decimal[] _denominations;
      String _national_currency = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();

      // The column count follows the import currency, while the denomination values follow
      // UseDualDenominations. The catch turns an index beyond either array into false.
      _num_items = m_import_info.Currency == _national_currency ? m_currency_num_items : m_currency_num_items_dual;
      _denominations = UseDualDenominations ? m_defined_denominations_dual : m_defined_denominations;
      _items = Line.Split(',');

      SC.m_soft_sount_machine_id_type = m_imported_id_type;

      try
      {
        switch (m_import_format)
        {
          case SoftCountImportFormat.Default:
            SC.m_soft_count_machine_id = _items[POS_COLUMN_ID_CD3];
            for (int _x = 0; _x < _num_items; _x++)
            {
              // In the Default format the columns after the id hold amounts; for example, with
              // denomination 20 an amount of 140 gives a count of 7.
              if (!Decimal.TryParse(_items[POS_COLUMN_CURRENCY_CD3 + _x], out _parsed_count))
              {
                return false;
              }

              // An amount that is not a multiple, such as 130 for denomination 20, leaves
              // remainder 10 and rejects the line. A zero denomination throws
              // DivideByZeroException, which is caught below.
              if (_parsed_count % _denominations[_x] > 0)
              {
                return false;
              }
              
              _den_count = new DenominationCount();
              _den_count.Denomination = _denominations[_x];
              // The division is exact after the remainder check, so Convert.ToInt64 receives a
              // whole quotient.
              _den_count.Count = Convert.ToInt64(_parsed_count / _denominations[_x]);
              SC.AddBillDenomination(_den_count);
            }
            break;
          case SoftCountImportFormat.CD8:
            SC.m_soft_count_machine_id = _items[POS_COLUMN_ID_CD8];
            for (int _x = 0; _x < _num_items; _x++)
            {
              if (!Decimal.TryParse(_items[POS_COLUMN_CURRENCY_CD8 + _x], out _parsed_count))
              {
                return false;
              }

              _den_count = new DenominationCount();
              _den_count.Denomination = _denominations[_x];
              // CD8 and CD11 columns hold note counts directly. Convert.ToInt64 rounds a
              // fractional value to the nearest integer with halves to even, so 2.5 gives 2.
              _den_count.Count = Convert.ToInt64(_parsed_count);
              SC.AddBillDenomination(_den_count);
            }
            break;
          case SoftCountImportFormat.CD11:
            SC.m_soft_count_machine_id = _items[POS_COLUMN_ID_CD11];
            for (int _x = 0; _x < _num_items; _x++)
            {
              if (!Decimal.TryParse(_items[POS_COLUMN_CURRENCY_CD11 + _x], out _parsed_count))
              {
                return false;
              }

              _den_count = new DenominationCount();
              _den_count.Denomination = _denominations[_x];
              _den_count.Count = Convert.ToInt64(_parsed_count);
              SC.AddBillDenomination(_den_count);
            }
            break;
        }
      }
      catch (Exception _ex)
      {
        // Logged and reported as a parse failure; denominations added before the exception stay on
        // SC.
        Log.Exception(_ex);

        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true if the file could be read; invalid lines are reported as errors
    /// </summary>
    private Boolean ValidateFile(String FilePath, FileType Filetype)
    {
      ImportedError _error;
      ImportedEvent _import_event;
      String[] _file_lines;
      List<String> _file_tickets = new List<string>();
      List<String> _file_tickets_lines = new List<string>();


      // A null or empty path means there is no file to validate, and no event is raised.
      if (String.IsNullOrEmpty(FilePath))
      {
        return false;
      }

      if (Filetype == FileType.CurrencyFile)
      {
        _import_event = new ImportedEvent();
        _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.ReadingCurrencyFile;

        ImportedReadEvent(_import_event);
      }

      if (Filetype == FileType.TicketFile)
      {
        _import_event = new ImportedEvent();
        _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.ReadingTicketFile;

        ImportedReadEvent(_import_event);
      }

      // An unreadable file raises FileCurrencyReadError for the currency file and FileReadError
      // for the ticket file.
      if (!ReadFileLines(FilePath, Filetype, out _file_lines))
      {
        _import_event = new ImportedEvent();
        _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.FileReadError;
        if (Filetype == FileType.CurrencyFile)
        {
          _import_event.ImportEvent = SoftCountDefinitions.ImportEvent.FileCurrencyReadError;
        }

        ImportedReadEvent(_import_event);
        return false;
      }

      // The arrays are sized to the file and start with null entries; only lines that pass are
      // copied in, at their own index.
      if (Filetype == FileType.CurrencyFile)
      {
        m_validated_currency_lines = new String[_file_lines.Length];
      }
      else
      {
        m_validated_ticket_lines = new String[_file_lines.Length];
      }


      int position;    
      for (int _idx = 0; _idx < _file_lines.Length; _idx++)
      {
        position = -1;

        if (Filetype == FileType.CurrencyFile)
        {
          // ValidateFormat reports and stores each currency line itself.
          ValidateFormat(_file_lines, _idx);
        }
        else
        {
          // Rejected ticket lines stay null in m_validated_ticket_lines and are recorded in
          // m_ticket_lines_invalid under their zero-based index.
          if (!ValidateTicketLine(_file_lines[_idx]))
          {
            _error = new ImportedError();
            _error.Line = _idx + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_TICKET_VALIDATION_ERROR");
            ImportedReadEvent(_error);            
            m_ticket_lines_invalid.Add(_idx, _file_lines[_idx]);
          }
          else
          {

            // Duplicates are found by the text after the first comma among earlier accepted lines;
            // for example, "B2,500" after "A1,500" is reported against "A1,500".
            position = _file_tickets.IndexOf(_file_lines[_idx].Substring(_file_lines[_idx].IndexOf(",") + 1));

            if (position >= 0)
            {
              _error = new ImportedError();
              _error.Line = _idx + 1;
              _error.Error = string.Format(Resource.String("STR_SOFT_COUNT_TICKET_VALIDATION_WARNING"), _file_lines[_idx], _file_tickets_lines[position]);
              ImportedReadEvent(_error);
              m_ticket_lines_invalid.Add(_idx, _file_lines[_idx]);
            }

            // A duplicate is still kept as validated and remembered for later comparisons, while
            // also being recorded as invalid.
            m_validated_ticket_lines[_idx] = _file_lines[_idx];
            _file_tickets.Add(_file_lines[_idx].Substring(_file_lines[_idx].IndexOf(",") + 1));
            _file_tickets_lines.Add(_file_lines[_idx]);
          }
        }
      }

      return true;
    }

    private void ValidateFormat(String[] Lines, int _idx)
    {
      ImportedError _error;
      Boolean _validation_failed;
      String[] _items = Lines[_idx].Split(',');

      switch (m_import_format)
      {
        case SoftCountImportFormat.Default:
          if (!ValidateCurrencyLine(Lines[_idx]))
          {
            // In the Default format, a failing last line that contains TOTAL is treated as a
            // totals line and dropped without an error; every other failing line is reported.
            if (_idx != Lines.Length - 1 || (_idx == Lines.Length - 1 && !IsTotalLine(Lines[_idx])))
            {
              _error = new ImportedError();
              _error.Line = _idx + 1;
              _error.Error = Resource.String("STR_SOFT_COUNT_CURRENCY_VALIDATION_ERROR");
              ImportedReadEvent(_error);
            }
          }
          else
          {
            m_validated_currency_lines[_idx] = Lines[_idx];
          }
          break;
        // CD8 checks run in order: field count, ISO code in the third field, then BILL in the
        // fourth. The first failure stops the rest, so each line gets at most one error.
        case SoftCountImportFormat.CD8:
          _validation_failed = false;
          if (!ValidateCurrencyLine(Lines[_idx]))
          {
            _error = new ImportedError();
            _error.Line = _idx + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_FILE_VALIDATION_ERROR");
            ImportedReadEvent(_error);
            _validation_failed = true;
          }

          // The third field must equal the CurrencyISOCode regional setting exactly, including
          // letter case.
          if (!_validation_failed && _items[2] != m_currency_iso_code)
          {
            _error = new ImportedError();
            _error.Line = _idx + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_FILE_VALIDATION_ERROR");
            ImportedReadEvent(_error);
            _validation_failed = true;
          }

          if (!_validation_failed && _items[3].ToUpper() != BILL)
          {
            _error = new ImportedError();
            _error.Line = _idx + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_FILE_VALIDATION_ERROR");
            ImportedReadEvent(_error);
            _validation_failed = true;
          }

          if (!_validation_failed)
          {
            m_validated_currency_lines[_idx] = Lines[_idx];
          }
          break;
        case SoftCountImportFormat.CD11:
          if (!ValidateCurrencyLine(Lines[_idx]))
          {
            _error = new ImportedError();
            _error.Line = _idx + 1;
            _error.Error = Resource.String("STR_SOFT_COUNT_FILE_VALIDATION_ERROR");
            ImportedReadEvent(_error);
          }
          else
          {
            m_validated_currency_lines[_idx] = Lines[_idx];
          }
          break;
      }
    }

    /// <summary>
    /// The match is case-sensitive and can occur anywhere in the line; a null line throws, is
    /// logged, and gives false.
    /// </summary>
    private Boolean IsTotalLine(String Line)
    {
      try
      {
        if (Line.Contains("TOTAL"))
        {
          return true;
        }
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      }

      return false;
    }

    private Boolean ValidateCurrencyLine(String Line)
    {
      try
      {
        String _national_currency = WELVOLIA.Common.CurrencyExchange.GetNationalCurrency();
        // With five denominations, for example, Default expects 6 fields, CD8 expects 11 and CD11
        // expects 10.
        int _num_items = m_import_info.Currency == _national_currency ? m_currency_num_items : m_currency_num_items_dual;

        switch (m_import_format)
        {
          case SoftCountImportFormat.Default:
            String[] _items = Line.Split(',');
            if (_items.Length == 1 + _num_items)
            {
              return true;
            }
            break;
          case SoftCountImportFormat.CD8:
            _items = Line.Split(',');
            if (_items.Length == 6 + _num_items)
            {
              return true;
            }
            break;
          case SoftCountImportFormat.CD11:
            _items = Line.Split(',');
            if (_items.Length == 5 + _num_items)
            {
              return true;
            }
            break;
        }
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      }
      return false;
    }

    /// <summary>
    /// A ticket line must have exactly two comma-separated fields, as in "M01,123456". A trailing
    /// comma makes three fields and fails, while "M01," passes here and fails later when parsed.
    /// </summary>
    private Boolean ValidateTicketLine(String Line)
    {
      try
      {
        var _items = Line.Split(',');

        if (_items.Length == 2)
        {
          return true;
        }
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      }
      return false;
    }

    /// <summary>
    /// Reads the file twice, as lines and as raw bytes. The bytes and file name are stored on
    /// m_imported_softcounts as the first file for the currency type and as the second file
    /// otherwise.
    /// </summary>
    private Boolean ReadFileLines(String Path, FileType Filetype, out String[] Lines)
    {
      Lines = null;

      try
      {
        Lines = System.IO.File.ReadAllLines(Path);

        if (Filetype == FileType.CurrencyFile)
        {
          m_imported_softcounts.m_file1_binary = System.IO.File.ReadAllBytes(Path);
          m_imported_softcounts.m_file1_name = System.IO.Path.GetFileName(Path);
        }
        else
        {
          m_imported_softcounts.m_file2_binary = System.IO.File.ReadAllBytes(Path);
          m_imported_softcounts.m_file2_name = System.IO.Path.GetFileName(Path);
        }
      }
      catch (Exception _ex)
      {
        // Any failure, including one during the byte read, is logged and returns false, so
        // ValidateFile raises its read error event.
        Log.Exception(_ex);

        return false;
      }

      return true;
    }

    #endregion
  }
}
