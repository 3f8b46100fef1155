/*
 * Pairs display Text with a MarkerID string; both properties remain settable after construction.
 */
namespace IxveRia
{
    public class ComboItemMarker
    {
        public string Text { get; set; }
        public string MarkerID { get; set; }

        public ComboItemMarker(string Text, string MarkerID)
        {
            this.Text = Text;
            this.MarkerID = MarkerID;
        }
    }
}
