using System;

namespace NIPO.Data
{
	/// <summary>
	/// EventArgs sub class for use with NIPO events.
	/// Holds various information about the event.
	/// </summary>
	public class NIPOEventArgs : EventArgs
	{
		#region Public Fields

        /// <summary>
        /// The sender ID lets a receiver tell apart data from several inputs; it is the Plugin.ID
        /// of the sender.
        /// </summary>
        public NIPOEventArgs(DataTransferObject dto, int senderId)
        {
            _dto = dto;
            _senderId = senderId;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The <see cref="NIPO.Data.DataTransferObject"/> object
        /// holding the data.</value>
        public DataTransferObject Data
        {
            get { return _dto; }
        }

        /// <summary>
        /// Gets or sets the sender id.
        /// </summary>
        /// <value>The <see cref="NIPO.Plugins.Plugin"/> identifier.</value>
        public int SenderId
        {
            // Settable so that a plugin passing data along can restamp it with its own ID.
            get { return _senderId; }
            set { _senderId = value; }
        }

        #endregion Public Fields

		#region Private Fields

        private readonly DataTransferObject _dto;
        private int _senderId;

		#endregion Private Fields
    }
}
