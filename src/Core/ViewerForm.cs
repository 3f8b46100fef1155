/*
 * Shows text in a read-only, borderless multiline box; the OK button closes the dialog with
 * DialogResult.OK and is the form's accept button.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using StringCatalog;

namespace Core
{
	public class ViewerForm : Form
	{
		public ViewerForm()
		{
			this.InitializeComponent();
		}

		public void ShowText(string text)
		{
			this.textBox.Text = text;
			// A caret at the end with no selection keeps the new text from appearing highlighted,
			// and focusing OK lets Enter close the dialog.
			this.textBox.SelectionStart = this.textBox.Text.Length;
			this.textBox.SelectionLength = 0;
			this.okButton.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewerForm));
			this.textBox = new TextBox();
			this.okButton = new Button();
			this.SuspendLayout();
			this.textBox.BorderStyle = BorderStyle.None;
			this.textBox.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.textBox.Location = new Point(0, 0);
			this.textBox.Margin = new Padding(2);
			this.textBox.Multiline = true;
			this.textBox.Name = Strings.Cv();
			this.textBox.ReadOnly = true;
			this.textBox.Size = new Size(600, 320);
			this.textBox.TabIndex = 0;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.okButton.Location = new Point(260, 320);
			this.okButton.Margin = new Padding(2);
			this.okButton.Name = Strings.cM();
			this.okButton.Size = new Size(79, 28);
			this.okButton.TabIndex = 1;
			this.okButton.Text = Strings.cm();
			this.okButton.UseVisualStyleBackColor = true;
			base.AcceptButton = this.okButton;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(600, 358);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.textBox);
			base.Icon = (Icon)resources.GetObject(Strings.ck());
			base.Margin = new Padding(2);
			base.Name = Strings.cN();
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = Strings.cn();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private IContainer components;

		private TextBox textBox;

		private Button okButton;
	}
}
