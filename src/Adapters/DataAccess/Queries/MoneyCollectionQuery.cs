/*
 * Builds SQL text for reading and changing money collections and the tickets, denomination details
 * and cage movements linked to them. Each public method returns a query or a multi-statement
 * script as a string. The caller binds the @p parameters the text names. The arguments decide
 * which columns, joins and WHERE clauses are written, and enum values are sometimes written in as
 * numeric literals. Private helpers supply fragments picked by cage operation type, plus a
 * re-parsed id list. Several scripts create temporary tables and drop them at their end, so each
 * returned string must run as one batch.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
  using Bralavia.Constants.Legacy;
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Bralavia.Constants.Legacy.Cages;
  using Bralavia.Constants.Legacy.FileCollection;
  using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
  using WELVOLIA.Common;
  using static Bralavia.Constants.Legacy.SoftCountDefinitions;

  /// <summary>
  /// Declares no fields of its own, so each string depends only on its arguments. The exceptions
  /// are two methods whose branches also depend on Cage.IsCageAutoMode() and
  /// CollectionImport.PartialCollection.IsPartialCollectionComplete.
  /// </summary>
  public class MoneyCollectionQuery : BaseQuery, IMoneyCollectionQuery
  {
    #region Public methods

    /// <summary>
    /// Returns one SELECT over MONEY_COLLECTIONS. The name column, the joins and the WHERE come
    /// from the two private helpers, both keyed on cageOperationType. THEO_BILLS_SUM adds expected
    /// bills and coins, and REAL_BILLS_SUM adds collected bills and coins, with NULL counted as
    /// zero. For example, expected bills 100 with a NULL coin amount gives THEO_BILLS_SUM 100. For
    /// an operation type listed in neither helper switch, both fragments come back empty.
    /// </summary>
    public string GetSqlGetMoneyCollection(CageOperationType cageOperationType, Boolean IsFloorDualCurrency)
    {
      StringBuilder _string_builder = new StringBuilder();

      _string_builder.AppendLine("      SELECT   GU_USERNAME                                                                                  ");
      // The helper's text already starts with its own comma, so this line adds ", TE_NAME", ",
      // CT_NAME" or nothing after GU_USERNAME.
      _string_builder.AppendLine("           " + this.GetSqlNameTerminalByCageOperationGetMoneyCollection(cageOperationType) + "                        ");
      _string_builder.AppendLine("            , ISNULL(MC_EXPECTED_TICKET_AMOUNT, 0) AS THEO_TICKET_SUM                                       ");
      _string_builder.AppendLine("            , ISNULL(MC_EXPECTED_BILL_AMOUNT, 0) + ISNULL(MC_EXPECTED_COIN_AMOUNT, 0) AS THEO_BILLS_SUM     ");
      _string_builder.AppendLine("            , ISNULL(MC_COLLECTED_BILL_AMOUNT, 0) + ISNULL(MC_COLLECTED_COIN_AMOUNT, 0) AS REAL_BILLS_SUM   ");
      _string_builder.AppendLine("            , ISNULL(MC_COLLECTED_BILL_COUNT, 0) AS REAL_BILLS_COUNT                                        ");
      _string_builder.AppendLine("            , ISNULL(MC_COLLECTED_TICKET_AMOUNT, 0)  AS REAL_TICKET_SUM                                     ");
      _string_builder.AppendLine("            , ISNULL(MC_COLLECTED_TICKET_COUNT, 0)  AS REAL_TICKET_COUNT                                    ");
      _string_builder.AppendLine("            , MC_COLLECTION_ID                                                                              ");
      _string_builder.AppendLine("            , MC_DATETIME                                                                                   ");
      _string_builder.AppendLine("            , MC_TERMINAL_ID                                                                                ");
      _string_builder.AppendLine("            , MC_USER_ID                                                                                    ");
      _string_builder.AppendLine("            , MC_NOTES                                                                                      ");
      _string_builder.AppendLine("            , MC_STACKER_ID                                                                                 ");
      _string_builder.AppendLine("            , MC_INSERTED_USER_ID                                                                           ");
      _string_builder.AppendLine("            , MC_COLLECTION_DATETIME                                                                        ");
      _string_builder.AppendLine("            , MC_EXTRACTION_DATETIME                                                                        ");
      _string_builder.AppendLine("            , MC_STATUS                                                                                     ");
      _string_builder.AppendLine("            , MC_CASHIER_SESSION_ID                                                                         ");
      _string_builder.AppendLine("            , MC_EXPECTED_COIN_AMOUNT                                                                       ");
      _string_builder.AppendLine("            , TE_COIN_COLLECTION                                                                            ");
      // This column has no alias. The empty-string default means a collection with no note counter
      // events reads back as '' rather than NULL.
      _string_builder.AppendLine("            , ISNULL(MC_NOTE_COUNTER_EVENTS, '')                                                            ");
      // TE_ISO_CODE is selected only for a dual-currency floor on a FromTerminal operation. In
      // every other case a NULL fills the same position, so the column count does not change with
      // the flag.
      _string_builder.AppendLine(IsFloorDualCurrency && cageOperationType == CageOperationType.FromTerminal
                        ? "            , TE_ISO_CODE"
                        : "            , NULL");
      // TE_FLOOR_ID is selected only for FromTerminal. Other types get NULL in this position,
      // which keeps the result shape the same for every listed operation type.
      _string_builder.AppendLine(cageOperationType == CageOperationType.FromTerminal
                        ? "            , TE_FLOOR_ID"
                        : "            , NULL");
      _string_builder.AppendLine("            , GU_FULL_NAME                                                                                   ");
      _string_builder.AppendLine("            , MC_INITIAL_METERS                                                                              ");
      _string_builder.AppendLine("            , MC_FINAL_METERS                                                                                ");
      _string_builder.AppendLine("            , MC_METER_READING_STATUS                                                                        ");
      _string_builder.AppendLine("       FROM   MONEY_COLLECTIONS                                                                              ");
      // Append rather than AppendLine, because the join fragment is built with AppendLine and
      // already ends its last line.
      _string_builder.Append("       " + this.GetSqlJoinsByCageOperationGetMoneyCollection(cageOperationType) + "                                                 ");

      return _string_builder.ToString();
    }

    public string GetSqlGetMoneyCollectionDetails(CageOperationType cageOperationType, Boolean isFillOutMovement, Boolean IsFloorDualCurrency)
    {
      StringBuilder _string_builder = new StringBuilder();
      // A ticket enters the temp set if it was either put into the collection or collected by it.
      // The WHERE fragment added further down can only narrow this set.
      _string_builder.AppendLine("     SELECT   TI_TICKET_ID TICKET_ID, TI_LAST_ACTION_TERMINAL_ID            ");
      _string_builder.AppendLine("       INTO   #TICKETS_TEMP                                                ");
      _string_builder.AppendLine("       FROM   TICKETS                                                      ");
      _string_builder.AppendLine("      WHERE   TI_MONEY_COLLECTION_ID = @pStackerCollectionId               ");
      _string_builder.AppendLine("         OR   TI_COLLECTED_MONEY_COLLECTION = @pStackerCollectionId        ");
      // The INNER JOIN yields one terminal row for each ticket that terminal last acted on, so a
      // terminal can appear more than once. Ticket rows repeated by the later LEFT JOIN are
      // identical, and the UNION below removes exact duplicates.
      _string_builder.AppendLine("  SELECT TE_TERMINAL_ID, TE_BASE_NAME                                                    ");
      _string_builder.AppendLine("  INTO #TERMINALS_TEMP                                                                   ");
      _string_builder.AppendLine("  FROM TERMINALS                                                                         ");
      _string_builder.AppendLine("  INNER JOIN #TICKETS_TEMP ON TE_TERMINAL_ID = TI_LAST_ACTION_TERMINAL_ID                ");
      _string_builder.AppendLine("     SELECT   0 AS ORDER_NUM                                               ");
      _string_builder.AppendLine("            , TI_MONEY_COLLECTION_ID                                       ");
      if (IsFloorDualCurrency && cageOperationType == CageOperationType.FromTerminal)
      {
        // Picks the amount counted for the terminal's currency. With no TI_AMT1, or with TI_CUR1
        // not matching the terminal, a terminal in the national currency gets TI_AMOUNT and any
        // other terminal gets 0. Otherwise the ticket's TI_AMT1 is used. For example, a terminal
        // whose ISO code is the national one and a ticket with TI_CUR1 equal to it and TI_AMT1 20
        // gives 20.
        _string_builder.AppendLine("            , CASE WHEN TI_AMT1 IS NULL AND @pTerminalISOCode = @pNationalCurrency THEN TI_AMOUNT                  ");
        _string_builder.AppendLine("                  WHEN TI_AMT1 IS NULL AND @pTerminalISOCode <> @pNationalCurrency THEN 0                          ");
        _string_builder.AppendLine("                  WHEN TI_CUR1 <> @pTerminalISOCode AND @pTerminalISOCode = @pNationalCurrency    THEN TI_AMOUNT   ");
        _string_builder.AppendLine("                  WHEN TI_CUR1 <> @pTerminalISOCode AND @pTerminalISOCode <> @pNationalCurrency   THEN 0           ");
        _string_builder.AppendLine("                  ELSE TI_AMT1                                                                                     ");
        _string_builder.AppendLine("             END AS TI_AMOUNT                                                                                      ");
      }
      else
      {
        // Outside the dual-currency terminal case, the stored TI_AMOUNT is returned unchanged.
        _string_builder.AppendLine("            , TI_AMOUNT                       AS TI_AMOUNT               ");
      }
      // These NULLs hold the places of the denomination columns that only the second UNION branch
      // fills. UNION takes column names from this first branch, so the aliases here name the whole
      // result.
      _string_builder.AppendLine("            , NULL AS DENOMINATION                                         ");
      _string_builder.AppendLine("            , NULL AS REAL_AMOUNT                                          ");
      _string_builder.AppendLine("            , NULL AS THEO_AMOUNT                                          ");
      _string_builder.AppendLine("            , NULL AS REAL_THEO_DIFFERENCE                                 ");
      _string_builder.AppendLine("            , TI_FORMATTED_TICKET_NUMBER                                   ");
      // The validation number is returned decrypted and without an alias. The column is known only
      // by its position.
      _string_builder.AppendLine("            , dbo.Decrypt(TI_VALIDATION_NUMBER)                            ");
      _string_builder.AppendLine("            , TI_COLLECTED_MONEY_COLLECTION                                ");
      _string_builder.AppendLine("            , TI_VALIDATION_TYPE                                           ");
      _string_builder.AppendLine("            , TI_CAGE_MOVEMENT_ID                                          ");
      // Ticket rows carry TYPE 99. Denomination rows with a face value of zero or less also get 99
      // (see the second branch), so TYPE alone does not tell the two apart; ORDER_NUM does.
      _string_builder.AppendLine("            , 99 AS TYPE                                                   ");
      _string_builder.AppendLine("            , TI_AMT0 AS TI_AMOUNT_ISSUE                                   ");
      _string_builder.AppendLine("            , TI_CUR0 AS TI_CURRENCY_ISSUE                                 ");
      _string_builder.AppendLine("            , TI_TICKET_ID                                                 ");
      _string_builder.AppendLine("            , ISNULL(TE_BASE_NAME, '') TI_TERMINAL_EXPECTED                ");
      // Starts from the temp id list and reads TICKETS again by id. The full ticket columns
      // therefore come from the base table, while the temp table limits which tickets qualify.
      _string_builder.AppendLine("       FROM   #TICKETS_TEMP T                                              ");
      _string_builder.AppendLine(" INNER JOIN   TICKETS TI ON T.TICKET_ID = TI.TI_TICKET_ID                  ");
      // LEFT JOIN keeps tickets whose last-action terminal is missing. ISNULL above then reports
      // '' for TI_TERMINAL_EXPECTED.
      _string_builder.AppendLine(" LEFT JOIN   #TERMINALS_TEMP ON TE_TERMINAL_ID = TI.TI_LAST_ACTION_TERMINAL_ID                 ");
      // For FromTerminal this repeats the temp-table filter. For cashier types it requires the
      // ticket's cage movement to match, or, when not a fill-out, a ticket of this collection
      // collected elsewhere or not at all. The result is tickets that pass both this test and the
      // temp-table test.
      _string_builder.AppendLine("        " + this.GetSqlWhereGetMoneyCollectionDetails(cageOperationType, isFillOutMovement));
      // UNION, not UNION ALL, so identical rows from either branch are merged into one.
      _string_builder.AppendLine("     UNION                                                                ");
      _string_builder.AppendLine("    SELECT   1 AS ORDER_NUM                                               ");
      _string_builder.AppendLine("           , MCD_COLLECTION_ID                                            ");
      _string_builder.AppendLine("           , NULL                                                         ");
      _string_builder.AppendLine("           , MCD_FACE_VALUE                                               ");
      // Detail rows with face value -50 take their numbers from the coin amounts on
      // MONEY_COLLECTIONS; other rows use the detail counts. For example, a -50 row with collected
      // coins 12.5 and expected 10 gives collected 12.5, expected 10 and difference 2.5. A face-20
      // row with 5 collected and 4 expected gives difference 1.
      _string_builder.AppendLine("           , CASE WHEN MCD_FACE_VALUE = -50 THEN MC_COLLECTED_COIN_AMOUNT  ELSE MCD_NUM_COLLECTED END AS "
                            + " MCD_NUM_COLLECTED");
      _string_builder.AppendLine("           , CASE WHEN MCD_FACE_VALUE = -50 THEN MC_EXPECTED_COIN_AMOUNT  ELSE MCD_NUM_EXPECTED END AS  "
                            + "MCD_NUM_EXPECTED");
      _string_builder.AppendLine("           , CASE WHEN MCD_FACE_VALUE = -50 THEN MC_COLLECTED_COIN_AMOUNT - MC_EXPECTED_COIN_AMOUNT ");
      _string_builder.AppendLine("             ELSE   MCD_NUM_COLLECTED -  MCD_NUM_EXPECTED END      AS REAL_THEO_DIFFERENCE ");
      _string_builder.AppendLine("           , ''                                                          ");
      _string_builder.AppendLine("           , ''                                                          ");
      _string_builder.AppendLine("           , NULL                                                         ");
      _string_builder.AppendLine("           , NULL                                                         ");
      _string_builder.AppendLine("           , NULL                                                         ");
      // A positive face value reports its cage currency type, or 0 when that is NULL. Zero and
      // negative face values report 99, the same TYPE as ticket rows.
      _string_builder.AppendLine("           , CASE WHEN MCD_FACE_VALUE > 0 THEN ISNULL(MCD_CAGE_CURRENCY_TYPE,0) ELSE 99 END AS TYPE ");
      _string_builder.AppendLine("           , NULL                                                         ");
      _string_builder.AppendLine("           , NULL                                                         ");
      // The 0 fills the TI_TICKET_ID position and the '' fills TI_TERMINAL_EXPECTED, so every
      // branch has the same number of columns.
      _string_builder.AppendLine("           , 0                                                            ");
      _string_builder.AppendLine("           , ''                                                           ");
      _string_builder.AppendLine("      FROM   MONEY_COLLECTION_DETAILS                                     ");
      _string_builder.AppendLine("INNER JOIN   MONEY_COLLECTIONS                                            ");
      _string_builder.AppendLine("        ON   MCD_COLLECTION_ID = MC_COLLECTION_ID                         ");
      _string_builder.AppendLine("     WHERE   MCD_COLLECTION_ID = @pStackerCollectionId                    ");
      // Only ORDER_NUM is sorted, so tickets come before denominations. The order within each
      // group is not set by this query.
      _string_builder.AppendLine("  ORDER BY   ORDER_NUM                                                    ");
      // Both temp tables are dropped in the same batch that created them. Without this, running
      // the script again on the same connection would fail at SELECT ... INTO, because the tables
      // would still exist.
      _string_builder.AppendLine("  DROP TABLE #TICKETS_TEMP                                                      ");
      _string_builder.AppendLine("  DROP TABLE #TERMINALS_TEMP                                                   ");

      return _string_builder.ToString();
    }

    public string GetSqlGetPendingMoneyCollectionId(Int64 stackerId, String floorId)
    {
      StringBuilder _string_builder;

      _string_builder = new StringBuilder();

      _string_builder.AppendLine("   SELECT   MC_COLLECTION_ID ");
      _string_builder.AppendLine("     FROM   MONEY_COLLECTIONS ");
      if (String.IsNullOrEmpty(floorId))
      {
        if (stackerId > 0)
        {
          _string_builder.AppendLine("  WHERE   MC_STACKER_ID = @pStackerId ");
        }
        else 
        {
          _string_builder.AppendLine("  WHERE   MC_STACKER_ID IS NULL ");
        } 
      }
      else
      {
        // The WHERE on TE_FLOOR_ID removes rows with no matching terminal, so this LEFT JOIN
        // returns only collections whose terminal is on @pFloorId.
        _string_builder.AppendLine("   LEFT JOIN   TERMINALS                            ");
        _string_builder.AppendLine("          ON   TE_TERMINAL_ID = MC_TERMINAL_ID ");
        _string_builder.AppendLine("       WHERE   TE_FLOOR_ID = @pFloorId                ");
      }
      // Written with AND because each of the three branches above has already opened a WHERE
      // clause.
      _string_builder.AppendLine(" AND MC_STATUS = @pStatus ");

      return _string_builder.ToString();
    }

    /// <summary>
    /// Maps a cashier movement to its money collection through MONEY_COLLECTIONS_ADD_SUB_AMOUNT.
    /// The query returns one row per matching link and none when the movement has no entry.
    /// </summary>
    public string GetSqlGetMoneyCollectionIdFromCashierMovementId()
    {
      StringBuilder _string_builder;

      _string_builder = new StringBuilder();

      _string_builder.AppendLine("   SELECT  MCASA_MONEY_COLLECTION_ID 		                  ");
      _string_builder.AppendLine("     FROM  MONEY_COLLECTIONS_ADD_SUB_AMOUNT	              ");
      _string_builder.AppendLine("    WHERE  MCASA_CASHIER_MOVEMENT_ID = @pCashierMovementId ");

      return _string_builder.ToString();
    }

    /// <summary>
    /// The ids are turned into decimal strings and joined with commas into an IN list written
    /// straight into the text. For example, [5, 12] gives IN ( 5,12 ). An empty list leaves nothing
    /// between the parentheses. Duplicate ids still return each collection once, because IN matches
    /// a row at most once.
    /// </summary>
    public string GetSqlGetMoneyCollections(List<Int64> CollectionIds)
    {
      StringBuilder _string_builder;
      String _collections;
      List<String> _array;

      _array = new List<String>();
      foreach (Int64 _c in CollectionIds)
      {
        _array.Add(_c.ToString());
      }

      _collections = String.Join(",", _array.ToArray());

      _string_builder = new StringBuilder();
      _string_builder.AppendLine(" SELECT   MC_COLLECTION_ID                                       ");
      _string_builder.AppendLine("        , MC_USER_ID                                             ");
      _string_builder.AppendLine("        , MC_COLLECTION_DATETIME                                 ");
      _string_builder.AppendLine("        , MC_STATUS                                              ");
      _string_builder.AppendLine("        , MC_CASHIER_SESSION_ID                                  ");
      _string_builder.AppendLine("        , MC_COLLECTED_BILL_AMOUNT                               ");
      _string_builder.AppendLine("        , MC_COLLECTED_BILL_COUNT                                ");
      _string_builder.AppendLine("        , MC_COLLECTED_TICKET_AMOUNT                             ");
      _string_builder.AppendLine("        , MC_COLLECTED_TICKET_COUNT                              ");
      _string_builder.AppendLine("        , MC_COLLECTED_RE_TICKET_AMOUNT                          ");
      _string_builder.AppendLine("        , MC_COLLECTED_RE_TICKET_COUNT                           ");
      _string_builder.AppendLine("        , MC_COLLECTED_PROMO_RE_TICKET_AMOUNT                    ");
      _string_builder.AppendLine("        , MC_COLLECTED_PROMO_RE_TICKET_COUNT                     ");
      _string_builder.AppendLine("        , MC_COLLECTED_PROMO_NR_TICKET_AMOUNT                    ");
      _string_builder.AppendLine("        , MC_COLLECTED_PROMO_NR_TICKET_COUNT                     ");
      // NEW_STATUS is a constant 0 column, so the result has a slot for a status value alongside
      // the stored MC_STATUS.
      _string_builder.AppendLine("        , 0 AS NEW_STATUS                                        ");
      _string_builder.AppendLine("        , MC_PARTIAL_TYPE                                        ");
      _string_builder.AppendLine("        , MC_WORKING_DAY                                         ");
      _string_builder.AppendLine("   FROM   MONEY_COLLECTIONS                                      ");
      _string_builder.AppendLine("  WHERE   MC_COLLECTION_ID IN ( " + _collections + " )  " );

      return _string_builder.ToString();
    }//GetSqlGetMoneyCollections

    /// <summary>
    /// Builds the IN list from ids wrapped as CONVERT(BIGINT, n). For example, [7, 9] gives
    /// CONVERT(BIGINT, 7),CONVERT(BIGINT, 9). The LEFT JOINs keep collections with no cashier
    /// session or no user; those rows return NULL SESSION_ID and USER_TYPE. The three amount
    /// columns are constant 0.0.
    /// </summary>
    public string GetSqlGetMBMoneyCollections(List<Int64> CollectionIds)
    {
      StringBuilder _string_builder;
      String _collections;
      List<String> _array;

      _array = new List<String>();
      foreach (Int64 _c in CollectionIds)
      {
        // String concatenation calls the Int64's ToString, so each id is written as plain digits
        // inside the CONVERT call.
        _array.Add("CONVERT(BIGINT, " + _c + ")");
      }

      _collections = String.Join(",", _array.ToArray());

      _string_builder = new StringBuilder();
      _string_builder.AppendLine("   SELECT   CS_SESSION_ID    AS SESSION_ID                                            ");
      _string_builder.AppendLine("          , MC_TERMINAL_ID   AS TERMINAL_ID                                           ");
      _string_builder.AppendLine("          , GU_USER_TYPE     AS USER_TYPE                                             ");
      _string_builder.AppendLine("          , MC_COLLECTION_ID AS COLLECTION_ID                                         ");
      _string_builder.AppendLine("          , 0.0              AS AMOUNT_TO_DEPOSIT                                     ");
      _string_builder.AppendLine("          , 0.0              AS COLLECTED_BILL_AMOUNT                                 ");
      _string_builder.AppendLine("          , 0.0              AS COLLECTED_TICKET_AMOUNT                               ");
      _string_builder.AppendLine("   FROM MONEY_COLLECTIONS                                                             ");
      _string_builder.AppendLine("        LEFT JOIN CASHIER_SESSIONS ON CS_SESSION_ID = MC_CASHIER_SESSION_ID           ");
      _string_builder.AppendLine("        LEFT JOIN GUI_USERS ON GU_USER_ID = CS_USER_ID                                ");
      _string_builder.AppendLine("   WHERE   MC_COLLECTION_ID IN ( " + _collections + " )                      ");

      return _string_builder.ToString();
    }//GetSqlGetMBMoneyCollections

    public string GetSqlUpdateMoneyCollections(PartialCollectionType KeepingImportData,
                                              PartialCollectionType PartialType,
                                              Int64 file1,
                                              Int64 file2)
    {
      StringBuilder _string_builder;
      _string_builder = new StringBuilder();

      // Runs before the UPDATE, so it returns the id, terminal and cashier session while the row
      // is still in @pOldStatus. Run after the update, it would find nothing, because the status
      // would then be @pNewStatus.
      _string_builder.AppendLine("   SELECT   MC_COLLECTION_ID                                                                                         ");
      _string_builder.AppendLine("          , MC_TERMINAL_ID                                                                                           ");
      _string_builder.AppendLine("          , MC_CASHIER_SESSION_ID                                                                                    ");
      _string_builder.AppendLine("     FROM   MONEY_COLLECTIONS                                                                                        ");
      _string_builder.AppendLine("    WHERE   MC_COLLECTION_ID = @pCollectionId                                                                        ");
      _string_builder.AppendLine("      AND   MC_STATUS = @pOldStatus                                                                                  ");
      // Overwrites every collected amount and count, the partial type and the working day in one
      // statement. The status test repeats the SELECT's condition, so the two steps agree on
      // whether the row qualified.
      _string_builder.AppendLine("   UPDATE   MONEY_COLLECTIONS                                                                                        ");
      _string_builder.AppendLine("      SET   MC_USER_ID = @pUserId                                                                                    ");
      _string_builder.AppendLine("          , MC_COLLECTION_DATETIME = @pCollectionDateTime                                                            ");
      _string_builder.AppendLine("          , MC_STATUS = @pNewStatus                                                                                  ");
      _string_builder.AppendLine("          , MC_COLLECTED_BILL_AMOUNT = @pBillAmount                                                                  ");
      _string_builder.AppendLine("          , MC_COLLECTED_BILL_COUNT = @pBillCount                                                                    ");
      _string_builder.AppendLine("          , MC_COLLECTED_TICKET_AMOUNT = @pTicketAmount                                                              ");
      _string_builder.AppendLine("          , MC_COLLECTED_TICKET_COUNT = @pTicketCount                                                                ");
      _string_builder.AppendLine("          , MC_COLLECTED_RE_TICKET_AMOUNT =  @pReTicketAmount                                                        ");
      _string_builder.AppendLine("          , MC_COLLECTED_RE_TICKET_COUNT = @pReTicketCount                                                           ");
      _string_builder.AppendLine("          , MC_COLLECTED_PROMO_RE_TICKET_AMOUNT = @pPromoReTicketAmount                                              ");
      _string_builder.AppendLine("          , MC_COLLECTED_PROMO_RE_TICKET_COUNT = @pPromoReTicketCount                                                ");
      _string_builder.AppendLine("          , MC_COLLECTED_PROMO_NR_TICKET_AMOUNT = @pPromoNRTicketAmount                                              ");
      _string_builder.AppendLine("          , MC_COLLECTED_PROMO_NR_TICKET_COUNT = @pPromoNRTicketCount                                                ");
      _string_builder.AppendLine("          , MC_PARTIAL_TYPE = @pPartialCollectionType                                                                ");
      _string_builder.AppendLine("          , MC_WORKING_DAY = @pWorkingDay                                                                            ");
      _string_builder.AppendLine("    WHERE   MC_COLLECTION_ID = @pCollectionId                                                                        ");
      _string_builder.AppendLine("      AND   MC_STATUS = @pOldStatus                                                                                  ");

      // The second UPDATE runs only once the partial collection counts as complete, partial
      // import data is being kept and a branch below has a SET clause to write. It goes after the
      // main UPDATE, which has already moved the row to @pNewStatus, so its WHERE tests the id
      // alone and not @pOldStatus.
      if (CollectionImport.PartialCollection.IsPartialCollectionComplete(PartialType)
          && KeepingImportData != PartialCollectionType.NOT_PARTIAL
          && (KeepingImportData == PartialCollectionType.PARTIAL_BOTH ? file1 == 0 || file2 == 0 : file1 != file2))
      {
        // Worked cases for the condition above. PARTIAL_BOTH with file1 0 and file2 300 passes and
        // clears tickets. PARTIAL_BOTH with both non-zero writes no second UPDATE. Another kept
        // type with file1 500 and file2 200 passes and keeps tickets. Equal file values write
        // nothing.
        _string_builder.AppendLine(" UPDATE   MONEY_COLLECTIONS                                                                                        ");
        // SET stands on its own line, so the first assignment in each branch below starts without
        // a comma and the rest start with one.
        _string_builder.AppendLine("    SET                                                                                                            ");

        if (KeepingImportData == PartialCollectionType.PARTIAL_BOTH)
        {
          // With PARTIAL_BOTH, a zero file1 drops the ticket half of the import and a zero file2
          // drops the bill half. The partial type is reset to the unknown value either way.
          if (file1 == 0)
          {
            // file1 is tested first, so when both file values are zero, only the ticket figures
            // are cleared and the bill figures stay.
            _string_builder.AppendLine("        MC_PARTIAL_TYPE = @pPartialCollectionTypeUnknown                                                         ");
            _string_builder.AppendLine("      , MC_COLLECTED_TICKET_AMOUNT = 0                                                                           ");
            _string_builder.AppendLine("      , MC_COLLECTED_TICKET_COUNT = 0                                                                            ");
            _string_builder.AppendLine("      , MC_COLLECTED_RE_TICKET_AMOUNT =  0                                                                       ");
            _string_builder.AppendLine("      , MC_COLLECTED_RE_TICKET_COUNT = 0                                                                         ");
          }
          else if (file2 == 0)
          {
            // Clears only the bill amount and count. Ticket figures written by the main UPDATE are
            // kept.
            _string_builder.AppendLine("        MC_PARTIAL_TYPE = @pPartialCollectionTypeUnknown                                                         ");
            _string_builder.AppendLine("      , MC_COLLECTED_BILL_AMOUNT = 0                                                                             ");
            _string_builder.AppendLine("      , MC_COLLECTED_BILL_COUNT = 0                                                                              ");
          }
        }
        else
        {
          // file1 and file2 are compared by size only. The larger one decides which half of the
          // import survives: file1 > file2 keeps tickets and clears bills, and file1 < file2 keeps
          // cash and clears tickets.
          if (file1 > file2)
          {
            // Inside one UPDATE, SQL Server evaluates every SET expression against the row as it
            // was before the statement. The CASE therefore tests the bill figures the main UPDATE
            // wrote, not the zeros assigned two lines below. For example, a stored bill amount of
            // 40 gives @pStatusClosedImbalance, and an amount and count of 0 give
            // @pStatusClosedBalanced.
            _string_builder.AppendLine("        MC_STATUS = CASE								                                                                     ");
            _string_builder.AppendLine("          WHEN MC_COLLECTED_BILL_AMOUNT = 0 AND MC_COLLECTED_BILL_COUNT = 0 THEN @pStatusClosedBalanced          ");
            _string_builder.AppendLine("          ELSE @pStatusClosedImbalance	END                                                                       ");
            _string_builder.AppendLine("      , MC_PARTIAL_TYPE = @pPartialCollectionTypeOnlyTickets                                                     ");
            _string_builder.AppendLine("      , MC_COLLECTED_BILL_AMOUNT = 0                                                                             ");
            _string_builder.AppendLine("      , MC_COLLECTED_BILL_COUNT = 0                                                                              ");
          }
          else if (file1 < file2)
          {
            // Same rule for the cash-only case. The status is balanced only if the ticket and
            // redeemable-ticket amounts and counts written earlier were all zero, otherwise
            // imbalanced. Those ticket figures are then set to zero.
            _string_builder.AppendLine("        MC_STATUS = CASE								                                                                     ");
            _string_builder.AppendLine("          WHEN MC_COLLECTED_TICKET_AMOUNT = 0 AND MC_COLLECTED_TICKET_COUNT = 0                                  ");
            _string_builder.AppendLine("          AND MC_COLLECTED_RE_TICKET_AMOUNT = 0 AND MC_COLLECTED_RE_TICKET_COUNT = 0 THEN @pStatusClosedBalanced ");
            _string_builder.AppendLine("          ELSE @pStatusClosedImbalance	END                                                                       ");
            _string_builder.AppendLine("      , MC_PARTIAL_TYPE = @pPartialCollectionTypeOnlyCash                                                        ");
            _string_builder.AppendLine("      , MC_COLLECTED_TICKET_AMOUNT = 0                                                                           ");
            _string_builder.AppendLine("      , MC_COLLECTED_TICKET_COUNT = 0                                                                            ");
            _string_builder.AppendLine("      , MC_COLLECTED_RE_TICKET_AMOUNT =  0                                                                       ");
            _string_builder.AppendLine("      , MC_COLLECTED_RE_TICKET_COUNT = 0                                                                         ");
          }
        }
        _string_builder.AppendLine("  WHERE   MC_COLLECTION_ID = @pCollectionId                                                                        ");
      }

      return _string_builder.ToString();
    }

    /// <summary>
    /// Get Collected Money Collection details
    /// </summary>
    public string GetSqlCollectedMoneyCollectionDetails(Int64 CollectionId, PartialCollectionType KeepingImportData)
    {
      StringBuilder _string_builder = new StringBuilder();

      // All three variables start at 0. If @pCollectionId matches no collection, the SELECT
      // assigns nothing, the IF then fails, and the script returns no rows unless a kept import
      // type overrides @PartialType.
      _string_builder.AppendLine("    DECLARE   @PartialType INT                                                                       ");
      _string_builder.AppendLine("    DECLARE   @HasExpected INT                                                                       ");
      _string_builder.AppendLine("    DECLARE   @HasCollected INT                                                                      ");
      _string_builder.AppendLine("        SET   @PartialType = 0                                                                       ");
      _string_builder.AppendLine("        SET   @HasExpected = 0                                                                       ");
      _string_builder.AppendLine("        SET   @HasCollected = 0                                                                      ");
      _string_builder.AppendLine("                                                                                                     ");
      // One collection id gives one group. The sums count expected and collected quantities over
      // all detail rows except face value -200. For example, rows (-200, expected 3) and (20,
      // expected 5, collected 4) give @HasExpected 5 and @HasCollected 4. A NULL MC_PARTIAL_TYPE
      // leaves @PartialType NULL, and the IF below then skips the block.
      _string_builder.AppendLine("     SELECT   @PartialType = MC_PARTIAL_TYPE                                                         ");
      _string_builder.AppendLine("            , @HasExpected = SUM(CASE WHEN MCD_FACE_VALUE <> -200 THEN MCD_NUM_EXPECTED ELSE 0 END)  ");
      _string_builder.AppendLine("            , @HasCollected = SUM(CASE WHEN MCD_FACE_VALUE <> -200 THEN MCD_NUM_COLLECTED ELSE 0 END)");
      _string_builder.AppendLine("       FROM   MONEY_COLLECTIONS                                                                      ");
      _string_builder.AppendLine("  LEFT JOIN   MONEY_COLLECTION_DETAILS ON MC_COLLECTION_ID = MCD_COLLECTION_ID                       ");
      _string_builder.AppendLine("      WHERE   MC_COLLECTION_ID = @pCollectionId                                                      ");
      _string_builder.AppendLine("   GROUP BY   MC_PARTIAL_TYPE                                                                        ");

      if (KeepingImportData != PartialCollectionType.NOT_PARTIAL)
      {
        // The enum's numeric value is written as a literal. Any kept import type with a value
        // above zero makes the block run even when the stored partial type is 0.
        _string_builder.AppendLine("      SET   @PartialType = " + ((Int16)KeepingImportData).ToString());
      }

      _string_builder.AppendLine("                                                                                                     ");
      _string_builder.AppendLine("         IF   @PartialType > 0                                                                       ");
      _string_builder.AppendLine("         BEGIN                                                                                       ");

      // Tickets
      _string_builder.AppendLine("                 SELECT   0                                    TYPE                                  ");
      // The validation number is always decrypted here. GetSqlExpectedMoneyCollectionDetails
      // decrypts only when the encryption parameter is on.
      _string_builder.AppendLine("                        , DBO.DECRYPT(TI_VALIDATION_NUMBER)    TICKET_NUMBER                         ");
      _string_builder.AppendLine("                        , TI_AMOUNT                            TICKET_AMOUNT                         ");
      _string_builder.AppendLine("                        , TI_VALIDATION_TYPE                   TICKET_VALIDATION_TYPE                ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_STATUS                         ");
      _string_builder.AppendLine("                        , ''                                   DENOMINATION                          ");
      _string_builder.AppendLine("                        , NULL                                 COLLECTED_BILLS_DENOMINATION_QUANTITY ");
      _string_builder.AppendLine("                        , 1                                    COLLECTED_BILLS_TOTAL_AMOUNT          ");
      _string_builder.AppendLine("                        , NULL                                 EXPECTED_BILLS_DENOMINATION_QUANTITY  ");
      _string_builder.AppendLine("                        , NULL                                 EXPECTED_BILLS_TOTAL_AMOUNT           ");
      _string_builder.AppendLine("                        , TI_MONEY_COLLECTION_ID               COLLECTION_ID                         ");
      _string_builder.AppendLine("                        , NULL                                 STACKER_ID                            ");
      _string_builder.AppendLine("                        , NULL                                 DENOMINATION_NUMERIC                  ");
      _string_builder.AppendLine("                        , TI_COLLECTED_MONEY_COLLECTION        TICKET_COLLECTED                      ");
      _string_builder.AppendLine("                        , TI_TICKET_ID                         TICKET_ID                             ");
      _string_builder.AppendLine("                        , NULL                                 CAGE_MOVEMENT_ID                      ");
      _string_builder.AppendLine("                   FROM   TICKETS                                                                    ");
      // PARTIAL_EXPECTED reads tickets linked through TI_SAVED_MONEY_COLLECTION_ID, which
      // DeleteAllBillsAndTickets clears. Every other kept type reads tickets through
      // TI_COLLECTED_MONEY_COLLECTION.
      if (KeepingImportData == PartialCollectionType.PARTIAL_EXPECTED)
      {
        _string_builder.AppendLine("                WHERE   TICKETS.TI_SAVED_MONEY_COLLECTION_ID = @pCollectionId                      ");
      }
      else
      {
        _string_builder.AppendLine("                WHERE   TICKETS.TI_COLLECTED_MONEY_COLLECTION = @pCollectionId                     ");
      }

      // Bills
      _string_builder.AppendLine("                  UNION                                                                              ");
      // Bill rows report the face value both as text (DENOMINATION) and as a number
      // (DENOMINATION_NUMERIC). The totals multiply the face value by each count. For example,
      // face 20 with 4 collected and 5 expected gives totals of 80 and 100.
      _string_builder.AppendLine("                 SELECT   1                                    TYPE                                  ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_NUMBER                         ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_AMOUNT                         ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_VALIDATION_TYPE                ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_STATUS                         ");
      _string_builder.AppendLine("                        , CAST(MCD_FACE_VALUE AS NVARCHAR(50)) DENOMINATION                          ");
      _string_builder.AppendLine("                        , MCD_NUM_COLLECTED                    COLLECTED_BILLS_DENOMINATION_QUANTITY ");
      _string_builder.AppendLine("                        , MCD_FACE_VALUE * MCD_NUM_COLLECTED   COLLECTED_BILLS_TOTAL_AMOUNT          ");
      _string_builder.AppendLine("                        , MCD_NUM_EXPECTED                     EXPECTED_BILLS_DENOMINATION_QUANTITY  ");
      _string_builder.AppendLine("                        , MCD_FACE_VALUE * MCD_NUM_EXPECTED    EXPECTED_BILLS_TOTAL_AMOUNT           ");
      _string_builder.AppendLine("                        , NULL                                 COLLECTION_ID                         ");
      _string_builder.AppendLine("                        , NULL                                 STACKER_ID                            ");
      _string_builder.AppendLine("                        , MCD_FACE_VALUE                       DENOMINATION_NUMERIC                  ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_COLLECTED                      ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_ID                             ");
      _string_builder.AppendLine("                        , NULL                                 CAGE_MOVEMENT_ID                      ");
      _string_builder.AppendLine("                   FROM   MONEY_COLLECTION_DETAILS                                                   ");
      // Excludes face value -200, the same rows left out of the two sums. Bill rows therefore
      // appear only when the rows they show have some count.
      _string_builder.AppendLine("                  WHERE   MCD_FACE_VALUE <> -200                                                     ");
      _string_builder.AppendLine("                    AND   MCD_COLLECTION_ID = @pCollectionId                                         ");
      // Bill rows are returned only when at least one expected or collected quantity outside -200
      // is above zero. The placeholder below takes the opposite case.
      _string_builder.AppendLine("                    AND   (@HasExpected > 0 OR @HasCollected > 0)                                    ");

      // If we have no records, insert an empty
      _string_builder.AppendLine("                  UNION                                                                              ");
      // The placeholder row depends only on the two sums, not on whether ticket rows were found.
      // For example, three tickets with all detail counts at zero return three TYPE 0 rows plus
      // this TYPE -1 row.
      _string_builder.AppendLine("                 SELECT   -1                                   TYPE                                  ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_NUMBER                         ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_AMOUNT                         ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_VALIDATION_TYPE                ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_STATUS                         ");
      _string_builder.AppendLine("                        , ''                                   DENOMINATION                          ");
      _string_builder.AppendLine("                        , 0                                    COLLECTED_BILLS_DENOMINATION_QUANTITY ");
      _string_builder.AppendLine("                        , 0                                    COLLECTED_BILLS_TOTAL_AMOUNT          ");
      _string_builder.AppendLine("                        , 0                                    EXPECTED_BILLS_DENOMINATION_QUANTITY  ");
      _string_builder.AppendLine("                        , 0                                    EXPECTED_BILLS_TOTAL_AMOUNT           ");
      _string_builder.AppendLine("                        , NULL                                 COLLECTION_ID                         ");
      _string_builder.AppendLine("                        , NULL                                 STACKER_ID                            ");
      _string_builder.AppendLine("                        , 0                                    DENOMINATION_NUMERIC                  ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_COLLECTED                      ");
      _string_builder.AppendLine("                        , NULL                                 TICKET_ID                             ");
      _string_builder.AppendLine("                        , NULL                                 CAGE_MOVEMENT_ID                      ");
      _string_builder.AppendLine("                  WHERE   (@HasExpected = 0 AND @HasCollected = 0)                                   ");

      // Closes the BEGIN opened after IF @PartialType > 0. Every result row comes from inside this
      // block.
      _string_builder.AppendLine("         END                                                                                         ");

      return _string_builder.ToString();
    }

    /// <summary>
    /// Returns a script that reads the TITO Encrypt.Enabled setting and collects target collection
    /// ids into #TEMP_COLLECTION. It then copies their tickets into #TEMP_TICKETS and returns
    /// ticket rows (TYPE 0) with expected denomination rows (TYPE 1) from CASHIER_TERMINAL_MONEY.
    /// Only the Count of MoneyCollections is read; its ids are never written into the SQL. A
    /// positive MoneyCollectionId selects that one collection; otherwise CollectionMode and status
    /// parameters choose the set.
    /// </summary>
    public string GetSqlExpectedMoneyCollectionDetails(Int64 MoneyCollectionId, List<Int64> MoneyCollections, COLLECTION_MODE CollectionMode)
    {
      StringBuilder _string_builder = new StringBuilder();

      _string_builder.AppendLine("     DECLARE @pEnabled AS INT                                                                           ");
      _string_builder.AppendLine("     SET @pEnabled = 0                                                                                  ");
      // If no GENERAL_PARAMS row matches, the SELECT assigns nothing and @pEnabled stays at the 0
      // set just above, so validation numbers are returned as stored.
      _string_builder.AppendLine("     SELECT @pEnabled = CAST(ISNULL(GP_KEY_VALUE,0) AS INT) FROM GENERAL_PARAMS                         ");
      _string_builder.AppendLine("     WHERE GP_GROUP_KEY = 'TITO' AND GP_SUBJECT_KEY = 'Encrypt.Enabled'                                 ");
      _string_builder.AppendLine("     IF @pEnabled = NULL  BEGIN SET @pEnabled = 0 END                                                   ");

      _string_builder.AppendLine("     SELECT   MC_COLLECTION_ID                                                                          ");
      _string_builder.AppendLine("       INTO   #TEMP_COLLECTION                                                                          ");
      _string_builder.AppendLine("       FROM   MONEY_COLLECTIONS                                                                         ");
      // With no single id, only collections tied to a terminal are taken. Mode D1 adds collections
      // in @pStatus or with either partial type. Every other mode takes the three statuses
      // @pStatus, @pStatus1 and @pStatus2.
      if (MoneyCollectionId > 0)
      {
        _string_builder.AppendLine("      WHERE   MC_COLLECTION_ID = @pMoneyCollectionId                                                  ");
      }
      else
      {
        _string_builder.AppendLine("      WHERE   MC_TERMINAL_ID IS NOT NULL                                                              ");
        if (CollectionMode == COLLECTION_MODE.D1)
        {
          _string_builder.AppendLine("      AND ( MC_STATUS = @pStatus                                                                    ");
          _string_builder.AppendLine("       OR   MC_PARTIAL_TYPE IN (@pPartialType1, @pPartialType2) )                                   ");
        }
        else
        {
          _string_builder.AppendLine("      AND   MC_STATUS IN (@pStatus, @pStatus1, @pStatus2)                                           ");
        }
      }
      _string_builder.AppendLine("     SELECT   TI_TICKET_ID                                                                              ");
      // Decryption depends on the setting read at the start of the script. Only the value 1
      // decrypts; any other value returns TI_VALIDATION_NUMBER unchanged.
      _string_builder.AppendLine("            , CASE WHEN @pEnabled = 1 THEN DBO.DECRYPT(TI_VALIDATION_NUMBER)                            ");
      _string_builder.AppendLine("              ELSE TI_VALIDATION_NUMBER END AS TI_VALIDATION_NUMBER                                     ");
      _string_builder.AppendLine("            , TI_AMOUNT                                                                                 ");
      _string_builder.AppendLine("            , TI_VALIDATION_TYPE                                                                        ");
      _string_builder.AppendLine("            , TI_MONEY_COLLECTION_ID                                                                    ");
      _string_builder.AppendLine("            , TI_COLLECTED_MONEY_COLLECTION                                                             ");
      _string_builder.AppendLine("       INTO   #TEMP_TICKETS                                                                             ");
      _string_builder.AppendLine("       FROM   TICKETS                                                                                   ");

      // Tickets are kept to the collections in #TEMP_COLLECTION. Only when there is neither a
      // single id nor a list is no WHERE added, and #TEMP_TICKETS receives every ticket row.
      if (MoneyCollectionId > 0 || MoneyCollections.Count > 0)
      {
        // The ticket filter uses whatever #TEMP_COLLECTION holds. With MoneyCollectionId 0 and a
        // non-empty list, that is the status-based set, not the listed ids.
        _string_builder.AppendLine("    WHERE   TICKETS.TI_MONEY_COLLECTION_ID IN (SELECT MC_COLLECTION_ID FROM #TEMP_COLLECTION)         ");
        _string_builder.AppendLine("       OR   TICKETS.TI_COLLECTED_MONEY_COLLECTION IN (SELECT  MC_COLLECTION_ID FROM #TEMP_COLLECTION) ");
      }

      // Both UNION branches list the same 17 columns. CAST(NULL AS BIGINT) gives CAGE_MOVEMENT_ID
      // a type in both branches, and COLLECTED_MODIFIED is a constant 0 column.
      _string_builder.AppendLine("     SELECT   0                             AS TYPE                                                     ");
      _string_builder.AppendLine("            , TI_VALIDATION_NUMBER          AS TICKET_NUMBER                                            ");
      _string_builder.AppendLine("            , TI_AMOUNT                     AS TICKET_AMOUNT                                            ");
      _string_builder.AppendLine("            , TI_VALIDATION_TYPE            AS TICKET_VALIDATION_TYPE                                   ");
      _string_builder.AppendLine("            , NULL                          AS TICKET_STATUS                                            ");
      _string_builder.AppendLine("            , ''                            AS DENOMINATION                                             ");
      _string_builder.AppendLine("            , NULL                          AS COLLECTED_BILLS_DENOMINATION_QUANTITY                    ");
      _string_builder.AppendLine("            , NULL                          AS COLLECTED_BILLS_TOTAL_AMOUNT                             ");
      _string_builder.AppendLine("            , NULL                          AS EXPECTED_BILLS_DENOMINATION_QUANTITY                     ");
      _string_builder.AppendLine("            , NULL                          AS EXPECTED_BILLS_TOTAL_AMOUNT                              ");
      _string_builder.AppendLine("            , TI_MONEY_COLLECTION_ID        AS COLLECTION_ID                                            ");
      _string_builder.AppendLine("            , NULL                          AS STACKER_ID                                               ");
      _string_builder.AppendLine("            , NULL                          AS DENOMINATION_NUMERIC                                     ");
      _string_builder.AppendLine("            , TI_COLLECTED_MONEY_COLLECTION AS TICKET_COLLECTED                                         ");
      _string_builder.AppendLine("            , TI_TICKET_ID                  AS TICKET_ID                                                ");
      _string_builder.AppendLine("            , CAST(NULL  AS BIGINT)         AS CAGE_MOVEMENT_ID                                         ");
      _string_builder.AppendLine("            , 0                             AS COLLECTED_MODIFIED                                       ");
      _string_builder.AppendLine("       FROM   #TEMP_TICKETS                                                                             ");
      _string_builder.AppendLine("      UNION                                                                                             ");
      _string_builder.AppendLine("     SELECT   1                       AS TYPE                                                           ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_NUMBER                                                  ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_AMOUNT                                                  ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_VALIDATION_TYPE                                         ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_STATUS                                                  ");
      _string_builder.AppendLine("            , CAST(CTM_DENOMINATION AS NVARCHAR(50)) AS DENOMINATION                                    ");
      _string_builder.AppendLine("            , NULL                    AS COLLECTED_BILLS_DENOMINATION_QUANTITY                          ");
      _string_builder.AppendLine("            , NULL                    AS COLLECTED_BILLS_TOTAL_AMOUNT                                   ");
      _string_builder.AppendLine("            , CTM_QUANTITY            AS EXPECTED_BILLS_DENOMINATION_QUANTITY                           ");
      _string_builder.AppendLine("            , CTM_DENOMINATION * CTM_QUANTITY AS EXPECTED_BILLS_TOTAL_AMOUNT                            ");
      _string_builder.AppendLine("            , CTM_MONEY_COLLECTION_ID AS COLLECTION_ID                                                  ");
      _string_builder.AppendLine("            , NULL                    AS STACKER_ID                                                     ");
      _string_builder.AppendLine("            , CTM_DENOMINATION        AS DENOMINATION_NUMERIC                                           ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_COLLECTED                                               ");
      _string_builder.AppendLine("            , NULL                    AS TICKET_ID                                                      ");
      _string_builder.AppendLine("            , CAST(NULL  AS BIGINT)   AS CAGE_MOVEMENT_ID                                               ");
      _string_builder.AppendLine("            , 0                       AS COLLECTED_MODIFIED                                             ");
      _string_builder.AppendLine("       FROM   CASHIER_TERMINAL_MONEY                                                                    ");
      // LEFT JOIN keeps money rows with no collection. Only the last WHERE variant below can
      // return them, through CTM_MONEY_COLLECTION_ID IS NULL; the others test MC columns, which
      // are NULL for unmatched rows.
      _string_builder.AppendLine("  LEFT JOIN   MONEY_COLLECTIONS ON  CTM_MONEY_COLLECTION_ID = MC_COLLECTION_ID                          ");

      // A single id filters by that id. Mode D0 with a non-empty list uses the three statuses.
      // Every other case takes @pStatus, the two partial types, or money rows not linked to any
      // collection. The partial-type and unlinked cases therefore apply to D1 and also to D0 with
      // an empty list.
      if (MoneyCollectionId > 0)
      {
        _string_builder.AppendLine("    WHERE   MC_COLLECTION_ID = @pMoneyCollectionId                                                    ");
      }
      else
      {
        if (CollectionMode == COLLECTION_MODE.D0 && MoneyCollections.Count > 0)
        {
          _string_builder.AppendLine("    WHERE   MC_STATUS IN (@pStatus, @pStatus1, @pStatus2)                                           ");
        }
        else
        {
          _string_builder.AppendLine("    WHERE   MC_STATUS = @pStatus                                                                    ");
          _string_builder.AppendLine("       OR   MC_PARTIAL_TYPE IN (@pPartialType1, @pPartialType2)                                     ");
          _string_builder.AppendLine("       OR   CTM_MONEY_COLLECTION_ID IS NULL                                                         ");
        }
      }
      // Grouping on all three columns merges identical money rows. For example, two rows with
      // denomination 10 and quantity 3 in the same collection return one row with expected total
      // 30.
      _string_builder.AppendLine("   GROUP BY   CTM_DENOMINATION, CTM_QUANTITY, CTM_MONEY_COLLECTION_ID                                   ");

      // Both temp tables are dropped at the end of the batch, so the same connection can run the
      // script again without SELECT ... INTO failing on an existing table.
      _string_builder.AppendLine(" DROP TABLE   #TEMP_TICKETS                                                                             ");

      _string_builder.AppendLine(" DROP TABLE   #TEMP_COLLECTION                                                                          ");


      return _string_builder.ToString();
    }

    /// <summary>
    /// Returns a soft-count listing of collections. When CollectionGT is true it reads from gaming
    /// tables through CAGE_MOVEMENTS; otherwise it reads from terminals. The COLLECTED_ columns are
    /// constant zeros, and the stored collected figures come back instead in the PARTIAL_ columns.
    /// Mode D1 restricts rows through FU_PendingCollectionCandidates. Other modes filter by an id
    /// list or three statuses. Rows are ordered by collection id.
    /// </summary>
    public string GetSoftCountMoneyCollection(COLLECTION_MODE CollectionMode, String FilterByMoneyCollectionIds, DateTime WorkingDay, Boolean CollectionGT)
    {
      StringBuilder _sql_txt;
      _sql_txt = new StringBuilder();

      if (CollectionGT)
      {
        // For gaming tables the table id fills both STACKER_ID and TERMINAL_ID, so the result has
        // the same columns as the terminal case.
        _sql_txt.AppendLine("    SELECT   GT_GAMING_TABLE_ID AS STACKER_ID                                                                   ");
        _sql_txt.AppendLine("           , GT_FLOOR_ID AS FLOOR_ID                                                                            ");
        _sql_txt.AppendLine("           , GT_GAMING_TABLE_ID AS TERMINAL_ID                                                                  ");
        _sql_txt.AppendLine("           , GT_NAME AS BASE_NAME                                                                               ");
      }
      else
      {
        _sql_txt.AppendLine("    SELECT   MC_STACKER_ID AS STACKER_ID                                                                        ");
        _sql_txt.AppendLine("           , TE_FLOOR_ID AS FLOOR_ID                                                                            ");
        _sql_txt.AppendLine("           , MC_TERMINAL_ID AS TERMINAL_ID                                                                      ");
        _sql_txt.AppendLine("           , TE_BASE_NAME AS BASE_NAME                                                                          ");
      }

      _sql_txt.AppendLine("             , MC_DATETIME AS INSERTION                                                                           ");
      _sql_txt.AppendLine("             , MC_EXTRACTION_DATETIME AS EXTRACTION                                                               ");
      _sql_txt.AppendLine("             , MC_WORKING_DAY AS WORKING_DAY                                                                      ");
      // Collected figures start at zero in these columns. The values already stored on the
      // collection come back separately in the PARTIAL_ columns below.
      _sql_txt.AppendLine("             , 0.00 AS COLLECTED_BILLS                                                                            ");
      _sql_txt.AppendLine("             , 0.00 AS COLLECTED_TICKETS                                                                          ");
      _sql_txt.AppendLine("             , MC_EXPECTED_BILL_AMOUNT AS EXPECTED_BILLS                                                          ");
      _sql_txt.AppendLine("             , MC_EXPECTED_TICKET_AMOUNT AS EXPECTED_TICKETS                                                      ");
      _sql_txt.AppendLine("             , MC_COLLECTION_ID AS COLLECTION_ID                                                                  ");
      _sql_txt.AppendLine("             , 0 AS NON_IMPORT                                                                                    ");
      _sql_txt.AppendLine("             , 1 AS CHECKED                                                                                       ");
      _sql_txt.AppendLine("             , 0 AS IMPORT_INDEX                                                                                  ");
      _sql_txt.AppendLine("             , MC_EXPECTED_BILL_COUNT AS EXPECTED_BILL_COUNT                                                      ");
      _sql_txt.AppendLine("             , MC_EXPECTED_TICKET_COUNT AS EXPECTED_TICKET_COUNT                                                  ");
      _sql_txt.AppendLine("             , MC_EXPECTED_RE_TICKET_AMOUNT AS EXPECTED_RE_TICKET_AMOUNT                                          ");
      _sql_txt.AppendLine("             , MC_EXPECTED_RE_TICKET_COUNT AS EXPECTED_RE_TICKET_COUNT                                            ");
      _sql_txt.AppendLine("             , MC_EXPECTED_PROMO_RE_TICKET_AMOUNT AS EXPECTED_PROMO_RE_TICKET_AMOUNT                              ");
      _sql_txt.AppendLine("             , MC_EXPECTED_PROMO_RE_TICKET_COUNT AS EXPECTED_PROMO_RE_TICKET_COUNT                                ");
      _sql_txt.AppendLine("             , MC_EXPECTED_PROMO_NR_TICKET_AMOUNT AS EXPECTED_PROMO_NR_TICKET_AMOUNT                              ");
      _sql_txt.AppendLine("             , MC_EXPECTED_PROMO_NR_TICKET_COUNT AS EXPECTED_PROMO_NR_TICKET_COUNT                                ");

      _sql_txt.AppendLine("             , 0 AS COLLECTED_BILL_COUNT                                                                          ");
      _sql_txt.AppendLine("             , 0 AS COLLECTED_TICKET_COUNT                                                                        ");
      _sql_txt.AppendLine("             , 0.00 AS COLLECTED_RE_TICKET_AMOUNT                                                                 ");
      _sql_txt.AppendLine("             , 0 AS COLLECTED_RE_TICKET_COUNT                                                                     ");
      _sql_txt.AppendLine("             , 0.00 AS COLLECTED_PROMO_RE_TICKET_AMOUNT                                                           ");
      _sql_txt.AppendLine("             , 0 AS COLLECTED_PROMO_RE_TICKET_COUNT                                                               ");
      _sql_txt.AppendLine("             , 0.00 AS COLLECTED_PROMO_NR_TICKET_AMOUNT                                                           ");
      _sql_txt.AppendLine("             , 0 AS COLLECTED_PROMO_NR_TICKET_COUNT                                                               ");

      _sql_txt.AppendLine("             , MC_STATUS AS COLLECTION_STATUS                                                                     ");

      // A NULL partial type is reported as 0. Stored collected figures that are NULL are also
      // reported as 0 in the lines that follow.
      _sql_txt.AppendLine("             , ISNULL(MC_PARTIAL_TYPE, 0) AS PARTIAL_TYPE                                                         ");

      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_BILL_COUNT, 0) AS PARTIAL_COLLECTED_BILL_COUNT                                 ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_BILL_AMOUNT, 0) AS PARTIAL_COLLECTED_BILL_AMOUNT                               ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_TICKET_COUNT, 0) AS PARTIAL_COLLECTED_TICKETS_COUNT                            ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_TICKET_AMOUNT, 0) AS PARTIAL_COLLECTED_TICKETS_AMOUNT                          ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_RE_TICKET_AMOUNT, 0) AS PARTIAL_COLLECTED_RE_TICKETS_AMOUNT                    ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_RE_TICKET_COUNT, 0) AS PARTIAL_COLLECTED_RE_TICKETS_COUNT                      ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_PROMO_RE_TICKET_AMOUNT, 0) AS PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT        ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_PROMO_RE_TICKET_COUNT, 0) AS PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT          ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_PROMO_NR_TICKET_AMOUNT, 0) AS PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT        ");
      _sql_txt.AppendLine("             , ISNULL(MC_COLLECTED_PROMO_NR_TICKET_COUNT, 0) AS PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT          ");

      if (CollectionGT)
      {
        // Only the gaming table path joins CAGE_MOVEMENTS, so only it can return a real movement
        // status and id.
        _sql_txt.AppendLine("           , CGM_STATUS       AS CAGE_MOVEMENT_STATUS                                                           ");
        _sql_txt.AppendLine("           , CGM_MOVEMENT_ID  AS CAGE_MOVEMENT_ID                                                               ");
      }
      else
      {
        // Terminal rows return 0 for both movement columns, which keeps the column list the same
        // in both paths.
        _sql_txt.AppendLine("           , 0  AS CAGE_MOVEMENT_STATUS                                                                         ");
        _sql_txt.AppendLine("           , 0  AS CAGE_MOVEMENT_ID                                                                             ");

      }

      if (!CollectionGT)
      {
        _sql_txt.AppendLine("           , TE_ISO_CODE                                                                                        ");
      }
      else
      {
        // Gaming table rows return '' for TE_ISO_CODE, because TERMINALS is not joined in this
        // path.
        _sql_txt.AppendLine("           , '' AS TE_ISO_CODE                                                                                  ");
      }

      _sql_txt.AppendLine("        FROM   MONEY_COLLECTIONS                                                                                  ");

      if (!CollectionGT)
      {
        // INNER JOIN leaves out collections with no matching terminal. In the other path,
        // collections with no cage movement or gaming table are left out in the same way.
        _sql_txt.AppendLine("  INNER JOIN   TERMINALS                                                                                        ");
        _sql_txt.AppendLine("          ON   MONEY_COLLECTIONS.MC_TERMINAL_ID = TE_TERMINAL_ID                                                ");
      }
      else
      {
        _sql_txt.AppendLine("  INNER JOIN CAGE_MOVEMENTS ON CGM_MC_COLLECTION_ID = MC_COLLECTION_ID                                          ");
        _sql_txt.AppendLine("  INNER JOIN GAMING_TABLES ON GT_GAMING_TABLE_ID = CGM_GAMING_TABLE_ID                                          ");
      }

      if (CollectionMode == COLLECTION_MODE.D1)
      {
        // In D1 mode the join to the table function does all the filtering. A collection appears
        // only if the function returns its id for @pWorkingDay, @pMargin and 1, and no WHERE is
        // written.
        _sql_txt.AppendLine("INNER JOIN   FU_PendingCollectionCandidates (@pWorkingDay, @pMargin, 1) PCC                                     ");
        _sql_txt.AppendLine("        ON   MONEY_COLLECTIONS.MC_COLLECTION_ID = PCC.MoneyCollectionId                                         ");
      }
      else
      {
        // Only an exact empty string takes the status branch. A null value is not equal to
        // String.Empty, so it goes to the id branch, where GetSafeIdList turns it into an empty
        // list.
        if (FilterByMoneyCollectionIds != String.Empty)
        {
          // The raw text is not inserted directly; GetSafeIdList re-parses it. For example, "12,
          // 7,abc , 30" becomes IN (12,7,30).
          _sql_txt.AppendLine(String.Format("     WHERE   MC_COLLECTION_ID IN ({0})", this.GetSafeIdList(FilterByMoneyCollectionIds)));
        }
        else
        {
          _sql_txt.AppendLine("     WHERE   MC_STATUS IN (@pStatus1, @pStatus2, @pStatus3)                                                   ");
        }
      }

      _sql_txt.AppendLine("    ORDER BY   MC_COLLECTION_ID ASC                                                                               ");

      return _sql_txt.ToString();
    }

    public string GetMoneyCollectionRemainingDataForGamingTable()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" SELECT TOP 1 MC_COLLECTION_ID                                                    ");
      _sb.AppendLine("              , CGM_MOVEMENT_DATETIME                                             ");
      _sb.AppendLine("              , CGM_STATUS                                                        ");
      _sb.AppendLine("              , CGM_MOVEMENT_ID                                                   ");
      _sb.AppendLine(" FROM         CAGE_MOVEMENTS                                                      ");
      _sb.AppendLine(" INNER JOIN   MONEY_COLLECTIONS ON MC_CASHIER_SESSION_ID = CGM_CASHIER_SESSION_ID ");
      _sb.AppendLine(" INNER JOIN   CAGE_SESSIONS ON CGS_CAGE_SESSION_ID = CGM_CAGE_SESSION_ID          ");
      _sb.AppendLine(" WHERE        CGM_TYPE = @pCageMovementType                                       ");
      _sb.AppendLine(" AND          CGM_GAMING_TABLE_ID = @pGamingTableId                               ");
      _sb.AppendLine(" AND          YEAR(CGS_WORKING_DAY) = @pYear                                      ");
      _sb.AppendLine(" AND          MONTH(CGS_WORKING_DAY) = @pMonth                                    ");
      _sb.AppendLine(" AND          DAY(CGS_WORKING_DAY) = @pDay                                        ");
      _sb.AppendLine(" AND          CGM_STATUS = @pStatus                                               ");
      // The collection status test and @pStatusMoneyCollection appear in the text only when the
      // cage is not in auto mode. In auto mode, collections in any status can match.
      if (!Cage.IsCageAutoMode())
      {
      _sb.AppendLine(" AND          MC_STATUS = @pStatusMoneyCollection                               ");
      }
      _sb.AppendLine(" ORDER BY     CGM_MOVEMENT_DATETIME ASC                                           ");

      return _sb.ToString();
    }

    /// <summary>
    /// Uses the same movement, table and day filters as the method above, without TOP or a
    /// collection status, and returns only cashier session ids. A session tied to several
    /// collections appears once per collection.
    /// </summary>
    public string GetPendingToCollectMoneyCollectionsAndCageMovements()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" SELECT       CGM_CASHIER_SESSION_ID                                              ");
      _sb.AppendLine(" FROM         CAGE_MOVEMENTS                                                      ");
      _sb.AppendLine(" INNER JOIN   MONEY_COLLECTIONS ON MC_CASHIER_SESSION_ID = CGM_CASHIER_SESSION_ID ");
      _sb.AppendLine(" INNER JOIN   CAGE_SESSIONS ON CGS_CAGE_SESSION_ID = CGM_CAGE_SESSION_ID          ");
      _sb.AppendLine(" WHERE        CGM_TYPE = @pCageMovementType                                       ");
      _sb.AppendLine(" AND          CGM_GAMING_TABLE_ID = @pGamingTableId                               ");
      _sb.AppendLine(" AND          YEAR(CGS_WORKING_DAY) = @pYear                                      ");
      _sb.AppendLine(" AND          MONTH(CGS_WORKING_DAY) = @pMonth                                    ");
      _sb.AppendLine(" AND          DAY(CGS_WORKING_DAY) = @pDay                                        ");
      _sb.AppendLine(" AND          CGM_STATUS = @pStatus                                               ");
      _sb.AppendLine(" ORDER BY     CGM_MOVEMENT_DATETIME ASC                                           ");

      return _sb.ToString();
    }

    public string UpdatePendingToCollectMoneyCollectionsAndCageMovements()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" DECLARE  @collectionId BIGINT                            ");
      _sb.AppendLine(" UPDATE  MONEY_COLLECTIONS                                ");
      _sb.AppendLine("    SET  MC_STATUS = @pCollectionStatus                   ");
      _sb.AppendLine("         , @collectionId = MC_COLLECTION_ID               ");
      _sb.AppendLine("  WHERE  MC_CASHIER_SESSION_ID = @pCashierSessionId       ");
      _sb.AppendLine(" UPDATE  CAGE_MOVEMENTS                                   ");
      _sb.AppendLine("    SET  CGM_STATUS = @pCageStatus                        ");
      _sb.AppendLine("         , CGM_MC_COLLECTION_ID = @collectionId           ");
      _sb.AppendLine("         , CGM_COLLECTION_DATETIME = @pCollectionDateTime ");
      _sb.AppendLine("  WHERE  CGM_CASHIER_SESSION_ID = @pCashierSessionId      ");
      _sb.AppendLine("    AND  CGM_TYPE = @pCageMovementType                    ");

      return _sb.ToString();
    }

    /// <summary>
    /// Removes every denomination detail of the collection and detaches the tickets saved to it.
    /// The tickets themselves are kept with TI_SAVED_MONEY_COLLECTION_ID cleared, so the
    /// PARTIAL_EXPECTED read in GetSqlCollectedMoneyCollectionDetails no longer finds them.
    /// </summary>
    public string DeleteAllBillsAndTickets()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" DELETE   MONEY_COLLECTION_DETAILS                           ");
      _sb.AppendLine("  WHERE   MCD_COLLECTION_ID = @pMoneyCollectionId            ");
      _sb.AppendLine("                                                             ");
      _sb.AppendLine(" UPDATE   TICKETS                                            ");
      _sb.AppendLine("    SET   TI_SAVED_MONEY_COLLECTION_ID = NULL                ");
      _sb.AppendLine("  WHERE   TI_SAVED_MONEY_COLLECTION_ID = @pMoneyCollectionId ");

      return _sb.ToString();
    }

    /// <summary>
    /// Removes every detail row of one cage movement. MergeAllBillsDetailsCageMovement only
    /// inserts, so this is how a movement's details are emptied.
    /// </summary>
    public string DeleteAllBillsCageMovement()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" DELETE   CAGE_MOVEMENT_DETAILS              ");
      _sb.AppendLine("  WHERE   CMD_MOVEMENT_ID = @pCageMovementId ");
 
      return _sb.ToString();
    }

    public string MergeAllBillsAndTicketsDetails()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" IF (EXISTS (SELECT 1 FROM MONEY_COLLECTION_DETAILS WHERE MCD_COLLECTION_ID = @pMoneyCollectionId AND MCD_FACE_VALUE = @pFaceValue )) ");
      _sb.AppendLine(" UPDATE   MONEY_COLLECTION_DETAILS                      ");
      _sb.AppendLine("    SET   MCD_NUM_COLLECTED = MCD_NUM_COLLECTED + 1     ");
      _sb.AppendLine("  WHERE   MCD_COLLECTION_ID = @pMoneyCollectionId AND MCD_FACE_VALUE = @pFaceValue ");
      _sb.AppendLine(" ELSE                                                   ");
      _sb.AppendLine(" INSERT INTO   MONEY_COLLECTION_DETAILS ");
      _sb.AppendLine("             ( MCD_COLLECTION_ID        ");
      _sb.AppendLine("             , MCD_FACE_VALUE           ");
      _sb.AppendLine("             , MCD_NUM_EXPECTED         ");
      _sb.AppendLine("             , MCD_NUM_COLLECTED        ");
      _sb.AppendLine("             , MCD_CAGE_CURRENCY_TYPE   ");
      _sb.AppendLine("             )                          ");
      _sb.AppendLine("      VALUES ( @pMoneyCollectionId      ");
      _sb.AppendLine("             , @pFaceValue              ");
      _sb.AppendLine("             , ISNULL(@pExpected,0)     ");
      _sb.AppendLine("             , ISNULL(@pCollected,0)    ");
      _sb.AppendLine("             , @pType                   ");
      _sb.AppendLine("             )                          ");

      return _sb.ToString();
    }

    /// <summary>
    /// Always inserts a new row, with CMD_CHIP_ID NULL. Calling it twice with the same values
    /// leaves two rows for that movement.
    /// </summary>
    public string MergeAllBillsDetailsCageMovement()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" INSERT INTO   CAGE_MOVEMENT_DETAILS    ");
      _sb.AppendLine("             ( CMD_MOVEMENT_ID          ");
      _sb.AppendLine("             , CMD_QUANTITY             ");
      _sb.AppendLine("             , CMD_DENOMINATION         ");
      _sb.AppendLine("             , CMD_ISO_CODE             ");
      _sb.AppendLine("             , CMD_CHIP_ID              ");
      _sb.AppendLine("             , CMD_CAGE_CURRENCY_TYPE   ");
      _sb.AppendLine("             )                          ");
      _sb.AppendLine("      VALUES ( @pMovementId             ");
      _sb.AppendLine("             , @pQuantity               ");
      _sb.AppendLine("             , @pDenomination           ");
      _sb.AppendLine("             , @pIsoCode                ");
      _sb.AppendLine("             , NULL                     ");
      _sb.AppendLine("             , @pCageCurrencyType       ");
      _sb.AppendLine("             )                          ");

      return _sb.ToString();
    }

    /// <summary>
    /// Returns a SELECT that ends after its joins, with no WHERE or ORDER BY. FilterByVaultsEnabled
    /// adds the Vault_CS CTE, INNER joins to TERMINALS and CAGE_VAULT, and two vault columns.
    /// Either date option joins cage movements and sessions and adds CGS_WORKING_DAY. TERMINALS is
    /// joined on every path, so the bank, area and venue joins at the end can always reach it.
    /// </summary>
    public string GetMoneyCollectionByFilter(Boolean IsGamingHallModeEnabled, Boolean OptCageSessionDatetimeChecked, Boolean OptCollectionDatetimeChecked, Boolean FilterByVaultsEnabled)
    {
      StringBuilder _sb;

      _sb = new StringBuilder();

      if (FilterByVaultsEnabled)
      {
      // The CTE maps each cashier session reached through cage movements to the vault of that
      // movement's cage session. Its LEFT JOINs keep cage sessions with no movement, session or
      // vault, and those rows carry NULLs.
      _sb.AppendLine("WITH Vault_CS(CGVA_ID, CGVA_NAME, CS_SESSION_ID)                                    ");
      _sb.AppendLine(" AS                                                                                 ");
      _sb.AppendLine(" (SELECT CGVA_ID, CGVA_NAME, CS_SESSION_ID                                          ");
      _sb.AppendLine("     FROM   CAGE_SESSIONS                                                           ");
      _sb.AppendLine("     left JOIN   CAGE_MOVEMENTS   ON CGS_CAGE_SESSION_ID = CGM_CAGE_SESSION_ID      ");
      _sb.AppendLine("     left JOIN   CASHIER_SESSIONS ON CGM_CASHIER_SESSION_ID = CS_SESSION_ID         ");
      _sb.AppendLine("     left JOIN   CAGE_VAULT        ON CGS_VAULT_ID = CGVA_ID                        ");
      _sb.AppendLine(" )                                                                                  ");
      }

      _sb.AppendLine("    SELECT   MC_COLLECTION_ID                                                                                                 ");
      _sb.AppendLine(",            GU_USERNAME                                                                                                      ");
      _sb.AppendLine(",            MC_STACKER_ID                                                                                                    ");
      _sb.AppendLine(",            TE_PROVIDER_ID                                                                                                   ");
      _sb.AppendLine(",            TE_NAME                                                                                                          ");
      _sb.AppendLine(",            MC_EXPECTED_BILL_AMOUNT                                                                                          ");
      _sb.AppendLine(",            MC_COLLECTED_BILL_AMOUNT                                                                                         ");
      _sb.AppendLine(",            MC_EXPECTED_COIN_AMOUNT                                                                                          ");
      _sb.AppendLine(",            MC_COLLECTED_COIN_AMOUNT                                                                                         ");
      _sb.AppendLine(",            MC_EXPECTED_TICKET_AMOUNT                                                                                        ");
      _sb.AppendLine(",            MC_COLLECTED_TICKET_AMOUNT                                                                                       ");
      // A stored status of 0 is reported as OPEN's value when the expected bill count, expected
      // coin amount and expected ticket count add up to more than zero, with NULL taken as 0. For
      // example, status 0 with expected bill count 3 reports OPEN. Status 0 with all three zero
      // stays 0.
      _sb.AppendLine(",            CASE WHEN MC_STATUS = 0 AND                                                                                      ");
      _sb.AppendLine("             (ISNULL(MC_EXPECTED_BILL_COUNT,0) + ISNULL(MC_EXPECTED_COIN_AMOUNT,0) + ISNULL(MC_EXPECTED_TICKET_COUNT,0)) >0   ");
      // Convert.ToInt16 turns the enum into its number, which is written into the text as a
      // literal.
      _sb.AppendLine("            THEN " + Convert.ToInt16(TITO_MONEY_COLLECTION_STATUS.OPEN) + " ELSE MC_STATUS END AS MC_STATUS          ");
      _sb.AppendLine(",            MC_EXTRACTION_DATETIME                                                                                           ");
      _sb.AppendLine(",            MC_DATETIME                                                                                                      ");
      _sb.AppendLine(",            MC_COLLECTION_DATETIME                                                                                           ");
      _sb.AppendLine(",            TE_TERMINAL_TYPE                                                                                                 ");
      _sb.AppendLine(",            MC_CASHIER_SESSION_ID                                                                                            ");
      _sb.AppendLine(",						 MC_TERMINAL_ID                                                                                                   ");
      // In gaming hall mode the external id and short name are joined with a space. Under SQL
      // Server's default null concatenation, a NULL in either part makes the whole value NULL.
      // Otherwise only venues with id above 1 show their external id, and the rest show a single
      // space.
      if (IsGamingHallModeEnabled)
        _sb.AppendLine(",          VE_EXTERNAL_VENUE_ID + ' ' + VE_SHORTNAME AS EXTERNAL_VENUE_ID                             ");
      else
        _sb.AppendLine(",  			CASE WHEN VE.VE_VENUE_ID > 1 THEN VE.VE_EXTERNAL_VENUE_ID ELSE  ' ' END 'EXTERNAL_VENUE_ID' ");
      // Venue ids of 1 and below report type 0, matching the rule used for EXTERNAL_VENUE_ID
      // outside gaming hall mode.
      _sb.AppendLine(",						CASE WHEN VE.VE_VENUE_ID > 1 THEN VE.VE_VENUE_TYPE_ID ELSE 0 END 'VENUE_TYPE_ID'                    ");
      _sb.AppendLine(",						ISNULL(VE.VE_VENUE_ID, '') 'VENUE_ID'																																				 ");
      _sb.AppendLine(",						ISNULL(MC_PARTIAL_TYPE, 0) MC_PARTIAL_TYPE															                                          ");
      _sb.AppendLine(",						ISNULL(MC_WORKING_DAY, 0) MC_WORKING_DAY 	  		                          																 ");

      // The non-short-circuit | evaluates both flags and gives the same result as || here. Either
      // date option switches on the cage session join.
      if (OptCageSessionDatetimeChecked | OptCollectionDatetimeChecked)
      {
        _sb.AppendLine(" ,           CGS_WORKING_DAY                                                                                                ");
        if (FilterByVaultsEnabled)
        {
          // The vault found through the cashier session's cage movements wins. The terminal's own
          // vault is used only when the CTE has no match.
          _sb.AppendLine(" ,      ISNULL(Vault_CS.CGVA_NAME,CAGE_VAULT.CGVA_NAME) as CGVA_NAME                                                    ");
          _sb.AppendLine(" ,      ISNULL(Vault_CS.CGVA_ID,CAGE_VAULT.CGVA_ID) as CGVA_ID                                                    ");
        }
        _sb.AppendLine("      FROM   MONEY_COLLECTIONS                                                                                              ");
        // INNER JOINs leave out collections whose cashier session has no cage movement. A session
        // with several movements returns its collection once per movement.
        _sb.AppendLine("INNER JOIN   CAGE_MOVEMENTS ON MC_CASHIER_SESSION_ID = CGM_CASHIER_SESSION_ID                                               ");
        _sb.AppendLine("INNER JOIN   CAGE_SESSIONS  ON CGM_CAGE_SESSION_ID = CGS_CAGE_SESSION_ID                                                    ");
        if (FilterByVaultsEnabled)
        {
          _sb.AppendLine("INNER JOIN   TERMINALS ON MONEY_COLLECTIONS.MC_TERMINAL_ID = te_terminal_id                                         ");
          _sb.AppendLine("INNER JOIN   CAGE_VAULT ON CGVA_ID = te_vault_id                                                                            ");
          // Vault_CS is LEFT joined, so collections with no cage-session vault keep the terminal's
          // vault through ISNULL.
          _sb.AppendLine("LEFT JOIN   Vault_CS on Vault_CS.CS_SESSION_ID = mc_cashier_session_id                                                      ");
        }
      }
      else if (FilterByVaultsEnabled)
      {
        _sb.AppendLine(" ,      ISNULL(Vault_CS.CGVA_NAME,CAGE_VAULT.CGVA_NAME) as CGVA_NAME                                                    ");
        _sb.AppendLine(" ,      ISNULL(Vault_CS.CGVA_ID,CAGE_VAULT.CGVA_ID) as CGVA_ID                                                    ");
        _sb.AppendLine("    FROM   MONEY_COLLECTIONS                                                                                                ");
        _sb.AppendLine("INNER JOIN   TERMINALS ON MONEY_COLLECTIONS.MC_TERMINAL_ID = te_terminal_id                                         ");
        _sb.AppendLine("INNER JOIN   CAGE_VAULT ON CGVA_ID = te_vault_id                                                                            ");
        _sb.AppendLine("LEFT JOIN   Vault_CS on Vault_CS.CS_SESSION_ID = mc_cashier_session_id                                                      ");
      }
      else
      {
        _sb.AppendLine("    FROM   MONEY_COLLECTIONS                                                                                                ");
      }
      if (!FilterByVaultsEnabled)
      {
        // Without vault filtering, TERMINALS is LEFT joined after FROM or after the cage joins, so
        // collections with no terminal are kept with NULL terminal columns.
        _sb.AppendLine(" LEFT JOIN   TERMINALS ON MONEY_COLLECTIONS.MC_TERMINAL_ID = TERMINALS.TE_TERMINAL_ID                                         ");
      }
      _sb.AppendLine(" LEFT JOIN   GUI_USERS ON MONEY_COLLECTIONS.MC_USER_ID = GUI_USERS.GU_USER_ID                                                 ");
      // Bank, area and venue are LEFT joined one after another. A missing bank leaves the area and
      // venue columns NULL, and the venue CASEs then report ' ' and 0.
      _sb.AppendLine(" LEFT JOIN	 BANKS BK ON BK.BK_BANK_ID = TERMINALS.TE_BANK_ID																													");
      _sb.AppendLine(" LEFT JOIN	 AREAS AR ON AR.AR_AREA_ID = BK.BK_AREA_ID																														");
      _sb.AppendLine(" LEFT JOIN	 VENUES VE ON VE.VE_VENUE_ID = AR.AR_VENUE_ID																														");

      return _sb.ToString();
    }

    public string GetCollectionCheckQuery()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine("     SELECT   MC_COLLECTION_ID                                                 ");
      _sb.AppendLine("            , MC_CASHIER_SESSION_ID                                            ");
      _sb.AppendLine("       FROM   MONEY_COLLECTIONS                                                ");
      _sb.AppendLine(" INNER JOIN   CAGE_MOVEMENTS ON CGM_CASHIER_SESSION_ID = MC_CASHIER_SESSION_ID ");
      _sb.AppendLine("      WHERE   MC_COLLECTION_ID = @pId                                          ");
      _sb.AppendLine("        AND   MC_PARTIAL_TYPE > @pPartialStatus                                ");
      _sb.AppendLine("        AND ( MC_STATUS = @pStatusClosedBalanced                               ");
      _sb.AppendLine("         OR   MC_STATUS = @pStatusClosedUnbalanced  )                          ");

      return _sb.ToString();
    }

    public string GetCollectionPartialNPending()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" SELECT   MC_COLLECTION_ID                                                             ");
      _sb.AppendLine("   FROM   MONEY_COLLECTIONS                                                            ");
      _sb.AppendLine("  WHERE   MC_COLLECTION_ID = @pId                                                      ");
      _sb.AppendLine("    AND   MC_STATUS = @pStatusPending                                                  ");
      _sb.AppendLine("    AND   MC_PARTIAL_TYPE IN (@pPartialOnlyBills, @pPartialOnlyTickets, @pPartialBoth) ");

      return _sb.ToString();
    }

    /// <summary>
    /// Get update status for commit money collection
    /// </summary>
    public string UpdateCollectionStatus()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" UPDATE   MONEY_COLLECTIONS                                                            ");
      _sb.AppendLine("    SET   MC_STATUS = @pStatus                                                         ");
      _sb.AppendLine("  WHERE   MC_COLLECTION_ID = @pId                                                      ");

      return _sb.ToString();
    }

    public string UpdateCageMovementsCollected()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" UPDATE CAGE_MOVEMENTS                                                                 ");
      _sb.AppendLine(" SET CGM_STATUS = @pCageStatusPending,                                                 ");
      _sb.AppendLine(" CGM_COLLECTION_DATETIME = NULL,                                                       ");
      _sb.AppendLine(" CGM_MC_COLLECTION_ID = NULL                                                           ");
      _sb.AppendLine(" FROM CAGE_MOVEMENTS                                                                   ");
      _sb.AppendLine(" INNER JOIN  CAGE_SESSIONS  ON CGS_CAGE_SESSION_ID = CGM_CAGE_SESSION_ID               ");
      _sb.AppendLine(" WHERE CGM_TYPE = @pCageMovementType                                                   ");
      _sb.AppendLine(" AND CGM_STATUS = @pCageStatusCollected                                                ");
      _sb.AppendLine(" AND CGM_GAMING_TABLE_ID = @pGamingTableId                                             ");
      _sb.AppendLine(" AND YEAR(CGS_WORKING_DAY) = @pYear                                                    ");
      _sb.AppendLine(" AND MONTH(CGS_WORKING_DAY) = @pMonth                                                  ");
      _sb.AppendLine(" AND DAY(CGS_WORKING_DAY) = @pDay                                                      ");

      return _sb.ToString();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the name column with its leading comma. FromTerminal gives ", TE_NAME" and every
    /// cashier-related type gives ", CT_NAME". Any other value returns String.Empty, and no name
    /// column is written.
    /// </summary>
    private string GetSqlNameTerminalByCageOperationGetMoneyCollection(CageOperationType cageOperationType)
    {
      String _string = String.Empty;

      switch (cageOperationType)
      {
        case CageOperationType.FromTerminal:
          _string = ", TE_NAME";
          break;
        case CageOperationType.FromCashier:
        case CageOperationType.FromCashierClosing:
        case CageOperationType.ToCashier:
        case CageOperationType.ToCashier_CloseCashier:
        case CageOperationType.TerminalCashier:
        case CageOperationType.ToTerminalCashier:
          _string = ", CT_NAME";
          break;
      }
      return _string;
    }

    private string GetSqlJoinsByCageOperationGetMoneyCollection(CageOperationType cageOperationType)
    {
      StringBuilder _string = new StringBuilder();

      switch (cageOperationType)
      {
        case CageOperationType.FromTerminal:
          _string.AppendLine(" LEFT JOIN   GUI_USERS ON GU_USER_ID = MC_USER_ID                      ");
          _string.AppendLine(" LEFT JOIN   TERMINALS ON TE_TERMINAL_ID = MC_TERMINAL_ID              ");
          _string.AppendLine("     WHERE   MC_COLLECTION_ID = @pStackerCollectionId                  ");
          break;
        case CageOperationType.FromCashier:
        case CageOperationType.FromCashierClosing:
        case CageOperationType.ToCashier:
        case CageOperationType.ToCashier_CloseCashier:
        case CageOperationType.TerminalCashier:
        case CageOperationType.ToTerminalCashier:
          // CASHIER_TERMINALS is LEFT joined through MC_CASHIER_ID, so a collection with no
          // cashier terminal still returns, with CT_NAME NULL.
          _string.AppendLine(" INNER JOIN   CASHIER_SESSIONS  ON MC_CASHIER_SESSION_ID  = CS_SESSION_ID         ");
          _string.AppendLine("  LEFT JOIN   CASHIER_TERMINALS ON MC_CASHIER_ID          = CT_CASHIER_ID         ");
          _string.AppendLine(" LEFT JOIN   GUI_USERS ON GU_USER_ID = MC_USER_ID                                 ");
          _string.AppendLine(" LEFT JOIN   TERMINALS ON TE_TERMINAL_ID = MC_TERMINAL_ID                         ");
          _string.AppendLine("      WHERE   MC_CASHIER_SESSION_ID    = @pSessionId                              ");
          break;
      }

      return _string.ToString();
    }

    private string GetSqlWhereGetMoneyCollectionDetails(CageOperationType cageOperationType, Boolean isFillOutMovement)
    {
      StringBuilder _string = new StringBuilder();

      switch (cageOperationType)
      {
        case CageOperationType.FromTerminal:
          _string.AppendLine(" WHERE  TI_MONEY_COLLECTION_ID = @pStackerCollectionId  OR                      ");
          _string.AppendLine(" TI_COLLECTED_MONEY_COLLECTION = @pStackerCollectionId              ");
          break;
        case CageOperationType.FromCashier:
        case CageOperationType.FromCashierClosing:
        case CageOperationType.ToCashier:
        case CageOperationType.ToCashier_CloseCashier:
        case CageOperationType.TerminalCashier:
        case CageOperationType.ToTerminalCashier:
          _string.AppendLine(" WHERE TI_CAGE_MOVEMENT_ID = @pCageMovementId         ");
          if (!isFillOutMovement) 
          {
            // For example, a ticket with TI_MONEY_COLLECTION_ID X and
            // TI_COLLECTED_MONEY_COLLECTION Y, where Y is not X, is included here. The IS NULL
            // test is needed because <> compared with NULL is never true.
            _string.AppendLine("  OR (TI_MONEY_COLLECTION_ID = @pStackerCollectionId         ");
            _string.AppendLine(" AND (TI_COLLECTED_MONEY_COLLECTION <> @pStackerCollectionId                                 ");
            _string.AppendLine(" OR TI_COLLECTED_MONEY_COLLECTION IS NULL) )                         ");
          }

          break;
      }

      return _string.ToString();
    }

    /// <summary>
    /// Splits on commas, trims each token and keeps only tokens Int64.TryParse accepts. It then
    /// re-joins them with commas. For example, "3, x,04, ,-2" gives "3,4,-2". Null, empty or
    /// all-invalid input gives an empty string, and a token too large for Int64 fails to parse and
    /// is dropped.
    /// </summary>
    private String GetSafeIdList(String ids)
    {
      List<String> _ids;
      Int64 _id;

      _ids = new List<String>();
      if (!String.IsNullOrEmpty(ids))
      {
        foreach (String _token in ids.Split(','))
        {
          if (Int64.TryParse(_token.Trim(), out _id))
          {
            // Writing the parsed number rather than the token puts every id in plain form, so "04"
            // is written as 4.
            _ids.Add(_id.ToString());
          }
        }
      }

      return String.Join(",", _ids.ToArray());
    }

    #endregion
  }
}
