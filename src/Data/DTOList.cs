using System;
using System.Collections.Generic;

namespace NIPO.Data {

  /// <summary>
  /// This Class contains a list of <see cref="DataTransferObject"/>. The Type of the object
  /// contained in the DTOList is always the type of the List (<see cref="List{DataTransferObject}"/>
  /// </summary>
  public class DTOList : DataTransferObject {
    /// <summary>
    /// Gets or sets the transfer objects.
    /// </summary>
    /// <value>The transfer objects.</value>
    public List<DataTransferObject> TransferObjects { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="DTOList"/> class, with data.
    /// </summary>
    /// <param name="transferObjects">The transfer objects.</param>
    /// <param name="contentDescription">Content description.</param>
    /// <param name="contentSize">Size of the content.</param>
    /// <param name="timestamp">The timestamp.</param>
    public DTOList(List<DataTransferObject> transferObjects, string contentDescription, long contentSize, DateTime timestamp) : this(contentDescription, contentSize, timestamp) {
      // The chained constructor runs first and fixes ContentType as List<DataTransferObject>,
      // whatever the items hold.
      TransferObjects = transferObjects;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DTOList"/> class, without any data.
    /// </summary>
    /// <param name="contentDescription">Content description.</param>
    /// <param name="contentSize">Size of the content.</param>
    /// <param name="timestamp">The timestamp.</param>
    public DTOList(string contentDescription, long contentSize, DateTime timestamp)
      : base(typeof(List<DataTransferObject>), contentDescription, contentSize, timestamp) {}
  }
}
