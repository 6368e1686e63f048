/*
 * Tests for the soft count interactor and the ImportedSoftCounts entity, run against a stubbed SQL
 * server. Each test first registers canned results against a piece of SQL text, sometimes limited
 * by When to one parameter value. It then calls the interactor or the entity and checks two
 * things: the values returned, and the requests that Server captured, including their text,
 * parameters and commits. RegisterTicket and Count build the ticket rows and SoftCount objects
 * that several tests share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Database;
using WELVOLIA.Common;
using WELVOLIA.Common.TITO;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Soft count status, storage, terminals, tickets.</summary>
  public class SoftCountTests : CageTest
  {
    /// <summary>
    /// Opening of the ticket validation filter. It serves both to register the ticket row and to
    /// find the sent request again in ValidatesTicketsAgainstStoredNumbers.
    /// </summary>
    private const string VALIDATE = "TI_VALIDATION_NUMBER IN (SELECT N FROM (VALUES";

    /// <summary>The data access manager a calling program reaches through an interactor.</summary>
    private IDataAccessManager DataAccess
    {
      // The cast to the concrete interactor exposes its DataAccessManager. Entities built directly
      // by the tests then use the same stubbed data access as the interactor calls.
      get { return ((SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager; }
    }

    private void RegisterTicket(long Number, long TicketId, decimal Amount, long CollectedBy)
    {
      Server.Register(VALIDATE, Table(new[] { "TICKET_ID", "TICKET_NUMBER", "TICKET_AMOUNT", "TICKET_COLLECTED", "TI_TYPE_ID" },
        new object[] { TicketId, Number, Amount, CollectedBy, (int)TITO_TICKET_TYPE.CASHABLE }))
        .When("@pTicketNumber0", ValidationNumberManager.Encrypt(Number));
    }

    /// <summary>
    /// Builds a count for one machine with a single bill denomination and any number of tickets.
    /// The bills amount is Denomination times Bills, e.g. 100 × 3 = 300, which matches
    /// SC_TOTAL_BILLS in the load row below.
    /// </summary>
    private SoftCount Count(string MachineId, long CollectionId, decimal Denomination, long Bills, params long[] Tickets)
    {
      SoftCount _count = new SoftCount(DataAccess) { m_soft_count_machine_id = MachineId, m_target_collection_id = CollectionId };
      _count.AddBillDenomination(new DenominationCount { Denomination = Denomination, Count = Bills });
      foreach (long _number in Tickets)
      {
        _count.AddTicket(new ImportedTicketNumber { Number = _number });
      }
      return _count;
    }

    [Fact]
    public void ReadsStatusAndSetsPending()
    {
      // A status row exists only for id 5. Id 6 gets no row, which the interactor reports as
      // Deleted with an empty xml string.
      Server.Register("WHERE   SC_ID = @pId", Table(new[] { "SC_STATUS", "SC_DATA" }, new object[] { (int)SoftCountStatus.Pending, "<ArrayOfSoftCount />" })).When("@pId", 5L);
      // One row is affected only for soft count 5, so SetSoftCountToPending(6) changes nothing and
      // returns false.
      Server.RegisterRows("SET   SC_STATUS = @pNewStatus", 1).When("@pIdSoftCount", 5L);

      string _xml, _none;
      Assert.Equal(SoftCountStatus.Pending, Control.SoftCountInteractor.GetSoftCountStatus(5, out _xml));
      Assert.Equal(SoftCountStatus.Deleted, Control.SoftCountInteractor.GetSoftCountStatus(6, out _none));
      Assert.True(Control.SoftCountInteractor.SetSoftCountToPending(5));
      Assert.False(Control.SoftCountInteractor.SetSoftCountToPending(6));

      Assert.Equal("<ArrayOfSoftCount />", _xml);
      Assert.Equal("", _none);
      Stubs.SqlRequest _pending = Server.RequestsWith("SET   SC_STATUS = @pNewStatus")[0];
      Assert.Equal((int)SoftCountStatus.Pending, _pending["@pNewStatus"]);
      // The update is guarded by the previous status, sent here as Unknown.
      Assert.Equal((int)SoftCountStatus.Unknown, _pending["@pPreviousStatus"]);
      // A cash-and-tickets count with one file missing moves to pending too, as of unknown type.
      Assert.Contains("SET SC_PARTIAL_TYPE = @pPartialUnknown , SC_STATUS = @pNewStatus WHERE SC_ID = @pIdSoftCount AND SC_STATUS = @pPreviousStatus",
                      Flat(_pending.Text));
      // Only one commit is sent across both SetSoftCountToPending calls, so the call for 6 that
      // updates no row does not commit.
      Assert.Single(Server.Requests, _r => _r.Text == "COMMIT TRANSACTION");
    }

    [Fact]
    public void KeepsImportedSoftCountsAndSerializesThem()
    {
      // Registering ticket 123456 lets the entity resolve it to ticket id 7001 with amount 25 when
      // the count is added.
      RegisterTicket(123456, 7001, 25m, 0);
      ImportedSoftCounts _imported = new ImportedSoftCounts(DataAccess);

      Assert.True(_imported.AddOrUpdateSoftCount(Count("EGM-5", 31, 100m, 3, 123456), "EGM-5"));
      // The second AddOrUpdate for EGM-5 replaces the first. Bills become 5 × 100 = 500, plus
      // EGM-6's 10 × 20 = 200, giving 700; the single ticket counts once, giving 25.
      Assert.True(_imported.AddOrUpdateSoftCount(Count("EGM-5", 31, 100m, 5, 123456), "EGM-5"));
      Assert.True(_imported.AddSoftCount(Count("EGM-6", 32, 20m, 10), "EGM-6"));
      // AddSoftCount refuses an id already present and leaves the totals unchanged.
      Assert.False(_imported.AddSoftCount(Count("EGM-6", 32, 20m, 1), "EGM-6"));

      Assert.Equal(700m, _imported.m_total_bills);
      Assert.Equal(25m, _imported.m_total_tickets);
      SoftCount _found;
      Assert.True(_imported.GetSoftCount("EGM-5", out _found));
      Assert.Equal(1, _found.TicketList.Count);
      Assert.Equal(7001, _found.TicketList.GetTicket(0).TicketId);

      // The serialized counts, collections and warnings are loaded into a fresh instance for id
      // 77. Deserialization must rebuild the same ids and totals from the xml alone.
      string _xml = _imported.SerializationSoftCount(_imported.m_soft_count);
      ImportedSoftCounts _loaded = new ImportedSoftCounts(DataAccess, 77)
      {
        m_xml_soft_count = _xml,
        m_xml_money_collections = _imported.Serialize(new List<long> { 31, 32 }),
        m_xml_warning_errors = _imported.Serialize(new List<string> { "late file" }),
      };
      Assert.True(_loaded.Deserialization(77));
      Assert.Equal(new[] { "EGM-5", "EGM-6" }, _loaded.GetSoftCountIds().OrderBy(_id => _id));
      Assert.Equal(700m, _loaded.m_total_bills);
      Assert.Equal(25m, _loaded.m_total_tickets);
      Assert.Equal(new List<long> { 31, 32 }, _loaded.m_money_collection);
      Assert.Equal("late file", _loaded.m_warning_errors.Single());

      // EGM-5 targets collection 31, so removing 31 leaves only EGM-6.
      _loaded.RemoveSoftCountByCollectionId(new List<long> { 31 });
      Assert.Equal(new[] { "EGM-6" }, _loaded.GetSoftCountIds());
    }

    [Fact]
    public void SavesLoadsAndUpdatesImportedSoftCount()
    {
      // The insert hands back id 77 through its @pSoftCountId output parameter, and SaveImported
      // writes that id into the entity.
      Server.RegisterRows("INSERT INTO SOFT_COUNTS", 2).Outputs["@pSoftCountId"] = 77L;
      Server.Register("UPDATE SEQUENCES", Table(new[] { "SEQ_NEXT_VALUE" }, new object[] { 9L }));
      Server.RegisterRows("SET   SC_DATA = @pData", 1);
      ImportedSoftCounts _imported = new ImportedSoftCounts(DataAccess)
      {
        m_name = "night count", m_file1_name = "bills.csv", m_file1_binary = new byte[] { 1, 2, 3 }, m_import_user_id = 7,
        m_import_datetime = new DateTime(2026, 12, 3), m_working_day = new DateTime(2026, 12, 3), m_currency = "MXN",
      };
      _imported.AddSoftCount(Count("EGM-5", 31, 100m, 3), "EGM-5");

      string _xml;
      // SaveImported takes the entity by ref, which is how m_imported_soft_count_id is set
      // afterwards. The xml it returns is the same text sent as @pXmlData.
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.SoftCountInteractor.SaveImported(_db_trx.SqlTransaction, ref _imported, out _xml));
      }

      Assert.Equal(77, _imported.m_imported_soft_count_id);
      Stubs.SqlRequest _insert = Sent("INSERT INTO SOFT_COUNTS");
      Assert.Equal(_xml, _insert["@pXmlData"]);
      Assert.Contains("<m_soft_count_machine_id>EGM-5</m_soft_count_machine_id>", _xml);
      Assert.Equal("bills.csv", _insert["@pNameFile1"]);
      Assert.Equal((int)TypeSoftCounts.MoneyApproved, _insert["@pType"]);

      // Row for LoadSoftCount, with SC_STATUS null. The asserts show that a null status loads as
      // ReadyToCage and that SC_FILE1_ID fills m_file1_id.
      Server.Register("LEFT JOIN   IMPORTED_FILES IF1", Table(
        new[] { "SC_NAME", "SC_IMPORT_DATETIME", "SC_IMPORT_USER_ID", "SC_COLLECTION_DATETIME", "SC_COLLECTION_USER_ID", "SC_TOTAL_BILLS", "SC_TOTAL_TICKETS",
                "SC_DELETE_DATETIME", "SC_DELETE_USER_ID", "SC_STATUS", "SC_WORKING_DAY", "SC_CAGE_SESSION_ID", "SC_DATA", "SC_MONEY_COLLECTIONS", "SC_WARNINGS_ERRORS",
                "IF1_NAME", "IF2_NAME", "IF1_FILE", "IF2_FILE", "SC_PARTIAL_TYPE", "SC_FILE1_ID", "SC_FILE2_ID", "SC_ISO_CODE" },
        new object[] { "night count", new DateTime(2026, 12, 3), 7, null, null, 300m, 0m, null, null, null, new DateTime(2026, 12, 3), null, _xml,
                       "<ArrayOfLong />", "<ArrayOfString />", "bills.csv", null, new byte[] { 1, 2, 3 }, null, null, 501L, null, "MXN" }));
      ImportedSoftCounts _loaded = new ImportedSoftCounts(DataAccess, 77L);
      using (DB_TRX _db_trx = new DB_TRX())
      {
        Assert.True(Control.SoftCountInteractor.LoadSoftCount(_db_trx.SqlTransaction, ref _loaded));
      }
      Assert.Equal("night count", _loaded.m_name);
      Assert.Equal(SoftCountStatus.ReadyToCage, _loaded.m_status);
      Assert.Equal(501, _loaded.m_file1_id);
      Assert.Equal(new byte[] { 1, 2, 3 }, _loaded.m_file1_binary);
      Assert.True(_loaded.Deserialization(77));

      // The update re-serializes the loaded counts into SC_DATA, so the machine id reappears in
      // @pData.
      Assert.True(Control.SoftCountInteractor.UpdateSoftCount(77, _loaded));
      Assert.Contains("EGM-5", (string)Sent("SET   SC_DATA = @pData")["@pData"]);
    }

    [Fact]
    public void DeletesAndCancelsSoftCountFullOrPartial()
    {
      // Each update reports one affected row: the delete, the move to collected, and the cancel
      // guarded by @pStatusPrev.
      Server.RegisterRows("SET    SC_STATUS = @pStatusDeleted", 1);
      Server.RegisterRows("SET    SC_STATUS = @pStatusCollected", 1);
      Server.RegisterRows("@pStatusPrev", 1);
      ImportedSoftCounts _imported = new ImportedSoftCounts(DataAccess);
      _imported.AddSoftCount(Count("EGM-5", 31, 100m, 3), "EGM-5");

      // With NONE and zero ids the whole soft count is deleted. The statement keeps the previous
      // status in @pStatusPrev1 and records user 7.
      Assert.True(Control.SoftCountInteractor.DeleteSoftCount(77, 0, 0, 7, ref _imported, PartialCollectionType.NONE));
      // A partial delete of imported bills clears SC_FILE1_ID and marks the row as OnlyTickets. It
      // also empties the bills of every count held in the entity.
      Assert.True(Control.SoftCountInteractor.DeleteSoftCount(77, 502, 501, 7, ref _imported, PartialCollectionType.PARTIAL_IMPORT_BILLS));

      SoftCount _count;
      _imported.GetSoftCount("EGM-5", out _count);
      Assert.Empty(_count.m_bills_list);
      Assert.Equal(0, _count.TotalBillsAmount);
      List<Stubs.SqlRequest> _deletes = Server.RequestsWith("UPDATE    SOFT_COUNTS");
      Assert.Contains("SC_STATUS = @pStatusPrev1", _deletes[0].Text);
      Assert.Equal(7, _deletes[0]["@pScrDeletedUserId"]);
      Assert.Contains("SC_FILE1_ID = NULL", _deletes[1].Text);
      Assert.Equal((int)PartialCollectionType.OnlyTickets, _deletes[1]["@pPartialCollectionTypeOnlyTickets"]);

      // Cancel clears each count's target collection and moves the row from Collected back to
      // Pending.
      Assert.True(Control.SoftCountInteractor.CancelSoftCount(77, 501, 0, ref _imported, PartialCollectionType.NONE));
      Assert.Equal(0, _count.m_target_collection_id);
      Stubs.SqlRequest _cancel = Server.RequestsWith("@pStatusPrev").Last();
      Assert.Equal((int)SoftCountStatus.Collected, _cancel["@pStatusPrev"]);
      Assert.Equal((int)SoftCountStatus.Pending, _cancel["@pStatus"]);
      // One commit each for the two deletes and the cancel.
      Assert.Equal(3, Server.Requests.Count(_r => _r.Text == "COMMIT TRANSACTION"));
    }

    [Fact]
    public void FindsTerminalsGamingTablesAndOneTerminal()
    {
      // Per the asserts below, the base class's terminal rows give two rows, and terminal 5 is
      // named EGM-5 on floor F-5.
      RegisterTerminals();
      Server.Register("FROM      GAMING_TABLES", Table(new[] { "GAMING_TABLE_ID", "FLOOR_ID", "NAME", "ISO_CODE", "TABLE_CODE" }, new object[] { 3, "GT-3", "Blackjack 3", "MXN", "BJ3" }));

      DataTable _terminals = null, _tables = null;
      string _base_name, _floor_id;
      Assert.True(Control.SoftCountInteractor.FillSoftCountAllTerminals(ref _terminals));
      Assert.True(Control.SoftCountInteractor.FillSoftCountAllGamingTables(ref _tables));
      Assert.True(Control.SoftCountInteractor.GetSoftCountOneTerminalBaseNameFloorId(5, out _base_name, out _floor_id));

      Assert.Equal(2, _terminals.Rows.Count);
      Assert.Equal("Blackjack 3", _tables.Rows[0]["NAME"]);
      Assert.Equal("EGM-5", _base_name);
      Assert.Equal("F-5", _floor_id);
    }

    [Fact]
    public void ValidatesTicketsAgainstStoredNumbers()
    {
      // This time the ticket is registered as collected by 31. Validation still passes, so only
      // its presence in TICKETS is checked here.
      RegisterTicket(123456, 7001, 25m, 31);

      Assert.True(Control.SoftCountInteractor.ValidateTickets(new List<ImportedTicketNumber> { new ImportedTicketNumber { Number = 123456 } }));
      // An empty list validates as true.
      Assert.True(Control.SoftCountInteractor.ValidateTickets(new List<ImportedTicketNumber>()));
      // A ticket that is not in TICKETS fails the list.
      Assert.False(Control.SoftCountInteractor.ValidateTickets(new List<ImportedTicketNumber> { new ImportedTicketNumber { Number = 123456 }, new ImportedTicketNumber { Number = 999 } }));

      // The first captured request comes from the single-ticket call. That call carries the ticket
      // encrypted in @pTicketNumber0.
      Stubs.SqlRequest _request = Server.RequestsWith(VALIDATE)[0];
      Assert.Equal(ValidationNumberManager.Encrypt(123456), _request["@pTicketNumber0"]);
      // The plain number is read as the BIGINT its reader unboxes.
      Assert.Contains("CAST(dbo.DecryptTicketNumber(TI_VALIDATION_NUMBER) AS BIGINT) AS TICKET_NUMBER", _request.Text);
      // The VALUES list holds one parameter per ticket. With one ticket it closes right after
      // (@pTicketNumber0).
      Assert.EndsWith("(@pTicketNumber0)" + Environment.NewLine + ") AS V(N))", _request.Text);
    }

    [Fact]
    public void FindsTargetMoneyCollectionOfMachine()
    {
      // The machine-to-collection rows are keyed by the soft count id, so ids 77 and 78 return
      // different targets.
      Server.Register("FROM @XML.nodes", Table(new[] { "EGM", "MC" }, new object[] { "EGM-5", 31L }, new object[] { "EGM-6", 32L })).When("@pId", 77L);
      Server.Register("FROM @XML.nodes", Table(new[] { "EGM", "MC" }, new object[] { "EGM-6", 40L })).When("@pId", 78L);

      Assert.Equal(32, Control.SoftCountInteractor.GetTargetMoneyCollectionId(77, "EGM-6"));
      // An unknown machine and a soft count id of -1 both give 0.
      Assert.Equal(0, Control.SoftCountInteractor.GetTargetMoneyCollectionId(77, "EGM-9"));
      Assert.Equal(0, Control.SoftCountInteractor.GetTargetMoneyCollectionId(-1, "EGM-5"));
      // Another soft count reads its own targets.
      Assert.Equal(40, Control.SoftCountInteractor.GetTargetMoneyCollectionId(78, "EGM-6"));
      // The first lookup sent the soft count id as @pId.
      Assert.Equal(77L, Server.RequestsWith("FROM @XML.nodes")[0]["@pId"]);
    }
  }
}
