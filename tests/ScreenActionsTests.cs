/*
 * Tests which grid columns cls_cage_screen_actions shows, depending on the movement type, the
 * expected-amounts permission and the special column flags, and which movement types count as
 * gaming hall movements.
 */
using Bralavia.Enums;
using Xunit;

namespace Bralavia.Business.Cage.Tests
{
  /// <summary>Which grid columns a cage screen shows.</summary>
  public class ScreenActionsTests
  {
    [Fact]
    public void FillerOutColumnsFollowPermissionInGamingHallMode()
    {
      cls_cage_screen_actions _screen = new cls_cage_screen_actions { MovementType = CASHIER_MOVEMENT.FILLER_OUT, IsFeatureChipsEnabled = true, PrintEnabled = false };
      Assert.True(_screen.IsFeatureChipsEnabled);
      Assert.False(_screen.PrintEnabled);

      // Without the gaming hall flag, the columns show regardless of the permission.
      Assert.True(_screen.IsShowColumns(false));
      // In gaming hall mode, a FILLER_OUT screen without the permission hides its columns.
      Assert.False(_screen.IsShowColumns(true));
      // The special collect column is shown even without the permission.
      Assert.True(_screen.IsShowColumns(true, IsSpecialColumnCollect: true));

      // Granting the permission shows the gaming hall columns.
      _screen.HasCageShowExpectedAmountsPermission = true;
      Assert.True(_screen.IsShowColumns(true));
    }

    [Fact]
    public void GamingHallMovementsShowOnlySpecialColumns()
    {
      cls_cage_screen_actions _screen = new cls_cage_screen_actions { MovementType = CASHIER_MOVEMENT.CHIPS_SALE, HasCageShowExpectedAmountsPermission = true };

      // CHIPS_SALE is a gaming hall movement, so its regular columns stay hidden even with the
      // permission.
      Assert.False(_screen.IsShowColumns(false));
      // Only the special column is shown.
      Assert.True(_screen.IsShowColumns(false, IsSpecialColumn: true));
      Assert.True(_screen.IsGamingHallMovement(CASHIER_MOVEMENT.TOTAL_FILLER_OUT));
      Assert.False(_screen.IsGamingHallMovement(CASHIER_MOVEMENT.FILLER_OUT));
    }
  }
}
