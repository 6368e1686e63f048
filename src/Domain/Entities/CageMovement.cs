/*
 * A settable record of one cage movement, holding the ids of its terminal, cashier, user, session,
 * gaming table and money collection, along with its type, status and timestamps. Its only
 * behaviour is turning the movement type into text.
 */
using System;
using Bralavia.Constants.Legacy.Cages;
using Bralavia.Enums;

namespace Bralavia.Business.Cage.Domain.Entities
{
    public class CageMovement
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public CageOperationType Type { get; set; }
        public long? TerminalCageID { get; set; }
        public int TerminalCashierID { get; set; }
        public string UserCageID { get; set; }
        public long CashierSessionId { get; set; }
        public int UserCashierID { get; set; }
        public long? CustomUserId { get; set; }
        public int? TargetType { get; set; }
        public int? GamingTableId { get; set; }
        public decimal? GamingTableVisits { get; set; }
        /// <summary>
        /// This is separate from Type, though both use CageOperationType; TypeAsString reads only
        /// Type.
        /// </summary>
        public CageOperationType OperationType { get; set; }
        public DateTime MovementDatetime { get; set; }
        public CageStatus Status { get; set; }
        public bool NewCollectionMode { get; set; }
        public long MoneyCollectionId { get; set; }
        public CASHIER_SESSION_STATUS CageSessionStatus { get; set; }
        public int? UserCageIDLastModification { get; set; }
        public DateTime? MovementDatetimeLastModification { get; set; }

        public long CageSessionId { get; set; }

        public CageMovement()
        { }


        public string TypeAsString()
        {
            // Enum.GetName returns null when Type holds a number that is not a named member of
            // CageOperationType.
            return Enum.GetName(typeof(CageOperationType), this.Type);
        }
    }
}
