/*
 * Builds T-SQL text for cage movements, money collections, stacker details and currency or chip
 * listings; each public method returns a string and leaves running it to the caller. Most values
 * travel as @-named parameters that the caller must bind under exactly the names written here.
 * Some arguments only switch clauses on or off, while collection ids, operation type numbers,
 * configured denominations and ISO codes are written straight into the text, the ISO codes after
 * passing through EscapeSqlLiteral. InsertMovement and the insert branch of
 * GetSqlUpdateCageMovements hand a new identity back through @pMovementId. Nothing is kept between
 * calls; every method starts from a fresh StringBuilder.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
  using Bralavia.Constants.Legacy.Cages;
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
  using Bralavia.CommonExtended;
  using WELVOLIA.Common;

  /// <summary>
  /// Declares no fields, so one instance can serve any number of calls; each method builds its text
  /// only from its arguments, a few configuration lookups and fixed strings.
  /// </summary>
  public class CageMovementQuery : BaseQuery, ICageMovementQuery
  {
    #region Public methods

    /// <summary>
    /// Query to get operation type from money collection
    /// <para>pMoneyCollectionId</para>
    /// <para>pMovementId</para>
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlOperationTypeFromMoneyCollection()
    {
      StringBuilder _sb = new StringBuilder();
      // The query yields a row only when @pMovementId is a cashier movement of the same session as
      // collection @pMoneyCollectionId and its type is one of the four bound type parameters; in
      // every other case the result is empty.
      _sb.AppendLine("     SELECT	CM_TYPE AS Code								            ");
      _sb.AppendLine("       FROM MONEY_COLLECTIONS MC						      ");
      _sb.AppendLine(" INNER JOIN CASHIER_SESSIONS CS							          ");
      // The 1=1 openers let every real join or filter condition begin with AND, so conditions can
      // be added or removed line by line.
      _sb.AppendLine("         ON 1=1											              ");
      _sb.AppendLine("        AND CS_SESSION_ID = MC_CASHIER_SESSION_ID		    ");
      _sb.AppendLine(" INNER JOIN CASHIER_MOVEMENTS CM						          ");
      _sb.AppendLine("         ON 1=1											              ");
      _sb.AppendLine("        AND CM_SESSION_ID = CS_SESSION_ID						  ");
      _sb.AppendLine("        AND CM_TYPE IN (@pTerminalRefillHopper        ");
      _sb.AppendLine("                      , @pSubWithdrawMoneyFromTerminal");
      _sb.AppendLine("                      , @pCollectDropBoxTerminal      ");
      _sb.AppendLine("                      , @pOperationalDepositsTerminal)");
      _sb.AppendLine("      WHERE 1=1						                          ");
      _sb.AppendLine("       AND MC_COLLECTION_ID = @pMoneyCollectionId     ");
      _sb.AppendLine("       AND CM_MOVEMENT_ID   = @pMovementId            ");

      return _sb.ToString();
    } // GetSqlOperationTypeFromMoneyCollection

    /// <summary>
    /// Query to get movement id from money collection
    /// <para>pMoneyCollection</para>
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetMoneyCollectionID()
    {
      StringBuilder _sb = new StringBuilder();

      // With @pMoneyCollection NULL the IF skips the SELECT, so the batch returns no result set at
      // all rather than an empty one, and a reader must expect that. The text is the same as
      // GetSqlReadMovementIdByMoneyCollection builds.
      _sb.AppendLine(" IF @pMoneyCollection IS NOT NULL                    ");
      _sb.AppendLine("   SELECT   CGM_MOVEMENT_ID                          ");
      _sb.AppendLine("     FROM   CAGE_MOVEMENTS                           ");
      // Every cage movement linked to the collection comes back, one row each, in no set order.
      _sb.AppendLine("    WHERE   CGM_MC_COLLECTION_ID = @pMoneyCollection ");

      return _sb.ToString();
    } // GetSqlGetMoneyCollectionID

    /// <summary>
    /// Reads one cage movement together with a flag for whether its cage session is closed;
    /// ShowWithoutCageId decides whether a movement that has no matching cage session still comes
    /// back.
    /// </summary>
    public String GetSqlGetCageMovement(Boolean ShowWithoutCageId)
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" SELECT   CGM_MOVEMENT_ID                                                                   ");
      _sb.AppendLine("        , CGM_TERMINAL_CAGE_ID                                                              ");
      _sb.AppendLine("        , CGM_TERMINAL_CASHIER_ID                                                           ");
      _sb.AppendLine("        , CGM_USER_CAGE_ID                                                                  ");
      _sb.AppendLine("        , CGM_USER_CASHIER_ID                                                               ");
      _sb.AppendLine("        , CGM_TYPE                                                                          ");
      _sb.AppendLine("        , CGM_MOVEMENT_DATETIME                                                             ");
      _sb.AppendLine("        , CGM_STATUS                                                                        ");
      _sb.AppendLine("        , CGM_CASHIER_SESSION_ID                                                            ");
      _sb.AppendLine("        , CGM_SOURCE_TARGET_ID                                                              ");
      _sb.AppendLine("        , CGM_CAGE_SESSION_ID                                                               ");
      _sb.AppendLine("        , CGM_TARGET_TYPE                                                                   ");
      _sb.AppendLine("        , CGM_GAMING_TABLE_ID                                                               ");
      _sb.AppendLine("        , CGM_GAMING_TABLE_VISITS                                                           ");
      _sb.AppendLine("        , CGM_MC_COLLECTION_ID                                                              ");
      _sb.AppendLine("        , CGM_CANCELLATION_USER_ID                                                          ");
      _sb.AppendLine("        , CGM_CANCELLATION_DATETIME                                                         ");
      // Under the LEFT JOIN a movement without a session has a NULL close datetime, so it reads as
      // 0 just like an open session; 1 appears only for a session that has a close datetime.
      _sb.AppendLine("        , CASE WHEN CGS_CLOSE_DATETIME IS NULL THEN 0 ELSE 1 END AS CGM_CAGE_SESSION_STATUS ");
      _sb.AppendLine("  FROM   CAGE_MOVEMENTS                                                             ");
      // true keeps movements with no matching CAGE_SESSIONS row; false drops them, so the query
      // can return no row even for an existing movement id.
      if (ShowWithoutCageId)
      {
        _sb.AppendLine(" LEFT JOIN   CAGE_SESSIONS ON CGM_CAGE_SESSION_ID = CGS_CAGE_SESSION_ID  ");
      }
      else
      {
        _sb.AppendLine(" INNER JOIN   CAGE_SESSIONS ON CGM_CAGE_SESSION_ID = CGS_CAGE_SESSION_ID  ");
      }
      // The parameter is spelled @pCagMovementId and must be bound under that exact name.
      _sb.AppendLine(" WHERE   CGM_MOVEMENT_ID =  @pCagMovementId                     ");

      return _sb.ToString();
    }//GetSqlGetCageMovement

    public String GetSqlGetPartialInfoCageMovementByCageMovementId()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine("     SELECT   CASE WHEN CMD_ISO_CODE IS NULL THEN @pDefaultIsoCode                      ");
      _sb.AppendLine("                ELSE CMD_ISO_CODE END AS CMD_ISO_CODE                                   ");
      // A negative quantity swaps the two columns: quantity -3 with denomination 500 comes out as
      // DENOMINATION -3, QUANTITY 500 and TOTAL 500. A line with quantity 4 and denomination 20
      // comes out as 20, 4 and TOTAL 80.
      _sb.AppendLine("            , CASE WHEN CMD_QUANTITY < 0 THEN CMD_QUANTITY                              ");
      _sb.AppendLine("                ELSE CMD_DENOMINATION END AS CMD_DENOMINATION                           ");
      _sb.AppendLine("            , CASE WHEN CMD_QUANTITY < 0 THEN CMD_DENOMINATION                          ");
      _sb.AppendLine("                ELSE CMD_QUANTITY  END AS CMD_QUANTITY                                  ");
      _sb.AppendLine("            , CASE WHEN CMD_QUANTITY < 0 THEN CMD_DENOMINATION                          ");
      // A zero denomination makes TOTAL the quantity itself, so quantity 250 at denomination 0
      // totals 250 instead of 0.
      _sb.AppendLine("                WHEN CMD_DENOMINATION = 0 THEN CMD_QUANTITY                             ");
      _sb.AppendLine("                ELSE CMD_QUANTITY * CMD_DENOMINATION END AS TOTAL                       ");
      // TYPE takes the stored currency type, 0 when NULL, only for a quantity above zero; a
      // quantity of zero or below is typed 99.
      _sb.AppendLine("            , CASE WHEN CMD_QUANTITY > 0 THEN ISNULL(CMD_CAGE_CURRENCY_TYPE,0)          ");
      _sb.AppendLine("                ELSE 99 END AS [TYPE]                                                   ");
      _sb.AppendLine("            , CMD_CHIP_ID AS CHIP_ID                                                    ");
      _sb.AppendLine("       FROM   CAGE_MOVEMENT_DETAILS                                                     ");
      _sb.AppendLine(" INNER JOIN   CAGE_MOVEMENTS                                                            ");
      _sb.AppendLine("         ON   CAGE_MOVEMENT_DETAILS.CMD_MOVEMENT_ID = CAGE_MOVEMENTS.CGM_MOVEMENT_ID    ");
      _sb.AppendLine("      WHERE   CAGE_MOVEMENTS.CGM_RELATED_MOVEMENT_ID = @pCageMovementId                 ");
      _sb.AppendLine("   ORDER BY   CMD_ISO_CODE                                                              ");
      _sb.AppendLine("            , CMD_DENOMINATION                                                          ");

      return _sb.ToString();
    }//GetSqlGetPartialInfoCageMovementByCageMovementId

    public String GetSqlGetPartialCollectionValue()
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine("      SELECT   MAX(CGM_MOVEMENT_ID) as CGM_MOVEMENT_ID      ");
      _sb.AppendLine("             , CS_STATUS                                    ");
      _sb.AppendLine("        FROM   CAGE_MOVEMENTS                               ");
      _sb.AppendLine("  INNER JOIN   CASHIER_SESSIONS                             ");
      _sb.AppendLine("          ON   CGM_CASHIER_SESSION_ID = CS_SESSION_ID       ");
      _sb.AppendLine("       WHERE   CGM_CASHIER_SESSION_ID = @pCashierSessionId  ");
      _sb.AppendLine("    GROUP BY   CS_STATUS                                    ");

      return _sb.ToString();
    }//GetSqlGetPartialCollectionValue

    /// <summary>
    /// Lists the detail lines of the session's movements of the bound operation type and of the two
    /// quadrature types, one row per line; OperationType only decides whether the list is narrowed
    /// to a single movement.
    /// </summary>
    public String GetSqlGetCloseCageDetail(CageOperationType OperationType)
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine("     SELECT   CGM_TYPE                                                                                                                                ");
      // Lines in @pIsoCode are reported under @pDefaultIsoCode, and ORDER BY repeats the same CASE
      // so rows sort by the reported code rather than the stored one.
      _sb.AppendLine("            , CASE WHEN CMD_ISO_CODE = @pIsoCode THEN @pDefaultIsoCode ELSE CMD_ISO_CODE END AS CMD_ISO_CODE                                          ");
      _sb.AppendLine("            , CMD_DENOMINATION                                                                                                                        ");
      _sb.AppendLine("            , CMD_QUANTITY                                                                                                                            ");
      // 'X01' lines are typed 1001 whatever their quantity; any other line takes its stored
      // currency type (0 when NULL) when quantity is zero or more, and 99 when it is negative.
      _sb.AppendLine("            , CASE WHEN CMD_ISO_CODE = 'X01' THEN 1001 ELSE CASE WHEN CMD_QUANTITY >= 0 THEN ISNULL(CMD_CAGE_CURRENCY_TYPE,0) ELSE 99 END END AS TYPE ");
      _sb.AppendLine("            , ISNULL(CMD_CHIP_ID, 0) AS CMD_CHIP_ID                                                                                                   ");
      // The LEFT JOIN keeps lines whose chip is in no set, and lines with no chip, reporting
      // SET_ID 0; a chip listed in several sets yields one row per set.
      _sb.AppendLine("            , ISNULL(CSC_SET_ID, 0) AS SET_ID                                                                                                         ");
      _sb.AppendLine("       FROM   CAGE_MOVEMENTS                                                                                                                          ");
      _sb.AppendLine(" INNER JOIN   CAGE_MOVEMENT_DETAILS ON CGM_MOVEMENT_ID = CMD_MOVEMENT_ID                                                                              ");
      _sb.AppendLine("  LEFT JOIN   CHIPS_SETS_CHIPS ON CHIPS_SETS_CHIPS.CSC_CHIP_ID = CAGE_MOVEMENT_DETAILS.CMD_CHIP_ID                                                    ");
      _sb.AppendLine("      WHERE   CGM_TYPE IN(@pOperationType, @pCageOperationTypeGainQuadrature, @pCageOperationTypeLostQuadrature)                                      ");

      // For gaming-table operations only movement @pCageMovementId and the movements related to it
      // are listed; every other operation type takes all matching movements of the session.
      if (OperationType == CageOperationType.FromGamingTable)
      {
        _sb.AppendLine("        AND ( CGM_MOVEMENT_ID = @pCageMovementId OR CGM_RELATED_MOVEMENT_ID = @pCageMovementId )                                                            ");
      }

      // The session parameter is named @CageSessionId, without the p prefix the others carry, and
      // must be bound under that exact name.
      _sb.AppendLine("        AND   CGM_CAGE_SESSION_ID = @CageSessionId                                                                                                    ");
      // Rows sort by movement type, then reported ISO code, then the computed TYPE, then ascending
      // denomination.
      _sb.AppendLine("   ORDER BY   CGM_TYPE                                                                                                                                ");
      _sb.AppendLine("            , CASE WHEN CMD_ISO_CODE = @pIsoCode THEN @pDefaultIsoCode ELSE CMD_ISO_CODE END                                                          ");
      _sb.AppendLine("            , CASE WHEN CMD_ISO_CODE = 'X01' THEN 1001 ELSE CASE WHEN CMD_QUANTITY >= 0 THEN ISNULL(CMD_CAGE_CURRENCY_TYPE,0) ELSE 99 END END         ");
      _sb.AppendLine("            , CMD_DENOMINATION  ASC                                                                                                                   ");

      return _sb.ToString();
    } // GetSqlGetCloseCageDetail

    /// <summary>
    /// Query get movement status
    /// <para>pTerminalId</para>
    /// <para>pCollectionId</para>
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetMovementStatus()
    {
      StringBuilder _sb = new StringBuilder();

      // Returns the status of collection @pCollectionId only when it belongs to terminal
      // @pTerminalId; no row comes back otherwise, and TOP 1 caps the result at one row.
      _sb.AppendLine("    SELECT TOP 1  MC_STATUS AS MC_STATUS                                                                         ");
      _sb.AppendLine("      FROM   MONEY_COLLECTIONS                                                                      			  ");
      _sb.AppendLine("     WHERE   MC_TERMINAL_ID = @pTerminalId                                                                      ");
      _sb.AppendLine("       AND   MC_COLLECTION_ID = @pCollectionId                                                                ");

      return _sb.ToString();
    } // GetSqlGetMovementStatus

    /// <summary>
    /// Query get movement id from money collection
    /// <para>pMoneyCollection</para>
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlReadMovementIdByMoneyCollection()
    {
      StringBuilder _sb = new StringBuilder();

      // With @pMoneyCollection NULL the SELECT is skipped and no result set is produced; the text
      // is the same as GetSqlGetMoneyCollectionID builds.
      _sb.AppendLine(" IF @pMoneyCollection IS NOT NULL                     ");
      _sb.AppendLine("   SELECT   CGM_MOVEMENT_ID                           ");
      _sb.AppendLine("     FROM   CAGE_MOVEMENTS                            ");
      _sb.AppendLine("    WHERE   CGM_MC_COLLECTION_ID = @pMoneyCollection  ");

      return _sb.ToString();
    } // GetSqlReadMovementIdByMoneyCollection

    /// <summary>
    /// Query get cage movements from money collection ids
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetCageMovementFromMoneyCollectionIds(List<Int64> CollectionIds, Boolean CollectionGT)
    {
      StringBuilder _sb = new StringBuilder();
      String _collection_ids;
      List<String> _list_of_collections = new List<String>();

      // Each id is written into the text as CONVERT(BIGINT, n), so 15 and 27 become
      // CONVERT(BIGINT, 15),CONVERT(BIGINT, 27); the ids are Int64, so only digits and a minus
      // sign reach the SQL. The list must hold at least one id, since it fills the IN parentheses
      // directly.
      foreach (Int64 _collection_id in CollectionIds)
      {
        _list_of_collections.Add("CONVERT(BIGINT, " + _collection_id + ")");
      }
      _collection_ids = String.Join(",", _list_of_collections.ToArray());

      _sb.AppendLine("    SELECT   MC_COLLECTION_ID                                                     ");
      _sb.AppendLine("           , CGM_MOVEMENT_ID                                                      ");
      _sb.AppendLine("           , MC_CASHIER_SESSION_ID                                                ");
      _sb.AppendLine("           , MC_TERMINAL_ID                                                       ");
      // CGM_STATUS is -1 for a collection with no linked cage movement, since the LEFT JOIN leaves
      // the movement columns NULL; NEW_STATUS is a constant -1 in every row.
      _sb.AppendLine("           , ISNULL( CGM_STATUS, -1) AS CGM_STATUS                                ");
      _sb.AppendLine("           , -1 AS NEW_STATUS                                                     ");
      _sb.AppendLine("      FROM   MONEY_COLLECTIONS                                                    ");
      _sb.AppendLine(" LEFT JOIN   CAGE_MOVEMENTS                                                       ");
      // Ordinary collections match movements through CGM_MC_COLLECTION_ID. With CollectionGT they
      // match through the cashier session instead, and only movements of type
      // FromGamingTableDropbox, whose numeric value is written into the text; a session with
      // several such movements yields several rows for one collection.
      if (!CollectionGT)
      {
        _sb.AppendLine("        ON   CGM_MC_COLLECTION_ID = MC_COLLECTION_ID                            ");
      }
      else
      {
        _sb.AppendLine("        ON   CGM_CASHIER_SESSION_ID = MC_CASHIER_SESSION_ID                     ");
        _sb.AppendLine("       AND   CGM_TYPE = " + (Int16)CageOperationType.FromGamingTableDropbox);
      }
      _sb.AppendLine("     WHERE   MC_COLLECTION_ID IN ( " + _collection_ids + " )                ");

      return _sb.ToString();
    } // GetSqlGetCageMovementFromMoneyCollectionIds

    /// <summary>
    /// Query to update a cage movement, or insert it when it does not exist
    /// <para>pMovementId</para>
    /// <para>pStatus</para>
    /// <para>pOldStatus</para> 
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlUpdateCageMovements(Boolean CollectionGT)
    {
      StringBuilder _sb = new StringBuilder();

      // The EXISTS test picks update or insert for @pMovementId inside one batch. In the update
      // branch the row changes only while CGM_STATUS still equals @pOldStatus, so a movement whose
      // status has already moved on keeps it; the pending-movement row for the id is deleted
      // either way.
      _sb.AppendLine(" IF (EXISTS( SELECT 1 FROM CAGE_MOVEMENTS WHERE CGM_MOVEMENT_ID = @pMovementId)) ");
      _sb.AppendLine(" BEGIN                                                                           ");
      _sb.AppendLine("UPDATE   CAGE_MOVEMENTS                                                        ");
      _sb.AppendLine("   SET   CGM_STATUS = @pStatus                                                 ");
      _sb.AppendLine("       , CGM_USER_CAGE_ID = @pUserCage                                         ");
      _sb.AppendLine("       , CGM_CAGE_SESSION_ID = @pCageSessionId                                 ");
      _sb.AppendLine("       , CGM_MC_COLLECTION_ID = @pMcCollectionId                                 ");
      // The cancellation user and datetime are written on every update from @pUserCage and
      // @pMovementDateTime, whatever the new status is.
      _sb.AppendLine("       , CGM_CANCELLATION_USER_ID = @pUserCage                                 ");
      _sb.AppendLine("       , CGM_CANCELLATION_DATETIME = @pMovementDateTime                        ");
      // CollectionGT also stamps the collection datetime with @pMovementDateTime in the update
      // branch.
      if (CollectionGT)
      {
        _sb.AppendLine("       , CGM_COLLECTION_DATETIME = @pMovementDateTime                          ");
      }
      _sb.AppendLine(" WHERE   CGM_MOVEMENT_ID = @pMovementId                                        ");
      _sb.AppendLine("   AND   CGM_STATUS = @pOldStatus                                              ");
      _sb.AppendLine("DELETE   FROM CAGE_PENDING_MOVEMENTS                                           ");
      _sb.AppendLine(" WHERE   CPM_MOVEMENT_ID = @pMovementId                                        ");
      _sb.AppendLine(" END                                                                             ");
      _sb.AppendLine(" ELSE                                                                            ");
      _sb.AppendLine(" BEGIN                                                                           ");
      // The insert branch also reads @pUserCashier, @pTerminalCashier, @pOperationType and
      // @pCashierSessionId. SQL Server compiles the whole batch before choosing a branch, so every
      // parameter named in either branch must be bound on every call.
      _sb.AppendLine(" INSERT INTO   CAGE_MOVEMENTS                                                    ");
      _sb.AppendLine("             ( CGM_USER_CAGE_ID                                                  ");
      _sb.AppendLine("             , CGM_USER_CASHIER_ID                                               ");
      _sb.AppendLine("             , CGM_TERMINAL_CASHIER_ID                                           ");
      _sb.AppendLine("             , CGM_TYPE                                                          ");
      _sb.AppendLine("             , CGM_MOVEMENT_DATETIME                                             ");
      _sb.AppendLine("             , CGM_STATUS                                                        ");
      _sb.AppendLine("             , CGM_CAGE_SESSION_ID                                               ");
      _sb.AppendLine("             , CGM_CASHIER_SESSION_ID                                            ");
      _sb.AppendLine("             , CGM_MC_COLLECTION_ID                                              ");
      // The extra column here and its value below are added under the same flag, which keeps the
      // column list and the VALUES list the same length.
      if (CollectionGT)
      {
        _sb.AppendLine("             , CGM_COLLECTION_DATETIME                                         ");
      }
      _sb.AppendLine("             )                                                                   ");
      _sb.AppendLine("      VALUES (                                                                   ");
      _sb.AppendLine("               @pUserCage                                                        ");
      _sb.AppendLine("             , @pUserCashier                                                     ");
      _sb.AppendLine("             , @pTerminalCashier                                                 ");
      _sb.AppendLine("             , @pOperationType                                                   ");
      _sb.AppendLine("             , @pMovementDateTime                                                ");
      _sb.AppendLine("             , @pStatus                                                          ");
      _sb.AppendLine("             , @pCageSessionId                                                   ");
      _sb.AppendLine("             , @pCashierSessionId                                                ");
      _sb.AppendLine("             , @pMcCollectionId                                                  ");
      if (CollectionGT)
      {
        _sb.AppendLine("             , @pMovementDateTime                                              ");
      }
      _sb.AppendLine("             )                                                                   ");
      // SCOPE_IDENTITY gives the identity created by this INSERT in the current scope; the caller
      // reads it only if @pMovementId was bound as an output parameter. In the update branch
      // @pMovementId keeps the value passed in.
      _sb.AppendLine(" SET @pMovementId = SCOPE_IDENTITY()                                           ");
      _sb.AppendLine(" END                                                                             ");

      return _sb.ToString();
    } // GetSqlUpdateCageMovements

    /// <summary>
    /// Query to get theoretical collection mode edit
    /// <para>pCollectionId</para>
    /// <para>pSessionId</para>
    /// <para>pPromobox</para> 
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlReadTheoreticalCollectionNewMode(Int64 CollectionId, Int64 SessionId, Boolean Promobox)
    {
      StringBuilder _sb = new StringBuilder();
      String _param;

      // A positive CollectionId wins: with CollectionId 12 and SessionId 40 the filter is on
      // @pCollectionId. Only when CollectionId is 0 or less does a positive SessionId filter on
      // the cashier session instead.
      if (CollectionId > 0)
      {
        _param = "MC_COLLECTION_ID = @pCollectionId";
      }
      else
      {
        if (SessionId > 0)
        {
          _param = "MC_CASHIER_SESSION_ID = @pSessionId";
        }
        else
        {
          // With neither id positive no SQL is built and an empty string is returned, which the
          // caller has to check before running anything.
          return String.Empty;
        }
      }

      _sb.AppendLine("    SELECT  TOP 1                                                    ");
      _sb.AppendLine("             MC_TERMINAL_ID                                          ");
      _sb.AppendLine("            ,TE_NAME                                                 ");
      _sb.AppendLine("            ,MC_DATETIME                                             ");
      _sb.AppendLine("            ,MC_EXTRACTION_DATETIME                                  ");
      _sb.AppendLine("            ,MC_EXPECTED_TICKET_COUNT                                ");
      _sb.AppendLine("            ,MC_EXPECTED_TICKET_AMOUNT                               ");
      _sb.AppendLine("            ,MC_EXPECTED_BILL_COUNT                                  ");
      _sb.AppendLine("            ,MC_EXPECTED_BILL_AMOUNT                                 ");
      _sb.AppendLine("            ,MC_COLLECTION_ID                                        ");
      _sb.AppendLine("            ,MC_STATUS                                               ");
      _sb.AppendLine("            ,MC_STACKER_ID                                           ");
      _sb.AppendLine("            ,MC_EXPECTED_COIN_AMOUNT                                 ");
      _sb.AppendLine("            ,TE_COIN_COLLECTION                                      ");

      // Both branches add five columns after the shared thirteen, keeping eighteen in the same
      // positions: non-promobox rows get 0 and TE_ISO_CODE where promobox rows get CT_CASHIER_ID
      // and NULL. Those two columns have no names, so they can only be read by position.
      if (!Promobox)
      {
        _sb.AppendLine("           , 0                                                     ");
        _sb.AppendLine("           , MC_CASHIER_SESSION_ID                                 ");
        _sb.AppendLine("           ,TE_ISO_CODE                                            ");
        _sb.AppendLine("           ,TE_FLOOR_ID                                            ");
        _sb.AppendLine("           , MC_COLLECTED_COIN_AMOUNT                              ");
        _sb.AppendLine("      FROM   MONEY_COLLECTIONS                                     ");
        _sb.AppendLine("INNER JOIN   TERMINALS ON TE_TERMINAL_ID = MC_TERMINAL_ID          ");
        _sb.AppendLine("     WHERE " + _param);
      }
      else
      {
        _sb.AppendLine("           , CT_CASHIER_ID                                         ");
        _sb.AppendLine("           , MC_CASHIER_SESSION_ID                                 ");
        _sb.AppendLine("           , NULL                                                  ");
        _sb.AppendLine("           , TE_FLOOR_ID                                           ");
        _sb.AppendLine("           , MC_COLLECTED_COIN_AMOUNT                              ");
        _sb.AppendLine("      FROM   MONEY_COLLECTIONS                                     ");
        _sb.AppendLine("INNER JOIN   TERMINALS ON TE_TERMINAL_ID = MC_TERMINAL_ID          ");
        // This extra inner join means a promobox terminal with no CASHIER_TERMINALS row returns
        // nothing; with several such rows TOP 1 keeps one of them, chosen without any ORDER BY.
        _sb.AppendLine("INNER JOIN   CASHIER_TERMINALS ON TE_TERMINAL_ID = CT_TERMINAL_ID  ");
        _sb.AppendLine("     WHERE " + _param);
      }

      return _sb.ToString();
    }//GetSqlReadTheoreticalCollectionNewMode

    /// <summary>
    /// Query to get collection detail mode edit
    /// <para>pCollectionId</para>
    /// <para>pOperationType</para>
    /// <para>pPromoOrAcceptor</para>
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlReadCollectionDetailsEditionMode(Int64 CollectionId, Int16 OperationType, Boolean PromoOrAcceptor)
    {
      StringBuilder _sb = new StringBuilder();
      String _param;
      String _param2;

      // With a positive CollectionId a ticket is matched when either of its collection columns
      // equals @pCollectionId. Otherwise both filters fall back to the collection's cashier
      // session through @pSessionId, so a session id is expected in that case.
      if (CollectionId > 0)
      {
        _param = "MC_COLLECTION_ID = @pCollectionId";
        _param2 = "(TI_COLLECTED_MONEY_COLLECTION = @pCollectionId OR TI_MONEY_COLLECTION_ID = @pCollectionId)";
      }
      else
      {
        _param = "MC_CASHIER_SESSION_ID = @pSessionId";
        _param2 = "MC_CASHIER_SESSION_ID = @pSessionId";
      }

      // Rows are first gathered into the temporary table #TMP, so the terminal part below can read
      // them twice: once to return them and once to find the currency denominations they lack.
      _sb.AppendLine("    SELECT   X.*                                                                   ");
      _sb.AppendLine("      INTO   #TMP                                                                  ");
      _sb.AppendLine("      FROM   (                                                                     ");
      // Ticket rows carry TYPE 0 and fill the ticket columns, leaving CTM_DENOMINATION and
      // CTM_QUANTITY NULL. These fourteen columns fix the names and order of every row in the
      // result, since a UNION takes its column names from its first SELECT.
      _sb.AppendLine("        SELECT   0                               AS TYPE                           ");
      _sb.AppendLine("               , dbo.Decrypt(TI_VALIDATION_NUMBER) AS TI_VALIDATION_NUMBER         ");
      // On a dual-currency floor a terminal collection reports tickets in the terminal's currency:
      // TI_AMT1, unless it is NULL or TI_CUR1 differs from @pTerminalISOCode. In those two cases
      // the ticket counts TI_AMOUNT when the terminal's currency is @pNationalCurrency and 0 when
      // it is not.
      if (CashierInfo.IsFloorDualCurrencyEnabled() && OperationType == (Int16)CageOperationType.FromTerminal) 
      {
        _sb.AppendLine("              , CASE WHEN TI_AMT1 IS NULL AND @pTerminalISOCode = @pNationalCurrency THEN TI_AMOUNT    ");
        _sb.AppendLine("                    WHEN TI_AMT1 IS NULL AND @pTerminalISOCode <> @pNationalCurrency THEN 0           ");
        _sb.AppendLine("                    WHEN TI_CUR1 <> @pTerminalISOCode AND @pTerminalISOCode = @pNationalCurrency    THEN TI_AMOUNT   ");
        _sb.AppendLine("                    WHEN TI_CUR1 <> @pTerminalISOCode AND @pTerminalISOCode <> @pNationalCurrency   THEN 0           ");
        _sb.AppendLine("                    ELSE TI_AMT1                                                                      ");
        _sb.AppendLine("               END AS TI_AMOUNT             ");
      }
      else
      {
        _sb.AppendLine("               , TI_AMOUNT                       AS TI_AMOUNT                      ");
      }
      
      _sb.AppendLine("               , NULL                            AS CTM_DENOMINATION               ");
      _sb.AppendLine("               , NULL                            AS CTM_QUANTITY                   ");
      _sb.AppendLine("               , TI_MONEY_COLLECTION_ID          AS TI_MONEY_COLLECTION_ID         ");
      _sb.AppendLine("               , TI_VALIDATION_TYPE              AS TI_VALIDATION_TYPE             ");
      _sb.AppendLine("               , TI_TICKET_ID                    AS ID                             ");
      _sb.AppendLine("               , TI_COLLECTED_MONEY_COLLECTION   AS TI_COLLECTED_MONEY_COLLECTION  ");
      _sb.AppendLine("               , TI_TYPE_ID                      AS TI_TICKET_TYPE                 ");
      _sb.AppendLine("               , TI_STATUS                       AS TICKET_STATUS                  ");
      _sb.AppendLine("               , TI_CAGE_MOVEMENT_ID             AS TI_CAGE_MOVEMENT_ID            ");
      _sb.AppendLine("               , TI_AMT0                         AS TI_AMT0                        ");
      _sb.AppendLine("               , TI_CUR0                         AS TI_CUR0                        ");
      _sb.AppendLine("          FROM   TICKETS                                                           ");
      _sb.AppendLine("    INNER JOIN   MONEY_COLLECTIONS ON TI_MONEY_COLLECTION_ID = MC_COLLECTION_ID    ");
      _sb.AppendLine("                                   OR TI_COLLECTED_MONEY_COLLECTION = MC_COLLECTION_ID ");
      _sb.AppendLine("         WHERE   " + _param2);
      // Cashier and to-terminal operations keep only tickets not yet collected into the joined
      // collection, not already tied to @pMovementId, and last changed no later than
      // @pCageMovementDate. The IS NULL tests are needed because a plain <> against NULL is
      // unknown and would drop tickets that were never collected or linked.
      if (OperationType == (Int16)CageOperationType.FromCashier || OperationType == (Int16)CageOperationType.ToTerminal)
      {
        _sb.AppendLine("           AND  (TI_COLLECTED_MONEY_COLLECTION IS NULL OR TI_COLLECTED_MONEY_COLLECTION <> MC_COLLECTION_ID) ");
        _sb.AppendLine("           AND  (TI_CAGE_MOVEMENT_ID IS NULL OR TI_CAGE_MOVEMENT_ID <> @pMovementId)  ");
        _sb.AppendLine("           AND  TI_LAST_ACTION_DATETIME <= @pCageMovementDate                   ");
      }
      else if (OperationType == (Int16)CageOperationType.FromTerminal)
      {
        // Terminal collections add bill rows with TYPE 2 after a UNION, which also removes rows
        // that are identical in every column.
        _sb.AppendLine("         UNION                                                                     ");
        // Ordinary terminals read counted bills from CASHIER_TERMINAL_MONEY. Promobox or acceptor
        // terminals instead count the TERMINAL_MONEY rows per amount, so three rows of 20 become
        // one row with denomination 20 and quantity 3.
        if (!PromoOrAcceptor)
        {
          _sb.AppendLine("        SELECT   2                       AS TIPO                                   ");
          _sb.AppendLine("               , NULL                    AS NULL1                                  ");
          _sb.AppendLine("               , NULL                    AS NULL2                                  ");
          _sb.AppendLine("               , CTM_DENOMINATION        AS CTM_DENOMINATION                       ");
          _sb.AppendLine("               , CTM_QUANTITY            AS CTM_QUANTITY                           ");
          _sb.AppendLine("               , NULL                    AS NULL3                                  ");
          _sb.AppendLine("               , NULL                    AS TI_VALIDATION_TYPE                     ");
          _sb.AppendLine("               , NULL                    AS NULL0                                  ");
          _sb.AppendLine("               , NULL                    AS NULL4                                  ");
          _sb.AppendLine("               , NULL                    AS NULL5                                  ");
          _sb.AppendLine("               , NULL                    AS NULL6                                  ");
          _sb.AppendLine("               , NULL                    AS NULL7                                  ");
          _sb.AppendLine("               , NULL                    AS NULL8                                  ");
          _sb.AppendLine("               , NULL                    AS NULL9                                  ");
          _sb.AppendLine("          FROM   CASHIER_TERMINAL_MONEY                                            ");
          _sb.AppendLine("     LEFT JOIN   MONEY_COLLECTIONS ON  CTM_MONEY_COLLECTION_ID = MC_COLLECTION_ID  ");
          // The parentheses group the collection filter with @pStatus, so a row qualifies either
          // by belonging to a matching collection in that status or by having no collection at
          // all; the LEFT JOIN is what lets those unlinked rows through.
          _sb.AppendLine("         WHERE   (" + _param);
          _sb.AppendLine("           AND   MC_STATUS = @pStatus)                                             ");
          _sb.AppendLine("            OR   CTM_MONEY_COLLECTION_ID IS NULL                                   ");
          _sb.AppendLine("      GROUP BY   CTM_DENOMINATION, CTM_QUANTITY, CTM_MONEY_COLLECTION_ID           ");
        }
        else
        {
          _sb.AppendLine("        SELECT   2                       AS TIPO                                   ");
          _sb.AppendLine("               , NULL                    AS NULL1                                  ");
          _sb.AppendLine("               , NULL                    AS NULL2                                  ");
          _sb.AppendLine("               , TM_AMOUNT               AS CTM_DENOMINATION                       ");
          _sb.AppendLine("               , COUNT(TM_AMOUNT)        AS CTM_QUANTITY                           ");
          _sb.AppendLine("               , NULL                    AS NULL3                                  ");
          _sb.AppendLine("               , NULL                    AS TI_VALIDATION_TYPE                     ");
          _sb.AppendLine("               , NULL                    AS NULL0                                  ");
          _sb.AppendLine("               , NULL                    AS NULL4                                  ");
          _sb.AppendLine("               , NULL                    AS NULL5                                  ");
          _sb.AppendLine("               , NULL                    AS NULL6                                  ");
          _sb.AppendLine("               , NULL                    AS NULL7                                  ");
          _sb.AppendLine("               , NULL                    AS NULL8                                  ");
          _sb.AppendLine("               , NULL                    AS NULL9                                  ");
          _sb.AppendLine("          FROM   TERMINAL_MONEY                                                    ");
          // This branch filters on @pSessionId even when a collection id was given, so that
          // parameter must be bound in both cases.
          _sb.AppendLine("         WHERE  (TM_CASHIER_SESSION_ID = @pSessionId)                              ");
          _sb.AppendLine("      GROUP BY   TM_AMOUNT                                                         ");
        }
      }
      _sb.AppendLine("                   ) AS X                                                          ");
      _sb.AppendLine("    SELECT   *                                                                     ");
      _sb.AppendLine("      FROM   #TMP                                                                  ");

      // For terminal collections the result is completed with every denomination of
      // @pTerminalISOCode that #TMP does not already list, with no quantity, and one TYPE 3 row
      // for the collection's expected coin amount.
      if (OperationType == (Int16)CageOperationType.FromTerminal)
      {
        _sb.AppendLine(" UNION ALL                                                                         ");
        _sb.AppendLine("    SELECT   2                            AS TIPO                                  ");
        _sb.AppendLine("           , NULL                         AS NULL1                                 ");
        _sb.AppendLine("           , NULL                         AS NULL2                                 ");
        _sb.AppendLine("           , CUD_DENOMINATION             AS CTM_DENOMINATION                      ");
        _sb.AppendLine("           , NULL                         AS CTM_QUANTITY                          ");
        _sb.AppendLine("           , NULL                         AS NULL3                                 ");
        _sb.AppendLine("           , NULL                         AS TI_VALIDATION_TYPE                    ");
        _sb.AppendLine("           , NULL                         AS NULL0                                 ");
        _sb.AppendLine("           , NULL                         AS NULL4                                 ");
        _sb.AppendLine("           , NULL                         AS NULL5                                 ");
        _sb.AppendLine("           , NULL                         AS NULL6                                 ");
        _sb.AppendLine("           , NULL                         AS NULL7                                 ");
        _sb.AppendLine("           , NULL                         AS NULL8                                 ");
        _sb.AppendLine("           , NULL                         AS NULL9                                 ");
        _sb.AppendLine("      FROM   CURRENCY_DENOMINATIONS                                                ");
        _sb.AppendLine("     WHERE   CUD_ISO_CODE = @pTerminalISOCode                                      ");
        _sb.AppendLine("       AND   CUD_DENOMINATION NOT IN(                                              ");
        // ISNULL turns the NULL denominations of ticket rows into 0, because a NOT IN list holding
        // a NULL makes the test unknown for every value and would drop all rows; as a side effect,
        // a denomination of 0 is always left out here.
        _sb.AppendLine("             SELECT   ISNULL(CTM_DENOMINATION,0)                                   ");
        _sb.AppendLine("               FROM   #TMP)                                                        ");
        _sb.AppendLine(" UNION                                                                            ");
        // The TYPE 3 row puts the expected coin amount in the third position, which carries the
        // name TI_AMOUNT from the first SELECT, and a fixed -50 in the denomination column; it
        // filters on @pCollectionId even when the lookup was by session.
        _sb.AppendLine("   SELECT   3                               AS TYPE                               ");
        _sb.AppendLine("          , NULL                            AS NULL1                              ");
        _sb.AppendLine("          , MC_expected_coin_amount         AS MC_AMOUNT                          ");
        _sb.AppendLine("          , -50                             AS CTM_DENOMINATION                   ");
        _sb.AppendLine("          , NULL                            AS NULL2                              ");
        _sb.AppendLine("          , NULL                            AS NULL3                              ");
        _sb.AppendLine("          , NULL   AS NULL4                                                       ");
        _sb.AppendLine("          , NULL   AS NULL5                                                       ");
        _sb.AppendLine("          , NULL   AS NULL6                                                       ");
        _sb.AppendLine("          , NULL   AS NULL7                                                       ");
        _sb.AppendLine("          , NULL   AS NULL8                                                       ");
        _sb.AppendLine("          , NULL   AS NULL9                                                       ");
        _sb.AppendLine("          , NULL   AS NULL10                                                      ");
        _sb.AppendLine("          , NULL   AS NULL11                                                      ");
        _sb.AppendLine("     FROM   MONEY_COLLECTIONS                                                     ");
        _sb.AppendLine("    WHERE   MC_COLLECTION_ID = @pCollectionId");
        // This ORDER BY sorts the whole combined result by denomination: ticket rows, whose
        // denomination is NULL, come first in SQL Server's ascending order, then the -50 row, then
        // the positive denominations. Other operation types return #TMP with no ordering.
        _sb.AppendLine("  ORDER BY   CTM_DENOMINATION");
      }

      // #TMP is dropped inside the same batch, so the whole text has to run as one command.
      _sb.AppendLine("      DROP   TABLE #TMP ");

      return _sb.ToString();
    }// GetSqlReadCollectionDetailsEditionMode


    /// <summary>
    /// Update Cage movement status given movementId and status
    /// </summary>
    /// <param name="MoneyCollectionId">Money collection to set when greater than zero</param>
    /// <param name="Status">New status of the movement</param>
    /// <returns>String. The SQL text query</returns>
    public String UpdateMovement(Int64 MoneyCollectionId, CageStatus Status, Boolean UserCage = false, Boolean CageSession = false)
    {
      // Updates one movement by @pMovementId with no check on its current status; each flag adds
      // one SET line and its own parameter, which the caller then has to bind.
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine("UPDATE    CAGE_MOVEMENTS ");
      _sb.AppendLine("   SET    CGM_STATUS = @pStatus ");

      if (UserCage)
      {
        _sb.AppendLine("         ,CGM_USER_CAGE_ID = @pUserCage ");
      }

      if (CageSession)
      {
        _sb.AppendLine("         ,CGM_CAGE_SESSION_ID = @pCageSession ");
      }

      // Only the sign of MoneyCollectionId matters here: a positive value adds the
      // @pMcCollectionId assignment, while 0 or a negative value leaves the column untouched. The
      // id itself travels as a parameter.
      if (MoneyCollectionId > 0)
      {
        _sb.AppendLine("               ,CGM_MC_COLLECTION_ID = @pMcCollectionId");
      }
      // A cancel also records who and when from @pCageIdLastModification and
      // @pDatetimeLastModification; any other status leaves the cancellation columns as they were.
      if (Status == CageStatus.Canceled)
      {
        _sb.AppendLine("        , CGM_CANCELLATION_USER_ID = @pCageIdLastModification        ");
        _sb.AppendLine("        , CGM_CANCELLATION_DATETIME = @pDatetimeLastModification     ");
      }

      _sb.AppendLine(" WHERE    CGM_MOVEMENT_ID = @pMovementId ");

      return _sb.ToString();
    }//UpdateMovement

    /// <summary>
    /// Inserts the movement.
    /// </summary>
    /// <param name="RelatedMovementId">The related movement identifier.</param>
    /// <returns>String. The SQL text query</returns>
    public String InsertMovement(Int64 RelatedMovementId)
    {
      StringBuilder _sb = new StringBuilder();

      _sb.AppendLine(" INSERT INTO   CAGE_MOVEMENTS ");
      _sb.AppendLine("              ( CGM_USER_CAGE_ID ");
      _sb.AppendLine("               ,CGM_USER_CASHIER_ID ");
      _sb.AppendLine("               ,CGM_TERMINAL_CASHIER_ID ");
      _sb.AppendLine("               ,CGM_TYPE ");
      _sb.AppendLine("               ,CGM_MOVEMENT_DATETIME ");
      _sb.AppendLine("               ,CGM_STATUS ");
      _sb.AppendLine("               ,CGM_CAGE_SESSION_ID ");
      _sb.AppendLine("               ,CGM_SOURCE_TARGET_ID ");
      // RelatedMovementId is only tested against zero. The column is added here and
      // @pRelatedMovementId below under the same test, so the two lists stay aligned, and the id
      // itself must be bound as that parameter.
      if (RelatedMovementId != 0)
      {
        _sb.AppendLine("               ,CGM_RELATED_MOVEMENT_ID ");
      }
      _sb.AppendLine("               ,CGM_TARGET_TYPE ");
      _sb.AppendLine("               ,CGM_GAMING_TABLE_ID ");
      _sb.AppendLine("               ,CGM_GAMING_TABLE_VISITS ");
      _sb.AppendLine("               ,CGM_CASHIER_SESSION_ID ");
      _sb.AppendLine("               ,CGM_MC_COLLECTION_ID ");
      _sb.AppendLine("              ) ");
      _sb.AppendLine("               VALUES (");
      _sb.AppendLine("                @pUserCage ");
      _sb.AppendLine("               ,@pUserCashier ");
      _sb.AppendLine("               ,@pTerminalCashier ");
      _sb.AppendLine("               ,@pOperationType ");
      _sb.AppendLine("               ,@pMovementDateTime ");
      _sb.AppendLine("               ,@pStatus ");
      _sb.AppendLine("               ,@pCageSessionId ");
      _sb.AppendLine("               ,@pSourceTargetId ");
      if (RelatedMovementId != 0)
      {
        _sb.AppendLine("               ,@pRelatedMovementId ");
      }
      _sb.AppendLine("               ,@pTargetType ");
      _sb.AppendLine("               ,@pGamingTableId ");
      _sb.AppendLine("               ,@pGamingTableVisits ");
      _sb.AppendLine("               ,@pCashierSessionId ");
      _sb.AppendLine("               ,@pMcCollectionId ");
      _sb.AppendLine("              ) ");
      // The new identity reaches the caller only if @pMovementId was bound as an output parameter.
      _sb.AppendLine("SET @pMovementId = SCOPE_IDENTITY()");

      return _sb.ToString();
    }//InsertMovement

    /// <summary>
    /// Query that clears the stacker collection details
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String DeleteStackerCollectionDetails()
    {
      StringBuilder _sb = new StringBuilder();

      // This is the first step of saving stacker details. It clears the collection's previous
      // detail rows and ticket links so the later inserts do not add to stale ones, so it must run
      // before UpdateStackerCollectionTicket and InsertStackerCollectionFaceValue.
      _sb.AppendLine("DELETE MONEY_COLLECTION_DETAILS WHERE MCD_COLLECTION_ID = @pCollectionId");
      _sb.AppendLine("UPDATE TICKETS SET TI_SAVED_MONEY_COLLECTION_ID = NULL WHERE TI_SAVED_MONEY_COLLECTION_ID = @pCollectionId");

      return _sb.ToString();
    }//DeleteStackerCollectionDetails

    /// <summary>
    /// Insert ticket detail
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String UpdateStackerCollectionTicket()
    {
      StringBuilder _sb = new StringBuilder();

      // Runs once per ticket: links @pTicketId to the collection in @CollectedMoneyCollection and
      // to movement @pMovementId. That parameter name has no p prefix and must be bound exactly
      // so; a ticket id with no row changes nothing.
      _sb.AppendLine("UPDATE   TICKETS                                                   ");
      _sb.AppendLine("   SET   TI_COLLECTED_MONEY_COLLECTION = @CollectedMoneyCollection ");
      _sb.AppendLine("       , TI_CAGE_MOVEMENT_ID = @pMovementId                        ");
      _sb.AppendLine(" WHERE   TI_TICKET_ID = @pTicketId                                 ");

      return _sb.ToString();
    }//UpdateStackerCollectionTicket

    /// <summary>
    /// Query that insert stacker collection details 
    /// <para>pCollectionId</para>
    /// <para>pFaceValue</para>
    /// <para>pNumCollected</para>
    /// <para>pNumExpected</para> 
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String InsertStackerCollectionFaceValue()
    {
      StringBuilder _sb = new StringBuilder();

      // This runs once per face value, after DeleteStackerCollectionDetails has removed the old
      // rows for the collection.
      _sb.AppendLine("INSERT INTO   MONEY_COLLECTION_DETAILS  ");
      _sb.AppendLine("            ( MCD_COLLECTION_ID         ");
      _sb.AppendLine("            , MCD_FACE_VALUE            ");
      _sb.AppendLine("            , MCD_NUM_COLLECTED         ");
      _sb.AppendLine("            , MCD_NUM_EXPECTED          ");
      _sb.AppendLine("            , MCD_CAGE_CURRENCY_TYPE )  ");
      _sb.AppendLine("     VALUES                             ");
      _sb.AppendLine("            ( @pCollectionId            ");
      _sb.AppendLine("            , @pFaceValue               ");
      _sb.AppendLine("            , @pNumCollected            ");
      _sb.AppendLine("            , @pNumExpected             ");
      _sb.AppendLine("            , @pCurrencyType )          ");

      return _sb.ToString();
    }//InsertStackerCollectionFaceValue

    /// <summary>
    /// Update money collection
    /// </summary>
    /// <param name="IsCashierCollection">Whether the collection belongs to a cashier</param>
    /// <param name="IsFillOutMovement">Whether the movement is a fill out</param>
    /// <param name="IsPromoBoxOrAcceptor">Whether the terminal is a promobox or an acceptor</param>
    /// <returns>String. The SQL text query</returns>
    public String UpdateStackerCollectionMoneyCollection(Boolean IsCashierCollection, Boolean IsFillOutMovement, Boolean IsPromoBoxOrAcceptor)
    {
      StringBuilder _sb = new StringBuilder();
      // The table variable catches the OUTPUT rows of the UPDATE so the final SELECT can return
      // them as an ordinary result set. It stays empty when the WHERE matched no row, which is how
      // the caller sees that the update did not apply.
      _sb.AppendLine(" DECLARE @_output_table TABLE (COLLECTION_ID BIGINT, TERMINAL_ID INT, CASHIER_SESSION_ID BIGINT)          ");

      // For a cashier collection outside fill-out, @pNewStatus is checked against the stored
      // figures before they change. Stored ticket amount and count equal to expected give
      // @pBalanced, otherwise @pImbalanced. The requested status survives only when it equals that
      // result; a balanced request on a collection whose stored tickets differ from expected
      // becomes @pImbalanced.
      if (IsCashierCollection && !IsFillOutMovement)
      {
        _sb.AppendLine(" DECLARE   @pPreviousStatus AS INT                                                                      ");
        _sb.AppendLine("  SELECT   @pPreviousStatus = CASE WHEN MC_COLLECTED_TICKET_AMOUNT = MC_EXPECTED_TICKET_AMOUNT          ");
        _sb.AppendLine("                                    AND MC_COLLECTED_TICKET_COUNT  = MC_EXPECTED_TICKET_COUNT           ");
        _sb.AppendLine("                              THEN @pBalanced                                                           ");
        _sb.AppendLine("                              ELSE @pImbalanced                                                         ");
        _sb.AppendLine("                         END                                                                            ");
        _sb.AppendLine("    FROM   MONEY_COLLECTIONS                                                                            ");
        _sb.AppendLine("   WHERE   MC_COLLECTION_ID = @pCollectionId                                                            ");
        // If @pCollectionId matches no row, @pPreviousStatus stays NULL, the comparison is unknown
        // and @pNewStatus becomes @pImbalanced. Assigning @pNewStatus here works because it is a
        // parameter of the batch, and the UPDATE below then uses the new value.
        _sb.AppendLine(" SELECT @pNewStatus = CASE WHEN @pPreviousStatus = @pNewStatus THEN @pNewStatus ELSE @pImbalanced END   ");
      }

      _sb.AppendLine("  UPDATE   MONEY_COLLECTIONS                                                                              ");
      _sb.AppendLine("     SET   MC_USER_ID = @pUserId                                                                          ");

      // A fill-out movement leaves the collection datetime, notes, status and note counter events
      // alone and only updates the user and the collected figures.
      if (!IsFillOutMovement)
      {
        _sb.AppendLine("         , MC_COLLECTION_DATETIME = @pCollectionDateTime               ");
        _sb.AppendLine("         , MC_NOTES = @pNotes                                          ");
        _sb.AppendLine("         , MC_STATUS = @pNewStatus                                     ");
        _sb.AppendLine("         , MC_NOTE_COUNTER_EVENTS = @pNoteCounterEvent                 ");
      }
      _sb.AppendLine("         , MC_COLLECTED_BILL_AMOUNT = @pBillAmount                                ");
      _sb.AppendLine("         , MC_COLLECTED_BILL_COUNT = @pBillCount                                  ");
      // Bill and coin figures replace the stored values, while ticket figures are added onto them,
      // with ISNULL treating a NULL total as 0: a stored ticket count of 5 plus @pTicketCount 3
      // becomes 8, and NULL plus 3 becomes 3.
      _sb.AppendLine("         , MC_COLLECTED_TICKET_AMOUNT = ISNULL(MC_COLLECTED_TICKET_AMOUNT,0) + @pTicketAmount                          ");
      _sb.AppendLine("         , MC_COLLECTED_TICKET_COUNT = ISNULL(MC_COLLECTED_TICKET_COUNT,0) + @pTicketCount                             ");
      _sb.AppendLine("         , MC_COLLECTED_RE_TICKET_AMOUNT =  ISNULL(MC_COLLECTED_RE_TICKET_AMOUNT,0) + @pReTicketAmount                 ");
      _sb.AppendLine("         , MC_COLLECTED_RE_TICKET_COUNT = ISNULL(MC_COLLECTED_RE_TICKET_COUNT,0) + @pReTicketCount                     ");
      _sb.AppendLine("         , MC_COLLECTED_PROMO_RE_TICKET_AMOUNT = ISNULL(MC_COLLECTED_PROMO_RE_TICKET_AMOUNT,0) + @pPromoReTicketAmount ");
      _sb.AppendLine("         , MC_COLLECTED_PROMO_RE_TICKET_COUNT = ISNULL(MC_COLLECTED_PROMO_RE_TICKET_COUNT,0) + @pPromoReTicketCount    ");
      _sb.AppendLine("         , MC_COLLECTED_PROMO_NR_TICKET_AMOUNT = ISNULL(MC_COLLECTED_PROMO_NR_TICKET_AMOUNT,0) + @pPromoNRTicketAmount ");
      _sb.AppendLine("         , MC_COLLECTED_PROMO_NR_TICKET_COUNT = ISNULL(MC_COLLECTED_PROMO_NR_TICKET_COUNT,0) + @pPromoNRTicketCount    ");
      _sb.AppendLine("         , MC_COLLECTED_COIN_AMOUNT  =  @pCoinCollectionAmount        ");
      _sb.AppendLine("  OUTPUT   INSERTED.MC_COLLECTION_ID                      ");
      // Cashier collections report a NULL terminal as 0 in the output; other collections pass the
      // terminal id as stored.
      if (IsCashierCollection)
      {
        _sb.AppendLine("         , ISNULL(INSERTED.MC_TERMINAL_ID, 0)           ");
      }
      else
      {
        _sb.AppendLine("         , INSERTED.MC_TERMINAL_ID                      ");
      }
      _sb.AppendLine("         , INSERTED.MC_CASHIER_SESSION_ID                 ");
      _sb.AppendLine("   INTO  @_output_table                                   ");
      _sb.AppendLine("   WHERE   MC_COLLECTION_ID = @pCollectionId              ");

      // Only for ordinary terminals outside fill-out must MC_STATUS still equal @pOldStatus; if it
      // has changed, nothing is updated and the returned set is empty.
      if (!IsPromoBoxOrAcceptor && !IsFillOutMovement)
      {
        _sb.AppendLine("     AND   MC_STATUS = @pOldStatus                      ");
      }
      _sb.AppendLine("  SELECT COLLECTION_ID, TERMINAL_ID, CASHIER_SESSION_ID FROM @_output_table ");


      return _sb.ToString();
    }// UpdateStackerCollectionMoneyCollection

    /// <summary>
    /// Query to get ISOCodes  
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetAllowedISOCodeCurrency(String NationalCurrency, String IsoCode = "")
    {
      StringBuilder _sb = new StringBuilder();

      // Both values are written into the text as quoted literals, so their single quotes are
      // doubled first.
      NationalCurrency = EscapeSqlLiteral(NationalCurrency);
      IsoCode = EscapeSqlLiteral(IsoCode);

      _sb.AppendLine("SELECT CE_CURRENCY_ORDER AS N ");
      _sb.AppendLine("     , VA.CGC_ISO_CODE ");
      _sb.AppendLine("     , VA.TYPE ");
      _sb.AppendLine("     , VA.NAME ");
      _sb.AppendLine("     , CGC_ALLOWED ");

      // A currency with a CURRENCY_EXCHANGE order keeps it. Otherwise the national currency sorts
      // as 0 and any other as 99999999, so with no orders configured the national currency comes
      // first and the rest follow by ISO code.
      _sb.AppendLine("  FROM (SELECT  DISTINCT ISNULL(CE_CURRENCY_ORDER , CASE WHEN CGC_ISO_CODE = '" + NationalCurrency + "' THEN 0 ELSE 99999999 END) AS CE_CURRENCY_ORDER ");
      _sb.AppendLine("              , (CGC_ISO_CODE)  AS CGC_ISO_CODE  ");
      _sb.AppendLine("              , 0 AS TYPE ");
      _sb.AppendLine("              , CASE WHEN CGC_ISO_CODE = '" + NationalCurrency + "' THEN 0 ELSE 1 END AS N_CURR ");
      _sb.AppendLine("              , '' AS NAME ");
      _sb.AppendLine("              , CGC_ALLOWED ");
      _sb.AppendLine("          FROM  CAGE_CURRENCIES  ");

      _sb.AppendLine("     LEFT JOIN  CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CGC_ISO_CODE AND CE_TYPE = 0 ) AS VA ");

      // With IsoCode empty, which is the default, or null, every allowed currency is listed; with
      // a value, only that currency is listed, and only if it is allowed.
      if (!String.IsNullOrEmpty(IsoCode))
      {
        _sb.AppendLine("         WHERE VA.CGC_ISO_CODE = '" + IsoCode + "' ");
        _sb.AppendLine("           AND CGC_ALLOWED = 1 ");
      }
      else
      {
        _sb.AppendLine("         WHERE CGC_ALLOWED = 1 ");
      }

      // Ordinal ORDER BY 1, 2, 3 sorts by the order number N, then ISO code, then TYPE, which is
      // always 0 in this query.
      _sb.AppendLine("         ORDER  BY 1, 2, 3 ");

      return _sb.ToString();
    }//GetSqlGetAllowedISOCodeCurrency

    /// <summary>
    /// Query to get ISOCodes  
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetAllowedISOCodeChip(String NationalCurrency)
    {
      StringBuilder _sb = new StringBuilder();

      NationalCurrency = EscapeSqlLiteral(NationalCurrency);

      // Applies the same ordering rule as the currency query to allowed chip sets. TYPE is the
      // set's chip type, 0 when NULL, and DISTINCT merges sets that share order, ISO code, type
      // and name.
      _sb.AppendLine("    SELECT  DISTINCT ISNULL(CE_CURRENCY_ORDER , CASE WHEN CHS_ISO_CODE = '" + NationalCurrency + "' THEN 0 ELSE 99999999 END) AS CE_CURRENCY_ORDER ");
      _sb.AppendLine("          , CHS_ISO_CODE  ");
      _sb.AppendLine("          , ISNULL(CHS_CHIP_TYPE, 0) AS TYPE ");
      _sb.AppendLine("          , CHS_NAME ");
      // CHS_NAME is selected twice, giving five columns, as many as
      // GetSqlGetAllowedISOCodeCurrency returns.
      _sb.AppendLine("          , CHS_NAME ");
      _sb.AppendLine("      FROM  CHIPS_SETS  ");
      _sb.AppendLine(" LEFT JOIN  CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CHS_ISO_CODE AND CE_TYPE = 0 ");
      _sb.AppendLine("     WHERE  CHS_ALLOWED = 1 ");
      _sb.AppendLine("     ORDER  BY 1, 2, 3 ");

      return _sb.ToString();
    }//GetSqlGetAllowedISOCodeChip

    /// <summary>
    /// Query to get currecy_exchange DESCRIPTION default name
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlGetCurrencyDescription()
    {
      StringBuilder _sb = new StringBuilder();

      // Returns one row per matching exchange entry, with a NULL description read as an empty
      // string; no matching entry gives no row.
      _sb.AppendLine("SELECT    ISNULL(CE_DESCRIPTION,'') AS CE_DESCRIPTION ");
      _sb.AppendLine("  FROM    CURRENCY_EXCHANGE ");
      _sb.AppendLine(" WHERE    CE_CURRENCY_ISO_CODE = @pISOCode ");
      _sb.AppendLine("   AND    CE_TYPE = @pType");
      return _sb.ToString();
    }//GetSqlGetCurrencyDescription

    /// <summary>
    /// Initialize the data for all currencies
    /// <para>IsoCode is the ISOCode of the currency</para>
    /// <para>ShowDenominations is the current denominations view</para>
    ///<para>OperationType is the type of cage operation</para> 
    /// </summary>
    /// <returns>String. The SQL text query</returns>
    public String GetSqlInitCurrencyData(ShowDenominationsMode ShowDenominations, String NationalCurrency, String IsoCode, CageOperationType OperationType)
    {
      // Two SELECTs are built side by side, _sb1 for cage currencies and _sb2 for chips, and
      // joined with UNION at the end. Both produce the same ten columns in the same order, which
      // UNION requires.
      StringBuilder _sb1 = new StringBuilder();
      StringBuilder _sb2 = new StringBuilder();

      NationalCurrency = EscapeSqlLiteral(NationalCurrency);
      IsoCode = EscapeSqlLiteral(IsoCode);

      _sb1.AppendLine("    Select   CGC_ISO_CODE As ISO_CODE");
      _sb1.AppendLine("           , CGC_DENOMINATION As DENOMINATION");
      // Non-negative denominations take the stored currency type, 0 when NULL, and negative ones
      // are typed 99.
      _sb1.AppendLine("           , Case When CGC_DENOMINATION >= 0 Then ISNULL(CGC_CAGE_CURRENCY_TYPE,0) Else 99 End As TYPE ");
      // The chip-only columns are filled with constants on currency rows so they line up with the
      // chip SELECT.
      _sb1.AppendLine("           , '' AS COLOR ");
      _sb1.AppendLine("           , '' AS CHIP_SET_NAME ");
      _sb1.AppendLine("           , '' AS NAME ");
      _sb1.AppendLine("           , '' AS DRAWING ");
      _sb1.AppendLine("           , '' AS CHIP_ID ");
      _sb1.AppendLine("           , '' AS CHIP_SET_ID ");
      _sb1.AppendLine("           , ISNULL(CE_CURRENCY_ORDER, CASE WHEN CGC_ISO_CODE = '" + NationalCurrency + "' THEN 0 ELSE 99999999 END) AS N ");
      _sb1.AppendLine("      FROM   CAGE_CURRENCIES ");
      _sb1.AppendLine(" LEFT JOIN  CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CGC_ISO_CODE AND CE_TYPE = 0");
      _sb1.AppendLine("     WHERE  CGC_CAGE_VISIBLE = 1");

      _sb2.AppendLine("    SELECT   CHS_ISO_CODE AS ISO_CODE ");
      _sb2.AppendLine("           , CH_DENOMINATION AS DENOMINATION ");
      _sb2.AppendLine("           , ISNULL(CHS_CHIP_TYPE,0)  AS TYPE ");
      _sb2.AppendLine("           , ISNULL(CH_COLOR, 0) AS COLOR ");
      _sb2.AppendLine("           , ISNULL(CHS_NAME, '') AS CHIP_SET_NAME ");
      _sb2.AppendLine("           , ISNULL(CH_NAME, '') AS NAME ");
      _sb2.AppendLine("           , ISNULL(CH_DRAWING, '') AS DRAWING ");
      _sb2.AppendLine("           , CH_CHIP_ID AS CHIP_ID ");
      _sb2.AppendLine("           , ISNULL(CHS_CHIP_SET_ID, 0) AS CHIP_SET_ID ");
      _sb2.AppendLine("           , ISNULL(CE_CURRENCY_ORDER, CASE WHEN CHS_ISO_CODE = '" + NationalCurrency + "' THEN 0 ELSE 99999999 END) AS N ");
      _sb2.AppendLine("      FROM   CHIPS_SETS ");
      // The LEFT JOINs keep a chip set that has no chips, or whose chips do not share its ISO code
      // and chip type, as a row with NULL chip fields and a NULL denomination.
      _sb2.AppendLine("      LEFT   JOIN CHIPS_SETS_CHIPS ON CSC_SET_ID = CHS_CHIP_SET_ID");
      _sb2.AppendLine("      LEFT   JOIN CHIPS ON CH_CHIP_ID = CSC_CHIP_ID");
      _sb2.AppendLine("                       AND CH_ISO_CODE = CHS_ISO_CODE ");
      _sb2.AppendLine("                       AND CH_CHIP_TYPE = CHS_CHIP_TYPE ");
      _sb2.AppendLine(" LEFT JOIN   CURRENCY_EXCHANGE ON CE_CURRENCY_ISO_CODE = CHS_ISO_CODE AND CE_TYPE = 0 ");
      // WHERE 1 = 1 lets every later chip filter start with AND.
      _sb2.AppendLine("     WHERE   1 = 1 ");

      // A given IsoCode narrows both SELECTs to that currency; an empty or null one leaves every
      // currency in.
      if (!String.IsNullOrEmpty(IsoCode))
      {
        _sb1.AppendLine("  AND   CGC_ISO_CODE = '" + IsoCode + "'");
        _sb2.AppendLine("  AND   CHS_ISO_CODE = '" + IsoCode + "'");
      }

      // Outside TITO mode the Cage.TICKETS_CODE denomination is removed from the currency rows.
      if (!WELVOLIA.Common.TITO.Utils.IsTitoMode())
      {
        _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + Cage.TICKETS_CODE.ToString());
      }

      // Terminal operations drop the CHIPS_ALTERNATIVE_AMOUNT, BANK_CHECK and TYPE_CASH
      // denominations and add no other filter to either SELECT, so every chip row passes.
      if (OperationType == CageOperationType.FromTerminal)
      {
        _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + CageDenomination.CHIPS_ALTERNATIVE_AMOUNT.ToString());
        _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + CageDenomination.BANK_CHECK.ToString());
        _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + CageDenomination.TYPE_CASH.ToString());
      }
      else
      {
        // In Enabled mode, gaming-table operations keep COINS_CODE, CHIPS_ALTERNATIVE_AMOUNT,
        // BANK_CHECK and TYPE_CASH, plus TICKETS_CODE only in the RegionalOptions CurrencyISOCode
        // currency; other operations keep only COINS_CODE. The constants' values are written into
        // the text with ToString.
        if (ShowDenominations == ShowDenominationsMode.Enabled)
        {
          if (OperationType == CageOperationType.FromGamingTable)
          {
            // The OR sits inside the parentheses opened on this line, so it can only widen this
            // group and does not bypass the earlier filters.
            _sb1.AppendLine("  AND ( CGC_DENOMINATION IN (" + Cage.COINS_CODE + "," + CageDenomination.CHIPS_ALTERNATIVE_AMOUNT.ToString() + "," + CageDenomination.BANK_CHECK.ToString() + "," + CageDenomination.TYPE_CASH.ToString() + ")");
            _sb1.AppendLine("  OR CGC_DENOMINATION = " + Cage.TICKETS_CODE + " AND CGC_ISO_CODE = '" + EscapeSqlLiteral(GeneralParam.GetString("RegionalOptions", "CurrencyISOCode", "MXN")) + "' )");
          }
          else
          {
            _sb1.AppendLine("  AND   CGC_DENOMINATION = " + Cage.COINS_CODE);
          }

          // Enabled mode also cuts the chips to one per ISO code and chip type. The inner query
          // finds the lowest denomination among chips in allowed sets whose denomination is at
          // least 1 or whose ISO code is 'X02', and the outer one picks the lowest chip id at that
          // denomination. Allowed chips of 5, 25 and 100 in one currency and type leave only the 5
          // chip; sets with no chip drop out.
          _sb2.AppendLine("   AND ( CH_CHIP_ID IN (           ");
          _sb2.AppendLine("         SELECT MIN(B.CH_CHIP_ID) ");
          _sb2.AppendLine("         FROM CHIPS AS B  ");
          _sb2.AppendLine("         INNER JOIN CHIPS_SETS_CHIPS AS J ON B.CH_CHIP_ID= J.CSC_CHIP_ID ");
          _sb2.AppendLine("         INNER JOIN ( SELECT MIN(C.CH_DENOMINATION) AS DENOMINATION, C.CH_ISO_CODE, C.CH_CHIP_TYPE ");
          _sb2.AppendLine("                 FROM CHIPS AS C  ");
          _sb2.AppendLine("                 INNER JOIN CHIPS_SETS_CHIPS AS D ON C.CH_CHIP_ID= D.CSC_CHIP_ID ");
          _sb2.AppendLine("                 INNER JOIN CHIPS_SETS AS E ON E.CHS_CHIP_SET_ID = D.CSC_SET_ID ");
          _sb2.AppendLine("                 WHERE (C.CH_DENOMINATION >= 1 OR C.CH_ISO_CODE = 'X02') ");
          _sb2.AppendLine("                 AND E.CHS_ALLOWED = 1  ");
          _sb2.AppendLine("                 GROUP BY C.CH_ISO_CODE, C.CH_CHIP_TYPE ");
          _sb2.AppendLine("                 ) AS H ON H.CH_ISO_CODE = B.CH_ISO_CODE AND H.CH_CHIP_TYPE = B.CH_CHIP_TYPE AND H.DENOMINATION = B.CH_DENOMINATION ");
          _sb2.AppendLine("         GROUP BY B.CH_ISO_CODE, B.CH_CHIP_TYPE, B.CH_DENOMINATION ");
          _sb2.AppendLine("          ) )");

        }
        else
        {
          // Outside Enabled mode, non-gaming-table operations require both the set and the chip to
          // be allowed; since CH_ALLOWED must then be 1, sets with no matching chip are dropped as
          // well. Gaming-table operations keep every set and chip.
          if (OperationType != CageOperationType.FromGamingTable)
          {
            _sb2.AppendLine("   AND   CHS_ALLOWED = 1 ");
            _sb2.AppendLine("   AND   CH_ALLOWED = 1 ");
          }
        }

        // EnabledIncludeBanks applies the same currency filter as Enabled but leaves the chip list
        // as the branch above set it, so chips are not cut to one per type.
        if (ShowDenominations == ShowDenominationsMode.EnabledIncludeBanks)
        {
          if (OperationType == CageOperationType.FromGamingTable)
          {
            _sb1.AppendLine("  AND ( CGC_DENOMINATION IN (" + Cage.COINS_CODE + "," + CageDenomination.CHIPS_ALTERNATIVE_AMOUNT.ToString() + "," + CageDenomination.BANK_CHECK.ToString() + "," + CageDenomination.TYPE_CASH.ToString() + ")");
            _sb1.AppendLine("  OR CGC_DENOMINATION = " + Cage.TICKETS_CODE + " AND CGC_ISO_CODE = '" + EscapeSqlLiteral(GeneralParam.GetString("RegionalOptions", "CurrencyISOCode", "MXN")) + "' )");
          }
          else
          {
            _sb1.AppendLine("  AND   CGC_DENOMINATION = " + Cage.COINS_CODE);
          }
        }

        // Cashier and to-terminal operations also bring in the negative denominations of the
        // configured currency ISO code, except bank card, unless the mode is ForeignExchange.
        // This OR sits beside every earlier AND, so the group repeats the visibility, ISO code
        // and ticket filters that these rows must also pass.
        if (ShowDenominations != ShowDenominationsMode.ForeignExchange && (OperationType == CageOperationType.FromCashier || OperationType == CageOperationType.ToTerminal))
        {
          _sb1.AppendLine("   OR ( CGC_ISO_CODE = '" + EscapeSqlLiteral(GeneralParam.GetString("RegionalOptions", "CurrencyISOCode", "MXN")) + "'");
          _sb1.AppendLine("  AND   CGC_DENOMINATION < 0");
          _sb1.AppendLine("  AND   CGC_CAGE_VISIBLE = 1");
          if (!String.IsNullOrEmpty(IsoCode))
          {
            _sb1.AppendLine("  AND   CGC_ISO_CODE = '" + IsoCode + "'");
          }
          if (!WELVOLIA.Common.TITO.Utils.IsTitoMode())
          {
            _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + Cage.TICKETS_CODE.ToString());
          }
          _sb1.AppendLine("  AND   CGC_DENOMINATION <> " + CageDenomination.BANK_CARD + " )");
        }
      }

      // This ORDER BY follows the chip SELECT but sorts the whole union, since a UNION takes one
      // ORDER BY at its end: by order number, ISO code, type and chip set, with denominations from
      // highest down.
      _sb2.AppendLine(" ORDER BY N ASC, ISO_CODE ASC, TYPE ASC, CHIP_SET_ID ASC, DENOMINATION DESC, CHIP_ID ASC");
      // UNION also drops any row identical to another one in all ten columns.
      _sb1.AppendLine(" UNION ");
      _sb1.AppendLine(_sb2.ToString());

      return _sb1.ToString();
    }//GetSqlInitCurrencyData
    #endregion

    #region Private methods

    /// <summary>
    /// Doubles the single quotes of a value written into a SQL text literal
    /// </summary>
    /// <returns>String. The escaped value</returns>
    private static String EscapeSqlLiteral(String Value)
    {
      // Doubling each quote keeps a value such as a'b inside its literal as a''b. A null value is
      // returned as null, and string concatenation then writes it as nothing.
      return (Value == null) ? null : Value.Replace("'", "''");
    }//EscapeSqlLiteral
    #endregion

  }
}
