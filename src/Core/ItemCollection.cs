using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Core
{
  /// <summary>
  /// Holds a titled list of spot entries and inherits a position from LocatedObject.
  /// </summary>
  public class ItemCollection : LocatedObject
  {
    public string Title;

    /// <summary>
    /// Entries of the collection.
    /// </summary>
    public System.Collections.Generic.List<SpotEntry> Items = new System.Collections.Generic.List<SpotEntry>();

    /// <summary>
    /// Returns the index of the specified entry. If it doesn't exist, its index is -1.
    /// </summary>
    /// <param name="entry">Entry</param>
    public int IndexOfItem(SpotEntry entry)
    {
      // List.IndexOf compares with Equals, so for a class without an override this finds the same
      // instance, not an equal-looking entry; null searches for a null item.
      return this.Items.IndexOf(entry);
    }
  }
}
