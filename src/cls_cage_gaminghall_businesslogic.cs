/*
 * Adds no members; it only inherits the Info, GridData and ScreenActions properties.
 */
using WELVOLIA.Common;

namespace Bralavia.Business.Cage
{
  public class cls_cage_gaminghall_businesslogic : cls_cage_base
  {
    
  }
}
