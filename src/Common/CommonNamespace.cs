namespace Bralavia.Business.Cage.Common
{
  // Imported by the soft count importer; it holds no types.
}
