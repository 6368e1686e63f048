// Stand-in for the maker's absent common business assembly (namespaces WELVOLIA.Common,
// WELVOLIA.Common.Enums, .GamingHall, .TITO, .Terminal, .Utilities.Extensions, WELVOLIA.CommonA
// and WELVOLIA.Cage). Only the members the cage library calls. Switches are read from the general
// parameters; business calls run their own parameterized SQL through the caller's transaction.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using Bralavia.Constants.Legacy.CageMeters;
using Bralavia.Database;
using Bralavia.Enums;
using Stubs;

namespace WELVOLIA.Cage
{
  /// <summary>
  /// Imitates a set of casino business helpers, and its code proves nothing about how the real
  /// classes behave. Each switch lookup through GeneralParam opens its own DB_TRX, separate from
  /// any transaction the caller holds, and turns a missing row, a NULL value or any exception into
  /// the caller's default. GetBoolean accepts an integer (non-zero is true) or a true/false word.
  /// The lookup helpers return false and set their out values to zero or empty text when no row
  /// matches. CommonCashierInformation keeps one static cashier context for the process, so
  /// SetCashierInformation must run before CashierSessionInfo() if that context is to be anything
  /// but zeros and nulls. CashierMovementsTable keeps rows in memory until Save, which stops at the
  /// first insert that does not affect exactly one row and keeps the queue; the queue is cleared
  /// only after every row is written.
  /// </summary>
  public enum CageControlOperationType { OpenCashierDialog = 300, MoneyCollection = 301, MoneyCollectionWithChipsChange = 302 }

  public enum DataType { TITO = 0 }

  public enum TITOCollectonFilterMode { NoCollectAnyTickets = 1 }
}

namespace WELVOLIA.Common.Utilities.Extensions { internal static class NamespaceHolder { } }

namespace WELVOLIA.Common
{
  /// <summary>Money amount; converts implicitly from decimal and compares by value.</summary>
  public struct Currency
  {
    private readonly decimal m_value;

    private Currency(decimal Value)
    {
      m_value = Value;
    }

    public static implicit operator Currency(decimal Value)
    {
      return new Currency(Value);
    }

    public static bool operator ==(Currency A, Currency B)
    {
      return A.m_value == B.m_value;
    }

    public static bool operator !=(Currency A, Currency B)
    {
      return A.m_value != B.m_value;
    }

    internal decimal Amount
    {
      get { return m_value; }
    }

    public override bool Equals(object Obj)
    {
      return Obj is Currency && ((Currency)Obj).m_value == m_value;
    }

    public override int GetHashCode()
    {
      return m_value.GetHashCode();
    }

    public override string ToString()
    {
      return m_value.ToString(CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Values of GENERAL_PARAMS; the caller's default when absent or unreadable.</summary>
  public static class GeneralParam
  {
    private static string Read(string Group, string Subject)
    {
      try
      {
        using (DB_TRX _db_trx = new DB_TRX())
        {
          object[] _row = Sql.FirstRow(_db_trx.SqlTransaction,
            "SELECT GP_KEY_VALUE FROM GENERAL_PARAMS WHERE GP_GROUP_KEY = @pGroupKey AND GP_SUBJECT_KEY = @pSubjectKey",
            "@pGroupKey", Group, "@pSubjectKey", Subject);
          return _row == null || _row[0] == DBNull.Value ? null : _row[0].ToString();
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    public static string GetString(string Group, string Subject)
    {
      return GetString(Group, Subject, String.Empty);
    }

    public static string GetString(string Group, string Subject, string Default)
    {
      return Read(Group, Subject) ?? Default;
    }

    public static int GetInt32(string Group, string Subject)
    {
      return GetInt32(Group, Subject, 0);
    }

    public static int GetInt32(string Group, string Subject, int Default)
    {
      int _value;
      return Int32.TryParse(Read(Group, Subject), out _value) ? _value : Default;
    }

    public static bool GetBoolean(string Group, string Subject)
    {
      return GetBoolean(Group, Subject, false);
    }

    public static bool GetBoolean(string Group, string Subject, bool Default)
    {
      string _value = Read(Group, Subject);
      int _number;
      bool _flag;
      if (Int32.TryParse(_value, out _number))
      {
        return _number != 0;
      }
      return Boolean.TryParse(_value, out _flag) ? _flag : Default;
    }
  }

  /// <summary>Hidden strings stay hidden: the key is returned.</summary>
  public static class Resource
  {
    public static string String(string Key, params object[] Args)
    {
      return Key;
    }
  }

  public static class Format
  {
    /// <summary>Turns a number written in the current culture into the invariant form.</summary>
    public static string LocalNumberToDBNumber(string Number)
    {
      decimal _value;
      if (Decimal.TryParse(Number, NumberStyles.Number, CultureInfo.CurrentCulture, out _value))
      {
        return _value.ToString(CultureInfo.InvariantCulture);
      }
      return Number;
    }
  }

  public static class CurrencyExchange
  {
    public static string GetNationalCurrency()
    {
      return GeneralParam.GetString("RegionalOptions", "CurrencyISOCode");
    }
  }

  public static class Misc
  {
    public static bool IsGamingHallModeEnabled()
    {
      return GeneralParam.GetBoolean("GamingHall", "Enabled", false);
    }
  }

  public static class FeatureChips
  {
    public static bool IsFeatureChipsEnabled
    {
      get { return GeneralParam.GetBoolean("FeatureChips", "Enabled", false); }
    }

    public static bool IsChipsValueTypeEnabled
    {
      get { return GeneralParam.GetBoolean("FeatureChips", "ChipsValue.Enabled", false); }
    }

    public static bool IsChipsNonRedeemableTypeEnabled
    {
      get { return GeneralParam.GetBoolean("FeatureChips", "ChipsNonRedeemable.Enabled", false); }
    }

    public static bool IsChipsColorTypeEnabled
    {
      get { return GeneralParam.GetBoolean("FeatureChips", "ChipsColor.Enabled", false); }
    }

    public static bool IsCurrencyExchangeTypeChips(CurrencyExchangeType Type)
    {
      return Type == CurrencyExchangeType.CASINO_CHIP_RE || Type == CurrencyExchangeType.CASINO_CHIP_NRE || Type == CurrencyExchangeType.CASINO_CHIP_COLOR;
    }

    /// <summary>The description is a hidden string: its key and the ISO code.</summary>
    public static string GetChipTypeDescription(ChipType Type, string IsoCode)
    {
      return Resource.String("STR_CHIP_TYPE_" + Type.ToString()) + " " + IsoCode;
    }
  }

  public enum TerminalTypes { UNKNOWN = 0 }

  public enum TITO_MONEY_COLLECTION_STATUS
  {
    OPEN = 0,
    PENDING_TO_COLLECT = 1,
    CLOSED_IMBALANCE = 2,
    CLOSED_BALANCED = 3,
    COLLECTED = 4,
    BALANCED = CLOSED_BALANCED,
    UNBALANCED = CLOSED_IMBALANCE,
    CLEARED = 7,
    CLEARED_WITH_DIFFERENCES = 8,
  }

  public enum TITO_TICKET_STATUS { }

  public enum TITO_TICKET_TYPE { CASHABLE = 0, PROMO_REDEEM = 1, PROMO_NONREDEEMABLE = 2 }

  public enum TITO_VALIDATION_TYPE { SYSTEM = 0 }

  public enum MBMovementType { NoteInAcceptor = 1 }

  public enum SequenceId { TicketsAuditGroupValue = 1 }

  /// <summary>Queue handed to the importer thread.</summary>
  public class WaitableQueue
  {
  }

  /// <summary>Stocks closed together with a movement; no member is read.</summary>
  public class ClosingStocks
  {
  }

  public class CashierSessionInfo
  {
    public long CashierSessionId { get; set; }
    public int TerminalId { get; set; }
    public string TerminalName { get; set; }
    public int UserId { get; set; }
    public string UserName { get; set; }
    public int AuthorizedByUserId { get; set; }
    public string AuthorizedByUserName { get; set; }
    public GU_USER_TYPE UserType { get; set; }
  }

  /// <summary>The cashier context of this process, shared by every caller.</summary>
  public static class CommonCashierInformation
  {
    public static long SessionId { get; private set; }
    public static int UserId { get; private set; }
    public static string UserName { get; private set; }
    public static int TerminalId { get; private set; }
    private static string m_terminal_name;

    public static bool IsSessionFromApi { get; private set; }

    public static void SetCashierInformation(long SessionId, int UserId, string UserName, int TerminalId, string TerminalName)
    {
      CommonCashierInformation.SessionId = SessionId;
      CommonCashierInformation.UserId = UserId;
      CommonCashierInformation.UserName = UserName;
      CommonCashierInformation.TerminalId = TerminalId;
      m_terminal_name = TerminalName;
    }

    public static CashierSessionInfo CashierSessionInfo()
    {
      return new CashierSessionInfo
      {
        CashierSessionId = SessionId,
        UserId = UserId,
        UserName = UserName,
        TerminalId = TerminalId,
        TerminalName = m_terminal_name,
        AuthorizedByUserId = UserId,
        AuthorizedByUserName = UserName,
      };
    }
  }

  /// <summary>Cashier movements queued by Add and written by Save.</summary>
  public class CashierMovementsTable
  {
    private readonly CashierSessionInfo m_session_info;
    private readonly List<object[]> m_rows = new List<object[]>();

    public CashierMovementsTable(CashierSessionInfo SessionInfo)
    {
      m_session_info = SessionInfo;
    }

    public bool Add(long OperationId, CASHIER_MOVEMENT Type, Currency Amount, long AccountId, string TrackData)
    {
      return Add(OperationId, Type, Amount, AccountId, TrackData, String.Empty, String.Empty);
    }

    public bool Add(long OperationId, CASHIER_MOVEMENT Type, Currency Amount, long AccountId, string TrackData, string Details, string CurrencyCode)
    {
      m_rows.Add(new object[] { OperationId, (int)Type, Amount.Amount, AccountId, TrackData, Details, CurrencyCode });
      return true;
    }

    public bool Save(SqlTransaction Trx)
    {
      foreach (object[] _row in m_rows)
      {
        if (Sql.Execute(Trx, "INSERT INTO CASHIER_MOVEMENTS (CM_SESSION_ID, CM_CASHIER_ID, CM_CASHIER_NAME, CM_USER_ID, CM_USER_NAME, CM_DATE, CM_OPERATION_ID, CM_TYPE, CM_ADD_AMOUNT, CM_ACCOUNT_ID, CM_TRACK_DATA, CM_DETAILS, CM_CURRENCY_ISO_CODE) "
                                + "VALUES (@pSessionId, @pCashierId, @pCashierName, @pUserId, @pUserName, GETDATE(), @pOperationId, @pType, @pAmount, @pAccountId, @pTrackData, @pDetails, @pIsoCode)",
                              "@pSessionId", m_session_info.CashierSessionId, "@pCashierId", m_session_info.TerminalId, "@pCashierName", m_session_info.TerminalName,
                              "@pUserId", m_session_info.UserId, "@pUserName", m_session_info.UserName, "@pOperationId", _row[0], "@pType", _row[1],
                              "@pAmount", _row[2], "@pAccountId", _row[3], "@pTrackData", _row[4], "@pDetails", _row[5], "@pIsoCode", _row[6]) != 1)
        {
          return false;
        }
      }
      m_rows.Clear();
      return true;
    }
  }

  public static class Cashier
  {
    public class TYPE_CASHIER_SESSION_STATS
    {
      internal decimal m_balance;
    }

    public static bool CashierSessionCloseById(long CashierSessionId, int TerminalId, string TerminalName, SqlTransaction Trx, bool Flag)
    {
      return Sql.Execute(Trx, "UPDATE CASHIER_SESSIONS SET CS_STATUS = @pClosed, CS_CLOSING_DATE = GETDATE() WHERE CS_SESSION_ID = @pSessionId AND CS_STATUS = @pOpen",
                         "@pClosed", (int)CASHIER_SESSION_STATUS.CLOSED, "@pSessionId", CashierSessionId, "@pOpen", (int)CASHIER_SESSION_STATUS.OPEN) == 1;
    }

    public static bool GetCashierInfoBySession(long CashierSessionId, SqlTransaction Trx, out int UserId, out string UserName, out int TerminalId, out string TerminalName, out Currency SessionBalance)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT CS_USER_ID, GU_USERNAME, CS_CASHIER_ID, CT_NAME, CS_BALANCE FROM CASHIER_SESSIONS "
                                        + "INNER JOIN GUI_USERS ON GU_USER_ID = CS_USER_ID INNER JOIN CASHIER_TERMINALS ON CT_CASHIER_ID = CS_CASHIER_ID WHERE CS_SESSION_ID = @pSessionId",
                                   "@pSessionId", CashierSessionId);
      UserId = _row == null ? 0 : (int)_row[0];
      UserName = _row == null ? "" : (string)_row[1];
      TerminalId = _row == null ? 0 : (int)_row[2];
      TerminalName = _row == null ? "" : (string)_row[3];
      SessionBalance = _row == null ? 0m : (decimal)_row[4];
      return _row != null;
    }

    public static bool ReadCashierSessionData(SqlTransaction Trx, long CashierSessionId, ref TYPE_CASHIER_SESSION_STATS Stats)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT CS_BALANCE FROM CASHIER_SESSIONS WHERE CS_SESSION_ID = @pSessionId", "@pSessionId", CashierSessionId);
      if (_row == null)
      {
        return false;
      }
      Stats.m_balance = (decimal)_row[0];
      return true;
    }

    public static bool ReadMobileBankNoteUser(SqlTransaction Trx, MB_USER_TYPE UserType, out long AccountId, out string HolderName, out long TerminalId, string TerminalName)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT MB_ACCOUNT_ID, MB_HOLDER_NAME, MB_TERMINAL_ID FROM MOBILE_BANKS WHERE MB_ACCOUNT_TYPE = @pUserType AND (@pTerminalName = '' OR MB_TERMINAL_NAME = @pTerminalName)",
                                   "@pUserType", (int)UserType, "@pTerminalName", TerminalName ?? "");
      AccountId = _row == null ? 0 : (long)_row[0];
      HolderName = _row == null ? "" : (string)_row[1];
      TerminalId = _row == null ? 0 : (long)_row[2];
      return _row != null;
    }
  }

  public class MBMovementData
  {
    public int CashierId { get; set; }
    public long CardId { get; set; }
    public MBMovementType Type { get; set; }
    public long CashierSessionId { get; set; }
    public Currency InitialBalance { get; set; }
    public Currency SubAmount { get; set; }
    public Currency AddAmount { get; set; }
    public Currency FinalBalance { get; set; }
    public string CashierName { get; set; }
  }

  public static class MobileBank
  {
    public static bool DB_InsertMBCardMovement(MBMovementData Data, out long MovementId, SqlTransaction Trx)
    {
      object[] _row = Sql.FirstRow(Trx, "INSERT INTO MB_MOVEMENTS (MBM_TYPE, MBM_DATETIME, MBM_CASHIER_SESSION_ID, MBM_CASHIER_ID, MBM_CASHIER_NAME, MBM_ACCT_ID, MBM_INITIAL_BALANCE, MBM_SUB_AMOUNT, MBM_ADD_AMOUNT, MBM_FINAL_BALANCE) "
                                        + "OUTPUT INSERTED.MBM_MOVEMENT_ID VALUES (@pType, GETDATE(), @pSessionId, @pCashierId, @pCashierName, @pAccountId, @pInitial, @pSub, @pAdd, @pFinal)",
                                   "@pType", (int)Data.Type, "@pSessionId", Data.CashierSessionId, "@pCashierId", Data.CashierId, "@pCashierName", Data.CashierName ?? "",
                                   "@pAccountId", Data.CardId, "@pInitial", Data.InitialBalance.Amount, "@pSub", Data.SubAmount.Amount,
                                   "@pAdd", Data.AddAmount.Amount, "@pFinal", Data.FinalBalance.Amount);
      MovementId = _row == null ? 0 : Convert.ToInt64(_row[0]);
      return _row != null;
    }
  }

  public static class Sequences
  {
    /// <summary>Takes the next value of the sequence.</summary>
    public static bool GetValue(SqlTransaction Trx, SequenceId Id, out long Value)
    {
      object[] _row = Sql.FirstRow(Trx, "UPDATE SEQUENCES SET SEQ_NEXT_VALUE = SEQ_NEXT_VALUE + 1 OUTPUT DELETED.SEQ_NEXT_VALUE WHERE SEQ_ID = @pSeqId",
                                   "@pSeqId", (int)Id);
      Value = _row == null ? 0 : Convert.ToInt64(_row[0]);
      return _row != null;
    }
  }

  public static class Cage
  {
    public const int COINS_CODE = -100;
    public const int TICKETS_CODE = -200;

    public static bool IsCageAutoMode()
    {
      return GeneralParam.GetBoolean("Cage", "AutoMode", false);
    }

    public static bool DeleteFromPendingMovement(long MovementId, SqlTransaction Trx)
    {
      Sql.Execute(Trx, "DELETE FROM CAGE_PENDING_MOVEMENTS WHERE CPM_MOVEMENT_ID = @pMovementId", "@pMovementId", MovementId);
      return true;
    }

    /// <summary>The open cage session of the vault (any vault when VaultId is 0).</summary>
    public static bool GetCageDefaultSessionId(out long CageSessionId, SqlTransaction Trx, Bralavia.Domain.Dtos.BusinessLayer.Cage.CageVault.Enums.VtsAssignation Assignation, int VaultId)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT TOP 1 CGS_CAGE_SESSION_ID FROM CAGE_SESSIONS WHERE CGS_CLOSE_DATETIME IS NULL AND (@pVaultId = 0 OR CGS_VAULT_ID = @pVaultId) ORDER BY CGS_CAGE_SESSION_ID DESC",
                                   "@pVaultId", VaultId);
      CageSessionId = _row == null ? 0 : (long)_row[0];
      return _row != null;
    }
  }

  public class CageConceptMovementDetail
  {
    public long ConceptId { get; set; }
    public long SourceTargetId { get; set; }
    public string ISOCode { get; set; }
    public CageCurrencyType CurrencyType { get; set; }
    public CageConceptMovementCancelType CancelType { get; set; }
    public decimal TotalAmount { get; set; }
  }

  public static class CageMeters
  {
    public static bool UpdateCageMeters(decimal ValueIn, decimal ValueOut, long? CageSessionId, long SourceTargetId, long ConceptId, string IsoCode, CageCurrencyType CageCurrencyType,
                                        UpdateCageMetersOperationType OperationType, UpdateCageMetersgetGetSessionMode SessionGetMode, out decimal ResultMeters, out decimal ResultSessionMeters, SqlTransaction Trx)
    {
      using (SqlCommand _cmd = Sql.Command(Trx, "CageUpdateMeter", "@pValueIn", ValueIn, "@pValueOut", ValueOut, "@pSessionId", CageSessionId, "@pConceptId", ConceptId,
                                           "@pSourceTagetId", SourceTargetId, "@pIsoCode", IsoCode, "@pCageCurrencyType", (int)CageCurrencyType,
                                           "@pOperation", (int)OperationType, "@pSessionGetMode", (int)SessionGetMode))
      {
        _cmd.CommandType = CommandType.StoredProcedure;
        using (SqlDataReader _reader = _cmd.ExecuteReader())
        {
          bool _read = _reader.Read();
          ResultMeters = _read ? _reader.GetDecimal(0) : 0;
          ResultSessionMeters = _read ? _reader.GetDecimal(1) : 0;
          return _read;
        }
      }
    }

    /// <summary>Merges the entries of one concept, source, currency and cancel type, adding their amounts.</summary>
    public static List<CageConceptMovementDetail> GroupCageConceptMovementList(List<CageConceptMovementDetail> Details)
    {
      return Details.GroupBy(_d => new { _d.ConceptId, _d.SourceTargetId, _d.ISOCode, _d.CurrencyType, _d.CancelType })
                    .Select(_g => new CageConceptMovementDetail
                    {
                      ConceptId = _g.Key.ConceptId,
                      SourceTargetId = _g.Key.SourceTargetId,
                      ISOCode = _g.Key.ISOCode,
                      CurrencyType = _g.Key.CurrencyType,
                      CancelType = _g.Key.CancelType,
                      TotalAmount = _g.Sum(_d => _d.TotalAmount),
                    }).ToList();
    }

    public static bool CreateCageConceptsMovementDetails(long MovementId, List<CageConceptMovementDetail> Details, SqlTransaction Trx)
    {
      foreach (CageConceptMovementDetail _detail in Details)
      {
        if (Sql.Execute(Trx, "INSERT INTO CAGE_CONCEPT_MOVEMENT_DETAIL (CCMD_MOVEMENT_ID, CCMD_CONCEPT_ID, CCMD_SOURCE_TARGET_ID, CCMD_ISO_CODE, CCMD_CAGE_CURRENCY_TYPE, CCMD_CANCEL_TYPE, CCMD_AMOUNT) "
                             + "VALUES (@pMovementId, @pConceptId, @pSourceTargetId, @pIsoCode, @pCurrencyType, @pCancelType, @pAmount)",
                           "@pMovementId", MovementId, "@pConceptId", _detail.ConceptId, "@pSourceTargetId", _detail.SourceTargetId, "@pIsoCode", _detail.ISOCode,
                           "@pCurrencyType", (int)_detail.CurrencyType, "@pCancelType", (int)_detail.CancelType, "@pAmount", _detail.TotalAmount) != 1)
        {
          return false;
        }
      }
      return true;
    }
  }

  public static class SharedGamingTable
  {
    public class GamingTableInfo
    {
      public int GamingTableId { get; set; }
      public string Name { get; set; }
      public string FloorId { get; set; }
      public string TableCode { get; set; }
      public string CurrencyCode { get; set; }
    }

    /// <summary>Fills the table found by the one key set in Info (floor id, name or code).</summary>
    public static GamingTableInfo Trx_GetGamingTableInfo(GamingTableInfo Info, SqlTransaction Trx)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT GT_GAMING_TABLE_ID, GT_NAME, GT_CURRENCY_CODE FROM GAMING_TABLES WHERE GT_FLOOR_ID = @pFloorId OR GT_NAME = @pName OR GT_CODE = @pTableCode",
                                   "@pFloorId", Info.FloorId, "@pName", Info.Name, "@pTableCode", Info.TableCode);
      if (_row != null)
      {
        Info.GamingTableId = (int)_row[0];
        Info.Name = (string)_row[1];
        Info.CurrencyCode = _row[2] as string;
      }
      return Info;
    }
  }
}

namespace WELVOLIA.Common.Enums
{
  public static class SharedDefinitions
  {
    public enum ImportedType { Error = 0, Alert = 1, EVENT = 2, SoftCounts = 3 }
  }
}

namespace WELVOLIA.Common.GamingHall
{
  public class GamingHall
  {
    public static class CageStock
    {
      /// <summary>UPDATE of one cage stock row; the caller binds the parameters.</summary>
      public static string GetSqlCommandUpdateCageStock(bool IsChips, decimal Denomination, Bralavia.Constants.Legacy.Cages.CageOperationType OperationType, bool IsMainCashierSession, int Extra)
      {
        string _sign = OperationType < Bralavia.Constants.Legacy.Cages.CageOperationType.FromCashier ? "-" : "+";
        return IsChips
          ? "UPDATE CAGE_STOCK SET CGS_QUANTITY = CGS_QUANTITY " + _sign + " @pQuantity WHERE CGS_CHIP_ID = @pChipId AND CGS_ISO_CODE = @pISOCode"
          : "UPDATE CAGE_STOCK SET CGS_QUANTITY = CGS_QUANTITY " + _sign + " @pQuantity WHERE CGS_ISO_CODE = @pISOCode AND CGS_DENOMINATION = @pDenomination AND CGS_CAGE_CURRENCY_TYPE = @pCurrencyType";
      }
    }
  }
}

namespace WELVOLIA.Common.TITO
{
  public static class Utils
  {
    public static bool IsTitoMode()
    {
      return GeneralParam.GetBoolean("TITO", "TITOMode", false);
    }
  }

  public static class ValidationNumberManager
  {
    /// <summary>The stored form of a validation number (a reversible bit scramble).</summary>
    public static long Encrypt(long ValidationNumber)
    {
      return ValidationNumber ^ 0x5A5A5A5A5AL;
    }
  }
}

namespace WELVOLIA.Common.Terminal
{
  public class TerminalInfo
  {
    public string Name { get; set; }
    public string CurrencyCode { get; set; }
  }

  public static class Terminal
  {
    public static bool Trx_GetTerminalInfo(int TerminalId, out TerminalInfo Info, SqlTransaction Trx)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT TE_NAME, TE_ISO_CODE FROM TERMINALS WHERE TE_TERMINAL_ID = @pTerminalId", "@pTerminalId", TerminalId);
      Info = new TerminalInfo { Name = _row == null ? "" : _row[0] as string, CurrencyCode = _row == null ? "" : _row[1] as string };
      return _row != null;
    }
  }
}

namespace WELVOLIA.CommonA
{
  public static class Misc
  {
    public static bool IsSoftCountPartialClose()
    {
      return WELVOLIA.Common.GeneralParam.GetBoolean("SoftCount", "PartialClose", false);
    }

    public static bool GetTerminalName(int TerminalId, out string TerminalName, SqlTransaction Trx)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT TE_NAME FROM TERMINALS WHERE TE_TERMINAL_ID = @pTerminalId", "@pTerminalId", TerminalId);
      TerminalName = _row == null ? "" : (string)_row[0];
      return _row != null;
    }
  }
}
