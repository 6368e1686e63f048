/*
 * Carries the full state of one cage movement between layers: movement and session identifiers,
 * users and terminals, DataTables of currencies, preferences, theoretical values and concepts, and
 * the data for a money collection. The constructor creates only the collection detail list and the
 * new collection object, so these two are never null right after construction. Every DataTable and
 * every other reference member stays null until a caller assigns it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Bralavia.Business.Cage.Domain.Entities.Old;

namespace Bralavia.Business.Cage.Domain.Dtos
{
    public class CageControlDto
    {
        public Int64 MovementId { get; set; }
        public Int64 TerminalCageId { get; set; }
        public Int64 TerminalCashierId { get; set; }
        public string UserCageId { get; set; }
        public string UserCageIdLastModification { get; set; }
        public string UserCashierId { get; set; }
        public Int16 OperationType { get; set; }
        public DateTime MovementDatetime { get; set; }
        public DateTime MovementDatetimeLastModification { get; set; }
        public Int16 Status { get; set; }

        /// <summary>
        /// No DataTable here is created by the constructor, so code reading these tables must
        /// expect null when a caller has not filled them.
        /// </summary>
        public DataTable TableCurrencies { get; set; }
        public DataTable TablePreferences { get; set; }
        public DataTable TableTheoricValues { get; set; }

        public string Name { get; set; }
        public Int16 OpenMode { get; set; }
        public Boolean PromoboxOrAcceptor { get; set; }
        public long CashierSessionId { get; set; }
        public Int64 UserCustomId { get; set; }
        public Int32 TargetType { get; set; }
        public Int64 RelatedMovementId { get; set; }
        public Int32 GamingTableId { get; set; }
        public Decimal GamingTableVisits { get; set; }

        public long MoneyCollectionId { get; set; }
        public Boolean NewCollectionMode { get; set; }
        public List<TYPE_MONEY_COLLECTION_DETAILS> MoneyCollectionDetails { get; set; } 
        public TYPE_NEW_COLLECTION NewMoneyCollection { get; set; }

        public Boolean IsCountR { get; set; }
        public Int32 CountrId { get; set; }
        public string TerminalIsoCode { get; set; }
        public DataTable ConceptsData { get; set; }
        public Boolean ReceptionAndClose { get; set; }
        /// <summary>
        /// A reference from WELVOLIA.Common that also starts out null.
        /// </summary>
        public WELVOLIA.Common.ClosingStocks ClosingStocks { get; set; }
        public Int64 CageSessionId { get; set; }

        public CageControlDto()
        {
            // Creating the list and the collection object up front lets callers add details or set
            // fields without a null check first.
            MoneyCollectionDetails = new List<TYPE_MONEY_COLLECTION_DETAILS>();
            NewMoneyCollection = new TYPE_NEW_COLLECTION();
        }
    }
}
