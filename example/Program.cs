// The library's one short example: it does the calling program's part. It starts the SQL Server
// stand-in, points the database setting at it, registers the rows its calls read, builds the cage
// controller and runs a few jobs through it.
using System;
using Bralavia.Business.Cage;
using Bralavia.Business.Cage.Domain.Entities;
using Bralavia.Database;
using Bralavia.Enums;
using Stubs;

namespace Example
{
  public static class Program
  {
    public static int Main()
    {
      using (SqlServerStandIn _server = new SqlServerStandIn())
      {
        // DB_TRX reads this setting in its constructor, so it must be set before the first
        // transaction opens.
        WGDB.ConnectionString = _server.ConnectionString;

        // Keys match the sent SQL by substring, whitespace included: the three spaces after FROM
        // must be the same as in the library's query text, or the call gets no rows.
        _server.Register("FROM   CASHIER_SESSIONS",
          SqlServerStandIn.Table(new[] { "CS_SESSION_ID", "CS_NAME", "CS_CASHIER_ID", "CS_USER_ID", "CS_OPENING_DATE", "CS_STATUS", "CS_BALANCE", "CS_VENUE_ID" },
                                 new object[] { 42L, "Main cage", 3, 7, new DateTime(2026, 12, 1, 8, 0, 0), 0, 1500.50m, 2 }));
        _server.Register("FROM         VENUES",
          SqlServerStandIn.Table(new[] { "VE_VENUE_ID", "VE_SHORTNAME", "VE_EXTERNAL_VENUE_ID" }, new object[] { 2, "North hall", "EXT-2" }));
        _server.Register("FROM   GUI_USERS",
          SqlServerStandIn.Table(new[] { "GU_USER_ID", "GU_USERNAME", "GU_FULL_NAME" }, new object[] { 7, "jdoe", "John Doe" }));

        cls_cage_control _cage = new cls_cage_control();

        using (DB_TRX _db_trx = new DB_TRX())
        {
          CashierSession _session;
          Venue _venue;
          User _user;

          // The registered answers carry no When condition, so these rows come back whatever id is
          // sent.
          _cage.m_cage_control.CashierSessionInteractor.GetCashierSession(42, _db_trx.SqlTransaction, out _session);
          Console.WriteLine("Cashier session: {0}, balance {1}, opened {2:yyyy-MM-dd HH:mm}", _session, _session.Balance, _session.OpeningDate);

          _cage.m_cage_control.VenueInteractor.GetCageVenue(42, _db_trx.SqlTransaction, out _venue);
          Console.WriteLine("Venue of the session: {0} ({1})", _venue.Name, _venue.ExternalId);

          _cage.m_cage_control.UserInteractor.GetUser(_session.UserId, _db_trx.SqlTransaction, out _user);
          Console.WriteLine("User of the session: {0} ({1})", _user.Name, _user.FullName);
        }

        cls_cage_screen_actions _screen = new cls_cage_screen_actions { MovementType = CASHIER_MOVEMENT.FILLER_OUT };
        Console.WriteLine("Filler out columns shown in gaming hall mode without permission: {0}", _screen.IsShowColumns(true));

        Console.WriteLine();
        Console.WriteLine("Requests the stand-in received:");
        foreach (SqlRequest _request in _server.Requests)
        {
          // Collapses each run of spaces and line breaks in the padded query text to one space, so
          // each request prints on one line.
          Console.WriteLine("  " + System.Text.RegularExpressions.Regex.Replace(_request.ToString(), @"\s+", " "));
        }
      }
      return 0;
    }
  }
}
