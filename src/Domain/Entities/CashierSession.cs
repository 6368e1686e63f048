/*
 * Plain data holder for one cashier session: ids, name, opening and closing dates, status,
 * balances, tax percentages, sales limits and flags, with nullable types for the values that may
 * be absent.
 */
using System;
using WELVOLIA.Common;


namespace Bralavia.Business.Cage.Domain.Entities
{
  public class CashierSession
  {
    public Int64 SessionId { get; set; }
    public String Name { get; set; }
    public Int32 CashierId { get; set; }
    public Int32 UserId { get; set; }
    public DateTime OpeningDate { get; set; }
    /// <summary>
    /// Nullable; null means no closing date has been set.
    /// </summary>
    public DateTime? ClosingDate { get; set; }
    public Int32 Status { get; set; }
    public Currency Balance { get; set; }
    public Currency OtherBalance1 { get; set; }
    public Currency OtherBalance2 { get; set; }
    public decimal? TaxAPct { get; set; }
    public decimal? TaxBPct { get; set; }
    public Currency? CollectedAmount { get; set; }
    public Currency? SalesLimit { get; set; }
    public Currency? TotalSold { get; set; }
    public Currency? MbSalesLimit { get; set; }
    public Currency? MbTotalSold { get; set; }
    public Boolean SessionByTerminal { get; set; }
    public Boolean History { get; set; }
    public DateTime? GamingDay { get; set; }
    public bool ShortOverHistory { get; set; }
    public Int32 HasPinpadOperations { get; set; }
    public int Venue_id { get; set; }

    #region Constructors

    public CashierSession() { }

    #endregion

    #region Public

    /// <summary>
    /// Formats as "SessionId - Name": SessionId 42 with Name "Main" gives "42 - Main", and a null
    /// Name gives "42 - ".
    /// </summary>
    public override string ToString()
    {
      return String.Format("{0} - {1}", SessionId, Name);
    }

    #endregion
  }
}
