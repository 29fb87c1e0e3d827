using System.Collections.Generic;
using NIPO.Data;

namespace NIPO.Plugins {
  /// <summary>
  /// Designates a set of data suitable for checking for
  /// accepted types.
  /// </summary>
  public interface IOutputChecker {
    /// <summary>
    /// Returns a list of output this plugin is able to produce. This list
    /// may contain references to System objects, or generic types.
    /// </summary>
    /// <returns></returns>
    ICollection<DataTransferObject> GetSupportedOutput();
    
    /// <summary>
    /// Method called by a checker to check if either the provider supports is
    /// willing to deliver the desired output data.
    /// </summary>
    /// <param name="expectedOutput">Desired output data.</param>
    /// <returns></returns>
    bool DeliverOutput(DataTransferObject expectedOutput);
  }
}
