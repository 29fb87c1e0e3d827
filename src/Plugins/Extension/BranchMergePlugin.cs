using System.Collections.Generic;
using NIPO.Data;
using NIPO.Util;

namespace NIPO.Plugins.Extension {
  /// <summary>
  /// This Base Class of a  BranchMergePlugin provides convenience
  /// methods to realize a plugin whose input data is branched parallel
  /// plugins of the same type, before it is merged into a single output
  /// plugin.
  /// </summary>
  public abstract class BranchMergePlugin : ProcessingPlugin {
    /// <summary>
    /// Keyed by the index that Branch returns. A SortedList allows only one plugin per index, so
    /// adding a duplicate key throws.
    /// </summary>
    private readonly SortedList<int, ProcessingPlugin> _parallelPlugins = new SortedList<int, ProcessingPlugin>();

    /// <summary>
    /// Method called when a bit of data is received from one
    /// of the sub-routines.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="NIPO.Data.NIPOEventArgs"/> instance containing the DataTransferObject.</param>
    protected abstract void Merge(object sender, NIPOEventArgs e);

    /// <summary>
    /// Method used to determine based on the input data
    /// to which PlugIn Data needs to be dispatched.
    /// </summary>
    /// <param name="e">The <see cref="NIPO.Data.NIPOEventArgs"/> instance containing the event data.</param>
    /// <returns></returns>
    protected abstract int Branch(ref NIPOEventArgs e);

    /// <summary>
    /// Gets the parallel plugins of the branch.
    /// </summary>
    /// <value>The parallel plugins.</value>
    protected SortedList<int, ProcessingPlugin> ParallelPlugins {
      get { return _parallelPlugins; }
    }

    public override PluginConfiguration ConfigurationObject {
      get { return null; }
      set { /* PlugIn Needs no Configuration :) */ }
    }

    public override bool IsConfigured {
      get { return true; }
    }

    /// <summary>
    /// Each child plugin's output is routed to Merge, once however often this is called.
    /// </summary>
    protected internal override void Initialize() {
      foreach (KeyValuePair<int, ProcessingPlugin> plugin in ParallelPlugins) {
        plugin.Value.Initialize();
        plugin.Value.NewData -= Merge;
        plugin.Value.NewData += Merge;
      }
    }

    /// <summary>
    /// Each child plugin is detached from Merge and disposed, then the list is emptied.
    /// </summary>
    public override void Dispose() {
      foreach (KeyValuePair<int, ProcessingPlugin> plugin in ParallelPlugins) {
        plugin.Value.NewData -= Merge;
        plugin.Value.Dispose();
      }
      ParallelPlugins.Clear();
    }

    public override void Reset() {
      foreach (KeyValuePair<int, ProcessingPlugin> parallelPlugin in ParallelPlugins) {
        parallelPlugin.Value.Reset();
      }
    }

    public override void ProcessData(object sender, NIPOEventArgs e) {
      // Branch receives the event args by reference, so it may replace them before they are
      // dispatched.
      int index = Branch(ref e);
      if (!_parallelPlugins.ContainsKey(index)) {
        // An index with no registered plugin drops the data after this warning is logged.
        Log.WriteWarningFormat("Could not get valid index ({1} for {0}.", e.Data, index);
        return;
      }

      _parallelPlugins[index].ProcessData(sender, e);
    }
  }
}
