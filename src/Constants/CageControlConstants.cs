/*
 * Fixed column positions for a currency DataTable, plus two standalone values that are not column
 * positions.
 */
using System;

namespace Bralavia.Business.Cage.Constants
{
    public class CageControlConstants
    {
        /// <summary>
        /// Positions 0 through 17 are consecutive with no gaps or repeats, so inserting or moving a
        /// column means shifting every later index by one.
        /// </summary>
        public const Int32 DT_COLUMN_CURRENCY_ISO_CODE = 0;
        public const Int32 DT_COLUMN_CURRENCY_DENOMINATION = 1;
        public const Int32 DT_COLUMN_CURRENCY_CURRENCY_TYPE = 2;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_COLOR = 3;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_SET_NAME = 4;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_NAME = 5;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_DRAWING = 6;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_ID = 7;
        public const Int32 DT_COLUMN_CURRENCY_CHIP_SET_ID = 8;
        public const Int32 DT_COLUMN_CURRENCY_DENOMINATION_WITH_SIMBOL = 9;
        public const Int32 DT_COLUMN_CURRENCY_QUANTITY = 10;
        public const Int32 DT_COLUMN_CURRENCY_TOTAL = 11;
        public const Int32 DT_COLUMN_CURRENCY_TOTAL_WITH_SIMBOL = 12;
        public const Int32 DT_COLUMN_CURRENCY_CASHIER_QUANTITY = 13;
        public const Int32 DT_COLUMN_CURRENCY_CASHIER_TOTAL = 14;
        public const Int32 DT_COLUMN_CURRENCY_QUANTITY_DIFFERENCE = 15;
        public const Int32 DT_COLUMN_CURRENCY_TOTAL_DIFFERENCE = 16;
        public const Int32 DT_COLUMN_CURRENCY_EXPECTED_COLUMN = 17;
        /// <summary>
        /// This constant is not one of the column indexes, and its negative value cannot clash with
        /// any of them.
        /// </summary>
        public const Int32 TICKETS_CODE = -200;
        /// <summary>
        /// A string constant, not an index, kept beside the column numbers.
        /// </summary>
        public const string CHIPS_COLOR = "X02";
    }
}
