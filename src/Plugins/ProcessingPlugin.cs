using System.Diagnostics.CodeAnalysis;
using NIPO.Attributes;
using NIPO.Data;

namespace NIPO.Plugins
{
    /// <summary>
    /// A class for processing Plugins.
    /// </summary>
    public abstract class ProcessingPlugin : IPOPlugin
    {
        /// <summary>
        /// Raises internal Data <see cref="NIPOEventHandler"/>, if any
        /// are registered.
        /// <seealso cref="Plugin.ConfigurationObject"/>
        /// <seealso cref="PluginConfiguration.AsynchronousInvoke"/>
        /// </summary>
        /// <param name="dto">The DTO to raise.</param>
        protected void RaiseNewData(DataTransferObject dto)
        {
            // The handlers are read once, so one removed meanwhile on another thread cannot
            // leave a null behind the check.
            NIPOEventHandler newData = NewData;
            if (newData != null)
            {
                // A null configuration counts as asynchronous, matching the PluginConfiguration
                // default.
                if (ConfigurationObject == null ||
                    ConfigurationObject.AsynchronousInvoke)
                {
                    // BeginInvoke takes a single target, so each subscriber is begun on its
                    // own. No EndInvoke is called, so handler exceptions are lost.
                    foreach (NIPOEventHandler handler in newData.GetInvocationList())
                    {
                        handler.BeginInvoke(this, new NIPOEventArgs(dto, ID), null, null);
                    }
                }
                else
                {
                    newData.Invoke(this, new NIPOEventArgs(dto, ID));
                }
            }
        }

        /// <summary>
        /// Called when this processing plugin receive data
        /// from a preceeding PlugIn.
        /// </summary>
		/// <param name="sender">
		/// The sender (the <see cref="NIPO.Plugins.Plugin"/> object).
		/// </param>
        /// <param name="e">The <see cref="NIPO.Data.NIPOEventArgs"/> instance containing the event data.</param>
        public abstract void ProcessData(object sender, NIPOEventArgs e);

		/// <summary>
		/// Happens when new Data is available.
		/// </summary>
        [DataEvent]
        [SuppressMessage(
            "Microsoft.Design",
            "CA1030:UseEventsWhereAppropriate",
            Justification =
                "Supressing since this event is raised by calling " +
                "RaiseNewData.")]
    	public event NIPOEventHandler NewData;
    }
}
