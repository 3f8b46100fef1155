/*
 * Pairs display Text with an integer Index; both properties stay settable after construction.
 */
namespace IxveRia
{
    public class ComboItemMissionDef
    {
        public string Text { get; set; }
        public int Index { get; set; }

        public ComboItemMissionDef(string Text, int Index)
        {
            this.Text = Text;
            this.Index = Index;
        }
    }
}
