namespace NIPO.Plugins {
  /// <summary>
  /// This Class provides the basic structure of an observer
  /// plugin. An observer plugin should not manipulate NIPO's main
  /// pipeline but watch it and generate events based on the data which
  /// can be processed to e.g. a database.
  /// </summary>
  public abstract class ObserverPlugin : Plugin {
    
  }
}
