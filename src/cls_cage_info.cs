/*
 * Holds an optional nested cls_cage_info; while none is set, each read returns a new instance that
 * is not stored.
 */
namespace Bralavia.Business.Cage
{
  public class cls_cage_info
  {
    private cls_cage_info m_cls_cage_info_entity;

    public cls_cage_info CageInfoEntity
    {
      get
      {
        return m_cls_cage_info_entity ?? (new cls_cage_info());
      }
      set
      {
        m_cls_cage_info_entity = value;
      }
    }
  }
}
