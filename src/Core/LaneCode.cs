namespace Core
{
    public enum ToggleState
    {
        Off,
        On
    }

    /// <summary>
    /// Member order fixes the underlying integers 0 to 3; inserting or reordering shifts them.
    /// </summary>
    public enum LaneCode
    {
        Primary,
        Alternate,
        Secondary,
        Tertiary
    }

    public enum ReadyState
    {
        Inactive,
        Active
    }
}
