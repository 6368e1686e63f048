namespace Bralavia.Business.Cage.Adapters.DataAccess.Queries
{
   using System;
   using System.Text;
   using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
   using Bralavia.Constants.Legacy;
   using FileCollection = Bralavia.Constants.Legacy.FileCollection;

   /// <summary>
   /// All Queries that applies to Soft_Count. Database level.
   /// </summary>
   public class SoftCountQuery : BaseQuery, ISoftCountQuery
   {
      /// <summary>
      /// Keeps track of the invalid number of tickets.
      /// </summary>
      /// <param name="softCountId">Current Soft Count ID.</param>
      /// <param name="userId">User Id who is inserting tickets.</param>
      /// <param name="ticketNumber">Ticket invalid</param>
      /// <param name="rowFileId">The Id of the file, it can be a file id cash file or tickets file.</param>
      /// <returns></returns>
      public string InsertInvalidTicket(Int64 softCountId,
                                        Int64 userId,
                                        string ticketNumber,
                                        string rowFileId)
      {
         // The import date comes from the database clock through getdate(), so no date parameter
         // is bound. The four values are bound by the caller as named parameters and never spliced
         // into the text.
         string sql = @"INSERT INTO [tickets_invalid_validation]
           ([tiv_import_date]
           ,[tiv_soft_count_id]
           ,[tiv_user_import]
           ,[tiv_ticket_number]
           ,[tiv_row_file_id])
     VALUES
           (getdate()
           ,@softCountId
           ,@userId
           ,@ticketNumber
           ,@rowFileId)";
         return sql;
      }

      /// <summary>
      /// Keeps track of the state of teh soft count.
      /// </summary>
      /// <returns></returns>
      public string GetSoftCountStatus()
      {
         StringBuilder sb = new StringBuilder();

         // The query reads SC_DATA with the status so the caller can look at the stored XML
         // without a second round trip. If no row has SC_ID = @pId, the result set is empty.
         sb.AppendLine("   SELECT   SC_STATUS    ");
         sb.AppendLine("          , SC_DATA      ");
         sb.AppendLine("     FROM   SOFT_COUNTS  ");
         sb.AppendLine("    WHERE   SC_ID = @pId ");

         return sb.ToString();
      }

      /// <summary>
      /// Updates the SC_PARTIAL_TYPE if the type is unknown.
      /// Sets the SoftCount to Pending in the TITOTicketCreation.
      /// </summary>
      /// <returns></returns>
      /// <remarks>
      ///         @PARTIALUNKNOW and check condition in Update with EgmType
      ///         We are waiting for the two files of IBC, because the expiration could be different. 
      ///	No importa el orden en el que reciba los 2 archivos, si recibe el de tickets primero con pase de efectivo lo que tiene que hacer
      ///	es simplemente actualizar tipo=desconocido y seg√∫n llegue ya el archivo de efectivo, el mismo proceso lo recalcular√°. Es IMPORTANTE
      ///	que esto de forma que no tengamos que tocar el datasource para que se recalcule el total de efectivo. Me explico m√°s: Si lleg√≥ EXCEL
      ///	antes que el archivo de efectivo, tendr√≠amos que:
      ///	1) Actualizar SC_STATUS a PENDIENTE.
      ///	2) Recalcular los datos de tickets (llamando a IBC_Tickets_TITO)
      ///	3) Guardarse en SC_PARTIAL_TYPE un VALOR TEMPORAL, por ejemplo "Unknown". El tipo original del archivo, p.e. 3, NO LO GUARDARIAMOS
      ///		AL PRINCIPIO. Solo se guardar√≠a despu√©s de los pasos 4 y 5.
      ///	4) Todo el resto de pasos que hace el proceso, sin cambios.
      ///	5) Una vez llegue el archivo de Cash, se recalcula de nuevo 1 y 2, y all√≠ ya guardaremos SC_PARTIAL_TYPE = Original.
      /// </remarks>
      public string GetSetSoftCountToPending()
      {
         StringBuilder sb = new StringBuilder();

         // The first SELECT decides which branch runs. @PARTIALUNKNOWN is 1 only when
         // SC_PARTIAL_TYPE is 3 and at least one file id is null or zero, meaning only one of the
         // two files has arrived. If no row matches @pIdSoftCount, the variable stays NULL, the IF
         // test fails and the ELSE branch runs.
         sb.AppendLine("    DECLARE   @PARTIALUNKNOWN INT                          ");
         sb.AppendLine("     SELECT   @PARTIALUNKNOWN =                            ");
         // The literal 3 here and @pPartialCashNTickets further down must name the same partial
         // type. If they disagree, the first branch can run and update nothing.
         sb.AppendLine("            ( CASE WHEN SC_PARTIAL_TYPE = 3                ");
         sb.AppendLine("                        AND ( ISNULL(SC_FILE1_ID, 0) = 0   ");
         sb.AppendLine("                           OR ISNULL(SC_FILE2_ID, 0) = 0 ) ");
         sb.AppendLine("                   THEN 1 ELSE 0  END )                    ");
         sb.AppendLine("       FROM   SOFT_COUNTS                                  ");
         sb.AppendLine("      WHERE   SC_ID = @pIdSoftCount                        ");

         sb.AppendLine("    IF @PARTIALUNKNOWN = 1                                 ");
         sb.AppendLine("    BEGIN                                                  ");
         // While the second file is missing, the count moves from @pPreviousStatus to
         // @pNewStatus and its partial type is swapped to @pPartialUnknown until the other file
         // arrives.
         sb.AppendLine("     UPDATE   SOFT_COUNTS                                  ");
         sb.AppendLine("        SET   SC_PARTIAL_TYPE = @pPartialUnknown           ");
         sb.AppendLine("            , SC_STATUS = @pNewStatus                      ");
         sb.AppendLine("      WHERE   SC_ID = @pIdSoftCount                        ");
         sb.AppendLine("        AND   SC_STATUS = @pPreviousStatus                 ");
         sb.AppendLine("        AND   SC_PARTIAL_TYPE = @pPartialCashNTickets      ");
         sb.AppendLine("        AND ( ISNULL(SC_FILE1_ID, 0) = 0                   ");
         sb.AppendLine("         OR   ISNULL(SC_FILE2_ID, 0) = 0 )                 ");
         sb.AppendLine("    END                                                    ");
         sb.AppendLine("    ELSE                                                   ");
         sb.AppendLine("    BEGIN                                                  ");
         // The status moves only from @pPreviousStatus to @pNewStatus. If the row is in any other
         // state, zero rows change, so a repeated or out-of-order call has no effect.
         sb.AppendLine("     UPDATE   SOFT_COUNTS                                  ");
         sb.AppendLine("        SET   SC_STATUS = @pNewStatus                      ");
         sb.AppendLine("      WHERE   SC_ID = @pIdSoftCount                        ");
         sb.AppendLine("        AND   SC_STATUS = @pPreviousStatus                 ");
         sb.AppendLine("    END                                                    ");

         return sb.ToString();
      }

      /// <summary>
      /// Gets a list with the EGM and the target money collection guids that need to be erased.
      /// Depends on the RFID Tickets.
      /// </summary>
      /// <returns></returns>
      public string GetTargetMoneyCollections()
      {
         StringBuilder sb = new StringBuilder();

         // @MoneyCollectionId is declared but never used. The query returns one row per
         // /ArrayOfSoftCount/SoftCount node in sc_data. If sc_data is NULL or no row matches @pId,
         // @XML is NULL and the result is empty.
         sb.Append(@"   
                           DECLARE @XML XML
							   DECLARE @MoneyCollectionId BIGINT
							   SELECT @XML = sc_data FROM soft_counts WHERE sc_id = @pId

								SELECT
									T.N.value('m_soft_count_machine_id[1]', 'varchar(100)') AS EGM,
									T.N.value('m_target_collection_id[1]', 'bigint') AS MC
								FROM @XML.nodes('/ArrayOfSoftCount/SoftCount') as T(N)
				");

         return sb.ToString();
      }

      /// <summary>
      /// Load A New SoftCount in DB.
      /// It is impossible to know whether the instruction of inserting an IMPORTED_FILE will be executed at all,
      /// therefore we should wait the method invocation to retrieve the number of queries to execute.
      /// </summary>
      /// <param name="File1Name"> File name for the collection collected files.</param>
      /// <param name="File2Name"> File name for the collection collected files.</param>      
      /// <param name="NumQuerys"> Number of querys that the import file procedure executed.</param>
      /// <returns></returns>
      public string InsertNewSoftCount(String File1Name, string File2Name, out int NumQuerys)
      {
         StringBuilder sb;

         // NumQuerys counts the INSERT statements in the batch, so that the caller can compare it
         // with the rows it expects to be affected. With both names given it is 3; with one name
         // it is 2; with none it is 1, the SOFT_COUNTS insert alone.
         NumQuerys = 0;
         sb = new StringBuilder();

         // An empty or null file name leaves out that file's insert entirely. In that case
         // @pIdFile1 keeps whatever value the caller bound, and that value is what SC_FILE1_ID
         // receives.
         if (!String.IsNullOrEmpty(File1Name))
         {
            NumQuerys++;
            sb.AppendLine("INSERT INTO  IMPORTED_FILES           ");
            sb.AppendLine("   \t\t\t    (IF_NAME                  ");
            sb.AppendLine("   \t\t\t   , IF_TYPE                  ");
            sb.AppendLine("   \t\t\t   , IF_IMPORT_DATETIME       ");
            sb.AppendLine("   \t\t\t   , IF_FILE_CONTENT)         ");
            sb.AppendLine("   \t VALUES                           ");
            sb.AppendLine("   \t\t\t    (@pNameFile1              ");
            sb.AppendLine("   \t\t\t   , @pTypeFile1              ");
            sb.AppendLine("   \t\t\t   , GETDATE()                ");
            sb.AppendLine("   \t\t\t   , @pFile1)                 ");
            // scope_identity() returns the IF_ID generated by the insert just above in the same
            // scope. Each SET must therefore follow its own INSERT, or the wrong id would be
            // stored.
            sb.AppendLine("   \t   SET @pIdFile1 = scope_identity()");
         }

         if (!String.IsNullOrEmpty(File2Name))
         {
            NumQuerys++;
            sb.AppendLine("INSERT INTO  IMPORTED_FILES           ");
            sb.AppendLine("   \t\t\t    (IF_NAME                  ");
            sb.AppendLine("   \t\t\t   , IF_TYPE                  ");
            sb.AppendLine("   \t\t\t   , IF_IMPORT_DATETIME       ");
            sb.AppendLine("   \t\t\t   , IF_FILE_CONTENT)         ");
            sb.AppendLine("     VALUES                           ");
            sb.AppendLine("   \t\t\t    (@pNameFile2              ");
            sb.AppendLine("   \t\t\t   , @pTypeFile2              ");
            sb.AppendLine("   \t\t\t   , GETDATE()                ");
            sb.AppendLine("   \t\t\t   , @pFile2)                 ");
            sb.AppendLine("   \t\t SET @pIdFile2 = scope_identity()");
         }

         // The SOFT_COUNTS row is always inserted last, so that @pIdFile1 and @pIdFile2 already
         // hold the new file ids. @pSoftCountId is expected to be an output parameter that returns
         // the new SC_ID.
         NumQuerys++;
         sb.AppendLine("                                      ");
         sb.AppendLine("INSERT INTO SOFT_COUNTS               ");
         sb.AppendLine("           (SC_TYPE                   ");
         sb.AppendLine("           ,SC_NAME                   ");
         sb.AppendLine("           ,SC_IMPORT_DATETIME        ");
         sb.AppendLine("           ,SC_IMPORT_USER_ID         ");
         sb.AppendLine("           ,SC_STATUS                 ");
         sb.AppendLine("           ,SC_FILE1_ID               ");
         sb.AppendLine("           ,SC_FILE2_ID               ");
         sb.AppendLine("           ,SC_WORKING_DAY            ");
         sb.AppendLine("           ,SC_DATA                   ");
         sb.AppendLine("           ,SC_MONEY_COLLECTIONS      ");
         sb.AppendLine("           ,SC_WARNINGS_ERRORS        ");
         sb.AppendLine("           ,SC_PARTIAL_TYPE           ");
         sb.AppendLine("           ,SC_ISO_CODE               ");
         sb.AppendLine("           )                          ");
         sb.AppendLine("     VALUES                           ");
         sb.AppendLine("           (                          ");
         sb.AppendLine("             @pType                   ");
         sb.AppendLine("            ,@pName                   ");
         sb.AppendLine("            ,@pImportDate             ");
         sb.AppendLine("            ,@pImportUserId           ");
         sb.AppendLine("            ,@pStatus                 ");
         sb.AppendLine("            ,@pIdFile1                ");
         sb.AppendLine("            ,@pIdFile2                ");
         sb.AppendLine("            ,@pWorkingDay             ");
         sb.AppendLine("            ,@pXmlData                ");
         sb.AppendLine("            ,@pXmlMoneyCollections    ");
         sb.AppendLine("            ,@pXmlWarning             ");
         sb.AppendLine("            ,@pPartialType            ");
         sb.AppendLine("            ,@pCurrency               ");
         sb.AppendLine("           )                          ");
         sb.AppendLine("         SET   @pSoftCountId = SCOPE_IDENTITY()   ");

         return sb.ToString();

      } // InsertNewSoftCount

      /// <summary>
      /// Update an existing SoftCount in DB.
      /// It is impossible to know whether the instruction of inserting an IMPORTED_FILE will be executed at all,
      /// therefore we should wait the method invocation to retrieve the number of queries to execute.
      /// </summary>
      /// <param name="File1Name"> File name for the collection collected files.</param>
      /// <param name="File2Name"> File name for the collection collected files.</param>            
      /// <param name="NumQuerys"> Number of querys that the import file procedure executed.</param>
      /// <returns></returns>
      public string UpdateSoftCount(String File1Name, String File2Name, Int64 File1Id, Int64 File2Id, out Int32 NumQuerys)
      {
         StringBuilder _sb;

         NumQuerys = 0;
         _sb = new StringBuilder();

         // A new IMPORTED_FILES row is inserted only when a name is given and the count has no
         // file id yet. In every other case @pIdFile1 is reloaded from the stored SC_FILE1_ID,
         // which keeps the value the later UPDATE writes for this file.
         if (!String.IsNullOrEmpty(File1Name) && File1Id == 0)
         {
            NumQuerys++;
            _sb.AppendLine("INSERT INTO  IMPORTED_FILES                  ");
            _sb.AppendLine("   \t\t\t    (IF_NAME                         ");
            _sb.AppendLine("   \t\t\t   , IF_TYPE                         ");
            _sb.AppendLine("   \t\t\t   , IF_IMPORT_DATETIME              ");
            _sb.AppendLine("   \t\t\t   , IF_FILE_CONTENT)                ");
            _sb.AppendLine("   \t VALUES                                  ");
            _sb.AppendLine("   \t\t\t    (@pNameFile1                     ");
            _sb.AppendLine("   \t\t\t   , @pTypeFile1                     ");
            _sb.AppendLine("   \t\t\t   , GETDATE()                       ");
            _sb.AppendLine("   \t\t\t   , @pFile1)                        ");
            _sb.AppendLine("   \t   SET   @pIdFile1 = scope_identity()    ");
         }
         else
         {
            _sb.AppendLine("       SET   @pIdFile1 =                     ");
            _sb.AppendLine("            (SELECT   SC_FILE1_ID            ");
            _sb.AppendLine("               FROM   SOFT_COUNTS            ");
            _sb.AppendLine("              WHERE   SC_ID = @pSoftCountId) ");
         }

         if (!String.IsNullOrEmpty(File2Name) && File2Id == 0)
         {
            NumQuerys++;
            _sb.AppendLine("INSERT INTO  IMPORTED_FILES                  ");
            _sb.AppendLine("   \t\t\t    (IF_NAME                         ");
            _sb.AppendLine("   \t\t\t   , IF_TYPE                         ");
            _sb.AppendLine("   \t\t\t   , IF_IMPORT_DATETIME              ");
            _sb.AppendLine("   \t\t\t   , IF_FILE_CONTENT)                ");
            _sb.AppendLine("     VALUES                                  ");
            _sb.AppendLine("   \t\t\t    (@pNameFile2                     ");
            _sb.AppendLine("   \t\t\t   , @pTypeFile2                     ");
            _sb.AppendLine("   \t\t\t   , GETDATE()                       ");
            _sb.AppendLine("   \t\t\t   , @pFile2)                        ");
            _sb.AppendLine("   \t\t SET   @pIdFile2 = scope_identity()    ");
         }
         else
         {
            _sb.AppendLine("       SET   @pIdFile2 =                     ");
            _sb.AppendLine("            (SELECT   SC_FILE2_ID            ");
            _sb.AppendLine("               FROM   SOFT_COUNTS            ");
            _sb.AppendLine("              WHERE   SC_ID = @pSoftCountId) ");
         }

         // This counter is incremented for the UPDATE as well. With File1Id = 5 and File2Id = 0
         // plus both names given, NumQuerys ends up as 2: one insert for file 2 and one update.
         NumQuerys++;
         _sb.AppendLine("UPDATE   SOFT_COUNTS                                                                        ");
         _sb.AppendLine("   SET   SC_TYPE = @pType                                                                   ");
         _sb.AppendLine("       , SC_NAME = @pName                                                                   ");
         _sb.AppendLine("       , SC_STATUS = @pStatus                                                               ");
         _sb.AppendLine("       , SC_WORKING_DAY = @pWorkingDay                                                      ");
         _sb.AppendLine("       , SC_DATA = @pXmlData                                                                ");
         _sb.AppendLine("       , SC_MONEY_COLLECTIONS = @pXmlMoneyCollections                                       ");
         _sb.AppendLine("       , SC_WARNINGS_ERRORS = @pXmlWarning                                                  ");
         // A zero @pCageSession or @pUserId means "leave as is", so a non-collecting update does
         // not clear the collection date, user or session. Any non-zero cage session also stamps
         // the collection time with GETDATE().
         _sb.AppendLine("       , SC_COLLECTION_DATETIME = CASE WHEN @pCageSession = 0 THEN SC_COLLECTION_DATETIME   ");
         _sb.AppendLine("                            ELSE GETDATE() END                                              ");
         _sb.AppendLine("       , SC_COLLECTION_USER_ID = CASE WHEN @pUserId = 0 THEN SC_COLLECTION_USER_ID          ");
         _sb.AppendLine("                            ELSE @pUserId END                                               ");
         _sb.AppendLine("       , SC_CAGE_SESSION_ID = CASE WHEN @pCageSession = 0 THEN SC_CAGE_SESSION_ID           ");
         _sb.AppendLine("                            ELSE @pCageSession END                                          ");
         _sb.AppendLine("       , SC_TOTAL_BILLS = @pTotalBills                                                      ");
         _sb.AppendLine("       , SC_TOTAL_TICKETS = @pTotalTickets                                                  ");
         // A file id that is already set is never overwritten. Only a NULL slot is filled, so a
         // second import cannot replace a file that is already linked. A stored 0 is not NULL, so
         // a slot holding 0 is not filled here.
         _sb.AppendLine("       , SC_FILE1_ID = CASE WHEN SC_FILE1_ID IS NULL THEN @pIdFile1                         ");
         _sb.AppendLine("                            ELSE SC_FILE1_ID END                                            ");
         _sb.AppendLine("       , SC_FILE2_ID = CASE WHEN SC_FILE2_ID IS NULL THEN @pIdFile2                         ");
         _sb.AppendLine("                            ELSE SC_FILE2_ID END                                            ");
         _sb.AppendLine("       , SC_PARTIAL_TYPE = @pPartialType                                                    ");
         _sb.AppendLine("       , SC_ISO_CODE = @pCurrency                                                           ");
         _sb.AppendLine(" WHERE   SC_ID = @pSoftCountId                                                              ");

         return _sb.ToString();

      } // UpdateSoftcount


      public string LoadSoftCount()
      {
         StringBuilder _sb;

         _sb = new StringBuilder();

         // The LEFT JOINs keep a count that has only one file, or none. In that case the IF1_* or
         // IF2_* columns come back NULL.
         _sb.AppendLine(" SELECT   SC_NAME                ");
         _sb.AppendLine("        , SC_IMPORT_DATETIME     ");
         _sb.AppendLine("        , SC_IMPORT_USER_ID      ");
         _sb.AppendLine("        , SC_COLLECTION_DATETIME ");
         _sb.AppendLine("        , SC_COLLECTION_USER_ID  ");
         _sb.AppendLine("        , SC_TOTAL_BILLS         ");
         _sb.AppendLine("        , SC_TOTAL_TICKETS       ");
         _sb.AppendLine("        , SC_DELETE_DATETIME     ");
         _sb.AppendLine("        , SC_DELETE_USER_ID      ");
         _sb.AppendLine("        , SC_STATUS              ");
         _sb.AppendLine("        , SC_WORKING_DAY         ");
         _sb.AppendLine("        , SC_CAGE_SESSION_ID     ");
         _sb.AppendLine("        , SC_DATA                ");
         _sb.AppendLine("        , SC_MONEY_COLLECTIONS   ");
         _sb.AppendLine("        , SC_WARNINGS_ERRORS     ");
         _sb.AppendLine("        , IF1.IF_NAME IF1_NAME     ");
         _sb.AppendLine("        , IF2.IF_NAME IF2_NAME     ");
         _sb.AppendLine("        , IF1.IF_FILE_CONTENT IF1_FILE     ");
         _sb.AppendLine("        , IF2.IF_FILE_CONTENT IF2_FILE     ");
         _sb.AppendLine("        , SC_PARTIAL_TYPE        ");
         _sb.AppendLine("        , SC_FILE1_ID            ");
         _sb.AppendLine("        , SC_FILE2_ID            ");
         _sb.AppendLine("        , SC_ISO_CODE            ");
         _sb.AppendLine("   FROM   SOFT_COUNTS            ");
         _sb.AppendLine("   LEFT JOIN   IMPORTED_FILES IF1   ON SC_FILE1_ID = IF1.IF_ID         ");
         _sb.AppendLine("   LEFT JOIN   IMPORTED_FILES IF2   ON SC_FILE2_ID = IF2.IF_ID         ");
         _sb.AppendLine("  WHERE   SC_ID = @pSoftCountId  ");

         return _sb.ToString();

      } // LoadSoftCount

      /// <summary>
      /// Specifics the Query for Deleting data.
      /// </summary>
      /// <param name="File1">File 1 for tickets and bills.</param>
      /// <param name="File2">File 2 for tickets and bills.</param>
      /// <param name="PartialType">Specifies the type of collection: full, bills/tickets or trx/tickets.</param>
      /// <returns></returns>
      public string DeleteSoftCount(long File1, long File2, FileCollection.PartialCollectionType PartialType)
      {
         StringBuilder _sb;

         _sb = new StringBuilder();

         // Any partial type above FULL takes this branch. The file ids that are present decide
         // whether the whole count is marked deleted or only one of its two halves is dropped.
         if (PartialType > FileCollection.PartialCollectionType.FULL)
         {
            // With only one file linked, there is nothing left to keep, so the whole count is
            // marked deleted. Unlike the FULL branch, this update has no previous-status guard.
            if (File1 == 0 || File2 == 0)
            {
               _sb.AppendLine("    UPDATE    SOFT_COUNTS                                               ");
               _sb.AppendLine("       SET    SC_STATUS = @pStatusDeleted                               ");
               _sb.AppendLine("            , SC_DELETE_DATETIME = GETDATE()                            ");
               _sb.AppendLine("            , SC_DELETE_USER_ID = @pScrDeletedUserId                    ");
               _sb.AppendLine("     WHERE    SC_ID = @pScrId                                           ");
            }
            else if (File1 > File2)
            {
               _sb.AppendLine("    UPDATE    SOFT_COUNTS                                               ");
               _sb.AppendLine("       SET    SC_STATUS = @pStatusCollected                             ");
               _sb.AppendLine("            , SC_TOTAL_BILLS = 0                                        ");
               _sb.AppendLine("            , SC_FILE1_ID = NULL                                        ");
               _sb.AppendLine("            , SC_PARTIAL_TYPE = @pPartialCollectionTypeOnlyTickets      ");
               _sb.AppendLine("            , SC_DATA = @pData                                          ");
               _sb.AppendLine("     WHERE    SC_ID = @pScrId                                           ");
            }
            else if (File1 < File2)
            {
               _sb.AppendLine("    UPDATE    SOFT_COUNTS                                               ");
               _sb.AppendLine("       SET    SC_STATUS = @pStatusCollected                             ");
               _sb.AppendLine("            , SC_TOTAL_TICKETS = 0                                      ");
               _sb.AppendLine("            , SC_FILE2_ID = NULL                                        ");
               _sb.AppendLine("            , SC_PARTIAL_TYPE = @pPartialCollectionTypeOnlyCash         ");
               _sb.AppendLine("            , SC_DATA = @pData                                          ");
               _sb.AppendLine("     WHERE    SC_ID = @pScrId                                           ");
            }
         }
         else
         {
            // A full count is deleted only while it is in one of the two allowed previous
            // statuses. In any other status, zero rows change.
            _sb.AppendLine("    UPDATE    SOFT_COUNTS                                                 ");
            _sb.AppendLine("       SET    SC_STATUS = @pStatusDeleted                                 ");
            _sb.AppendLine("            , SC_DELETE_DATETIME = GETDATE()                              ");
            _sb.AppendLine("            , SC_DELETE_USER_ID = @pScrDeletedUserId                      ");
            _sb.AppendLine("     WHERE    SC_ID = @pScrId                                             ");
            _sb.AppendLine("       AND  ( SC_STATUS = @pStatusPrev1                                   ");
            _sb.AppendLine("        OR    SC_STATUS = @pStatusPrev2 )                                 ");
         }

         return _sb.ToString();
      } // DeleteSoftCount

      /// <summary>
      /// Specifics the Query for Cancel collection.
      /// </summary>
      /// <param name="File1">File 1 for tickets and bills.</param>
      /// <param name="File2">File 2 for tickets and bills.</param>
      /// <param name="PartialType">Specifies the type of collection: full, bills/tickets or trx/tickets.</param>
      /// <returns></returns>
      public string CancelSoftCount(long File1, long File2, FileCollection.PartialCollectionType PartialType)
      {
         StringBuilder _sb;

         _sb = new StringBuilder();

         if (PartialType > FileCollection.PartialCollectionType.FULL)
         {
            if (File1 == 0 || File2 == 0)
            {
               // With a single file linked, only the total that belongs to the missing file is
               // reset to 0. The collection date, user and session are kept.
               if (File1 == 0 && File2 > 0) // Only Cash
               {
                  _sb.AppendLine("    UPDATE   SOFT_COUNTS                        ");
                  _sb.AppendLine("       SET   SC_STATUS              = @pStatus  ");
                  _sb.AppendLine("           , SC_TOTAL_TICKETS       = 0         ");
                  _sb.AppendLine("           , SC_DATA                = @pData    ");
                  _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount              ");
               }
               else if (File1 > 0 && File2 == 0) // Only tickets
               {
                  _sb.AppendLine("    UPDATE   SOFT_COUNTS                        ");
                  _sb.AppendLine("       SET   SC_STATUS              = @pStatus  ");
                  _sb.AppendLine("           , SC_TOTAL_BILLS         = 0         ");
                  _sb.AppendLine("           , SC_DATA                = @pData    ");
                  _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount              ");
               }
               else // File1 == 0 && File2 == 0  // is read from excel
               {
                  // With neither file linked, the collection is undone completely, the same way as
                  // a plain collection, including the previous-status guard.
                  _sb.AppendLine("    UPDATE   SOFT_COUNTS                        ");
                  _sb.AppendLine("       SET   SC_STATUS              = @pStatus  ");
                  _sb.AppendLine("           , SC_COLLECTION_DATETIME = NULL      ");
                  _sb.AppendLine("           , SC_COLLECTION_USER_ID  = NULL      ");
                  _sb.AppendLine("           , SC_TOTAL_BILLS         = NULL      ");
                  _sb.AppendLine("           , SC_TOTAL_TICKETS       = NULL      ");
                  _sb.AppendLine("           , SC_CAGE_SESSION_ID     = NULL      ");
                  _sb.AppendLine("           , SC_DATA                = @pData    ");
                  _sb.AppendLine("           , SC_MONEY_COLLECTIONS   = @pMoney   ");
                  _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount              ");
                  _sb.AppendLine("       AND   SC_STATUS = @pStatusPrev           ");
               }
            }
            else if (File1 > File2)
            {
               _sb.AppendLine("    UPDATE   SOFT_COUNTS                          ");
               _sb.AppendLine("       SET   SC_STATUS              = @pStatus    ");
               _sb.AppendLine("           , SC_TOTAL_BILLS         = 0           ");
               _sb.AppendLine("           , SC_DATA                = @pData      ");
               _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount                ");
            }
            else if (File1 < File2)
            {
               _sb.AppendLine("    UPDATE   SOFT_COUNTS                          ");
               _sb.AppendLine("       SET   SC_STATUS              = @pStatus    ");
               _sb.AppendLine("           , SC_TOTAL_TICKETS       = 0           ");
               _sb.AppendLine("           , SC_DATA                = @pData      ");
               _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount                ");
            }
         }
         else // Plain collection
         {
            // A plain collection is reverted by nulling every collection field, and only from
            // @pStatusPrev. This stops a second cancel, or a cancel from an unexpected state, from
            // taking effect.
            _sb.AppendLine("    UPDATE   SOFT_COUNTS                            ");
            _sb.AppendLine("       SET   SC_STATUS              = @pStatus      ");
            _sb.AppendLine("           , SC_DATA                = @pData        ");
            _sb.AppendLine("           , SC_COLLECTION_DATETIME = NULL          ");
            _sb.AppendLine("           , SC_COLLECTION_USER_ID  = NULL          ");
            _sb.AppendLine("           , SC_TOTAL_BILLS         = NULL          ");
            _sb.AppendLine("           , SC_TOTAL_TICKETS       = NULL          ");
            _sb.AppendLine("           , SC_CAGE_SESSION_ID     = NULL          ");
            _sb.AppendLine("           , SC_MONEY_COLLECTIONS   = @pMoney       ");
            _sb.AppendLine("     WHERE   SC_ID = @pIdSoftCount                  ");
            _sb.AppendLine("       AND   SC_STATUS = @pStatusPrev               ");
         }

         return _sb.ToString();
      }  // CancelSoftCount

      /// <summary>
      /// Keeps track of the update of data.
      /// </summary>
      /// <returns></returns>
      public string UpdateSoftCount()
      {
         StringBuilder _sb;

         _sb = new StringBuilder();

         _sb.AppendLine("    UPDATE   SOFT_COUNTS              ");
         _sb.AppendLine("       SET   SC_DATA = @pData         ");
         _sb.AppendLine("     WHERE   SC_ID   = @pIdSoftCount  ");

         return _sb.ToString();
      } // UpdateSoftCount

      /// <summary>
      /// Retrieves the collections based in a filter.
      /// Collected or CheckBoxes.
      /// </summary>
      /// <param name="OptDailyCageSession">Soft Count in a daily cage session OR</param>
      /// <param name="OptCollected">Collected soft counts.</param>
      /// <returns></returns>
      public string GetSoftCountByFilter(bool OptDailyCageSession, bool OptCollected)
      {
         StringBuilder _sb;

         _sb = new StringBuilder();

         _sb.AppendLine("    SELECT    SC.SC_ID                                                                          ");
         _sb.AppendLine("            , SC.SC_NAME                                                                        ");
         _sb.AppendLine("            , SC.SC_STATUS                                                                      ");
         _sb.AppendLine("            , SC.SC_IMPORT_DATETIME                                                             ");
         _sb.AppendLine("            , GU_IMPORT.GU_FULL_NAME AS 'GU_USERNAME_IMPORT'                                    ");               
         _sb.AppendLine("            , SC.SC_COLLECTION_DATETIME                                                         ");
         _sb.AppendLine("            , GU_COLLECT.GU_FULL_NAME AS 'GU_USERNAME_COLLECT'                                  ");
         _sb.AppendLine("            , SC.SC_WORKING_DAY                                                                 ");
         _sb.AppendLine("            , CS.CGS_SESSION_NAME                                                               ");
         _sb.AppendLine("            , CS.CGS_CAGE_SESSION_ID                                                            ");
         _sb.AppendLine("            , SC.SC_TOTAL_BILLS                                                                 ");
         _sb.AppendLine("            , SC.SC_TOTAL_TICKETS                                                               ");
         _sb.AppendLine("            , SC.SC_FILE1_ID                                                                    ");
         _sb.AppendLine("            , SC.SC_FILE2_ID                                                                    ");
         // A NULL partial type is reported as 0, so the caller always gets an integer.
         _sb.AppendLine("            , ISNULL(SC.SC_PARTIAL_TYPE, 0) AS SC_PARTIAL_TYPE                                  ");
         _sb.AppendLine("            , SC.SC_ISO_CODE                                                                    ");
         _sb.AppendLine("            , CS.CGS_VAULT_ID                                                                   ");
         _sb.AppendLine("      FROM    SOFT_COUNTS SC                                                                    ");
         _sb.AppendLine(" LEFT JOIN    GUI_USERS GU_IMPORT                                                               ");
         _sb.AppendLine("        ON    GU_IMPORT.GU_USER_ID = SC.SC_IMPORT_USER_ID                                       ");
         _sb.AppendLine(" LEFT JOIN    GUI_USERS GU_COLLECT                                                              ");
         _sb.AppendLine("        ON    GU_COLLECT.GU_USER_ID = SC.SC_COLLECTION_USER_ID                                  ");

         // i.e. If CheckBox daily session is selected OR CheckBox collected OR both, there will be an inner join cage session
         // i.e. If CheckBox daily session is not selected AND CheckBox collected is not selected AND checkbox not daily cage session is selected there will be a left join cage session
         if (OptDailyCageSession | OptCollected)
         {
            _sb.AppendLine("  INNER JOIN CAGE_SESSIONS CS                                                                 ");
            _sb.AppendLine("            ON SC.SC_CAGE_SESSION_ID = CS.CGS_CAGE_SESSION_ID                                 ");
         }
         else
         {
            _sb.AppendLine("  LEFT JOIN CAGE_SESSIONS CS                                                                  ");
            _sb.AppendLine("            ON SC.SC_CAGE_SESSION_ID = CS.CGS_CAGE_SESSION_ID                                 ");
         }

         return _sb.ToString();
      } // GetSoftCountByFilter
   }

}
