/*
 * Tests the interactor's lookups and edits over the merged table that pairs imported soft count
 * rows with money collections. Merged builds two rows: a file row without a collection and a
 * collection row without a file. The lookup test reads these rows by collection id, and the edit
 * tests try to join them by stacker. The last test sums collected bill denominations into a vault
 * stock table for a cage session, calling twice to show that the sums add up.
 */
using System;
using System.Data;
using System.Linq;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Business.Cage.UseCases.Interactors;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.FileCollection;
using Xunit;
using STATUS = Bralavia.Constants.Legacy.SoftCountDefinitions.STATUS_DATA_CENTRAL;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Work on the rows that merge soft count files with money collections.</summary>
  public class MergedRowsTests : CageTest
  {
    /// <summary>
    /// The values in each row of Merged must follow this column order; NON_IMPORT holds a STATUS
    /// code, not a flag.
    /// </summary>
    private static readonly string[] COLUMNS = { "IMPORT_INDEX", "COLLECTION_ID", "STACKER_ID", "BASE_NAME", "FLOOR_ID", "TERMINAL_ID", "TE_ISO_CODE",
                                                 "NON_IMPORT", "CHECKED", "EXPECTED_BILLS", "EXPECTED_TICKETS", "COLLECTED_BILLS", "COLLECTED_TICKETS" };

    /// <summary>A file row of stacker 77 with no collection, and collection 31 of stacker 88 with no file.</summary>
    private static DataTable Merged()
    {
      // Row 0 is import index 0 on stacker 77 with 300 collected and no expectations. Row 1 is
      // collection 31 on stacker 88 in USD, expecting 250 in bills and 25 in tickets, with nothing
      // collected.
      DataTable _merged = Table(COLUMNS,
        new object[] { 0, null, 77L, "EGM-7", "F-7", 7, "MXN", (int)STATUS.IMPORTED_NO_COLLECTOR, false, 0m, 0m, 300m, 0m },
        new object[] { 1, 31L, 88L, "EGM-8", "F-8", 8, "USD", (int)STATUS.NON_IMPORT, false, 250m, 25m, 0m, 0m });
      return _merged;
    }

    [Fact]
    public void ReadsStackerIsoCodeAndTerminalOfCollection()
    {
      DataTable _merged = Merged();

      // The id kind picks the column returned as text: expected stacker gives STACKER_ID, name
      // gives BASE_NAME and asset number gives FLOOR_ID. A collection missing from the table, such
      // as 99, gives "-1".
      Assert.Equal("88", Control.SoftCountInteractor.GetStackerByMC(ref _merged, 31, ImportId.SOFT_COUNT_ID_USE_EXPECTED_STACKER));
      Assert.Equal("EGM-8", Control.SoftCountInteractor.GetStackerByMC(ref _merged, 31, ImportId.SOFT_COUNT_ID_NAME));
      Assert.Equal("F-8", Control.SoftCountInteractor.GetStackerByMC(ref _merged, 31, ImportId.SOFT_COUNT_ID_ASSET_NUMBER));
      Assert.Equal("-1", Control.SoftCountInteractor.GetStackerByMC(ref _merged, 99, ImportId.SOFT_COUNT_ID_NAME));
      // The currency code and terminal id come from the same row, and the terminal id is also -1
      // when no row has the collection.
      Assert.Equal("USD", ((SoftCountInteractor)Control.SoftCountInteractor).GetTerminalIsoCodeByMC(ref _merged, 31));
      Assert.Equal(8, Control.SoftCountInteractor.GetTerminalIdByMC(ref _merged, 31));
      Assert.Equal(-1, Control.SoftCountInteractor.GetTerminalIdByMC(ref _merged, 99));
    }

    [Fact]
    public void MovesFileToChosenCollectionAndDropsEmptyFileOnlyRow()
    {
      DataTable _merged = Merged();
      ImportedSoftCounts _imported = new ImportedSoftCounts(((SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager);
      // The imported soft counts start keyed by the file row's stacker 77.
      _imported.m_soft_count.Add("77", new SoftCount { m_soft_count_machine_id = "77" });

      DataTable _result;
      // Assigning stacker 88 to file row 0 joins it with collection 31, and the edit returns
      // SOFT_COUNT_CORRECT.
      Assert.Equal(SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.SOFT_COUNT_CORRECT,
                   Control.SoftCountInteractor.EditSoftCountMergedRows("88", 0, "STACKER_ID", _merged, ref _imported, out _result));

      // The file row takes the collection's id, stacker and expected bills, becomes IMPORTED and
      // is checked.
      DataRow _file_row = _result.Select("IMPORT_INDEX = 0").Single();
      Assert.Equal(31L, _file_row["COLLECTION_ID"]);
      Assert.Equal(88L, _file_row["STACKER_ID"]);
      Assert.Equal((int)STATUS.IMPORTED, _file_row["NON_IMPORT"]);
      Assert.True((bool)_file_row["CHECKED"]);
      Assert.Equal(250m, _file_row["EXPECTED_BILLS"]);
      // The former collection-only row stays in the result, now marked as not collected.
      Assert.Equal((int)STATUS.NON_IMPORT_NOT_COLLECTION, _result.Select("IMPORT_INDEX = 1").Single()["NON_IMPORT"]);
      // The soft count is re-keyed from 77 to 88, and its machine id changes with it.
      Assert.Equal(new[] { "88" }, _imported.GetSoftCountIds());
      Assert.Equal("88", _imported.m_soft_count["88"].m_soft_count_machine_id);
    }

    [Fact]
    public void RefusesToSwapTwoFileOnlyRows()
    {
      DataTable _merged = Merged();
      // With row 1 file-only as well, no collection row is left to join.
      _merged.Rows[1]["NON_IMPORT"] = (int)STATUS.IMPORTED_NO_COLLECTOR;
      ImportedSoftCounts _imported = new ImportedSoftCounts(((SoftCountInteractor)Control.SoftCountInteractor).DataAccessManager);

      DataTable _result;
      // Both stacker 88, now on a file-only row, and stacker 99, found on no row, give
      // NON_IMPORT_ROW_MISSING.
      Assert.Equal(SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.NON_IMPORT_ROW_MISSING,
                   Control.SoftCountInteractor.EditSoftCountMergedRows("88", 0, "STACKER_ID", _merged, ref _imported, out _result));
      Assert.Equal(SoftCountDefinitions.SOFTCOUNT_EDIT_RESULT.NON_IMPORT_ROW_MISSING,
                   Control.SoftCountInteractor.EditSoftCountMergedRows("99", 0, "STACKER_ID", _merged, ref _imported, out _result));
    }

    [Fact]
    public void SumsCollectedDenominationsIntoVaultStock()
    {
      GeneralParam("RegionalOptions", "CurrencyISOCode", "MXN");
      // The vault id 4 is read through the cage session whose id is passed in.
      Server.Register("FROM CAGE_SESSIONS WHERE CGS_CAGE_SESSION_ID", Table(new[] { "CGS_VAULT_ID" }, new object[] { 4 }));
      DataTable _denominations = Table(new[] { "TYPE", "DENOMINATION_NUMERIC", "COLLECTED_BILLS_DENOMINATION_QUANTITY" },
        new object[] { (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL, "100", 3 },
        new object[] { (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.BILL, "50", null },
        new object[] { (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TICKET, "", 1 },
        new object[] { (int)SoftCountDefinitions.TYPE_ROW_TICKET_BILL.TOTAL, "", 9 });
      // The sum table starts null and is filled through ref by the first call, then reused by the
      // second.
      DataTable _sum = null;

      Assert.True(Control.SoftCountInteractor.GetAllSumCollectionDenom(new SOFT_COUNT_DATA_DETAIL(), _denominations, ref _sum, 12));
      // A second call adds into the same table, so the three bills of 100 become 6 instead of a
      // new row being appended.
      Assert.True(Control.SoftCountInteractor.GetAllSumCollectionDenom(new SOFT_COUNT_DATA_DETAIL(), _denominations, ref _sum, 12));

      // The result holds three rows, and the -200 row keeps a quantity of 0 across both calls.
      Assert.Equal(3, _sum.Rows.Count);
      Assert.Equal(6m, _sum.Select("DENOMINATION = 100").Single()["QUANTITY"]);
      Assert.Equal(0m, _sum.Select("DENOMINATION = -200").Single()["QUANTITY"]);
      // The first row carries the national currency code from RegionalOptions and the session's
      // vault id.
      Assert.Equal("MXN", _sum.Rows[0]["ISO_CODE"]);
      Assert.Equal(4, _sum.Rows[0]["VAULT_ID"]);
      // The cage session id 12 is sent as a long parameter.
      Assert.Equal(12L, Server.RequestsWith("FROM CAGE_SESSIONS")[0]["@pCageSessionId"]);
    }
  }
}
