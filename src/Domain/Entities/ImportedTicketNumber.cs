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
    /// Ticket_Collected is -1 when not read from the database; otherwise the TICKET_COLLECTED
    /// column: the id of the money collection that collected the ticket, 0 when not collected.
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
