/*
 * A small prompt whose only output is the static unlocked flag, which the caller reads after the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALRELIO
{
	public class FormPassword : Form
	{
		private IContainer components;

		public static bool unlocked = false;

		// The maker's service password. The project holds none, so every entry is refused.
		private static string servicePassword = null;

		private Label label1;

		private TextBox textBoxPassword;

		private Button buttonOK;

		private Button buttonCancel;

		public FormPassword()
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
			this.label1 = new Label();
			this.textBoxPassword = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Size = new Size(53, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Password";
			this.textBoxPassword.Location = new Point(80, 12);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new Size(160, 20);
			this.textBoxPassword.TabIndex = 1;
			this.buttonOK.Location = new Point(84, 44);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(165, 44);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonOK;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(256, 80);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.textBoxPassword);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormPassword";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Unlock";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// The null test runs first, and Equals is an ordinal, case-sensitive match.
			unlocked = servicePassword != null && this.textBoxPassword.Text.Equals(servicePassword);
			base.Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// unlocked is static and outlives each form, so Cancel clears any earlier success.
			unlocked = false;
			base.Close();
		}
	}
}
