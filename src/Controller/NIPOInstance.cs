using System;
using System.Collections.Generic;
using NIPO.Plugins;

namespace NIPO.Controller {
  /// <summary>
  /// This Class holds a list of plugins, sorted by
  /// their role in the complete list.
  /// </summary>
  internal sealed class NIPOInstance {
    private readonly List<InputPlugin> _inputPlugins = new List<InputPlugin>();
    private readonly List<OutputPlugin> _outputPlugins = new List<OutputPlugin>();
    private readonly List<ServicePlugin> _servicePlugins = new List<ServicePlugin>();
    private readonly List<ObserverPlugin> _observerPlugins = new List<ObserverPlugin>();
    private ProcessingPlugin _processingPlugin;

    /// <summary>
    /// Gets all plugins in this instance. If there are
    /// LogicPlugins stored in the collection, all plugins
    /// will be added in indexed order.
    /// </summary>
    /// <value>The plugins.</value>
    internal ICollection<Plugin> Plugins {
      get {
        // The capacity counts one extra slot for the processing plugin, whether or not it is set.
        List<Plugin> plugins = new List<Plugin>(_inputPlugins.Count + _outputPlugins.Count + _servicePlugins.Count + _observerPlugins.Count + 1);

        // The result is a new snapshot list in pipeline order: inputs, processing, outputs,
        // observers, then services. Changing it does not change this instance.
        plugins.AddRange(_inputPlugins.ConvertAll(delegate(InputPlugin source) { return (Plugin) source; }));
        if (ProcessingPlugin != null) {
          plugins.Add(_processingPlugin);
        }
        plugins.AddRange(_outputPlugins.ConvertAll(delegate(OutputPlugin source) { return (Plugin) source; })); 
        plugins.AddRange(_observerPlugins.ConvertAll(delegate(ObserverPlugin source) { return (Plugin)source; }));
        plugins.AddRange(_servicePlugins.ConvertAll(delegate(ServicePlugin source) { return (Plugin)source; }));

        return plugins;
      }
    }

    /// <summary>
    /// Gets the input plugins.
    /// </summary>
    /// <value>The input plugins.</value>
    internal ICollection<InputPlugin> InputPlugins {
      get { return _inputPlugins; }
    }

    /// <summary>
    /// Gets the output plugins.
    /// </summary>
    /// <value>The output plugins.</value>
    internal ICollection<OutputPlugin> OutputPlugins {
      get { return _outputPlugins; }
    }

    /// <summary>
    /// Gets the services stored in this instance.
    /// </summary>
    /// <value>The services.</value>
    internal ICollection<ServicePlugin> Services {
      get { return _servicePlugins; }
    }

    /// <summary>
    /// Gets the observers used in this instance.
    /// </summary>
    /// <value>The observers.</value>
    internal ICollection<ObserverPlugin> Observers {
      get { return _observerPlugins; }
    }


    internal ProcessingPlugin ProcessingPlugin {
      get { return _processingPlugin; }
      set { _processingPlugin = value; }
    }

    /// <summary>
    /// Adds the input PlugIn into the instance, if it does nor exists already.
    /// </summary>
    /// <param name="inputPlugin">The input PlugIn.</param>
    internal void AddInputPlugin(InputPlugin inputPlugin) {
      // Duplicates are detected with List.Contains, which uses Equals, so adding the same instance
      // twice is ignored.
      if (!_inputPlugins.Contains(inputPlugin)) {
        _inputPlugins.Add(inputPlugin);
      }
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    internal void Clear() {
      _inputPlugins.Clear();
      _outputPlugins.Clear();
      // Clear leaves services registered in the static Service registry, so they can still be
      // found after this instance is emptied.
      _processingPlugin = null;
      _servicePlugins.Clear();
      _observerPlugins.Clear();
    }
    
    /// <summary>
    /// Adds the output plugin.
    /// </summary>
    /// <param name="outputPlugin">The output plugin.</param>
    internal void AddOutputPlugin(OutputPlugin outputPlugin) {
      if ( !_outputPlugins.Contains(outputPlugin)) {
        _outputPlugins.Add(outputPlugin);
      }
    }

    /// <summary>
    /// Adds the service plugin.
    /// </summary>
    /// <param name="servicePlugin">The service plugin.</param>
    internal void AddServicePlugin(ServicePlugin servicePlugin) {
      if (!_servicePlugins.Contains(servicePlugin)) {
        _servicePlugins.Add(servicePlugin);
        // Services are also registered globally, and they stay there for the life of the process.
        Service.AddService(servicePlugin);
      }
    }

    /// <summary>
    /// Adds the observer plugin.
    /// </summary>
    /// <param name="observer">The observer.</param>
    internal void AddObserverPlugin(ObserverPlugin observer) {
      if (!_observerPlugins.Contains(observer)) {
        _observerPlugins.Add(observer);
      }
    }
  }
}
