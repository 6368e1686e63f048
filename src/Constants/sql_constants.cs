/*
 * Defines column positions and column names for reading collection-related result sets. The
 * integer constants are zero-based ordinals for three separate row layouts, a general collection
 * row, an edit-mode row and a details row, while the string constants are column names looked up
 * by name. The ordinals fit the Index parameter of BaseRepository.GetValue and the names its Field
 * parameter. Each ordinal set has to follow the column order of the query it is used with, so
 * moving or adding a column there means renumbering here.
 */
using System;


namespace Bralavia.Business.Cage.Constants
{
    /// <summary>
    /// Holds only public constants; const values are compiled into the code that uses them, so
    /// changing one takes effect only after every dependent assembly is rebuilt.
    /// </summary>
    public class sql_constants
    {
        /// <summary>
        /// General collection layout: ordinals 0 to 27 with no gaps, so a row needs at least 28
        /// columns for the last one to be read.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_USER_NAME = 0;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_NAME = 1;
        public const Int32 SQL_COLUMN_COLLECTION_THEORETICAL_TICKET_SUM = 2;
        public const Int32 SQL_COLUMN_COLLECTION_THEORETICAL_BILLS_SUM = 3;
        public const Int32 SQL_COLUMN_COLLECTION_REAL_BILLS_SUM = 4;
        public const Int32 SQL_COLUMN_COLLECTION_REAL_BILLS_COUNT = 5;
        public const Int32 SQL_COLUMN_COLLECTION_REAL_TICKET_SUM = 6;
        public const Int32 SQL_COLUMN_COLLECTION_REAL_TICKET_COUNT = 7;
        /// <summary>
        /// COLLECTION_ID is 8 in both this layout and the edit-mode one, but most positions differ
        /// between layouts, e.g. TERMINAL_ID is 10 here and 0 in edit mode.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_COLLECTION_ID = 8;
        public const Int32 SQL_COLUMN_COLLECTION_INSERTED_DATE_TIME = 9;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ID = 10;
        public const Int32 SQL_COLUMN_COLLECTION_USER_ID = 11;
        public const Int32 SQL_COLUMN_COLLECTION_NOTES = 12;
        public const Int32 SQL_COLUMN_COLLECTION_STACKER_ID = 13;
        public const Int32 SQL_COLUMN_COLLECTION_USER_INSERTION_ID = 14;
        public const Int32 SQL_COLUMN_COLLECTION_COLLECTED_DATE_TIME = 15;
        public const Int32 SQL_COLUMN_COLLECTION_EXTRACTION_DATE_TIME = 16;
        /// <summary>
        /// STATUS is read by position here; the constant for reading it by name is
        /// SQL_COLUMN_COLLECTION_STATUS_STR.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_STATUS = 17;
        public const Int32 SQL_COLUMN_COLLECTION_CASHIER_SESSION = 18;
        public const Int32 SQL_COLUMN_COLLECTION_EXPECTED_COINS_COLLECTION = 19;
        public const Int32 SQL_COLUMN_COLLECTION_COINS_COLLECTION = 20;
        public const Int32 SQL_COLUMN_COLLECTION_EVENTS = 21;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE = 22;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID = 23;
        public const Int32 SQL_COLUMN_COLLECTION_USER_FULL_NAME = 24;
        public const Int32 SQL_COLUMN_COLLECTION_INITIAL_METER = 25;
        public const Int32 SQL_COLUMN_COLLECTION_FINAL_METER = 26;
        public const Int32 SQL_COLUMN_COLLECTION_STATUS_READING_METER = 27;



        /// <summary>
        /// Edit-mode layout: a separate set numbered 0 to 17; using the general ordinals on such a
        /// row reads the wrong columns, e.g. ordinal 2 is INSERTED_DATE_TIME here but
        /// THEORETICAL_TICKET_SUM in the general layout.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ID_EDIT_MODE = 0;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_NAME_EDIT_MODE = 1;
        public const Int32 SQL_COLUMN_COLLECTION_INSERTED_DATE_TIME_EDIT_MODE = 2;
        public const Int32 SQL_COLUMN_COLLECTION_EXTRACTION_DATE_TIME_EDIT_MODE = 3;
        public const Int32 SQL_COLUMN_COLLECTION_TICKETS_COUNT_EDIT_MODE = 4;
        public const Int32 SQL_COLUMN_COLLECTION_AMOUNT_IN_TICKETS_EDIT_MODE = 5;
        public const Int32 SQL_COLUMN_COLLECTION_BILLS_COUNT_EDIT_MODE = 6;
        public const Int32 SQL_COLUMN_COLLECTION_AMOUNT_IN_BILLS_EDIT_MODE = 7;
        public const Int32 SQL_COLUMN_COLLECTION_COLLECTION_ID_EDIT_MODE = 8;
        public const Int32 SQL_COLUMN_COLLECTION_STATUS_EDIT_MODE = 9;
        public const Int32 SQL_COLUMN_COLLECTION_STACKER_ID_EDIT_MODE = 10;
        /// <summary>
        /// Three separate coin columns exist in this layout, EXPECTED_COIN_COLLECTION at 11,
        /// COIN_COLLECTION at 12 and COLLECTED_COIN_COLLECTION at 17; they are not adjacent.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_EXPECTED_COIN_COLLECTION_EDIT_MODE = 11;
        public const Int32 SQL_COLUMN_COLLECTION_COIN_COLLECTION_EDIT_MODE = 12;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ID_ByPROMOBOX_EDIT_MODE = 13;
        public const Int32 SQL_COLUMN_COLLECTION_CASHIER_SESSION_EDIT_MODE = 14;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE_EDIT_MODE = 15;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID_EDIT_MODE = 16;
        /// <summary>
        /// The last edit-mode ordinal, so an edit-mode row needs at least 18 columns.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_COLLECTED_COIN_COLLECTION_EDIT_MODE = 17;

        /// <summary>
        /// Details layout: a third set numbered 0 to 16, independent of both layouts above;
        /// ordinals 0 and 1 hold the detail type and the collection id.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TYPE = 0;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_MONEY_COLLECTION_ID = 1;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_AMOUNT = 2;

        /// <summary>
        /// Ordinals 3 to 6 are the bill columns: denomination, real count, THEO count and real
        /// versus THEO count.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_BILL_DENOM = 3;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_BILLS_REAL_COUNT = 4;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_BILLS_THEO_COUNT = 5;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_BILLS_REAL_VS_THEO_COUNT = 6;

        /// <summary>
        /// Ordinals 7 to 11 and 13 to 16 are ticket columns, with the currency type at 12 between
        /// them; the formatted and raw validation numbers are separate columns at 7 and 8.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_NUMBER_FORMATED = 7;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_NUMBER = 8;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_COLLECTED_TICKET_COLLECTION = 9;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_VALIDATION_TYPE = 10;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_CM_ID = 11;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_CURRENCY_TYPE = 12;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_AMOUNT_ISSUE = 13;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_CURRENCY_ISSUE = 14;
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_ID = 15;
        /// <summary>
        /// The last details ordinal, so a details row needs at least 17 columns.
        /// </summary>
        public const Int32 SQL_COLUMN_COLLECTION_DETAILS_TICKET_TERMINAL= 16;

        /// <summary>
        /// Name-based columns: with GetValue, a name missing from the result makes GetOrdinal throw
        /// and GetValue return default(T), so a misspelled name reads as zero or null without an
        /// error.
        /// </summary>
        public const string SQL_COLUMN_COLLECTION_ID = "COLLECTION_ID";
        public const string SQL_COLUMN_STACKER_ID = "STACKER_ID";
        public const string SQL_COLUMN_TERMINAL_ID = "TERMINAL_ID";
        public const string SQL_COLUMN_FLOOR_ID = "FLOOR_ID";
        public const string SQL_COLUMN_TERMINAL_ISO_CODE = "TE_ISO_CODE";
        public const string SQL_COLUMN_INSERTION = "INSERTION";
        public const string SQL_COLUMN_EXTRACTION = "EXTRACTION";
        public const string SQL_COLUMN_WORKING_DAY = "WORKING_DAY";
        public const string SQL_COLUMN_COLLECTED_BILLS = "COLLECTED_BILLS";
        public const string SQL_COLUMN_COLLECTED_TICKETS = "COLLECTED_TICKETS";
        public const string SQL_COLUMN_EXPECTED_BILLS = "EXPECTED_BILLS";
        public const string SQL_COLUMN_EXPECTED_TICKETS = "EXPECTED_TICKETS";
        public const string SQL_COLUMN_NON_IMPORT = "NON_IMPORT";
        public const string SQL_COLUMN_CHECKED = "CHECKED";
        public const string SQL_COLUMN_IMPORT_INDEX = "IMPORT_INDEX";
        public const string SQL_COLUMN_TYPE = "TYPE";
        public const string SQL_COLUMN_BASE_NAME = "BASE_NAME";
        /// <summary>
        /// DENOMINATION and DENOMINATION_NUMERIC are two distinct columns, as are TICKET_NUMBER and
        /// TICKET_NUMBER_TO_SHOW.
        /// </summary>
        public const string SQL_COLUMN_DENOMINATION = "DENOMINATION";
        public const string SQL_COLUMN_DENOMINATION_NUMERIC = "DENOMINATION_NUMERIC";
        /// <summary>
        /// Constant name and column text differ here: this maps to
        /// COLLECTED_BILLS_DENOMINATION_QUANTITY, so trace columns by the string, not the constant
        /// name.
        /// </summary>
        public const string SQL_COLUMN_COLLECTED_BILLS_QUANTITY = "COLLECTED_BILLS_DENOMINATION_QUANTITY";
        public const string SQL_COLUMN_COLLECTED_BILLS_TOTAL = "COLLECTED_BILLS_TOTAL_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_MODIFIED = "COLLECTED_MODIFIED";
        public const string SQL_COLUMN_EXPECTED_BILLS_QUANTITY = "EXPECTED_BILLS_DENOMINATION_QUANTITY";
        public const string SQL_COLUMN_TICKET_NUMBER = "TICKET_NUMBER";
        public const string SQL_COLUMN_TICKET_NUMBER_TO_SHOW = "TICKET_NUMBER_TO_SHOW";
        public const string SQL_COLUMN_TICKET_COLLECTED = "TICKET_COLLECTED";
        public const string SQL_COLUMN_TICKET_STATUS = "TICKET_STATUS";
        public const string SQL_COLUMN_TICKET_VALIDATION_TYPE = "TICKET_VALIDATION_TYPE";
        /// <summary>
        /// EXPECTED_ and COLLECTED_ names pair up by ticket kind (plain, RE, PROMO RE, PROMO NR)
        /// for counts and most amounts; there is no EXPECTED_TICKET_AMOUNT or EXPECTED_BILL_AMOUNT,
        /// and the expected bill total comes from EXPECTED_BILLS_TOTAL_AMOUNT.
        /// </summary>
        public const string SQL_COLUMN_EXPECTED_BILL_COUNT = "EXPECTED_BILL_COUNT";
        public const string SQL_COLUMN_EXPECTED_TICKET_COUNT = "EXPECTED_TICKET_COUNT";
        public const string SQL_COLUMN_EXPECTED_RE_TICKET_AMOUNT = "EXPECTED_RE_TICKET_AMOUNT";
        public const string SQL_COLUMN_EXPECTED_RE_TICKET_COUNT = "EXPECTED_RE_TICKET_COUNT";
        public const string SQL_COLUMN_EXPECTED_PROMO_RE_TICKET_AMOUNT = "EXPECTED_PROMO_RE_TICKET_AMOUNT";
        public const string SQL_COLUMN_EXPECTED_PROMO_RE_TICKET_COUNT = "EXPECTED_PROMO_RE_TICKET_COUNT";
        public const string SQL_COLUMN_EXPECTED_PROMO_NR_TICKET_AMOUNT = "EXPECTED_PROMO_NR_TICKET_AMOUNT";
        public const string SQL_COLUMN_EXPECTED_PROMO_NR_TICKET_COUNT = "EXPECTED_PROMO_NR_TICKET_COUNT";
        public const string SQL_COLUMN_COLLECTED_BILL_AMOUNT = "COLLECTED_BILL_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_BILL_COUNT = "COLLECTED_BILL_COUNT";
        public const string SQL_COLUMN_COLLECTED_TICKET_AMOUNT = "COLLECTED_TICKET_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_TICKET_COUNT = "COLLECTED_TICKET_COUNT";
        public const string SQL_COLUMN_COLLECTED_RE_TICKET_AMOUNT = "COLLECTED_RE_TICKET_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_RE_TICKET_COUNT = "COLLECTED_RE_TICKET_COUNT";
        public const string SQL_COLUMN_COLLECTED_PROMO_RE_TICKET_AMOUNT = "COLLECTED_PROMO_RE_TICKET_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_PROMO_RE_TICKET_COUNT = "COLLECTED_PROMO_RE_TICKET_COUNT";
        public const string SQL_COLUMN_COLLECTED_PROMO_NR_TICKET_AMOUNT = "COLLECTED_PROMO_NR_TICKET_AMOUNT";
        public const string SQL_COLUMN_COLLECTED_PROMO_NR_TICKET_COUNT = "COLLECTED_PROMO_NR_TICKET_COUNT";
        public const string SQL_COLUMN_ISO_CODE = "ISO_CODE";
        public const string SQL_COLUMN_QUANTITY = "QUANTITY";
        public const string SQL_COLUMN_VAULT_ID = "VAULT_ID";
        public const string SQL_COLUMN_TICKET_ID = "TICKET_ID";
        public const string SQL_COLUMN_TICKET_AMOUNT = "TICKET_AMOUNT";
        public const string SQL_COLUMN_EXPECTED_BILLS_TOTAL_AMOUNT = "EXPECTED_BILLS_TOTAL_AMOUNT";
        public const string SQL_COLUMN_CAGE_MOVEMENT_ID = "CAGE_MOVEMENT_ID";
        public const string SQL_COLUMN_CAGE_MOVEMENT_STATUS = "CAGE_MOVEMENT_STATUS";
        /// <summary>
        /// The _STR suffix keeps this string distinct from the integer
        /// SQL_COLUMN_COLLECTION_STATUS, ordinal 17; the column it names is COLLECTION_STATUS.
        /// </summary>
        public const string SQL_COLUMN_COLLECTION_STATUS_STR = "COLLECTION_STATUS";



        /// <summary>
        /// PARTIAL_ names form a third set of amount and count columns for bills, tickets, RE,
        /// PROMO RE and PROMO NR tickets; they spell TICKETS where the COLLECTED_ set spells
        /// TICKET.
        /// </summary>
        public const string SQL_COLUMN_PARTIAL_TYPE = "PARTIAL_TYPE";

        public const string SQL_COLUMN_PARTIAL_COLLECTED_BILL_AMOUNT = "PARTIAL_COLLECTED_BILL_AMOUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_BILL_COUNT = "PARTIAL_COLLECTED_BILL_COUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_TICKETS_AMOUNT = "PARTIAL_COLLECTED_TICKETS_AMOUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_TICKETS_COUNT = "PARTIAL_COLLECTED_TICKETS_COUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_RE_TICKETS_AMOUNT = "PARTIAL_COLLECTED_RE_TICKETS_AMOUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_RE_TICKETS_COUNT = "PARTIAL_COLLECTED_RE_TICKETS_COUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT = "PARTIAL_COLLECTED_PROMO_RE_TICKETS_AMOUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT = "PARTIAL_COLLECTED_PROMO_RE_TICKETS_COUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT = "PARTIAL_COLLECTED_PROMO_NR_TICKETS_AMOUNT";
        public const string SQL_COLUMN_PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT = "PARTIAL_COLLECTED_PROMO_NR_TICKETS_COUNT";

        public const string SQL_COLUMN_EXTERNAL_ID = "EXTERNAL_ID";

        public const string SQL_COLUMN_GAMING_TABLE_ID = "GAMING_TABLE_ID";
        /// <summary>
        /// Maps to the bare column name NAME, so in a result with more than one NAME column this
        /// lookup gets whichever one GetOrdinal returns first.
        /// </summary>
        public const string SQL_COLUMN_GAMING_TABLE_NAME = "NAME";
        public const string SQL_COLUMN_GAMING_TABLE_CODE = "TABLE_CODE";
    }

}
