/*
 * Holds screen flags for the cage (chips feature, printing, the expected amounts permission and
 * the current movement type) and decides from them whether columns are shown. IsShowColumns
 * combines two checks on the MovementType property. ShowColumnsByPermission applies the permission
 * only when gaming hall mode is on, and IsGamingHallMovement picks out the chips and filler
 * movements.
 */
using System;
using Bralavia.Enums;

namespace Bralavia.Business.Cage
{
  public class cls_cage_screen_actions : Icls_cage_screen_actions
  {

    private Boolean m_is_feature_chips_enabled;
    private Boolean m_print_enabled;

    public Boolean IsFeatureChipsEnabled
    {
      get
      {
        return m_is_feature_chips_enabled;
      }
      set
      {
        m_is_feature_chips_enabled = value;
      }
    }
    public Boolean PrintEnabled
    {
      get
      {
        return m_print_enabled;
      }
      set
      {
        m_print_enabled = value;
      }
    }

    public Boolean HasCageShowExpectedAmountsPermission { get; set; }

    public CASHIER_MOVEMENT MovementType { get; set; }

    /// <summary>
    /// Two independent rules can hide columns. A denied permission hides them for FILLER_OUT unless
    /// IsSpecialColumnCollect is set, and a gaming hall movement hides them unless IsSpecialColumn
    /// is set. Example: gaming hall mode on, no permission, FILLER_OUT and default flags gives
    /// false.
    /// </summary>
    public Boolean IsShowColumns(Boolean IsGamingHallModeEnabled, Boolean IsSpecialColumnCollect = false, Boolean IsSpecialColumn = false)
    {
      var _showColumns = true;

      var _isGamingHallMovement = IsGamingHallMovement(MovementType);
      var _showColumnsByPermission = ShowColumnsByPermission(IsGamingHallModeEnabled);

      if (!_showColumnsByPermission && MovementType == CASHIER_MOVEMENT.FILLER_OUT && !IsSpecialColumnCollect)
      {
        _showColumns = false;
      }

      if (!IsSpecialColumn && _isGamingHallMovement)
      {
        _showColumns = false;
      }

      return _showColumns;
    }

    /// <summary>
    /// Only CHIPS_SALE_DEALER_COPY, TOTAL_FILLER_OUT and CHIPS_SALE return true. The parameter
    /// shadows the property of the same name, and IsShowColumns passes in that property.
    /// </summary>
    public Boolean IsGamingHallMovement(CASHIER_MOVEMENT MovementType)
    {
      if (MovementType == CASHIER_MOVEMENT.CHIPS_SALE_DEALER_COPY ||
        MovementType == CASHIER_MOVEMENT.TOTAL_FILLER_OUT ||
        MovementType == CASHIER_MOVEMENT.CHIPS_SALE
        )
      {
        return true;
      }
      return false;
    }

    public Boolean ShowColumnsByPermission(Boolean IsGamingHallModeEnabled)
    {
      var _showColumnsByPermission = true;

      if (IsGamingHallModeEnabled)
      {
        _showColumnsByPermission = HasCageShowExpectedAmountsPermission;
      }

      return _showColumnsByPermission;
    }
  }
}
