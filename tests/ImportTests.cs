/*
 * Runs the soft count importer end to end against a stub SQL server and configured general
 * parameters. Import holds the shared setup, so the tests differ only in the files, currency,
 * format and whether expected ticket terminals are looked up. The setup builds an ImportManager
 * over the interactor's data access manager and collects each IImported it raises from another
 * thread. Collection stops waiting once the ImportedSoftCounts item arrives. Assertions then sort
 * the collected items by type: progress events in order, errors and warnings with their file line
 * numbers, and the single soft count result with its machines, bills and tickets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.FileCollection;
using WELVOLIA.Common.TITO;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Importing the currency and ticket files of a soft count.</summary>
  public class ImportTests : CageTest
  {
    private static string DataFile(string Name)
    {
      // The path is built from the test assembly's base folder, not the working directory, so
      // fixtures are found however the runner starts.
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", Name);
    }

    /// <summary>A file of its own holding Lines.</summary>
    private static string LinesFile(params string[] Lines)
    {
      // Each call gets a fresh temporary file, so tests that build their own lines never see
      // another test's contents.
      string _path = Path.GetTempFileName();
      File.WriteAllLines(_path, Lines);
      return _path;
    }

    /// <summary>
    /// Imports File1 and File2 in Currency through the configured Cummins importer (file format
    /// Format, machines named by terminal, bills of 20, 50 and 100, dual-currency bills of 1, 5, 10
    /// and 20); tickets 123456 and 654321 are stored. Gives all that was raised, up to the soft
    /// counts.
    /// </summary>
    private List<IImported> Import(string File1, string File2, string Currency = "MXN", bool UseExpectedInfo = false, SoftCountImportFormat Format = SoftCountImportFormat.Default)
    {
      // The key prefix pads the format number to three digits; a format value of 1 gives
      // "Format001", the same prefix ReportsConfigurationErrorWithoutReadingFiles writes by hand.
      string _format = "Format" + ((int)Format).ToString("000");
      GeneralParam("RegionalOptions", "CurrencyISOCode", "MXN");
      // Import.Format holds the same number as the prefix, tying the active format to the keys
      // written below.
      GeneralParam("SoftCount", "Import.Format", ((int)Format).ToString());
      GeneralParam("SoftCount", _format + ".Type", ((int)Bralavia.Constants.Legacy.ImportInfo.SoftCountImportType.Cummins).ToString());
      GeneralParam("SoftCount", _format + ".Identifier", ((int)ImportId.TerminalName).ToString());
      // Three national denominations against four dual-currency ones;
      // RejectsCurrencyLineWithMoreAmountsThanDenominations relies on that difference in count.
      GeneralParam("SoftCount", _format + ".Denominations", "20;50;100");
      GeneralParam("SoftCount", _format + ".DualCurrencyDenominations", "1;5;10;20");
      // The ticket lookup is answered by matching "AS TICKETNUMBER" in the query text, with both
      // stored tickets and their id, currency and amount.
      Server.Register("AS TICKETNUMBER", Stubs.SqlServerStandIn.Table(new[] { "TICKETNUMBER", "ID", "CURRENCY", "AMOUNT" },
        new object[] { 123456L, 7001L, "MXN", 25m }, new object[] { 654321L, 7002L, "MXN", 10m }));
      // The same two validation numbers are returned as known tickets, so any other number on a
      // ticket line counts as unknown.
      Server.Register("from tickets where ti_validation_number in", Table(new[] { "NUMBER" }, new object[] { 123456L }, new object[] { 654321L }));

      Domain.Entities.ImportInfo _info = new Domain.Entities.ImportInfo
      {
        File1 = File1, File2 = File2, Currency = Currency, PartialType = PartialCollectionType.FullCollection,
      };
      // The importer reuses the interactor's data access manager, so its queries reach the canned
      // tables registered above.
      IDataAccessManager _data_access = ((SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager;
      List<IImported> _received = new List<IImported>();
      ManualResetEvent _done = new ManualResetEvent(false);

      ImportManager _manager = new ImportManager(_info, _data_access, UseExpectedInfo);
      // The handler runs on the importer's thread, so the list is filled under a lock. The
      // ImportedSoftCounts item is taken as the last one, and setting the event ends the wait.
      _manager.ImportedReceivedEvent += _imported =>
      {
        lock (_received) { _received.Add(_imported); }
        if (_imported is ImportedSoftCounts) _done.Set();
      };
      _manager.StartImporting();
      // The 30-second cap fails the test instead of hanging when the soft counts never arrive.
      Assert.True(_done.WaitOne(30000));
      _manager.StopImporting();
      return _received;
    }

    [Fact]
    public void ImportsCurrencyAndTicketFilesThroughConfiguredImporter()
    {
      List<IImported> _received = Import(DataFile("currency.csv"), DataFile("tickets.csv"));

      // Only progress events are compared, in the order raised: both files are read first, then
      // currency and tickets are imported.
      List<SoftCountDefinitions.ImportEvent> _events = _received.OfType<ImportedEvent>().Select(_e => _e.ImportEvent).ToList();
      Assert.Equal(new[] { SoftCountDefinitions.ImportEvent.ReadingCurrencyFile, SoftCountDefinitions.ImportEvent.FileReadSuccess,
                           SoftCountDefinitions.ImportEvent.ReadingTicketFile, SoftCountDefinitions.ImportEvent.FileTicketReadSuccess,
                           SoftCountDefinitions.ImportEvent.ReadingFileCurrency, SoftCountDefinitions.ImportEvent.CurrencyImported,
                           SoftCountDefinitions.ImportEvent.ReadingFileTickets, SoftCountDefinitions.ImportEvent.TicketsImported }, _events.ToArray());

      // EGM-7 holds 25 in the 20 column, which is no whole number of bills; the repeated ticket is flagged.
      List<ImportedError> _errors = _received.OfType<ImportedError>().ToList();
      Assert.Contains(_errors, _e => _e.Line == 3 && _e.Error == "STR_SOFT_COUNT_CURRENCY_PARSER_ERROR");
      Assert.Contains(_errors, _e => _e.Line == 3 && _e.Error == "STR_SOFT_COUNT_TICKET_VALIDATION_WARNING");

      // EGM-7 is absent because its currency line failed to parse, leaving EGM-5 and EGM-6.
      ImportedSoftCounts _soft_counts = _received.OfType<ImportedSoftCounts>().Single();
      Assert.Equal(new[] { "EGM-5", "EGM-6" }, _soft_counts.GetSoftCountIds().OrderBy(_id => _id));
      Assert.Equal(790m, _soft_counts.m_total_bills);
      SoftCount _egm5;
      _soft_counts.GetSoftCount("EGM-5", out _egm5);
      // Currency amounts become bill counts per denomination: EGM-5's counts of 10, 3 and 3
      // against 20, 50 and 100 make 650 of the 790 total, leaving 140 for EGM-6.
      Assert.Equal(new long[] { 10, 3, 3 }, _egm5.m_bills_list.Select(_b => _b.Count));
      Assert.Equal(123456, _egm5.m_tickets_list.Single().Number);
      Assert.Equal(ImportId.TerminalName, _egm5.m_soft_sount_machine_id_type);
      // The first file is kept by name only, without its folder, while the second is kept as its
      // raw bytes.
      Assert.Equal("currency.csv", _soft_counts.m_file1_name);
      Assert.Equal(File.ReadAllBytes(DataFile("tickets.csv")), _soft_counts.m_file2_binary);
      // The ticket lookup query text itself carries the ticket number.
      Assert.Contains("123456", Sent("AS TICKETNUMBER").Text);
    }

    [Fact]
    public void FlagsEachUnknownTicketLineOnceAndNeverTheTotal()
    {
      List<IImported> _received = Import(DataFile("currency.csv"), LinesFile("EGM-5,123456", "EGM-6,777", "EGM-6,777", "TOTAL,35"));

      Assert.Contains(_received.OfType<ImportedEvent>(), _e => _e.ImportEvent == SoftCountDefinitions.ImportEvent.TicketsImported);
      // Each of the two unknown lines is flagged once, and the TOTAL line gets no such error, yet
      // the import still finishes.
      Assert.Equal(new long[] { 2, 3 }, _received.OfType<ImportedError>().Where(_e => _e.Error == "STR_SOFT_COUNT_INVALID_VALIDATION_NUMBER").Select(_e => _e.Line));
      Assert.Equal(new long[] { 1, 2 }, _received.OfType<ImportedSoftCounts>().Single().m_soft_count_invalid.Keys.OrderBy(_k => _k));
    }

    [Fact]
    public void RejectsCurrencyLineWithMoreAmountsThanDenominations()
    {
      // In USD the lines hold the four dual-currency amounts, while the bills are the three national ones.
      List<IImported> _received = Import(LinesFile("EGM-8,20,50,100,20"), null, "USD");

      Assert.Contains(_received.OfType<ImportedError>(), _e => _e.Line == 1 && _e.Error == "STR_SOFT_COUNT_CURRENCY_PARSER_ERROR");
      // The rejected line adds no machine, but the soft count result is still raised, empty.
      Assert.Empty(_received.OfType<ImportedSoftCounts>().Single().GetSoftCountIds());
    }

    [Fact]
    public void ReportsShortCurrencyLineOfCD8FileAndImportsTheRest()
    {
      List<IImported> _received = Import(LinesFile("1,2026-12-03,MXN,BILL,0,EGM-5,10,3,3", ""), null, Format: SoftCountImportFormat.CD8);

      Assert.Contains(_received.OfType<ImportedError>(), _e => _e.Line == 2 && _e.Error == "STR_SOFT_COUNT_FILE_VALIDATION_ERROR");
      SoftCount _egm5;
      Assert.True(_received.OfType<ImportedSoftCounts>().Single().GetSoftCount("EGM-5", out _egm5));
      Assert.Equal(new long[] { 10, 3, 3 }, _egm5.m_bills_list.Select(_b => _b.Count));
    }

    [Fact]
    public void RefusesMachineOfNoTerminalUnderDualCurrency()
    {
      // Dual currency is switched on before the terminals are registered, so each machine's
      // terminal currency is checked during import.
      GeneralParam("FloorDualCurrency", "Enabled", "1");
      RegisterTerminals();

      List<IImported> _received = Import(LinesFile("EGM-5,200,150,300", "EGM-9,20,50,100"), null);

      Assert.Contains(_received.OfType<ImportedError>(), _e => _e.Line == 2 && _e.Error == "STR_SOFT_COUNT_TERMINAL_CURRENCY_ERROR");
      Assert.Equal(new[] { "EGM-5" }, _received.OfType<ImportedSoftCounts>().Single().GetSoftCountIds());
    }

    [Fact]
    public void KeepsTicketLinesWhenNoneNeedsFixing()
    {
      // UseExpectedInfo makes the importer look up each ticket's expected terminal; with no rows
      // registered, no ticket moves.
      List<IImported> _received = Import(DataFile("currency.csv"), DataFile("tickets.csv"), UseExpectedInfo: true);

      SoftCount _egm5;
      _received.OfType<ImportedSoftCounts>().Single().GetSoftCount("EGM-5", out _egm5);
      Assert.Equal(123456, _egm5.m_tickets_list.Single().Number);
      // The expected-terminal lookup is sent as a stored procedure call.
      Assert.True(Sent("GetFixTerminalTickets").IsProcedure);
    }

    [Fact]
    public void MovesTicketsToTheirExpectedTerminalAndWarnsOfUnmatched()
    {
      // Only ticket 123456 has an expected terminal, EGM-6, although both ticket lines name EGM-5.
      Server.Register("GetFixTerminalTickets", Table(new[] { "TE_NAME", "TI_VALIDATION_NUMBER" }, new object[] { "EGM-6", 123456L }));

      List<IImported> _received = Import(DataFile("currency.csv"), LinesFile("EGM-5,123456", "EGM-5,654321"), UseExpectedInfo: true);

      // Ticket 654321 has no expected terminal, which gives exactly one not-match warning, and it
      // stays on EGM-5 while 123456 moves to EGM-6.
      Assert.Equal("STR_FRM_COLLECTION_FILE_IMPORT_TICKET_WARNING_NOT_MATCH", _received.OfType<ImportedWarning>().Single().Warning);
      ImportedSoftCounts _soft_counts = _received.OfType<ImportedSoftCounts>().Single();
      SoftCount _egm5, _egm6;
      _soft_counts.GetSoftCount("EGM-5", out _egm5);
      _soft_counts.GetSoftCount("EGM-6", out _egm6);
      Assert.Equal(654321, _egm5.m_tickets_list.Single().Number);
      Assert.Equal(123456, _egm6.m_tickets_list.Single().Number);
    }

    [Fact]
    public void ReportsConfigurationErrorWithoutReadingFiles()
    {
      // The denomination list holds a non-numeric entry, which makes the format configuration
      // invalid.
      GeneralParam("SoftCount", "Import.Format", "1");
      GeneralParam("SoftCount", "Format001.Type", ((int)Bralavia.Constants.Legacy.ImportInfo.SoftCountImportType.Cummins).ToString());
      GeneralParam("SoftCount", "Format001.Denominations", "20;fifty");

      List<IImported> _received = new List<IImported>();
      ManualResetEvent _done = new ManualResetEvent(false);
      // Setup is written inline rather than through Import, which would write its own format
      // parameters over these.
      ImportManager _manager = new ImportManager(new Domain.Entities.ImportInfo { File1 = DataFile("currency.csv") },
                                                 ((SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager, false);
      _manager.ImportedReceivedEvent += _imported =>
      {
        lock (_received) { _received.Add(_imported); }
        if (_imported is ImportedSoftCounts) _done.Set();
      };
      _manager.StartImporting();
      Assert.True(_done.WaitOne(30000));

      // The configuration error is the first error raised, no file is reported read, and the soft
      // count result still arrives, empty.
      Assert.Equal("STR_SOFT_COUNT_CONFIGURATION_VALIDATION_ERROR", _received.OfType<ImportedError>().First().Error);
      Assert.DoesNotContain(_received.OfType<ImportedEvent>(), _e => _e.ImportEvent == SoftCountDefinitions.ImportEvent.FileReadSuccess);
      Assert.Empty(_received.OfType<ImportedSoftCounts>().Single().GetSoftCountIds());
    }
  }
}
