namespace NIPO.Data {
  /// <summary>
  /// This handler is used to communicate to other
  /// parts of NIPO that data is ready for transport and
  /// processing.
  /// </summary>
  /// <param name="sender">Sender of the event. Null indicates the event is not supported.</param>
  /// <param name="e">EventArgs containing the data. Null indicates the event is not supported.</param>
  public delegate void NIPOEventHandler(object sender, NIPOEventArgs e);
}
