// Stand-in for the maker's absent assembly of shared enums (namespaces Bralavia.Enums and
// Bralavia.Enums.TerminalConfiguration.Entities). Only the members the cage library uses; the
// values are the codes its SQL and data tables expect.
namespace Bralavia.Enums
{
  public enum CAGE_MOVEMENT_STATUS { PENDING = 0, OK = 1 }

  public enum CageConceptMovementCancelType { Pay = 0, Collect = 1 }

  /// <summary>Bill rows are stored with currency type 0; Bills is the same value.</summary>
  public enum CageCurrencyType
  {
    Bill = 0,
    Bills = Bill,
    Tip = 2,
    R = 3,
    ChipsColor = 1003,
    ChipsNoRedimible = 1002,
    ChipsRedimible = 1001,
  }

  public enum CASHIER_MOVEMENT
  {
    CLOSE_SESSION = 1,
    FILLER_OUT = 2,
    TOTAL_FILLER_OUT = 3,
    CHIPS_SALE = 4,
    CHIPS_SALE_DEALER_COPY = 5,
    MB_DEPOSIT = 6,
    COLLECT_OPERATIONAL_DEPOSITS = 9,
    COLLECT_DROPBOX_TERMINAL = 11,
    BILL_COLLECTION_TERMINAL = 12,
    CASHIER_MOVEMENT_TERMINAL_REFILL_HOPPER = 14,
  }

  public enum CASHIER_SESSION_STATUS { OPEN = 0, CLOSED = 1 }

  public enum ChipType { RE_GAMBLING = 1001, NO_REDEEMABLE = 1002, RE_CHIPS_COLOR = 1003 }

  public enum CurrencyExchangeType { CASINO_CHIP_RE = 1001, CASINO_CHIP_NRE = 1002, CASINO_CHIP_COLOR = 1003 }

  public enum GU_USER_TYPE { NOT_ASSIGNED = -1, USER = 0, SYS_PROMOBOX = 2, SYS_TITO = 3 }

  public enum MB_USER_TYPE { ANY = 0, SYS_ACCEPTOR = 1, SYS_PROMOBOX = 2 }

  public enum TerminalProtocolType { }
}

namespace Bralavia.Enums.TerminalConfiguration.Entities
{
  public enum CollectionType { }
}
