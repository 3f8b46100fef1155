namespace IxveRia
{
  /// <summary>
  /// Helper class for light ComboBox.
  /// </summary>
  public class ComboItemLight
  {
    /// <summary>
    /// Display Text
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// Value Key of ModelList
    /// </summary>
    public string LightID { get; set; }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="Text">Display Text</param>
    /// <param name="LightID">Value Key of ModelList</param>
    public ComboItemLight(string Text, string LightID)
    {
      // Text is what the ComboBox shows; LightID is the key looked up in the model list.
      this.Text = Text;
      this.LightID = LightID;
    }
  }
}
