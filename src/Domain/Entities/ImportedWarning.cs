using System;
using Bralavia.Business.Cage.UseCases.Interfaces;
using WELVOLIA.Common.Enums;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// Import result carrying a warning message that does not stop the import.
  /// </summary>
  public class ImportedWarning : IImported
  {
    #region Properties
    /// <summary>
    /// Warning
    /// </summary>
    public String Warning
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
      // Warnings are reported as Alert.
      return SharedDefinitions.ImportedType.Alert;
    }
    #endregion
  }
}
