/*
 * Pairs display Text with a SignalID string; both properties remain settable after construction.
 */
namespace IxveRia
{
    public class ComboItemSignal
    {
        public string Text { get; set; }
        public string SignalID { get; set; }

        public ComboItemSignal(string Text, string SignalID)
        {
            this.Text = Text;
            this.SignalID = SignalID;
        }
    }
}
