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
}
