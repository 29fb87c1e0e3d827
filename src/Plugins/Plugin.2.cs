using System.Collections.Generic;
using NIPO.Data;
using NIPO.Util;

namespace NIPO.Plugins {
  /// <summary>
  /// Defines the type of the plugin.
  /// </summary>
  public enum PlugInType {
    /// <summary>
    /// Defines an input plugin, used to generate / amend data.
    /// </summary>
    Input,
    /// <summary>
    /// A processing plugin, used to process data, no input no output.
    /// Usually receives data calling a function, which in turn
    /// passes the data to the next processing step.
    /// </summary>
    Processing,
    /// <summary>
    /// An output plugin, used to take final data and output it, no output.
    /// Usually receives data and simply outputs it somewhere / how.
    /// </summary>
    Output,
    /// <summary>
    /// An observational plugin. It does not have any input, nor output.
    /// It observes what's happening and reacts somehow or in various places.
    /// </summary>
    Observer,
    /// <summary>
    /// Provides a service as in locating files and such stuff. No input, no output.
    /// </summary>
    Service,
    /// <summary>
    /// Backwards compatible mono-tasking plugin. It neither has any input, nor output.
    /// </summary>
    PlugIn
  }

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
