/*
 * Numeric box that commits typed text only when focus leaves or Enter is pressed, clamping parsed
 * values into Minimum..Maximum.
 */
using System;
using System.Windows.Forms;

namespace Core
{
    public class CommitNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Left empty, so CommitText is the only path from typed text to Value.
        /// </summary>
        protected override void ValidateEditText() { }
        protected override void OnLeave(EventArgs e) {
            this.CommitText();
            base.OnLeave(e);
        }
        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                e.SuppressKeyPress = true;
                this.UserEdit = false;
                this.CommitText();
                return;
            }
            base.OnKeyDown(e);
        }
        private void CommitText() {
            decimal value;
            if (decimal.TryParse(this.Text, out value)) {
                if (value < this.Minimum) {
                    this.Value = this.Minimum;
                }
                else if (value > this.Maximum) {
                    // For example, with Maximum 100 a typed 150 becomes 100; text that does not
                    // parse leaves Value unchanged.
                    this.Value = this.Maximum;
                }
                else this.Value = value;
            }
        }
    }
}
