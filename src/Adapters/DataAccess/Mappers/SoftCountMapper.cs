/*
 * Fills soft count entities from reader rows. One method builds a status-plus-XML object from the
 * SC_STATUS and SC_DATA columns. The other copies one row into an ImportedSoftCounts supplied by
 * the caller, replacing database nulls with defaults. Both catch any exception and return false
 * without logging.
 */
using System;
using System.Linq;
using System.Data;
using Bralavia.Business.Cage.Adapters.DataAccess.Mappers.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Constants.Legacy.FileCollection;

namespace Bralavia.Business.Cage.Adapters.DataAccess.Mappers
{
    /// <summary>
    /// This class receives the data from the database and turns it into domain entities.
    /// </summary>
    public class SoftCountMapper : BaseMapper, ISoftCountMapper
    {

        #region Public methods

        /// <summary>
        /// Mapea los datos del SOFT Count Status.
        /// </summary>
        /// <param name="reader">Target reader.</param>
        public bool MapperGetSoftCountStatus(IDataReader reader, out SoftCounStatusXml SoftCountStatusXml)
        {
            // Stays null when a read in the initializer throws.
            SoftCountStatusXml = null;
            try
            {
                // SC_STATUS is read as an int and cast to SoftCountStatus without any range check.
                SoftCountStatusXml = new SoftCounStatusXml
                {
                    Status = (SoftCountStatus)GetValue<int>(reader, "SC_STATUS"),
                    XML = GetValue<string>(reader, "SC_DATA")
                };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fields are written one by one in this order. If a read throws partway, the method
        /// returns false, but the fields already written keep their new values in the caller's
        /// object.
        /// </summary>
        public bool MapperLoadSoftCount(IDataReader reader, ref ImportedSoftCounts SoftCountData)
        {
            try
            {
                // Nulls are tested by ordinal while values are read by name, so the query must
                // return SC_NAME at position 0 and the other columns at the positions used below
                // (1 to 4 and 7 to 22). If a column moves, the null test checks the wrong column.
                SoftCountData.m_name = reader.IsDBNull(0) ? "" : GetValue<string>(reader, "SC_NAME");
                SoftCountData.m_import_datetime = reader.IsDBNull(1) ? DateTime.MinValue : GetValue<DateTime>(reader, "SC_IMPORT_DATETIME");
                SoftCountData.m_import_user_id = reader.IsDBNull(2) ? 0 : GetValue<int>(reader, "SC_IMPORT_USER_ID");
                SoftCountData.m_collection_datetime = reader.IsDBNull(3) ? DateTime.MinValue : GetValue<DateTime>(reader, "SC_COLLECTION_DATETIME");
                SoftCountData.m_collection_user_id = reader.IsDBNull(4) ? 0 : GetValue<int>(reader, "SC_COLLECTION_USER_ID");
                // Both totals are always reset to 0, and ordinals 5 and 6 are never read.
                SoftCountData.m_total_bills = 0;
                SoftCountData.m_total_tickets = 0;
                SoftCountData.m_delete_datetime = reader.IsDBNull(7) ? DateTime.MinValue : GetValue<DateTime>(reader, "SC_DELETE_DATETIME");
                SoftCountData.m_delete_user_id = reader.IsDBNull(8) ? 0 : GetValue<int>(reader, "SC_DELETE_USER_ID");
                // A null status becomes ReadyToCage rather than an error.
                SoftCountData.m_status = reader.IsDBNull(9) ? SoftCountStatus.ReadyToCage : (SoftCountStatus)GetValue<int>(reader, "SC_STATUS");
                SoftCountData.m_working_day = reader.IsDBNull(10) ? DateTime.MinValue : GetValue<DateTime>(reader, "SC_WORKING_DAY");
                SoftCountData.m_cage_session_id = reader.IsDBNull(11) ? 0 : GetValue<long>(reader, "SC_CAGE_SESSION_ID");
                SoftCountData.m_xml_soft_count = reader.IsDBNull(12) ? "" : GetValue<string>(reader, "SC_DATA");
                SoftCountData.m_xml_money_collections = reader.IsDBNull(13) ? "" : GetValue<string>(reader, "SC_MONEY_COLLECTIONS");
                SoftCountData.m_xml_warning_errors = reader.IsDBNull(14) ? "" : GetValue<string>(reader, "SC_WARNINGS_ERRORS");
                SoftCountData.m_file1_name = reader.IsDBNull(15) ? "" : GetValue<string>(reader, "IF1_NAME");
                SoftCountData.m_file2_name = reader.IsDBNull(16) ? "" : GetValue<string>(reader, "IF2_NAME");
                // Null file contents become null, while the null strings above become "".
                SoftCountData.m_file1_binary = reader.IsDBNull(17) ? null : GetValue<byte[]>(reader, "IF1_FILE");
                SoftCountData.m_file2_binary = reader.IsDBNull(18) ? null : GetValue<byte[]>(reader, "IF2_FILE");
                // A null partial type becomes PartialCollectionType.NONE.
                SoftCountData.m_partial_type = reader.IsDBNull(19) ? PartialCollectionType.NONE : (PartialCollectionType)GetValue<int>(reader, "SC_PARTIAL_TYPE");
                SoftCountData.m_file1_id = reader.IsDBNull(20) ? 0 : GetValue<long>(reader, "SC_FILE1_ID");
                SoftCountData.m_file2_id = reader.IsDBNull(21) ? 0 : GetValue<long>(reader, "SC_FILE2_ID");
                SoftCountData.m_currency = reader.IsDBNull(22) ? string.Empty : GetValue<string>(reader, "SC_ISO_CODE");

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
