using System;

namespace NIPO.Data {
  /// <summary>
  /// This Class is the basic wrapper class of
  /// all types passable as data through an NIPO
  /// pipeline.
  /// </summary>
  [Serializable]
  public abstract class DataTransferObject {
    private readonly string _contentDescription;
    private readonly long _contentSize;
    private readonly Type _contentType;
    /// <summary>
    /// Timestamp is the only mutable field. Content type, description and size are fixed when the
    /// object is built.
    /// </summary>
    private DateTime _timestamp;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataTransferObject"/> class.
    /// </summary>
    /// <param name="contentType">Type of the content.</param>
    /// <param name="contentDescription">Content description.</param>
    /// <param name="contentSize">Size of the content.</param>
    /// <param name="timestamp">The timestamp.</param>
    protected DataTransferObject(Type contentType, string contentDescription, long contentSize, DateTime timestamp) {
      // The content type is supplied by the subclass, for example typeof(T) in GenericDTO. No
      // check ties it to the actual payload.
      _contentType = contentType;
      _timestamp = timestamp;
      _contentSize = contentSize;
      _contentDescription = contentDescription;
    }

    /// <summary>
    /// Gets the type of the content as provided by this instance
    /// </summary>
    /// <value>The type of the content.</value>
    public Type ContentType {
      get { return _contentType; }
    }

    /// <summary>
    /// Gets/Sets the timestamp of its creation..
    /// </summary>
    /// <value>The timestamp.</value>
    public DateTime Timestamp {
      get { return _timestamp; }
      set { _timestamp = value; }
    }

    /// <summary>
    /// Gets the content description.
    /// </summary>
    /// <value>The content description.</value>
    public string ContentDescription {
      get { return _contentDescription; }
    }

    /// <summary>
    /// Gets the size of the content.
    /// </summary>
    /// <value>The size of the content.</value>
    public long ContentSize {
      get { return _contentSize; }
    }
  }
}
