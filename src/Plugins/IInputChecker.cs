using System.Collections.Generic;
using NIPO.Data;

namespace NIPO.Plugins {
  /// <summary>
  /// Designates a set of data which can be checked
  /// for supported types.
  /// </summary>
  public interface IInputChecker {
    /// <summary>
    /// Returns the input the input plugin is able to work with; System objects
    /// optional.
    /// </summary>
    /// <returns></returns>
    ICollection<DataTransferObject> GetAcceptableInput(IEnumerable<DataTransferObject> possibleInput);

    /// <summary>
    /// Method called by a Checker to check input data. The plugin should
    /// support this data in the future, but the connection may as well be
    /// refused. Returns true or false.
    /// </summary>
    /// <param name="input">Desired input data.</param>
    /// <param name="pluginID">The plugin ID of the producing plugin.</param>
    /// <returns></returns>
    bool ExpectInput(DataTransferObject input, int pluginID);
  }
}
