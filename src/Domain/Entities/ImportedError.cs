using System;
using Bralavia.Business.Cage.UseCases.Interfaces;
using WELVOLIA.Common.Enums;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// Import result reporting a failed line, typed as Error so listeners can tell it apart from
  /// counts and warnings.
  /// </summary>
  public class ImportedError : IImported
  {
    #region Properties
    /// <summary>
    /// Error
    /// </summary>
    public String Error
    {
      get;
      set;
    }

    /// <summary>
    /// Line
    /// </summary>
    public Int64 Line
    {
      get;
      set;
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Function to get the import type
    /// </summary>
    /// <returns></returns>
    public SharedDefinitions.ImportedType GetImportedType()
    {
      // Listeners branch on this value, so it must stay distinct from the Alert and SoftCounts
      // types.
      return SharedDefinitions.ImportedType.Error;
    }
    #endregion
  }
}
