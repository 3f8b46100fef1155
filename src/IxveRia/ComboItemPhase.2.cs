namespace IxveRia
{
  /// <summary>
  /// Helper class for phase selector.
  /// </summary>
  public class ComboItemPhase
  {
    /// <summary>
    /// Display Text
    /// </summary>
    public string Text { get; set; }
    /// <summary>
    /// Value Key of ModelList
    /// </summary>
    public string ID { get; set; }

    /// <summary>
    /// Initialize
    /// </summary>
    /// <param name="Phase">Phase</param>
    public ComboItemPhase(string Phase)
    {
      // A phase uses the same string both as its key and as its display text.
      this.ID = Phase;
      this.Text = Phase;
    }
  }
}
