namespace IxveRia
{
  /// <summary>
  /// Helper class for marshal ComboBox.
  /// </summary>
  public class ComboItemMarshaller
  {
    /// <summary>
    /// Display Text
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// Value Key of ModelList
    /// </summary>
    public string ModelID { get; set; }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="Text">Display Text</param>
    /// <param name="ModelID">Value Key of ModelList</param>
    public ComboItemMarshaller(string Text, string ModelID)
    {
      // Text is what the ComboBox shows; ModelID is the key looked up in the model list.
      this.Text = Text;
      this.ModelID = ModelID;
    }
  }
}
