using System.Collections.Generic;
using NIPO.Controller;
using NIPO.Data;
using NIPO.Util;
using System.Diagnostics.CodeAnalysis;

namespace NIPO.Plugins.Extension
{
    /// <summary>
    /// Simple processing PlugIn that chains together several 
    /// processing PlugIns in order. To use it, create it as one processing
    /// plugin and manually connect the output of the Plugin as above.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = 
            "Suppressing since using coupling does not necessarily mean " +
            "that one should split the class into several other classes " +
            "with fewer responsibilities.")]
    public class ProcessingChainPlugin : ProcessingPlugin
    {
        /// <summary>
        /// The list of plugins in the chain.
        /// </summary>
        private readonly SortedList<int, ProcessingPlugin> _pluginChain =
            new SortedList<int, ProcessingPlugin>();
        
        /// <summary>
        /// Gets the name of the Plugin.
        /// </summary>
        /// <value>The <see cref="ProcessingChainPlugin"/> Name.</value>
        public override string Name
        {
            get
            {
                return "ProcessingChain";
            }
        }

        /// <summary>
        /// Gets a short description.
        /// </summary>
        /// <value>A short description about this <see cref="ProcessingChainPlugin"/>.</value>
        public override string Description
        {
            get
            {
                return "Chain of Processing Plugins";
            }
        }

    	#region Unimplemented Properties
    	/// <summary>
		/// Do not use.
		/// </summary>
		/// <value>Always null.</value>
		public override PluginConfiguration ConfigurationObject
	    {
			get
			{
				// Always null, so RaiseNewData from the chain is always asynchronous, and Store
				// saves a default configuration for it.
				return null;
			}

			set
			{
			}
	    }

		/// <summary>
		/// Always returns true.
		/// </summary>
		/// <value><c>true</c></value>
		public override bool IsConfigured
        {
            get
            {
                return true;
            }
        }
    	#endregion
        
		/// <summary>
		/// Initializes the <see cref="ProcessingChainPlugin"/> class.
		/// </summary>
		protected internal override void Initialize()
        {
            // An empty chain fails on _pluginChain[0]; at least one plugin must be added before
            // Initialize.
            if (_pluginChain.Count > 1)
            {
                for (int i = 0; i < _pluginChain.Count - 1; ++i)
                {
                    // Each link is removed before it is wired, so Initialize may run again.
                    _pluginChain[i].NewData -= _pluginChain[i + 1].ProcessData;
                    _pluginChain[i].NewData += _pluginChain[i + 1].ProcessData;
                }
                _pluginChain[_pluginChain.Count - 1].NewData -= ChainFinished;
                _pluginChain[_pluginChain.Count - 1].NewData += ChainFinished;
            }
            else
            {
                _pluginChain[0].NewData -= ChainFinished;
                _pluginChain[0].NewData += ChainFinished;
            }

            // The links are wired before the children initialize, so any data a child raises
            // during Initialize already reaches the next stage.
            foreach (KeyValuePair<int, ProcessingPlugin> p in _pluginChain)
            {
                p.Value.Initialize();
            }
        }

		/// <summary>
		/// Disposes the <see cref="ProcessingChainPlugin"/> class: each link is unwired and
		/// disposed, then the chain is emptied.
		/// </summary>
		public override void Dispose()
		{
			for (int i = 0; i < _pluginChain.Count; ++i)
			{
				if (i < _pluginChain.Count - 1)
				{
					_pluginChain[i].NewData -= _pluginChain[i + 1].ProcessData;
				}
				_pluginChain[i].NewData -= ChainFinished;
				_pluginChain[i].Dispose();
			}
			_pluginChain.Clear();
		}

		/// <summary>
		/// Resets the <see cref="ProcessingChainPlugin"/>.
		/// </summary>
		public override void Reset()
        {
			foreach (KeyValuePair<int, ProcessingPlugin> p in _pluginChain)
			{
				p.Value.Reset();
			}
        }

		/// <summary>
		/// Start processing data.
		/// </summary>
		/// <param name="sender">The sending <see cref="NIPO.Plugins.Plugin"/> object.</param>
		/// <param name="e">The <see cref="NIPO.Data.NIPOEventArgs"/> instance containing the event data.</param>
        public override void ProcessData(object sender, NIPOEventArgs e)
        {
            // The original sender is passed on to the first link; later links see the preceding
            // link as sender.
            _pluginChain[0].ProcessData(sender, e);
        }

		/// <summary>
		/// Raises the NewData event, sending the DTO
		/// to all registered objects
		/// </summary>
		/// <param name="sender">The sender object.</param>
		/// <param name="e">The <see cref="NIPO.Data.NIPOEventArgs"/> instance containing the event data.</param>
        private void ChainFinished(object sender, NIPOEventArgs e)
        {
            RaiseNewData(e.Data);
        }

        /// <summary>
        /// Used to add a <see cref="ProcessingPlugin"/> to this instance.
        /// </summary>
        /// <param name="p">A reference to the added <see cref="ProcessingPlugin"/>.</param>
        public void AddPlugin(ProcessingPlugin p)
        {
            // The key is the current count, so keys stay 0..n-1 in insertion order, which the
            // index lookups in Initialize rely on.
            _pluginChain.Add(_pluginChain.Count, p);
        }
    }
}
