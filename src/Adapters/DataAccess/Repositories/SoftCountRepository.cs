/*
 * Stores, reads and changes soft count records inside a caller-supplied SqlTransaction. Each
 * method gets its SQL text from the injected query builder, binds typed parameters, runs the
 * command, and turns reader rows into entities through the injected mapper. Every method catches
 * and logs its own exceptions and reports failure as false, 0 or a fallback status, so callers
 * never see the exception. SetSoftCountToPending, DeleteSoftCount, CancelSoftCount and the
 * three-argument UpdateSoftCount commit the transaction when exactly one row changes; the other
 * methods never commit. The transaction must therefore not be reused after one of those four
 * succeeds. GetTargetMoneyCollectionId keeps a per-instance lookup table between calls.
 */
namespace Bralavia.Business.Cage.Adapters.DataAccess.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Reflection;
    using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
    using Bralavia.Business.Cage.Adapters.DataAccess.Queries.Interfaces;
    using Bralavia.Business.Cage.Domain.Entities;
    using Bralavia.Business.Cage.UseCases.Interfaces;
    using Bralavia.Constants.Legacy.FileCollection;
    using Bralavia.Logger;

    public class SoftCountRepository : BaseRepository, ISoftCountRepository
    {
        /// <summary>
        /// Source of the SQL text for every command; some builders also take the input values or
        /// report the expected row count.
        /// </summary>
        private ISoftCountQuery Queries { get; }
        /// <summary>
        /// Turns the current reader row into status or soft count entities for GetSoftCountStatus
        /// and LoadSoftCount.
        /// </summary>
        private ISoftCountMapper Mappers { get; }

        /// <summary>
        /// Both collaborators are stored as given, with no null check; each public method uses at
        /// least one of them.
        /// </summary>
        public SoftCountRepository(ISoftCountQuery queries, ISoftCountMapper mappers)
        {
            this.Queries = queries;
            this.Mappers = mappers;
        }

        /// <summary>
        /// Insert Invalid Ticket 
        /// </summary>
        public bool InsertInvalidTicket(long softCountId, long userId, string ticketNumber, string rowFileId, SqlTransaction transaction)
        {
            try
            {
                // The SQL text is built from the values as passed, before the two strings are
                // shortened below.
                using (SqlCommand cmd = new SqlCommand(Queries.InsertInvalidTicket(softCountId, userId, ticketNumber, rowFileId), transaction.Connection, transaction ))
                {
                    // Keeps at most the first 50 characters, so a 60-character id is sent as its
                    // first 50; null stays null and is bound as a database null further down.
                    rowFileId = rowFileId != null ? (rowFileId.Length > 50 ? rowFileId.Substring(0, 50): rowFileId) : null;
                    cmd.Parameters.Add("@softCountId", SqlDbType.BigInt).Value = softCountId;
                    cmd.Parameters.Add("@userId", SqlDbType.BigInt).Value = userId;
                    // The ticket number gets the same 50-character cap, but it is not checked for
                    // null first.
                    cmd.Parameters.Add("@ticketNumber", SqlDbType.NVarChar).Value = ticketNumber.Length > 50 ? ticketNumber.Substring(0, 50) : ticketNumber;
                    // The cast to object gives both sides of ?? the same type, so either the
                    // string or DBNull.Value can be assigned.
                    cmd.Parameters.Add("@rowFileId", SqlDbType.NVarChar).Value = rowFileId ?? DBNull.Value as Object;

                    // Any positive count counts as success; zero affected rows falls through to
                    // false without a log entry.
                    if (cmd.ExecuteNonQuery() > 0)
                        return true;
                }
            }
            catch (Exception ex)
            {
                // The error is logged with the soft count id and swallowed, so the caller sees
                // only the false result.
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + softCountId);
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Gets the status of the select main collection/soft_count
        /// </summary>
        /// <param name="idSoftCount">Soft count identifier.</param>
        /// <param name="trx">Current transaction.</param>
        /// <param name="xml">Xml data.</param>
        /// <returns>The soft count main collection.</returns>
        public SoftCountStatus GetSoftCountStatus(long IdSoftCount, SqlTransaction trx, out string Xml)
        {
            // The out value stays empty unless a row is read and mapped.
            Xml = "";

            try
            {
                SoftCounStatusXml Data;

                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSoftCountStatus(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pId", SqlDbType.BigInt).Value = IdSoftCount;
                    using (SqlDataReader _reader = _sql_cmd.ExecuteReader())
                    {
                        // Only the first row is used; if there is no row or the mapper reports
                        // failure, the method falls through to the fallback status.
                        if (_reader.Read() && Mappers.MapperGetSoftCountStatus(_reader, out Data))
                        {
                            Xml = Data.XML;
                            return Data.Status;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + IdSoftCount);
                Log.Exception(ex);
            }

            // Deleted is returned for a missing row, a mapper failure or an exception alike, so
            // the caller cannot tell these apart from a record that is really deleted.
            return SoftCountStatus.Deleted;
        }

        /// <summary>
        /// Set the Collection to the status pending
        /// </summary>
        /// <param name="trx">Current transaction.</param>
        /// <param name="IdSoftCount">Collection Identifier.</param>
        /// <returns>True if the operation was successful.</returns>
        public bool SetSoftCountToPending(SqlTransaction trx, long IdSoftCount)
        {
            try
            {
                int rows;

                using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetSetSoftCountToPending(), trx.Connection, trx))
                {
                    _sql_cmd.Parameters.Add("@pIdSoftCount", SqlDbType.BigInt).Value = IdSoftCount;
                    // The enum codes are passed as parameters rather than written into the SQL;
                    // which rows they select or write is decided by the query text.
                    _sql_cmd.Parameters.Add("@pPartialUnknown", SqlDbType.Int).Value = PartialCollectionType.Unknown;
                    _sql_cmd.Parameters.Add("@pPartialCashNTickets", SqlDbType.Int).Value = PartialCollectionType.CashAndTickets;
                    _sql_cmd.Parameters.Add("@pNewStatus", SqlDbType.Int).Value = SoftCountStatus.Pending;
                    // The previous-status value Unknown, paired with the new status Pending, is
                    // what the statement is given to move a record from one status to the other.
                    _sql_cmd.Parameters.Add("@pPreviousStatus", SqlDbType.Int).Value = SoftCountStatus.Unknown;

                    rows = _sql_cmd.ExecuteNonQuery();
                }

                // Exactly one changed row is required; zero or several rows leave the transaction
                // uncommitted for the caller to handle.
                if (rows == 1)
                {
                    // Committing here ends the caller's transaction, so no other command may use
                    // it after this method returns true.
                    trx.Commit();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + IdSoftCount);
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Maps the text key read from the EGM column to the MC value, for the soft count held in
        /// TargetSoftCountId; it lives as long as this instance.
        /// </summary>
        private Dictionary<string, long> TargetMoneyCollections;
        private long TargetSoftCountId;
        public long GetTargetMoneyCollectionId(SqlTransaction trx, long SoftCountId, string MachineId)
        {
            long _result = 0;
            // A fresh DataTable is created on every call, even when the cached table is reused and
            // no query runs.
            DataTable _data = new DataTable();
            try
            {
                // An id of -1 returns 0 at once, without touching the cache or the database.
                if (SoftCountId == -1)
                    return _result;

                // The lookup table is filled for a soft count id and reused for later calls with
                // the same id while it holds any entry; another id rebuilds it. If a load returns
                // no rows, the table stays empty and is queried again on the next call.
                if (TargetMoneyCollections == null || TargetMoneyCollections.Keys.Count == 0 || TargetSoftCountId != SoftCountId)
                {
                    // The table and id are reset before the query runs, so if the query throws,
                    // the table is left empty under the new id and the next call loads it again.
                    TargetMoneyCollections = new Dictionary<string, long>();
                    TargetSoftCountId = SoftCountId;
                    using (SqlCommand _sql_cmd = new SqlCommand(Queries.GetTargetMoneyCollections(), trx.Connection, trx))
                    {
                        _sql_cmd.Parameters.Add("@pId", SqlDbType.BigInt).Value = SoftCountId;

                        SqlDataAdapter _data_adapter = new SqlDataAdapter(_sql_cmd);
                        // Fill opens no connection of its own here because the command already
                        // carries the transaction's open connection.
                        _data_adapter.Fill(_data);

                        if (_data != null && _data.Rows.Count > 0)
                        {
                            foreach (DataRow dr in _data.Rows)
                            {
                                // The MC column must come back as a 64-bit value for the cast to
                                // work. A repeated EGM value makes Add throw; the call then logs
                                // and returns 0, and the partly filled table is kept and reused by
                                // later calls for the same id.
                                TargetMoneyCollections.Add(dr["EGM"].ToString(), (long)dr["MC"]);
                            }
                        }
                    }
                }

                // A machine id that is not in the table leaves the result at 0, the default that
                // TryGetValue assigns.
                TargetMoneyCollections.TryGetValue(MachineId, out _result);
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + SoftCountId);
                Log.Exception(ex);
            }

            return _result;
        }

        /// <summary>
        /// Insert a new SoftCount in the DB
        /// </summary>
        public bool InsertNewSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {
            // Set by the query builder to the number of rows the statement should report; success
            // later requires an exact match.
            Int32 _row_affected = 0;
            try
            {
                SqlParameter _param_soft_count_id;
                SqlParameter _param_file1_id;
                SqlParameter _param_file2_id;

                // The builder sees which file names are present, so the file parameters bound
                // below line up with the text it returns.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.InsertNewSoftCount(SoftCountData.m_file1_name, SoftCountData.m_file2_name, out _row_affected), Trx.Connection, Trx))
                {
                    // File parameters are added only for a non-empty name; both files are always
                    // tagged as CSV.
                    if (!string.IsNullOrEmpty(SoftCountData.m_file1_name))
                    {
                        _sql_cmd.Parameters.Add("@pNameFile1", SqlDbType.VarChar).Value = SoftCountData.m_file1_name;
                        _sql_cmd.Parameters.Add("@pTypeFile1", SqlDbType.Int).Value = TypeImportedFiles.TypeCsv;
                        _sql_cmd.Parameters.Add("@pFile1", SqlDbType.VarBinary).Value = SoftCountData.m_file1_binary;
                    }

                    if (!string.IsNullOrEmpty(SoftCountData.m_file2_name))
                    {
                        _sql_cmd.Parameters.Add("@pNameFile2", SqlDbType.VarChar).Value = SoftCountData.m_file2_name;
                        _sql_cmd.Parameters.Add("@pTypeFile2", SqlDbType.Int).Value = TypeImportedFiles.TypeCsv;
                        _sql_cmd.Parameters.Add("@pFile2", SqlDbType.VarBinary).Value = SoftCountData.m_file2_binary;
                    }

                    // A true m_collection_gt flag stores the MoneyCollection type, otherwise
                    // MoneyApproved.
                    _sql_cmd.Parameters.Add("@pType", SqlDbType.Int).Value = SoftCountData.m_collection_gt ? TypeSoftCounts.MoneyCollection : TypeSoftCounts.MoneyApproved;
                    _sql_cmd.Parameters.Add("@pName", SqlDbType.VarChar).Value = SoftCountData.m_name;
                    _sql_cmd.Parameters.Add("@pImportUserId", SqlDbType.Int).Value = SoftCountData.m_import_user_id;
                    _sql_cmd.Parameters.Add("@pImportDate", SqlDbType.DateTime).Value = SoftCountData.m_import_datetime;
                    _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = SoftCountData.m_status;

                    _sql_cmd.Parameters.Add("@pWorkingDay", SqlDbType.DateTime).Value = SoftCountData.m_working_day;

                    _sql_cmd.Parameters.Add("@pXmlData", SqlDbType.Xml).Value = SoftCountData.m_xml_soft_count;
                    _sql_cmd.Parameters.Add("@pXmlMoneyCollections", SqlDbType.Xml).Value = SoftCountData.m_xml_money_collections;
                    _sql_cmd.Parameters.Add("@pXmlWarning", SqlDbType.Xml).Value = SoftCountData.m_xml_warning_errors;

                    _sql_cmd.Parameters.Add("@pPartialType", SqlDbType.Int).Value = SoftCountData.m_partial_type;

                    _sql_cmd.Parameters.Add("@pCurrency", SqlDbType.NVarChar).Value = SoftCountData.m_currency;

                    // The new soft count id and the two file ids come back through output
                    // parameters that the statement sets.
                    _param_soft_count_id = _sql_cmd.Parameters.Add("@pSoftCountId", SqlDbType.BigInt);
                    _param_soft_count_id.Direction = ParameterDirection.Output;

                    _param_file1_id = _sql_cmd.Parameters.Add("@pIdFile1", SqlDbType.BigInt);
                    _param_file1_id.Direction = ParameterDirection.Output;

                    _param_file2_id = _sql_cmd.Parameters.Add("@pIdFile2", SqlDbType.BigInt);
                    _param_file2_id.Direction = ParameterDirection.Output;

                    // The entity is updated only when the reported row count equals the builder's
                    // expected count; any other count returns false and leaves it unchanged.
                    if (_sql_cmd.ExecuteNonQuery() == _row_affected)
                    {
                        // The soft count id is converted directly, while a database null in either
                        // file id becomes 0 below, for example when no second file was sent.
                        SoftCountData.m_imported_soft_count_id = Convert.ToInt64(_param_soft_count_id.Value);
                        SoftCountData.m_file1_id = _param_file1_id.Value == DBNull.Value ? 0 : Convert.ToInt64(_param_file1_id.Value);
                        SoftCountData.m_file2_id = _param_file2_id.Value == DBNull.Value ? 0 : Convert.ToInt64(_param_file2_id.Value);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                // The logged id is whatever the entity held before the insert, since it is set
                // only on success.
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + SoftCountData.m_imported_soft_count_id);
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Update a SoftCount in the DB
        /// </summary>
        public bool UpdateSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {
            // Expected row count from the query builder, compared with the actual count after
            // execution.
            Int32 _row_affected = 0;
            try
            {
                SqlParameter _param_file2_id;
                SqlParameter _param_file1_id;

                // The current file ids go into the builder together with the names, so the text it
                // returns depends on which files already exist and which are being sent.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.UpdateSoftCount(SoftCountData.m_file1_name, SoftCountData.m_file2_name, SoftCountData.m_file1_id, SoftCountData.m_file2_id, out _row_affected), Trx.Connection, Trx))
                {
                    if (!string.IsNullOrEmpty(SoftCountData.m_file1_name))
                    {
                        _sql_cmd.Parameters.Add("@pNameFile1", SqlDbType.VarChar).Value = SoftCountData.m_file1_name;
                        _sql_cmd.Parameters.Add("@pTypeFile1", SqlDbType.Int).Value = TypeImportedFiles.TypeCsv;
                        _sql_cmd.Parameters.Add("@pFile1", SqlDbType.VarBinary).Value = SoftCountData.m_file1_binary;
                    }

                    if (!string.IsNullOrEmpty(SoftCountData.m_file2_name))
                    {
                        _sql_cmd.Parameters.Add("@pNameFile2", SqlDbType.VarChar).Value = SoftCountData.m_file2_name;
                        _sql_cmd.Parameters.Add("@pTypeFile2", SqlDbType.Int).Value = TypeImportedFiles.TypeCsv;
                        _sql_cmd.Parameters.Add("@pFile2", SqlDbType.VarBinary).Value = SoftCountData.m_file2_binary;
                    }

                    _sql_cmd.Parameters.Add("@pType", SqlDbType.Int).Value = SoftCountData.m_collection_gt ? TypeSoftCounts.MoneyCollection : TypeSoftCounts.MoneyApproved;
                    _sql_cmd.Parameters.Add("@pName", SqlDbType.VarChar).Value = SoftCountData.m_name;

                    _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = SoftCountData.m_status;
                    _sql_cmd.Parameters.Add("@pWorkingDay", SqlDbType.DateTime).Value = SoftCountData.m_working_day;

                    _sql_cmd.Parameters.Add("@pXmlData", SqlDbType.Xml).Value = SoftCountData.m_xml_soft_count;
                    _sql_cmd.Parameters.Add("@pXmlMoneyCollections", SqlDbType.Xml).Value = SoftCountData.m_xml_money_collections;
                    _sql_cmd.Parameters.Add("@pXmlWarning", SqlDbType.Xml).Value = SoftCountData.m_xml_warning_errors;

                    // Unlike the insert, the soft count id is an input that names the record to
                    // change.
                    _sql_cmd.Parameters.Add("@pSoftCountId", SqlDbType.BigInt).Value = SoftCountData.m_imported_soft_count_id;

                    _sql_cmd.Parameters.Add("@pUserId", SqlDbType.BigInt).Value = SoftCountData.m_collection_user_id;
                    _sql_cmd.Parameters.Add("@pCageSession", SqlDbType.BigInt).Value = SoftCountData.m_cage_session_id;
                    // Bill and ticket totals, the collecting user and the cage session are written
                    // only by this update, not by the insert.
                    _sql_cmd.Parameters.Add("@pTotalBills", SqlDbType.Decimal).Value = SoftCountData.m_total_bills;
                    _sql_cmd.Parameters.Add("@pTotalTickets", SqlDbType.Decimal).Value = SoftCountData.m_total_tickets;

                    _sql_cmd.Parameters.Add("@pPartialType", SqlDbType.Int).Value = SoftCountData.m_partial_type;

                    _sql_cmd.Parameters.Add("@pCurrency", SqlDbType.NVarChar).Value = SoftCountData.m_currency;

                    _param_file1_id = _sql_cmd.Parameters.Add("@pIdFile1", SqlDbType.BigInt);
                    _param_file1_id.Direction = ParameterDirection.Output;

                    _param_file2_id = _sql_cmd.Parameters.Add("@pIdFile2", SqlDbType.BigInt);
                    _param_file2_id.Direction = ParameterDirection.Output;

                    // As in the insert, only an exact match with the expected count refreshes the
                    // file ids, turning database nulls into 0.
                    if (_sql_cmd.ExecuteNonQuery() == _row_affected)
                    {
                        SoftCountData.m_file1_id = _param_file1_id.Value == DBNull.Value ? 0 : Convert.ToInt64(_param_file1_id.Value);
                        SoftCountData.m_file2_id = _param_file2_id.Value == DBNull.Value ? 0 : Convert.ToInt64(_param_file2_id.Value);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                // This log line carries no soft count id, unlike the other methods.
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " ");
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Load a SoftCount from DB
        /// </summary>
        public bool LoadSoftCount(SqlTransaction Trx, ref ImportedSoftCounts SoftCountData)
        {
            try
            {
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.LoadSoftCount(), Trx.Connection, Trx))
                {
                    // The id to load is read from the same entity that the mapper then fills in
                    // place.
                    _sql_cmd.Parameters.Add("@pSoftCountId", SqlDbType.BigInt).Value = SoftCountData.m_imported_soft_count_id;
                    using (SqlDataReader _reader = _sql_cmd.ExecuteReader())
                    {
                        // Only the first row is read; a missing row or a mapper failure returns
                        // false, and the entity may then be left unchanged.
                        if (_reader.Read() && Mappers.MapperLoadSoftCount(_reader, ref SoftCountData))
                        {
                            return true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + SoftCountData.m_imported_soft_count_id);
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Delete a Soft count in the file.
        /// </summary>
        /// <param name="Trx">Sql transaction</param>
        /// <param name="IdSoftCount">Collection Identifier to delete</param>
        /// <param name="CurrentUserId">Current user to delete</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
        public bool DeleteSoftCount(SqlTransaction Trx, long IdSoftCount, long File1, long File2, int CurrentUserId, ref ImportedSoftCounts SoftCounts, PartialCollectionType PartialType)
        {
            try
            {
                int rows;
                // The builder receives both file ids and the partial type, so the statement text
                // varies with them, while the values below are bound by name.
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.DeleteSoftCount(File1, File2, PartialType), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pScrId", SqlDbType.BigInt).Value = IdSoftCount;
                    _sql_cmd.Parameters.Add("@pStatusDeleted", SqlDbType.Int).Value = SoftCountStatus.Deleted;
                    // Deleted and Collected are sent as target statuses, and Pending and Unknown
                    // as allowed previous statuses; how they are combined is defined by the query
                    // text.
                    _sql_cmd.Parameters.Add("@pStatusCollected", SqlDbType.Int).Value = SoftCountStatus.Collected;
                    _sql_cmd.Parameters.Add("@pScrDeletedUserId", SqlDbType.Int).Value = CurrentUserId;
                    _sql_cmd.Parameters.Add("@pStatusPrev1", SqlDbType.Int).Value = SoftCountStatus.Pending;
                    _sql_cmd.Parameters.Add("@pStatusPrev2", SqlDbType.Int).Value = SoftCountStatus.Unknown;
                    _sql_cmd.Parameters.Add("@pPartialCollectionTypeOnlyCash", SqlDbType.Int).Value = PartialCollectionType.OnlyCash;
                    _sql_cmd.Parameters.Add("@pPartialCollectionTypeOnlyTickets", SqlDbType.Int).Value = PartialCollectionType.OnlyTickets;
                    // The entity's m_soft_count data is serialized to XML and stored with the
                    // change.
                    _sql_cmd.Parameters.Add("@pData", SqlDbType.Xml).Value = SoftCounts.SerializationSoftCount(SoftCounts.m_soft_count);

                    rows = _sql_cmd.ExecuteNonQuery();
                }

                // As elsewhere, only a single changed row commits; the transaction is then
                // finished and must not be reused.
                if (rows == 1)
                {
                    Trx.Commit();
                    return true;

                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + IdSoftCount);
                Log.Exception(ex);
            }

            return false;
        }


        /// <summary>
        /// Cancel a Soft count in the file.
        /// </summary>
        /// <param name="Trx">Sql transaction</param>
        /// <param name="IdSoftCount">Collection Identifier to cancel</param>
        /// <param name="SoftCounts">ImportedSoftCounts</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
        public bool CancelSoftCount(SqlTransaction Trx, long IdSoftCount, long File1, long File2, ref ImportedSoftCounts SoftCounts, PartialCollectionType PartialType)
        {
            try
            {
                int rows;
                List<long> _ticket;
                using (SqlCommand _sql_cmd = new SqlCommand(Queries.CancelSoftCount(File1, File2, PartialType), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pIdSoftCount", SqlDbType.BigInt).Value = IdSoftCount;
                    // Pending is the status to set and Collected the previous status passed in, so
                    // the statement receives both the old and the new status.
                    _sql_cmd.Parameters.Add("@pStatus", SqlDbType.Int).Value = SoftCountStatus.Pending;
                    _sql_cmd.Parameters.Add("@pData", SqlDbType.Xml).Value = SoftCounts.SerializationSoftCount(SoftCounts.m_soft_count);
                    // An empty list is serialized for the money parameter, so this call always
                    // sends an empty collection in that XML.
                    _sql_cmd.Parameters.Add("@pMoney", SqlDbType.Xml).Value = SoftCounts.Serialize(_ticket = new List<long>());
                    _sql_cmd.Parameters.Add("@pStatusPrev", SqlDbType.Int).Value = SoftCountStatus.Collected;

                    rows = _sql_cmd.ExecuteNonQuery();
                }

                if (rows == 1)
                {
                    // Commits the caller's transaction on a single changed row, just like
                    // DeleteSoftCount.
                    Trx.Commit();
                    return true;

                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + IdSoftCount);
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// Update SoftCounts in the DB
        /// </summary>
        /// <param name="Trx">Sql transaction</param>
        /// <param name="IdSoftCount">Collection Identifier to update</param>
        /// <param name="SoftCounts">ImportedSoftCounts</param>
        /// <returns>True if the operation was successful, otherwise false.</returns>
        public bool UpdateSoftCount(SqlTransaction Trx, long IdSoftCount, ImportedSoftCounts SoftCounts)
        {

            try
            {
                int rows;

                using (SqlCommand _sql_cmd = new SqlCommand(Queries.UpdateSoftCount(), Trx.Connection, Trx))
                {
                    _sql_cmd.Parameters.Add("@pIdSoftCount", SqlDbType.BigInt).Value = IdSoftCount;
                    _sql_cmd.Parameters.Add("@pData", SqlDbType.Xml).Value = SoftCounts.SerializationSoftCount(SoftCounts.m_soft_count);

                    // Any count other than one returns false and leaves the transaction open for
                    // the caller to decide on.
                    rows = _sql_cmd.ExecuteNonQuery();
                }

                if (rows == 1)
                {

                    Trx.Commit();
                    return true;

                }
            }
            catch (Exception ex)
            {
                Log.Message("Error: " + GetType().Name + " - " + MethodBase.GetCurrentMethod().Name + " : SoftCountId: " + IdSoftCount);
                Log.Exception(ex);
            }

            return false;
        }
    }
}
