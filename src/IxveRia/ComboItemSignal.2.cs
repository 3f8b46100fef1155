namespace IxveRia
{
  /// <summary>
  /// Helper class for signal ComboBox.
  /// </summary>
  public class ComboItemSignal
  {
    /// <summary>
    /// Display Text
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// Value Key of ModelList
    /// </summary>
    public string SignalID { get; set; }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="Text">Display Text</param>
    /// <param name="SignalID">Value Key of ModelList</param>
    public ComboItemSignal(string Text, string SignalID)
    {
      // Text is what the ComboBox shows; SignalID is the key looked up in the model list.
      this.Text = Text;
      this.SignalID = SignalID;
    }
  }
}
