/*
 * Pairs display Text with a LightID string; both properties stay settable after construction.
 */
namespace IxveRia
{
    public class ComboItemLight
    {
        public string Text { get; set; }
        public string LightID { get; set; }

        public ComboItemLight(string Text, string LightID)
        {
            this.Text = Text;
            this.LightID = LightID;
        }
    }
}
