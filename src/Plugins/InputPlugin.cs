using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using NIPO.Attributes;
using NIPO.Data;

namespace NIPO.Plugins {
  /// <summary>
  /// This class is the basic abstract implementation of an input plugin.
  /// An inputplugin usually does have no current intput data but provides
  /// a pulse of the pipeline.
  /// </summary>
  /// <seealso cref="NIPO.Data.NIPOEventHandler"/>
  public abstract class InputPlugin : IPOPlugin {
    /// <summary>
    /// This flag is read by Run on the worker thread. It is the only cooperative stop signal.
    /// </summary>
    private bool _abort;

    private NIPOEventHandler _newData;
    private Thread _worker;

    /// <summary>
    /// Eventhandler which is invoked to inform the
    /// framework of the availability of new data.
    /// </summary>
    [DataEvent]
    public event NIPOEventHandler NewData {
      // The accessors are synchronized so that threads subscribing concurrently do not lose
      // handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _newData += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _newData -= value; }
    }

    /// <summary>
    /// Gets if the hostenvironment is aborted.
    /// </summary>
    /// <value><c>true</c> if abort; otherwise, <c>false</c>.</value>
    public bool Abort {
      get { return _abort; }
    }

    /// <summary>
    /// This method is the main execution mode of the InputPlugin.
    /// It should loop over the method and end up calling RaiseNewData
    /// for data which is to be dispatched to other framework components.
    /// </summary>
    public abstract void Run();

    /// <summary>
    /// This method is invoked to request the plugin to start doing its work..
    /// </summary>
    public void Start() {
      _abort = false;
      // Each Start creates a new thread. Calling Start while a previous run is still active leaves
      // the older thread without a reference.
      _worker = new Thread(Run);
      _worker.Start();
    }

    /// <summary>
    /// This method is invoked when the plugins work shall stop.
    /// </summary>
    public void Stop() {
      try {
        _abort = true;
        // Shutdown escalates: wait 2 s for the flag to work, then Interrupt and wait 10 s, then
        // Abort and wait 5 s. This adds up to at most 17 s.
        if (!_worker.Join(2000)) {
          Log.WriteDebugFormat("InputPlugIn: Joining {0}", ID);
          _worker.Interrupt();
          if (!_worker.Join(10000)) {
            _worker.Abort();
            if (!_worker.Join(5000)) {
              Log.WriteDebugFormat("Unable to stop InputPlugIn {0}", ID);
            }
          }
        }
        Log.WriteInfoFormat("Stopped {0}", ID);
      }
      catch (Exception e) {
        // Stop before Start hits a null _worker, and that case ends up here. The format puts the
        // exception type before the message.
        Log.WriteErrorFormat("InputPlugIn: Error stopping PlugIn {0}: {2} {1}\n {3}", ID, e.Message, e.GetType().FullName, e.StackTrace);
      }
    }

    /// <summary>
    /// Raises the NewData event handler.
    /// </summary>
    /// <param name="dto">The DTO.</param>
    protected void RaiseNewData(DataTransferObject dto) {
      // When no subscriber is present, the data is dropped silently. The handlers are read once,
      // so one removed meanwhile on another thread cannot leave a null behind the check.
      NIPOEventHandler newData = _newData;
      if (newData != null) {
        // With no configuration, handlers run asynchronously, each begun on its own, since
        // delegate BeginInvoke takes a single target. It is not supported on .NET Core.
        if (ConfigurationObject == null || ConfigurationObject.AsynchronousInvoke) {
          foreach (NIPOEventHandler handler in newData.GetInvocationList()) {
            handler.BeginInvoke(this, new NIPOEventArgs(dto, ID), null, null);
          }
        }
        else {
          newData.Invoke(this, new NIPOEventArgs(dto, ID));
        }
      }
    }
  }
}
