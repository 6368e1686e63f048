/*
 * Holds the inputs of one soft-count file import (file paths, upload flags, partial type, soft
 * count id, currency and whether it is a GT collection) and works out the import format from
 * general parameters.
 */
using System;
using WELVOLIA.Common;
using Bralavia.Constants.Legacy;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Logger;

namespace Bralavia.Business.Cage.Domain.Entities
{
  /// <summary>
  /// Object used to store info about the file imported and the flow
  /// </summary>
  public class ImportInfo
  {
    #region Properties
    /// <summary>
    /// File path
    /// </summary>
    public string File1 { set; get; }
    /// <summary>
    /// second file path
    /// </summary>
    public string File2 { set; get; }

    public PartialCollectionType PartialType { set; get; }

    public bool File1AlreadyUploaded { set; get; }

    public bool File2AlreadyUploaded { set; get; }

    public long SoftCountId { set; get; }
    public string Currency { set; get; }
    public bool CollectionGT { set; get; }

    /// <summary>
    /// Reads from node "SoftCount", or "SoftCountGT" when CollectionGT is true; a missing parameter
    /// yields 0, and any exception is logged and also gives 0.
    /// </summary>
    public Bralavia.Constants.Legacy.ImportInfo.SoftCountImportType FileType
    {
      get
      {
        Int32 _format;
        Int32 _type;
        String _node = "SoftCount";
        try
        {
          if (CollectionGT)
          {
            _node = "SoftCountGT";
          }

          _format = GeneralParam.GetInt32(_node, "Import.Format", 0);
          // The format number is padded to three digits: Import.Format 7 looks up
          // "Format007.Type", and that integer is cast to the enum.
          _type = GeneralParam.GetInt32(_node, "Format" + _format.ToString("000") + ".Type", 0);

          return (Bralavia.Constants.Legacy.ImportInfo.SoftCountImportType)_type;
        }
        catch (Exception _ex)
        {
          Log.Message("Error: " + this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod().Name + " ");
          Log.Exception(_ex);

          return 0;
        }

      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public ImportInfo()
    {
      this.SoftCountId = -1;
    }
    #endregion
  }
}
