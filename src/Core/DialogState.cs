/*
 * Holds one shown dialog's text and a flag set once it is dismissed.
 */
using IxveRia;

namespace Core
{
    public class DialogState
    {
        public string Text;

        public DialogState(string Text)
        {
            this.Text = Text;
        }

        public bool IsDismissed;
    }
}
