using System.Diagnostics.CodeAnalysis;
using System;

namespace NIPO.Util
{
	/// <summary>
	/// Class to store PlugIn configuration options
	/// </summary>
	[Serializable]
	[SuppressMessage(
		"Microsoft.StyleCop.CSharp.TypeRules",
		"SA1400:AccessModifierMustBeDeclared",
		Justification = "Reviewed. Suppression is OK here.")]
	public class PluginConfiguration
	{
		/// <summary>
		/// Constructor for PluginConfigurations, sets default values
		/// </summary>
		public PluginConfiguration()
		{
			// Events are raised asynchronously unless a configuration turns this off;
			// ProcessingPlugin.RaiseNewData also treats a null configuration as asynchronous.
			AsynchronousInvoke = true;
		}

		/// <summary>
		/// Gets or sets a value indicating if the plugin should
		/// raise its events async or not.
		/// </summary>
		/// <value><c>true</c> if asynchronous invoke; otherwise, <c>false</c>.</value>
		public bool AsynchronousInvoke
		{
			get;
			set;
		}
	}
}
