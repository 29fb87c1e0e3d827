using NIPO.Data;

namespace NIPO.Plugins {
  /// <summary>
  /// This Class provides the basic structure of an output plugin.
  /// An output plugin usually takes one data transfer object and stores
  /// it somewhere.
  /// </summary>
  public abstract class OutputPlugin : IPOPlugin {

    /// <summary>
    /// <para>Method called when the Input Plugin is supposed to 
    /// process its output data.</para>
    /// <para>To get the Data Transfer Object from the <see cref="NIPOEventArgs">NIPOEventArgs</see>, 
    /// use this:
    /// <example>DataTransferObject dataTransferObject = (DataTransferObject) e.Data.</example></para>
    /// <para>The DataTransferObject has a Type parameter (GenericType), which auto-casts the result
    /// as long as it's correct.</para>
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="NIPOEventArgs"/> instance containing the event data.</param>
    public abstract void OutputData(object sender, NIPOEventArgs e);
  }
}
