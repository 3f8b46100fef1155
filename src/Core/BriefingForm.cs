/*
 * Shows a string in a borderless read-only multiline text box above a bold OK button in a fixed
 * 580 by 88 client area. The constructor builds the controls, then puts the caller's text in the
 * box, and the button closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Core
{
    /// <summary>
    /// A text display dialog
    /// </summary>
    public class BriefingForm : Form
    {
        private IContainer components;
        private Button okButton;
        private TextBox textBox;

        public BriefingForm(string Text)
        {
            InitializeComponent();
            // This runs after InitializeComponent, so it overwrites the designer's placeholder
            // text. The constructor parameter shadows the form's own Text property here.
            textBox.Text = Text;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BriefingForm));
            okButton = new Button();
            textBox = new TextBox();
            SuspendLayout();

            okButton.DialogResult = DialogResult.OK;
            okButton.Font = new Font(Phrases.Strings.Dh(), 10.2F, FontStyle.Bold, GraphicsUnit.Point, 0);
            okButton.Location = new Point(255, 55);
            okButton.Margin = new Padding(2);
            okButton.Name = Phrases.Strings.Ew();
            okButton.Size = new Size(79, 28);
            okButton.TabIndex = 2;
            okButton.Text = Phrases.Strings.EX();
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(this.OkButton_Click);

            textBox.BorderStyle = BorderStyle.None;
            textBox.Font = new Font(Phrases.Strings.Dh(), 10.2F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox.Location = new Point(10, 10);
            textBox.Margin = new Padding(2);
            textBox.Multiline = true;
            textBox.Name = Phrases.Strings.dX();
            textBox.ReadOnly = true;
            textBox.Size = new Size(560, 40);
            textBox.TabIndex = 3;
            textBox.Text = Phrases.Strings.Ex();

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(580, 88);
            Controls.Add(textBox);
            Controls.Add(okButton);

            Icon = (Icon) resources.GetObject(Phrases.Strings.Ep());
            Margin = new Padding(2);
            this.Name = Phrases.Strings.EY();
            this.Text = Phrases.Strings.Es();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
