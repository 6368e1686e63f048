using System;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// One ticket read from the file.
  /// </summary>
  public class ImportedTicketNumber
  {
    public Int64 TicketId;
    public Int64 Number;
    public Decimal Amount;
    public WELVOLIA.Common.TITO_TICKET_TYPE TicketType;
    /// <summary>
    /// Ticket_Collected is -1 when not expected, 0 when not collected and 1 when collected,
    /// matching the TICKET_COLLECTED column.
    /// </summary>
    public Int64 Ticket_Collected = -1;

    public ImportedTicketNumber()
    {
      TicketId = 0;
      Number = 0;
      Amount = 0;
      Ticket_Collected = -1;
    }
  }
}
