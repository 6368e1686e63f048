/*
 * Two independent sets of zero-based column positions for reading money collection result rows by
 * index: one set for collection rows and one for ticket or note rows. Each set starts again at
 * zero, so the same number means different columns in each set. A reader must pair each constant
 * with the row shape it belongs to, and the values must match the column order that produces those
 * rows.
 */
using System;

namespace Bralavia.Business.Cage.Constants
{
    public class MoneyCollectionConstants
    {
        //Collection Edit Mode
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ID_EDIT_MODE = 0;
        /// <summary>
        /// The collection set runs 0 through 17 without gaps, so adding a column in the middle
        /// means renumbering every later constant and the code that builds the rows.
        /// </summary>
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
        public const Int32 SQL_COLUMN_COLLECTION_EXPECTED_COIN_COLLECTION_EDIT_MODE = 11;
        public const Int32 SQL_COLUMN_COLLECTION_COIN_COLLECTION_EDIT_MODE = 12;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ID_ByPROMOBOX_EDIT_MODE = 13;
        public const Int32 SQL_COLUMN_COLLECTION_CASHIER_SESSION_EDIT_MODE = 14;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_ISO_CODE_EDIT_MODE = 15;
        public const Int32 SQL_COLUMN_COLLECTION_TERMINAL_FLOOR_ID_EDIT_MODE = 16;
        public const Int32 SQL_COLUMN_COLLECTION_COLLECTED_COIN_COLLECTION_EDIT_MODE = 17;

        //Tickets  Edit Mode
        public const Int32 SQL_COLUMN_TICKET_OR_NOTE_EDIT_MODE = 0;
        /// <summary>
        /// Ticket positions restart at 0, so they overlap the collection positions above, for
        /// example 1 is both ticket number and terminal name.
        /// </summary>
        public const Int32 SQL_COLUMN_TICKET_NUMBER_EDIT_MODE = 1;
        public const Int32 SQL_COLUMN_TICKET_THEORETICAL_VALUE_EDIT_MODE = 2;
        public const Int32 SQL_COLUMN_DENOMINATION_EDIT_MODE = 3;
        public const Int32 SQL_COLUMN_THEORETICAL_QUANTITY_EDIT_MODE = 4;
        /// <summary>
        /// Names without the EDIT_MODE suffix still continue the same 0 to 13 ticket sequence and
        /// are indexed from the same rows.
        /// </summary>
        public const Int32 SQL_COLUMN_TICKET_THEORETICAL_MONEY_COLLECTION_ID = 5;
        public const Int32 SQL_COLUMN_TICKET_VALIDATION_TYPE_EDIT_MODE = 6;
        public const Int32 SQL_COLUMN_TICKET_ID = 7;
        public const Int32 SQL_COLUMN_TICKET_REAL_MONEY_COLLECTION_ID = 8;
        public const Int32 SQL_COLUMN_TICKET_TYPE = 9;
        public const Int32 SQL_COLUMN_TICKET_STATUS = 10;
        public const Int32 SQL_COLUMN_TICKET_CAGE_MOVEMENT_ID = 11;
        public const Int32 SQL_COLUMN_TICKET_AMOUNT_ISSUE = 12;
        public const Int32 SQL_COLUMN_TICKET_CURRENCY_ISSUE = 13;
    }
}
