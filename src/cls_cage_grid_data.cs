/*
 * Holds a totals DataTable and a denominations DataTable as settable properties with no checks.
 */
using System.Data;

namespace Bralavia.Business.Cage
{
  public class cls_cage_grid_data
  {

    public DataTable TotalsGridData  { get; set; }

    public DataTable DenominationsGridData { get; set; }
  }
}
