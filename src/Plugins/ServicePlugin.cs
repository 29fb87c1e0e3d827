using NIPO.Data;

namespace NIPO.Plugins
{
	/// <summary>
	/// Base class for service plugins
	/// </summary>
	public abstract class ServicePlugin : Plugin
	{
		/// <summary>
		/// Performs the service.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <returns>Input converted to output.</returns>
        public abstract DataTransferObject PerformService(DataTransferObject input);

		/// <summary>
		/// Checks if the supplied input can be processed into output.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">Possible output.</param>
		/// <returns>True if the input could be processed into an
		/// output, false otherwise.</returns>
		public abstract bool CanProcess(DataTransferObject input, out DataTransferObject output);

        /// <summary>
        /// Checks if the supplied input can be processed into output.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>True if an output can be generated, false otherwise.</returns>
        public bool CanProcess(DataTransferObject input)
        {
            DataTransferObject o;
            // The overload's output is thrown away; only whether the input can be processed is
            // returned.
            return CanProcess(input, out o);
        }

		/// <summary>
		/// Gets the service name.
		/// </summary>
		/// <value>The name of the service.</value>
        public virtual string ServiceName
        {
            get { return Name; }
        }

		/// <summary>
		/// Gets a short service description.
		/// </summary>
		/// <value>The service description.</value>
        public virtual string ServiceDescription {
            get { return Description; }
        }
    }
}
