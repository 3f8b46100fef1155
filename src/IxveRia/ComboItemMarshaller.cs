/*
 * Pairs display Text with a ModelID string; both properties remain settable after construction.
 */
namespace IxveRia
{
    public class ComboItemMarshaller
    {
        public string Text { get; set; }
        public string ModelID { get; set; }

        public ComboItemMarshaller(string Text, string ModelID)
        {
            this.Text = Text;
            this.ModelID = ModelID;
        }
    }
}
