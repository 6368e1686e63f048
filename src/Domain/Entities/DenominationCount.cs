/*
 * Pairs a bill denomination with the number counted; both start at zero.
 */
using System;

namespace Bralavia.Business.Cage.Domain.Entities
{
  public class DenominationCount
  {
    public decimal Denomination;
    public Int64 Count;

    public DenominationCount() 
    {
      Denomination = 0;
      Count = 0;
    }
  }
}
