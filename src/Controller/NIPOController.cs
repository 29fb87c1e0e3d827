using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Util;

using System.Diagnostics.CodeAnalysis;

namespace NIPO.Controller
{
	/// <summary>
	/// Represents an instance of the NIPO system.
	/// </summary>
	public sealed class NIPOController
	{
		#region Public Methods

		/// <summary>
		/// Clears everything stored in this NIPO instance.
		/// </summary>
		public void Clear()
		{
			// Only the plugin holder is cleared; ID numbering keeps counting, so plugins added
			// afterwards get fresh IDs.
			_instance.Clear();
		}

		/// <summary>
		/// Resets all the state of the PlugIns in this 
		/// NIPO instance.
		/// </summary>
		public void Reset()
		{
			foreach (InputPlugin p in _instance.InputPlugins)
			{
                p.Reset();
			}

            foreach (OutputPlugin p in _instance.OutputPlugins)
			{
                p.Reset();
			}
			if (_instance.ProcessingPlugin != null)
			{
				_instance.ProcessingPlugin.Reset();
			}
		}

		/// <summary>
		/// Gets an instance of the controller.
		/// </summary>
		/// <value>The controller instance for this running PlugIn.</value>
		public static NIPOController Instance
		{
			get
			{
				// One controller per process; Load builds a separate controller that is not this
				// instance.
				return SingletonInstance;
			}
		}

        /// <summary>
        /// Searches for NIPO Assemblies in a Directory and subdirectories.
        /// </summary>
        /// <param name="directory">The directory to search.</param>
        /// <param name="searchSubdirectories">if set to <c>true</c> the subdirectories will be searched.</param>
        /// <returns>A list of FileInfo objects for every assembly found.</returns>
		public static List<FileInfo> SearchAssemblies(
			DirectoryInfo directory,
			bool searchSubdirectories)
		{
			var assemblies = new List<FileInfo>();

			// Subdirectories are searched by default; the flag only narrows the search to the top
			// directory.
			var option = SearchOption.AllDirectories;
			if (!searchSubdirectories)
			{
				option = SearchOption.TopDirectoryOnly;
			}

			var files = directory.GetFiles("*.dll", option);
			foreach (var file in files)
			{
                // Observer is only the type searched for; any DLL that loads and lists its types
                // is kept, even with no observer in it, because null only comes from a failed
                // load.
                if (SearchPlugIns(file.FullName, PlugInType.Observer) != null )
				{
                    assemblies.Add(file);
				}
			}
			
			return assemblies;
		}


        /// <summary>
        /// Search for NIPO Plugins in the specified assembly that are of a certain <see cref="PlugInType"/> type
        /// </summary>
        /// <param name="assemblyPath">The path to the PlugIn Assembly.</param>
        /// <param name="type">The <see cref="PlugInType"/> to search for.</param>
        /// <returns>A list of all Plugins that match the criteria.</returns>
		public static List<Type> SearchPlugIns(
			string assemblyPath, 
			PlugInType type)
		{
			try
			{
				// The directory is registered before loading so that the resolver can find
				// assemblies that sit beside this one.
				LocalAssemblyResolver.AddSearchPath(Path.GetDirectoryName(assemblyPath));

				Type searchingType = Plugin.GetType(type);

				// LoadFrom here but LoadFile in LoadPlugIn, so the same path can be loaded into
				// two different contexts.
				Assembly assembly = Assembly.LoadFrom(assemblyPath);
			    var plugins = new List<Type>();

                // we need to load all the assemblies referenced in order for the
                // subsequent call to GetExportedTypes to succeed.
                AssemblyName[] refAssemblies = assembly.GetReferencedAssemblies();
                foreach (var assemblyName in refAssemblies)
                {
                    Assembly.Load(assemblyName);
                }

			    // Only public, concrete, strict subclasses count; the base type itself never
			    // matches.
			    foreach (Type plugin in assembly.GetExportedTypes())
				{
					if (plugin.IsSubclassOf(searchingType) && !plugin.IsAbstract)
					{
						plugins.Add(plugin);
					}
				}
				return plugins;
			}
			catch (Exception e)
			{
                // Any failure is swallowed and reported as null, which callers must tell apart
                // from an empty list.
                Console.WriteLine("Exception during Assembly loading {0}",e.Message);
				return null;
			}
		}

        /// <summary>
        /// Loads a Plugin from an assembly.
        /// </summary>
        /// <param name="assemblyPath">The assembly path.</param>
        /// <param name="fullName">The Plugin's full name.</param>
        /// <param name="type">The <see cref="PlugInType"/> type.</param>
        /// <returns>A reference to the Plugin.</returns>
        public static Plugin LoadPlugIn(string assemblyPath, string fullName, PlugInType type)
        {
            try
            {
				LocalAssemblyResolver.AddSearchPath(Path.GetDirectoryName(assemblyPath));

                Assembly assembly = Assembly.LoadFile(assemblyPath);
                Type searchingType = Plugin.GetType(type);

				// we need to load all the assemblies referenced in order for the
				// subsequent call to GetExportedTypes to succeed.
				AssemblyName[] refAssemblies = assembly.GetReferencedAssemblies();
				foreach (var assemblyName in refAssemblies)
				{
					Assembly.Load(assemblyName);
				}

                foreach (Type plugin in assembly.GetExportedTypes())
                {
                    if (plugin.FullName.Equals(fullName) && plugin.IsSubclassOf(searchingType))
                    {
                        // The name is matched with case, but the instance is created ignoring
                        // case.
                        return (Plugin)assembly.CreateInstance(fullName, true);
                     }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to load PlugIn: {0}\n{1}", e.Message, e.StackTrace);
            }
            // Null means either that nothing matched or that loading failed.
            return null;
        }

        #endregion Public Methods

        #region Public PlugIn Methods

        /// <summary>
        /// Adds a new service Plugin to the NIPO instance.
        /// </summary>
        /// <param name="servicePlugin">The service Plugin to add.</param>
        public void AddService(ServicePlugin servicePlugin)
        {
            AddPlugin(servicePlugin, PlugInType.Service);
        }

        /// <summary>
        /// Adds a new input Plugin to this NIPO instance.
        /// </summary>
        /// <param name="inputPlugIn">The input Plugin.</param>
        public void AddInputPlugIn(InputPlugin inputPlugIn)
        {
            AddPlugin(inputPlugIn, PlugInType.Input);
        }

        /// <summary>
        /// Adds a new processing Plugin to the NIPO instance.
        /// </summary>
        /// <param name="processingPlugin">The processing Plugin.</param>
        public void AddProcessingPlugin(ProcessingPlugin processingPlugin)
        {
            AddPlugin(processingPlugin, PlugInType.Processing);
        }

        /// <summary>
        /// Adds a new output Plugin to the NIPO instance.
        /// </summary>
        /// <param name="outputPlugin">The output Plugin.</param>
        public void AddOutputPlugin(OutputPlugin outputPlugin)
        {
            AddPlugin(outputPlugin, PlugInType.Output);
        }

        /// <summary>
        /// Adds a new observer Plugin to the NIPO instance.
        /// </summary>
        /// <param name="observerPlugin">The observer Plugin.</param>
        public void AddObserver(ObserverPlugin observerPlugin)
        {
            AddPlugin(observerPlugin, PlugInType.Observer);
        }
        #endregion Public PlugIn Methods

        #region Start/Stop Methods

        /// <summary>
        /// Starts a NIPO instance. 
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// If no InputPlugin has been added
		/// or if no OutputPlugin has been added.
		/// </exception>
		/// <exception cref="System.NotSupportedException">
		/// If the plugins are not compatible.
		/// </exception>
		public void Start()
		{
			_log.WriteInfo("Starting NIPO instance");

			// Both checks run before Initialize, so an empty setup throws without touching any
			// plugin.
			if (_instance.InputPlugins.Count == 0)
			{
				throw new InvalidOperationException(
					"There must be at least one Input Plugin " +
					"for a NIPO instance to start");
			}

			if (_instance.OutputPlugins.Count == 0)
			{
				throw new InvalidOperationException(
					"There must be at least one Output Plugin " +
					"for a NIPO instance to start");
			}

			foreach (Plugin p in _instance.Plugins)
			{
				// Initialize runs before the compatibility check, because plugins may only report
				// their formats once initialized.
				p.Initialize();
			}

			// The compatibility check also agrees on formats through DeliverOutput and
			// ExpectInput, so it must run before events are wired and inputs start.
			if (!CheckPluginCompatibility())
			{
				throw new NotSupportedException(
					"Plugins are not compatible. Check log for more information.");
			}

			foreach (Plugin p in _instance.Plugins)
			{
				if (!p.IsConfigured)
				{
					// A plain Exception, not one of the types listed in the documentation.
					throw new Exception(
						"Plugin " + p.Name + " is not properly configured");
				}
			}

			foreach (InputPlugin p in _instance.InputPlugins)
			{
				// With a processing plugin, inputs feed only that plugin; outputs are then fed by
				// it, never by the inputs directly.
				if (_instance.ProcessingPlugin != null)
				{
					p.NewData -= _instance.ProcessingPlugin.ProcessData;
					p.NewData += _instance.ProcessingPlugin.ProcessData;
				}
				else
				{
					foreach (OutputPlugin outputPlugin in _instance.OutputPlugins)
					{
						p.NewData -= outputPlugin.OutputData;
						p.NewData += outputPlugin.OutputData;
					}
				}
			}

			if (_instance.ProcessingPlugin != null)
			{
				foreach (OutputPlugin p in _instance.OutputPlugins)
				{
					_instance.ProcessingPlugin.NewData -= p.OutputData;
					_instance.ProcessingPlugin.NewData += p.OutputData;
				}
			}
			
			// Inputs start last, once every handler is attached, so no data is raised into an
			// unwired pipeline.
			foreach (InputPlugin p in _instance.InputPlugins)
			{
				p.Start();
			}

			_log.WriteInfo("NIPO instance started");
		}

		/// <summary>
		/// Stops a NIPO instance.
		/// </summary>
		public void Stop()
		{
			_log.WriteInfo("Stopping NIPO instance");

			// Handlers wired in Start stay attached; Start removes each before adding it, so a
			// pipeline can be started again.
			foreach (InputPlugin p in _instance.InputPlugins)
			{
				p.Stop();
			}

			_log.WriteInfo("NIPO instance stopped");
		}

		#endregion Start/Stop Methods


		#region State Methods

		/// <summary>
		/// Stores a NIPO instance.
		/// </summary>
		/// <param name="targetFile">The target file for storage</param>
		/// <returns>
		/// True if the storage operation terminates
		/// successfully, false otherwise.
		/// </returns>
		public bool Store(FileInfo targetFile)
		{
			// Only IOException counts as a failure; serialization errors propagate.
			try
			{
				using (
					FileStream fileStream = File.Open(
						targetFile.FullName,
						FileMode.Create))
				{
					var plugins = _instance.Plugins;
					var binaryFormatter = new BinaryFormatter();

					// Layout: search path count, each path as a DirectoryInfo, plugin count, then
					// a type and configuration pair per plugin. Load reads the same order and must
					// be kept in step.
					binaryFormatter.Serialize(
						fileStream,
						LocalAssemblyResolver.GetSearchPaths().Count);

					foreach (var searchPath in LocalAssemblyResolver.GetSearchPaths())
					{
						var dI = new DirectoryInfo(searchPath);
						binaryFormatter.Serialize(fileStream, dI);
					}

					binaryFormatter.Serialize(fileStream, plugins.Count);

					foreach (Plugin p in plugins)
					{
						binaryFormatter.Serialize(fileStream, p.GetType());
						binaryFormatter.Serialize(
							fileStream,
							p.ConfigurationObject ?? new PluginConfiguration());
					}

					return true;
				}
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// Loads a NIPO instance.
		/// </summary>
		/// <param name="info">The FileInfo for the file.</param>
		/// <returns>
		/// A NIPO controller or null if the operation failed
		/// for any reason.
		/// </returns>
		/// <exception cref="ArgumentException">
		///  If the file does not exist.
		/// </exception>
		public static NIPOController Load(FileInfo info)
		{
			if (!info.Exists)
			{
				throw new ArgumentException("File does not exist");
			}

			using (FileStream fileStream = info.OpenRead())
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();

				// Search paths are restored before any plugin type is deserialized, so that the
				// resolver can find the plugin assemblies.
				int paths = (int)binaryFormatter.Deserialize(fileStream);
				for (int i = 0; i < paths; i++)
				{
					DirectoryInfo dI = (DirectoryInfo)binaryFormatter.Deserialize(fileStream);
					LocalAssemblyResolver.AddSearchPath(dI.FullName);
				}

				int plugins = (int)binaryFormatter.Deserialize(fileStream);

				var controller = new NIPOController();
				for (int i = 0; i < plugins; i++)
				{
					Type current = (Type)binaryFormatter.Deserialize(fileStream);
					// Needs a public parameterless constructor; the type's own category then
					// decides which list the plugin joins.
					var plugin = (Plugin)current.Assembly.CreateInstance(current.FullName);
					var config = (PluginConfiguration)binaryFormatter.Deserialize(fileStream);

					plugin.ConfigurationObject = config;
                    controller.AddPlugin(plugin, Plugin.GetType(current));
				}

				return controller;
			}
		}

        #endregion State Methods

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NIPOController"/> class.
		/// </summary>
		private NIPOController()
		{
		}

		/// <summary>
		/// Deconstructs the <see cref="NIPOController"/> class.
		/// </summary>
		~NIPOController()
		{
			// Runs on the finalizer thread; the singleton is never collected while its static
			// field holds it.
			_instance.Clear();
		}
		#endregion Constructors

		#region General Private Methods

		/// <summary>
		/// Adds a plugin to this NIPO instance.
		/// </summary>
		/// <param name="plugin">The plugin object.</param>
		/// <param name="type">The <see cref="PlugInType"/> of the plugin.</param>
		private void AddPlugin(Plugin plugin, PlugInType type)
		{
			// IDs rise for every plugin added, whatever its kind, and are never reused. The ID is
			// assigned even when the type check below throws.
			plugin.ID = _nextId++;

			switch (type)
			{
				case PlugInType.Input:
					{
						if (plugin is InputPlugin)
						{
							_instance.AddInputPlugin(plugin as InputPlugin);
						}
						else
						{
							throw new ArgumentException(
								"Supplied object is not of type InputPlugin");
						}
						break;
					}
				case PlugInType.Output:
					{
						if (plugin is OutputPlugin)
						{
							_instance.AddOutputPlugin(plugin as OutputPlugin);
						}
						else
						{
							throw new ArgumentException(
								"Supplied object is not of type OutputPlugin");
						}
						break;
					}
				case PlugInType.Processing:
					{
						if (plugin is ProcessingPlugin)
						{
							// Only one processing plugin is kept; adding another replaces the
							// previous one.
							_instance.ProcessingPlugin = plugin as ProcessingPlugin;
						}
						else
						{
							throw new ArgumentException(
								"Supplied object is not of type ProcessinPlugin");
						}
						break;
					}
				case PlugInType.Service:
					{
						if (plugin is ServicePlugin)
						{
							_instance.AddServicePlugin(plugin as ServicePlugin);
						}
						else
						{
							throw new ArgumentException(
								"Supplied object is not of type ServicePlugin");
						}
						break;
					}
				case PlugInType.Observer:
					{
						if (plugin is ObserverPlugin)
						{
							_instance.AddObserverPlugin(plugin as ObserverPlugin);
						}
						else
						{
							throw new ArgumentException(
								"Supplied object is not of type ObserverPlugin");
						}
						break;
					}
			}

			EventRegistrar.Instance.AddPlugin(plugin);
		}

		/// <summary>
		/// Checks if the supplied plugins are compatible.
		/// </summary>
		/// <returns>True if the plugins are compatible,
		/// false otherwise.</returns>
		private bool CheckPluginCompatibility()
		{
			// Inputs are only checked when the processing plugin is an IInputChecker; plugins that
			// do not implement the checker interfaces are taken as compatible.
			if (_instance.ProcessingPlugin != null)
			{
				foreach (InputPlugin p in _instance.InputPlugins)
				{
					if (p is IOutputChecker && _instance.ProcessingPlugin is IInputChecker)
					{
						var supportedFormats =
							(p as IOutputChecker).GetSupportedOutput();
						ICollection<DataTransferObject> acceptedFormats =
							(_instance.ProcessingPlugin as IInputChecker)
							.GetAcceptableInput(supportedFormats);

						if (acceptedFormats == null || acceptedFormats.Count == 0)
						{
							_log.WriteInfoFormat(
								"Input {0} not compatible with Processing",
								p.Name);
							return false;
						}
						else
						{
							_log.WriteInfoFormat(
								"Input {0} compatible with Processing",
								p.Name);
						}

						// The first accepted format is the one agreed on; it must also be among
						// the formats the input offered.
						if (!supportedFormats.Contains(acceptedFormats.First()))
						{
							_log.WriteInfoFormat(
								"Input {0} not compatible with Processing",
								p.Name);
							return false;
						}

						if (!(p as IOutputChecker).DeliverOutput(
							acceptedFormats.First()))
						{
							_log.WriteInfoFormat(
								"Input {0} not compatible with Processing",
								p.Name);
							return false;
						}

						if (!(_instance.ProcessingPlugin as IInputChecker).ExpectInput(
							acceptedFormats.First(),
							p.ID))
						{
							_log.WriteInfoFormat(
								"Input {0} not compatible with Processing",
								p.Name);
							return false;
						}
						else
						{
							_log.WriteInfoFormat(
								"Input {0} compatible with Processing",
								p.Name);
						}
					}
				}

				if (_instance.ProcessingPlugin is IOutputChecker)
				{
					var supportedFormats = (_instance.ProcessingPlugin as IOutputChecker).
						GetSupportedOutput();

					foreach (OutputPlugin p in _instance.OutputPlugins)
					{
						if (p is IInputChecker)
						{
							ICollection<DataTransferObject> acceptedFormats =
								(p as IInputChecker).
								GetAcceptableInput(supportedFormats);

							if (acceptedFormats == null || acceptedFormats.Count < 1)
							{
								_log.WriteInfoFormat(
									"Output {0} not compatible with Processing",
									p.Name);
								return false;
							}

							if (!(_instance.ProcessingPlugin as IOutputChecker).
								DeliverOutput(acceptedFormats.First()) ||
								!(p as IInputChecker).
								ExpectInput(
									acceptedFormats.First(),
									_instance.ProcessingPlugin.ID))
							{
								_log.WriteInfoFormat(
									"Output {0} not compatible with Processing",
									p.Name);
								return false;
							}

							_log.WriteInfoFormat(
								"Output {0} compatible with Processing",
								p.Name);
						}
					}
				}
			}
			else
			{
				// Without a processing plugin, every checking input is matched against every
				// checking output, and each pair agrees on its own first accepted format.
				foreach (InputPlugin inputPlugin in _instance.InputPlugins)
				{
					var outputChecker =
						inputPlugin as IOutputChecker;

					if (outputChecker != null)
					{
						var supportedFormats = outputChecker.GetSupportedOutput();

						foreach (OutputPlugin outputPlugin in _instance.OutputPlugins)
						{
							var inputChecker = outputPlugin as IInputChecker;

							if (inputChecker != null)
							{
								var acceptedFormats = inputChecker.
									GetAcceptableInput(supportedFormats);

								if (acceptedFormats == null ||
								    acceptedFormats.Count < 1)
								{
									_log.WriteInfoFormat(
										"Output {0} not compatible with Input",
										outputPlugin.Name);
									return false;
								}

								_log.WriteInfoFormat(
									"Output {0} compatible with Input",
									inputPlugin.Name);

								if (!outputChecker.DeliverOutput(
									acceptedFormats.First()))
								{
									return false;
								}

								if (!inputChecker.ExpectInput(
									acceptedFormats.First(),
									inputPlugin.ID))
								{
									return false;
								}
							}
						}
					}
				}
			}
			return true;
		}
		#endregion General Private Methods

		#region Fields

		/// <summary>
		/// Singleton instance
		/// </summary>
		private static readonly NIPOController SingletonInstance =
			new NIPOController();

        /// <summary>
        /// An instance of the object holding all registered plugins.
        /// </summary>
		private readonly NIPOInstance _instance = new NIPOInstance();

        /// <summary>
        /// A <see cref="NIPO.Util.Logger"/> reference this instance
        /// is writing information to.
        /// </summary>
        private readonly Logger _log = new Logger(typeof(NIPOController).FullName);

	    /// <summary>
	    /// Starts at 0, so the first plugin added gets ID 0.
	    /// </summary>
	    private int _nextId;
		#endregion Fields
	}
}
