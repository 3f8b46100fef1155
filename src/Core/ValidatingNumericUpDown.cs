using System;
using System.Windows.Forms;

namespace Core
{
    /// <summary>
    /// Typed text is parsed only when focus leaves or Enter is pressed, and the result is clamped
    /// to Minimum..Maximum.
    /// </summary>
    public class ValidatingNumericUpDown : NumericUpDown
    {
        /// <summary>
        /// Left empty so the base class does not validate the text by itself.
        /// </summary>
        protected override void ValidateEditText()
        {
        }

        protected override void OnLeave(EventArgs e)
        {
            this.ApplyEditText();
            base.OnLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter is consumed here and never reaches base key handling.
                e.SuppressKeyPress = true;

                this.UserEdit = false;

                this.ApplyEditText();
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private void ApplyEditText()
        {
            decimal parsed;

            // The current culture, in which the box shows its value. Text that does not parse
            // leaves Value unchanged. With Maximum 100, "250" becomes 100.
            if (decimal.TryParse(this.Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out parsed))
            {
                if (parsed < this.Minimum)
                {
                    this.Value = this.Minimum;
                }
                else if (parsed > this.Maximum)
                {
                    this.Value = this.Maximum;
                }
                else
                {
                    this.Value = parsed;
                }

                // An unchanged Value does not refresh the text, so a clamped entry is shown here.
                this.UpdateEditText();
            }
        }
    }
}
