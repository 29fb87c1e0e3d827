using System;

namespace NIPO.Data {
  /// <summary>
  /// GenericDTO is a subclass of the <see cref="DataTransferObject"/> and offers generic access to the 
  /// value it stores.
  /// </summary>
  /// <typeparam name="T">Type of the Data stored in this class.</typeparam>
  public class GenericDTO< T > : DataTransferObject {
    /// <summary>
    /// The value is set only in the constructor, and no setter is exposed.
    /// </summary>
    private T _value;

    /// <summary>
    /// Initializes a new instance of the <see cref="GenericDTO&lt;T&gt;"/> class.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="contentDescription">Content description.</param>
    /// <param name="contentSize">Size of the content.</param>
    /// <param name="timestamp">The timestamp.</param>
    public GenericDTO(T value, string contentDescription, long contentSize, DateTime timestamp):base(typeof(T), contentDescription,contentSize, timestamp) {
      _value = value;
    }
    
    /// <summary>
    /// Gets the value stored in this DTO.
    /// </summary>
    /// <value>The value.</value>
    public T Value {
      get { return _value; }
    }

    /// <summary>
    /// Performs an explicit conversion from <see cref="NIPO.Data.GenericDTO&lt;T&gt;"/> to <see cref="T"/>.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns>The result of the conversion.</returns>
    public static explicit operator T(GenericDTO< T > source) {
      // A null source throws NullReferenceException here, unlike a cast that yields null.
      return source.Value;
    }
  }
}
