// Stand-in for the maker's absent application assemblies: cage vault and cage sessions
// (Bralavia.Cage.Application.*), cashier terminal (Bralavia.CashierTerminal.Application.*),
// tickets audit (Bralavia.TicketsTITO.Application.*), their DTOs (Bralavia.Domain.Dtos.*), the
// extended cashier switches (Bralavia.CommonExtended), Bralavia.Utilities and the resource strings
// (Bralavia.I18N.Modules.GuiPlayerTracking). Only the members the cage library calls; the
// business calls run their own parameterized SQL through the caller's transaction.
using System.Collections.Generic;
using System.Data.SqlClient;
using Bralavia.Cage.Application.Interfaces.Controllers.Interfaces;
using Bralavia.CashierTerminal.Application.Controllers.Interfaces;
using Bralavia.Domain.Dtos.BusinessLayer.Cage.CageSessions;
using Bralavia.Enums;
using Bralavia.Logger;
using Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Dtos;
using Stubs;

namespace Bralavia.Utilities { internal static class NamespaceHolder { } }

namespace Bralavia.Domain.Dtos.BusinessLayer.Cage.CageVault.Enums
{
  public enum VtsAssignation { Unassigned = 0 }
}

namespace Bralavia.Domain.Dtos.BusinessLayer.Cage.CageSessions
{
  public class GetCageSessionsRequestDto
  {
    public long CageSessionId { get; set; }
    public bool IsVaultUser { get; set; }
    public int UserId { get; set; }
  }

  public class CageSessionDto
  {
    public int CageVaultId { get; set; }
  }
}

namespace Bralavia.CommonExtended
{
  public static class CashierInfo
  {
    public static bool IsFloorDualCurrencyEnabled()
    {
      return WELVOLIA.Common.GeneralParam.GetBoolean("FloorDualCurrency", "Enabled", false);
    }

    public static bool IsFloorDualCurrencyEnabledLKT()
    {
      return IsFloorDualCurrencyEnabled() && WELVOLIA.Common.GeneralParam.GetBoolean("FloorDualCurrency", "LKT.Enabled", false);
    }
  }
}

namespace Bralavia.I18N.Modules.GuiPlayerTracking
{
  /// <summary>Hidden strings stay hidden: each returns its own name.</summary>
  public static class Resources
  {
    public static string Legacy2952 { get { return "Legacy2952"; } }
    public static string Legacy3365 { get { return "Legacy3365"; } }
    public static string Legacy3372 { get { return "Legacy3372"; } }
    public static string Legacy3401 { get { return "Legacy3401"; } }
    public static string Legacy5558 { get { return "Legacy5558"; } }
    public static string terminal_currency_mismatch_selected_currency { get { return "terminal_currency_mismatch_selected_currency"; } }
    public static string terminal_currency_mismatch_ticket_currency { get { return "terminal_currency_mismatch_ticket_currency"; } }
  }
}

namespace Bralavia.Cage.Application.Interfaces.Controllers.Interfaces
{
  public interface ICageVaultController
  {
  }

  public interface ICageSessionsBusinessLogic
  {
    List<CageSessionDto> GetCageSessions(GetCageSessionsRequestDto Request, SqlTransaction Trx);
  }

  public interface ICageSessionsController
  {
    ICageSessionsBusinessLogic CageSessionsBusinessLogic { get; }
  }
}

namespace Bralavia.Cage.Application.Controllers
{
  public class CageVaultController : ICageVaultController
  {
    public CageVaultController(ILogger Logger)
    {
    }
  }

  public class CageSessionsController : ICageSessionsController, ICageSessionsBusinessLogic
  {
    public CageSessionsController(ILogger Logger)
    {
    }

    public ICageSessionsBusinessLogic CageSessionsBusinessLogic
    {
      get { return this; }
    }

    /// <summary>The cage session asked for, with its vault.</summary>
    public List<CageSessionDto> GetCageSessions(GetCageSessionsRequestDto Request, SqlTransaction Trx)
    {
      List<CageSessionDto> _sessions = new List<CageSessionDto>();
      using (SqlCommand _cmd = Sql.Command(Trx, "SELECT CGS_VAULT_ID FROM CAGE_SESSIONS WHERE CGS_CAGE_SESSION_ID = @pCageSessionId AND (@pUserId = -1 OR CGS_USER_ID = @pUserId)",
                                           "@pCageSessionId", Request.CageSessionId, "@pUserId", Request.UserId))
      using (SqlDataReader _reader = _cmd.ExecuteReader())
      {
        while (_reader.Read())
        {
          _sessions.Add(new CageSessionDto { CageVaultId = _reader.GetInt32(0) });
        }
      }
      return _sessions;
    }
  }
}

namespace Bralavia.CashierTerminal.Application.Interfaces { internal static class NamespaceHolder { } }

namespace Bralavia.CashierTerminal.Application.Controllers.Interfaces
{
  public class ReadTerminalIdResponse
  {
    public int TerminalIdResponse { get; set; }
  }

  public interface ICashierBusinessLogic
  {
    ReadTerminalIdResponse ReadTerminalId(string TerminalName, GU_USER_TYPE UserType, object Unknown, SqlTransaction Trx);
  }

  public interface ICashierController
  {
    ICashierBusinessLogic CashierBusinessLogic { get; }
  }
}

namespace Bralavia.CashierTerminal.Application.Controllers
{
  public class CashierController : ICashierController, ICashierBusinessLogic
  {
    public CashierController(ILogger Logger, ICageVaultController CageVaultController)
    {
    }

    public ICashierBusinessLogic CashierBusinessLogic
    {
      get { return this; }
    }

    /// <summary>The cashier terminal registered under this machine name; 0 when there is none.</summary>
    public ReadTerminalIdResponse ReadTerminalId(string TerminalName, GU_USER_TYPE UserType, object Unknown, SqlTransaction Trx)
    {
      object[] _row = Sql.FirstRow(Trx, "SELECT CT_CASHIER_ID FROM CASHIER_TERMINALS WHERE CT_NAME = @pName", "@pName", TerminalName);
      return new ReadTerminalIdResponse { TerminalIdResponse = _row == null ? 0 : (int)_row[0] };
    }
  }
}

namespace Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Enums
{
  public enum TicketExceptionsType { MachineMeterComparisonError1 = 1 }
}

namespace Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Dtos
{
  public class InsertTicketExceptionAuditRequestDto
  {
    public int CurrentUserId { get; set; }
    public long GroupValue { get; set; }
    public Bralavia.TicketsTITO.Application.BusinessLayer.TicketsAudit.Enums.TicketExceptionsType TicketException { get; set; }
    public List<long> TicketIds { get; set; }
    public List<long> TicketsValidationNumber { get; set; }
  }
}

namespace Bralavia.TicketsTITO.Application.Controllers
{
  public interface ITicketsAuditBusinessLogic
  {
    bool InsertTicketExceptionAudit(InsertTicketExceptionAuditRequestDto Request, SqlTransaction Trx);
  }

  public class TicketsAuditController : ITicketsAuditBusinessLogic
  {
    public TicketsAuditController(ILogger Logger)
    {
    }

    public ITicketsAuditBusinessLogic TicketsAuditBusinessLogic
    {
      get { return this; }
    }

    /// <summary>One audit row per validation number of the group.</summary>
    public bool InsertTicketExceptionAudit(InsertTicketExceptionAuditRequestDto Request, SqlTransaction Trx)
    {
      foreach (long _validation_number in Request.TicketsValidationNumber ?? new List<long>())
      {
        if (Sql.Execute(Trx, "INSERT INTO TICKETS_AUDIT_EXCEPTIONS (TAE_GROUP_VALUE, TAE_EXCEPTION_TYPE, TAE_VALIDATION_NUMBER, TAE_USER_ID, TAE_DATETIME) VALUES (@pGroupValue, @pType, @pValidationNumber, @pUserId, GETDATE())",
                        "@pGroupValue", Request.GroupValue, "@pType", (int)Request.TicketException, "@pValidationNumber", _validation_number, "@pUserId", Request.CurrentUserId) != 1)
        {
          return false;
        }
      }
      return true;
    }
  }
}
