using System;
using System.Diagnostics.CodeAnalysis;
using NIPO.Util;

namespace NIPO.Plugins
{
    /// <summary>
    /// Base class for all the NIPO plugins.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly",
        Justification =
            "Supressing since derived classes will have to call the " +
            "protected constructor.")]
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly",
        Justification =
            "Supressing since derived classes will have to " +
            "implement Dispose.")]
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1404:CodeAnalysisSuppressionMustHaveJustification",
        Justification =
            "Supressing since derived classes will most likely not call Dispose ")]
    public abstract class Plugin : IDisposable
    {
        #region Public Abstract Methods

        /// <summary>
        /// Disposes this instance.
        /// Must be implemented in derived classes.
        /// </summary>
        public abstract void Dispose();
        #endregion

        #region Public Static Methods
        /// <summary>
        /// A static method to get the base type of a <see cref="Plugin"/>
        /// </summary>
        /// <param name="type">The <see cref="PlugInType"/> an instance of it.</param>
        /// <returns>The object of the base class.</returns>
        public static Type GetType(PlugInType type)
        {
            Type baseType = typeof (Plugin);

            switch (type)
            {
                case PlugInType.Input:
                {
                    baseType = typeof (InputPlugin);
                    break;
                }
                case PlugInType.Output:
                {
                    baseType = typeof(OutputPlugin);
                    break;
                }
                case PlugInType.Processing:
                {
                    baseType = typeof (ProcessingPlugin);
                    break;
                }
                case PlugInType.Service:
                {
                    baseType = typeof (ServicePlugin);
                    break;
                }
                case PlugInType.Observer:
                {
                    baseType = typeof(ObserverPlugin);
                    break;
                }
            }
            return baseType;
        }

        /// <summary>
        /// A static method to get the <see cref="PlugInType"/>.
        /// </summary>
        /// <param name="pluginType">An instance of the <see cref="PlugInType"/> to check.</param>
        /// <returns>The <code>PlugInType</code>.</returns>
        /// <exception cref="ArgumentException">
        /// If the supplied type is not a sub class of <see cref="Plugin"/>. 
        /// </exception>
        public static PlugInType GetType(Type pluginType)
        {
            // Plugin itself is rejected, because IsSubclassOf is false for the type itself.
            if (!pluginType.IsSubclassOf(typeof(Plugin)))
            {
                throw new ArgumentException(
                    "Argument must be a subclass of Plugin");
            }

            // The order matters only if a type derives from more than one base; the first match
            // wins.
            if (pluginType.IsSubclassOf(typeof(InputPlugin)))
            {
                return PlugInType.Input;
            }
            else if (pluginType.IsSubclassOf(typeof(ProcessingPlugin)))
            {
                return PlugInType.Processing;
            }
            else if (pluginType.IsSubclassOf(typeof(OutputPlugin)))
            {
                return PlugInType.Output;
            }
            else if (pluginType.IsSubclassOf(typeof(ObserverPlugin)))
            {
                return PlugInType.Observer;
            }
            else if (pluginType.IsSubclassOf(typeof(ServicePlugin)))
            {
                return PlugInType.Service;
            }
            // A Plugin subclass outside the five known bases falls back to PlugInType.PlugIn.
            return PlugInType.PlugIn;
        }
        #endregion

        #region Public Abstract Properties
        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        public abstract PluginConfiguration ConfigurationObject
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a value indicating if the plugin is properly configured
        /// for use.
        /// </summary>
        /// <value>True if configured, false otherwise.</value>
        public abstract bool IsConfigured
        {
            get;
        }
        #endregion

        /// <summary>
        /// This method is used internally by the controller, and
        /// should not be called.
        /// </summary>
        protected internal abstract void Initialize();

        #region Public Virtual Properties
        /// <summary>
        /// Gets the plugin name.
        /// </summary>
        /// <value>The plugin name.</value>
        public virtual string Name
        {
            get
            {
                // This is Object.GetType(), the runtime type; the static GetType overloads here
                // take other arguments.
                return GetType().Name;
            }
        }

        /// <summary>
        /// Gets the plugin description.
        /// </summary>
        /// <value>The plugin description.</value>
        public virtual string Description
        {
            get
            {
                return "The " + Name;
            }
        }

        /// <summary>
        /// Gets the version of the plugin.
        /// This is retrieved from the assembly's version
        /// number.
        /// </summary>
        /// <value>The version number.</value>
        public virtual Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }
        #endregion

        #region Public Read-Only Properties
        /// <summary>
        /// Gets a reference to the <see cref="Logger"/> object.
        /// </summary>
        /// <value>The <code>Logger</code> object.</value>
        public Logger Log
        {
            get
            {
                // The logger name includes the ID, so a logger first made before the controller
                // assigns the ID keeps the old ID in its name.
                lock (this)
                {
                    if (_log == null)
                    {
                        _log = new Logger(GetType().FullName + ID);
                    }
                }
                return _log;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a <code>string</code> containing the
        /// name and version of this plugin.
        /// </summary>
        /// <returns>A <code>string</code> that represents the current <see cref="Plugin"/>object representation.</returns>
        public override string ToString()
        {
            return Name + " (" + Version + ")";
        }
        #endregion

        #region Public Fields
        /// <summary>
        /// The ID of the plugin, used internally to for identification.
        /// </summary>
        /// <value>The ID.</value>
        public int ID
        {
            get;
            protected internal set;
        }
        #endregion

        #region Protected Constructor
        /// <summary>
        /// Base constructor for all plugins.
        /// </summary>
        protected Plugin()
        {
        }
        #endregion Protected Constructor

        #region Fields

        /// <summary>
        /// <see cref="Logger"/> object, for writing messages. This
        /// should only be accessed through the <see cref="Log"/> method.
        /// </summary>
        private Logger _log;

        #endregion Fields
    }
}
