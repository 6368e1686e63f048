/*
 * Runs validation and then import of one collection file on a background thread, and relays each
 * item the importer reports to this class's subscribers. The constructor picks the importer class
 * from ImportInfo.FileType, creates it with the ImportInfo and data access manager, and hooks
 * NotifyEvent to its ImportedReadEvent. StartImporting then starts the thread, whose body is
 * ImportedThread.
 */
using System;
using Bralavia.Business.Cage.UseCases.Interfaces;
using Bralavia.Business.Cage.Domain.Entities;
using System.Threading;
using Bralavia.Utilities;
using Bralavia.Constants.Legacy;
using WELVOLIA.Common;
using WELVOLIA.Common.Enums;
using Bralavia.Business.Cage.Events;
using Bralavia.Constants.Legacy.FileCollection;
using Bralavia.Logger;


namespace Bralavia.Business.Cage.Domain.Entities
{
  public class ImportManager
  {
    #region Attributes
    private IImportCollectionFile m_import_file;
    private WaitableQueue m_queue;
    private Thread m_thread;
    private ManualResetEvent ev_pending = new ManualResetEvent(false);
    private ManualResetEvent ev_end_of_file = new ManualResetEvent(false);
    private Boolean m_use_expected_info = false;

    #endregion
    
    #region Events

    /// <summary>
    /// Raised from NotifyEvent for each IImported item the importer reports.
    /// </summary>
    public event ImportedReadEventHandler ImportedReceivedEvent;

    #endregion

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_import_info"></param>
    /// <param name="DataAccessManager"></param>
    public ImportManager(ImportInfo _import_info, IDataAccessManager DataAccessManager, Boolean UseExpectedInfo)
    {
      try
      {
        Type _type;

        // The enum value's name is appended to this namespace; Type.GetType returns null when no
        // such class exists, so CreateInstance throws and the error is only logged, leaving
        // m_import_file and m_thread null.
        _type = Type.GetType("Bralavia.Business.Cage.Domain.Entities." + _import_info.FileType);

        // The chosen class must implement IImportCollectionFile and have a constructor taking
        // (ImportInfo, IDataAccessManager).
        m_import_file = (IImportCollectionFile)Activator.CreateInstance(_type, _import_info, DataAccessManager);

        m_import_file.ImportedReadEvent += new ImportedReadEventHandler(NotifyEvent);
        m_queue = new WaitableQueue();
        m_use_expected_info = UseExpectedInfo;

        m_thread = new Thread(ImportedThread);

      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Perform validation and import of collection file asynchronously.
    /// </summary>
    public void StartImporting()
    {
      // A Thread can be started only once; a second call throws ThreadStateException.
      m_thread.Start();
    }

    /// <summary>
    /// Stop importing thread
    /// </summary>
    public void StopImporting()
    {
      if (m_thread != null && m_thread.IsAlive)
      {
        m_thread.Abort();
      }
    }
    /// <summary>
    /// Thread body: performs validation and import of collection file
    /// </summary>
    public void ImportedThread()
    {

      try
      {
        // If Validate throws, Import is skipped and the exception is only logged here.
        m_import_file.Validate(this.m_use_expected_info);
        m_import_file.Import();
   
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      } 
    }
    #endregion

    #region Private functions
    private void NotifyEvent(IImported IImported)
    {
      try
      {
        if (ImportedReceivedEvent != null)
        {
          // With no subscribers the item is dropped. Exceptions from subscribers are caught here
          // instead of propagating back into the importer; ObjectDisposedException, such as from a
          // closed window, is logged as an error.
          ImportedReceivedEvent(IImported);
        }
      }
      catch (ObjectDisposedException _ex)
      {
        // Disposed objects.
        Log.Error("Se cerró la ventana de forma inesperada durante la inserción de elementos en UI: " + _ex.Message);
      }
      catch (Exception _ex)
      {
        Log.Exception(_ex);
      }
    }
    #endregion
  }
}
