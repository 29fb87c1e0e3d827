namespace NIPO.Plugins
{
    /// <summary>
    /// Base class for the plugins taking part in the
    /// input, processing and output chain.
    /// </summary>
    public abstract class IPOPlugin : Plugin
    {
        /// <summary>
        /// Resets the state of the plugin.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Base constructor for input, processing and output plugins.
        /// </summary>
        protected IPOPlugin()
        {
        }
    }
}
