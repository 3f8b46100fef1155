/*
 * Shows a message in a read-only, borderless multiline text box above an OK button, which closes
 * the form.
 */
using IxveRia;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Strings = StringCatalog.Strings;

namespace Core
{
    public class MessageDialog : Form
    {
        private IContainer components;
        private Button okButton;
        private TextBox messageTextBox;

        public MessageDialog(string message)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which fills the box with catalog text that this
            // line replaces.
            messageTextBox.Text = message;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageDialog));
            okButton = new Button();
            messageTextBox = new TextBox();
            SuspendLayout();
            okButton.DialogResult = DialogResult.OK;
            okButton.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Bold, GraphicsUnit.Point, 0);
            okButton.Location = new Point(255, 55);
            okButton.Margin = new Padding(2, 2, 2, 2);
            okButton.Name = Strings.cr();
            okButton.Size = new Size(79, 28);
            okButton.TabIndex = 2;
            okButton.Text = Strings.cS();
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(OnOkClick);
            messageTextBox.BorderStyle = BorderStyle.None;
            messageTextBox.Font = new Font(Strings.bJ(), 10.2f, FontStyle.Regular, GraphicsUnit.Point, 0);
            messageTextBox.Location = new Point(10, 10);
            messageTextBox.Margin = new Padding(2);
            messageTextBox.Multiline = true;
            messageTextBox.Name = Strings.Cv();
            messageTextBox.ReadOnly = true;
            messageTextBox.Size = new Size(560, 40);
            messageTextBox.TabIndex = 3;
            messageTextBox.Text = Strings.cs();
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(580, 88);
            Controls.Add(messageTextBox);
            Controls.Add(okButton);
            Icon = (Icon)resources.GetObject(Strings.ck());
            Margin = new Padding(2, 2, 2, 2);
            Name = Strings.cT();
            Text = Strings.cn();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
