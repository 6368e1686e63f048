using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using WELVOLIA.Common;
using Bralavia.Enums;
using Bralavia.Constants;

namespace Bralavia.Business.Cage
{
  /// <summary>
  /// Madre de todas las pantallas.
  /// </summary>
  public interface Icls_cage_screen_actions
  {
    /// <summary>
    /// Datos a mostrar de los tickets.
    /// </summary>
    bool IsShowColumns(Boolean IsGamingHallModeEnabled, Boolean IsSpecialColumnCollect = false, Boolean IsSpecialColumn = false);
    /// <summary>
    /// Indica si se debe mostrar la fila debido a un movimiento del tipo Gaming Hall
    /// </summary>
    bool IsGamingHallMovement(Enums.CASHIER_MOVEMENT MovementType);
    /// <summary>
    /// Datos a mostrar de los tickets.
    /// </summary>
    bool ShowColumnsByPermission(Boolean IsGamingHallModeEnabled);
  }
}
