// Stand-in for the maker's absent constants assembly (namespaces Bralavia.Constants.Legacy and its
// children Cages, CageMeters, FileCollection, Cage, and Bralavia.Constants.Currency). Only the
// members the cage library uses. Values are the codes that its SQL, its data tables and its
// general parameters carry; where the library sets a value under one name and reads it under
// another, both names carry the same value.
namespace Bralavia.Constants.Currency { internal static class NamespaceHolder { } }

namespace Bralavia.Constants.Legacy.Cage { internal static class NamespaceHolder { } }

namespace Bralavia.Constants.Legacy
{
  public static class Enums { }

  public enum FileType { CurrencyFile = 0, TicketFile = 1 }

  public static class ImportInfo
  {
    /// <summary>Member names are the importer classes that ImportManager activates by name.</summary>
    public enum SoftCountImportType { Cummins = 1 }
  }

  public static class MoneyCollectionDetailsType
  {
    public const int TICKET = 0;
    public const int BILL = 1;

    public enum TicketCollectedStatus { Pending_validate = 0, Pending_download = 1 }
  }

  public enum MoneyCollectionsStatus { ClosedBalanced = 3 }

  public enum SoftCountImportFormat { Default = 1, CD8 = 8, CD11 = 11 }

  public static class SoftCountDefinitions
  {
    public enum COLLECTION_MODE { TOTAL = 0, PENDING = 1, D0 = 2, D1 = 3, GAMING_TABLE = 4 }

    public enum ImportEvent
    {
      FileReadSuccess = 0,
      FileTicketReadSuccess = 1,
      FileReadError = 2,
      FileCurrencyReadError = 3,
      ReadingCurrencyFile = 4,
      ReadingTicketFile = 5,
      ReadingFileCurrency = 6,
      ReadingFileTickets = 7,
      CurrencyImported = 8,
      TicketsImported = 9,
    }

    public enum SOFTCOUNT_EDIT_RESULT { SOFT_COUNT_CORRECT = 0, ROWS_MISSING = 1, NON_IMPORT_ROW_MISSING = 2 }

    public enum STATUS_DATA_CENTRAL { IMPORTED = 0, NON_IMPORT = 1, IMPORTED_NO_COLLECTOR = 2, NON_IMPORT_NOT_COLLECTION = 3 }

    public enum STATUS_TICKET { ALLOW_COLLECTION = 0, NOT_ALLOW_COLLECTION = 1, DO_NOT_EXIST = 2 }

    public enum TYPE_ROW_TICKET_BILL { TICKET = 0, BILL = 1, TOTAL = 2 }
  }
}

namespace Bralavia.Constants.Legacy.CageMeters
{
  public enum CageConceptId : long { ChipsSale = 10, ChipsPurchase = 11, ChipsSaleTotalRemainingAmount = 12 }

  public enum CageSourceTarget : long { Cashier = 10 }

  public enum UpdateCageMetersgetGetSessionMode { ByParameterId = 0, CreateSessionIfNotExists = 1 }

  public enum UpdateCageMetersOperationType { ADD = 0, I_D = 1 }
}

namespace Bralavia.Constants.Legacy.Cages
{
  public static class CageDenomination
  {
    public const decimal BANK_CARD = -1;
    public const decimal BANK_CHECK = -2;
    public const decimal CHIPS_ALTERNATIVE_AMOUNT = -3;
    public const decimal TYPE_CASH = -4;
  }

  /// <summary>
  /// Cage movement type codes (CGM_TYPE). The composite members at the end are flags that the
  /// currency queries test with a bitwise and.
  /// </summary>
  public enum CageOperationType
  {
    ToCashier = 0,
    ToGamingTables = 1,
    ToTerminal = 2,
    ToCustom = 3,
    ToCashierUnderInvestigation = 4,
    ToCashier_CloseCashier = 5,
    ToTerminalCashier = 6,
    FromCashier = 100,
    FromGamingTable = 101,
    FromTerminal = 102,
    FromCustom = 103,
    FromCashierClosing = 104,
    FromGamingTableClosing = 105,
    FromGamingTableDropbox = 106,
    FromGamingTableDropboxWithExpected = 107,
    FromGamingTableFillerInChipsSale = 108,
    FromGamingTablesChipsPurchase = 109,
    FromGamingTablesChipsPurchaseTotal = 110,
    FromGamingTablesChipsSale = 111,
    FromGamingTablesChipsSaleTotal = 112,
    FromCashierChipsSaleTotal = 113,
    PromoBoxInCashier = 114,
    AcceptorInCashier = 115,
    TerminalCashier = 116,
    CashInCashless = 117,
    GainQuadrature = 200,
    LostQuadrature = 201,
    FromCashier_ToCashier = 0x10000,
    FromCashier_ToGamingTables = 0x20000,
    FromTerminal_ToCashier = 0x40000,
    FromTerminal_ToCashier_Session = 0x80000,
    FromTerminal_ToGamingTables = 0x100000,
  }

  /// <summary>Cage movement status codes (CGM_STATUS); Sent is pending at its target, Sended
  /// and its two siblings are closed by the soft count.</summary>
  public enum CageStatus
  {
    OK = 0,
    Sent = 1,
    Canceled = 2,
    SendedDifferences = 3,
    SendedClosedDifferences = 4,
    CollectionPending = 5,
    Sended = 6,
  }

  public enum CageTargetType { User = 0, Tables = 1 }

  /// <summary>Column positions of the denomination table (CageControlConstants.DT_COLUMN_*).</summary>
  public enum DataTableFields
  {
    CurrencyCode = 0,
    CurrencyDenomination = 1,
    CurrencyType = 2,
    ShowDenominationExpected = 9,
    Quantity = 10,
    Total = 11,
    TotalWithSymbol = 12,
    CashierQuantity = 13,
    CashierTotal = 14,
    QuantityDifference = 15,
    TotalDifference = 16,
  }

  public enum ShowDenominationsMode
  {
    HideAllDenominations = 0,
    JustTotals = 1,
    AllDenominations = 2,
    OnlyAllowedDenominations = 3,
    OnlyChipsDenominations = 4,
    Enabled = 5,
    EnabledIncludeBanks = 6,
    ForeignExchange = 7,
    JustCoinsChipRep = 8,
  }
}

namespace Bralavia.Constants.Legacy.FileCollection
{
  public static class CollectionImport
  {
    public static class PartialCollection
    {
      /// <summary>A partial collection is complete once both cash and tickets are in it.</summary>
      public static bool IsPartialCollectionComplete(PartialCollectionType Type)
      {
        return Type == PartialCollectionType.BOTH || Type == PartialCollectionType.PARTIAL_BOTH;
      }
    }
  }

  /// <summary>Soft count machine identifier; each pair of names is one value.</summary>
  public enum ImportId
  {
    SOFT_COUNT_ID_USE_EXPECTED_STACKER = 0,
    StackerId = SOFT_COUNT_ID_USE_EXPECTED_STACKER,
    SOFT_COUNT_ID_NAME = 1,
    TerminalName = SOFT_COUNT_ID_NAME,
    SOFT_COUNT_ID_ASSET_NUMBER = 2,
    FloorId = SOFT_COUNT_ID_ASSET_NUMBER,
    TerminalId = 3,
  }

  /// <summary>Partial collection types (SC_PARTIAL_TYPE / MC_PARTIAL_TYPE); synonyms share a value.</summary>
  public enum PartialCollectionType
  {
    NONE = 0,
    NO_PARTIAL = NONE,
    NOT_PARTIAL = NONE,
    FULL = NONE,
    FullCollection = NONE,
    ONLY_CASH = 1,
    OnlyCash = ONLY_CASH,
    ONLY_TICKETS = 2,
    OnlyTickets = ONLY_TICKETS,
    BOTH = 3,
    CashAndTickets = BOTH,
    PARTIAL_IMPORT_BILLS = 1,
    PARTIAL_IMPORT_TICKETS = 2,
    PARTIAL_IMPORT_AND_MANUAL = 3,
    PARTIAL_NON_IMPORT = 4,
    PARTIAL_EXPECTED = 5,
    PARTIAL_BOTH = 6,
    UNKNOWN = 99,
    Unknown = UNKNOWN,
  }

  /// <summary>Soft count status (SC_STATUS); COLLECTED and Collected are one value.</summary>
  public enum SoftCountStatus
  {
    Ok = 0,
    ReadyToCage = 1,
    Imported = 2,
    NotImported = 3,
    Pending = 4,
    PartialCount = 5,
    COLLECTED = 6,
    Collected = COLLECTED,
    NO_COLLECTED = 7,
    Deleted = 8,
    Unknown = 9,
  }

  public enum TypeImportedFiles { TypeCsv = 0 }

  public enum TypeSoftCounts { MoneyCollection = 0, MoneyApproved = 1 }
}
