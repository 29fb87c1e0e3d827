using System;
using NIPO.Data;
using NIPO.Attributes;
namespace NIPO.Plugins {
  /// <summary>
  /// This Class provides the basic structure of a processing plugin.
  /// A processing plugin achieves most of it's work by calling its method
  /// <see cref="ProcessData"/>.
  /// </summary>
  public abstract class ProcessingPlugin : IPOPlugin {
    /// <summary>
    /// This method is called by <see cref="InputPlugin"/>s and likewise
    /// by other <see cref="ProcessingPlugin"/>s when they have data available.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">EventArgs of the event, which may contain data.</param>
    public abstract void ProcessData(object sender, NIPOEventArgs e);
  }
}
