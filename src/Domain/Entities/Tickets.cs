using System;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// A ticket record with its financial and status fields.
  /// </summary>
  public class Tickets
  {
    #region Properties
    /// <summary>
    /// gets/sets TicketId
    /// </summary>
    public Int64  TicketId { get; set; }

    /// <summary>
    /// gets/sets ValidationNumber
    /// </summary>
    public Int64 ValidationNumber { get; set; }

    /// <summary>
    /// gets/sets Amount
    /// </summary>
    public Currency Amount { get; set; }
    
    /// <summary>
    /// gets/sets Status
    /// </summary>
    public Int32 Status { get; set; }

    /// <summary>
    /// gets/sets CreatedDatetime
    /// </summary>
    public DateTime CreatedDatetime { get; set; }

    /// <summary>
    /// gets/sets CreatedTerminalId
    /// </summary>
    public Int32 CreatedTerminalId { get; set; }

    /// <summary>
    /// gets/sets CreatedTerminalType
    /// </summary>
    public Int32 CreatedTerminalType { get; set; }

    /// <summary>
    /// gets/sets ExpirationDatetime
    /// </summary>
    public DateTime? ExpirationDatetime { get; set; }

    /// <summary>
    /// gets/sets MoneyCollectionId
    /// </summary>
    public Int64? MoneyCollectionId { get; set; }

    /// <summary>
    /// gets/sets CreatedAccountId
    /// </summary>
    public Int64? CreatedAccountId { get; set; }

    /// <summary>
    /// gets/sets PromotionId
    /// </summary>
    public Int64? PromotionId { get; set; }

    /// <summary>
    /// gets/sets Collected
    /// </summary>
    public Boolean? Collected { get; set; }

    /// <summary>
    /// gets/sets ValidationType
    /// </summary>
    public Int32? ValidationType { get; set; }

    /// <summary>
    /// gets/sets TypeId
    /// </summary>
    public Int32 TypeId { get; set; }

    /// <summary>
    /// gets/sets LastActionTerminalId
    /// </summary>
    public Int32? LastActionTerminalId { get; set; }

    /// <summary>
    /// gets/sets LastActionDatetime
    /// </summary>
    public DateTime? LastActionDatetime { get; set; }

    /// <summary>
    /// gets/sets LastActionAccountId
    /// </summary>
    public Int64? LastActionAccountId { get; set; }
    
    /// <summary>
    /// gets/sets LastActionTerminalType
    /// </summary>
    public Int32? LastActionTerminalType { get; set; }

    /// <summary>
    /// gets/sets MachineNumber
    /// </summary>
    public Int32? MachineNumber { get; set; }

    /// <summary>
    /// gets/sets TransactionId
    /// </summary>
    public Int64? TransactionId { get; set; }

    /// <summary>
    /// gets/sets CreatedPlaySessionId
    /// </summary>
    public Int64? CreatedPlaySessionId { get; set; }

    /// <summary>
    /// gets/sets CanceledPlaySessionId
    /// </summary>
    public Int64? CanceledPlaySessionId { get; set; }

    /// <summary>
    /// gets/sets ComputedId
    /// </summary>
    public Int64 ComputedId { get; set; }

    /// <summary>
    /// gets/sets DbInserted
    /// </summary>
    public DateTime DbInserted { get; set; }

    /// <summary>
    /// gets/sets CollectedMoneyCollection
    /// </summary>
    public Int64? CollectedMoneyCollection { get; set; }

    /// <summary>
    /// gets/sets CageMovementId
    /// </summary>
    public Int64? CageMovementId { get; set; }
    
    /// <summary>
    /// gets/sets AccountPromotion
    /// </summary>
    public Int64? AccountPromotion { get; set; }
    
    /// <summary>
    /// gets/sets Amt0
    /// </summary>
    public Currency? Amt0 { get; set; }

    /// <summary>
    /// gets/sets Cur0
    /// </summary>
    public String Cur0 { get; set; }

    /// <summary>
    /// gets/sets Amt1
    /// </summary>
    public Currency? Amt1 { get; set; }

    /// <summary>
    /// gets/sets Cur1
    /// </summary>
    public String Cur1 { get; set; }

    /// <summary>
    /// gets/sets RejectReasonEgm
    /// </summary>
    public Int64? RejectReasonEgm { get; set; }

    /// <summary>
    /// gets/sets RejectReasonWcp
    /// </summary>
    public Int64? rejectReasonWcp { get; set; }
   
    /// <summary>
    /// gets/sets LastActionUserId
    /// </summary>
    public Int64? LastActionUserId { get; set; }
    
    /// <summary>
    /// gets/sets AccountOperationId
    /// </summary>
    public Int64? AccountOperationId { get; set; }
    
    /// <summary>
    /// gets/sets PrizeTaxAmount
    /// </summary>
    public Currency? PrizeTaxAmount { get; set; }
    
    /// <summary>
    /// gets/sets PrizeTaxPct
    /// </summary>
    public Decimal? PrizeTaxPct { get; set; }
    
    /// <summary>
    /// gets/sets PrizeTaxApplyType
    /// </summary>
    public Int32? PrizeTaxApplyType { get; set; }

    /// <summary>
    /// gets/sets FormattedTicketNumber
    /// </summary>
    public String FormattedTicketNumber { get; set; }
    #endregion

    #region Constructors
    public Tickets() { }
    #endregion
  }
}
