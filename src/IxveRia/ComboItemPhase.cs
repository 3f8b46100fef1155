/*
 * Uses a single phase string as both the display Text and the ID.
 */
namespace IxveRia
{
    public class ComboItemPhase
    {
        public string Text { get; set; }
        public string ID { get; set; }

        public ComboItemPhase(string Phase)
        {
            ID = Phase;
            Text = Phase;
        }
    }
}
