/*
 * Fixed-size About dialog. labelVersion is public and gets no text here, so the caller fills it
 * in; OK is the accept button and closes the dialog with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALRELIO
{
	public class FormAbout : Form
	{
		private IContainer components;

		public Label labelVersion;

		private Button buttonOK;

		public FormAbout()
		{
			InitializeComponent();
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
			this.labelVersion = new Label();
			this.buttonOK = new Button();
			base.SuspendLayout();
			this.labelVersion.AutoSize = true;
			this.labelVersion.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.labelVersion.Location = new Point(20, 24);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size(100, 16);
			this.labelVersion.TabIndex = 0;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(113, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			base.AcceptButton = this.buttonOK;
			base.ClientSize = new Size(300, 100);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.labelVersion);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormAbout";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
