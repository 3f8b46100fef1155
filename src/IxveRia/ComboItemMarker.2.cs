namespace IxveRia
{
  /// <summary>
  /// Helper class for marker ComboBox.
  /// </summary>
  public class ComboItemMarker
  {
    /// <summary>
    /// Display Text
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// Value Key of ModelList
    /// </summary>
    public string MarkerID { get; set; }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="Text">Display Text</param>
    /// <param name="MarkerID">Value Key of ModelList</param>
    public ComboItemMarker(string Text, string MarkerID)
    {
      // Text is what the ComboBox shows; MarkerID is the key looked up in the model list.
      this.Text = Text;
      this.MarkerID = MarkerID;
    }
  }
}
