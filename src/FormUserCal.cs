/*
 * The caller shows the dialog, then reads isDone and the public scale and offset boxes after it
 * closes. The constructor clears isDone, so each use starts unfinished.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALRELIO
{
	/// <summary>
	/// User scaling: from an input range and the output range wanted for it, works out the scale
	/// and offset of output = scale * input + offset.
	/// </summary>
	public class FormUserCal : Form
	{
		private IContainer components;

		public static bool isDone = false;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Label label5;

		private Label label6;

		private TextBox textBoxInLow;

		private TextBox textBoxInHi;

		public TextBox textBoxOutLow;

		public TextBox textBoxOutHi;

		public TextBox textBoxScale;

		public TextBox textBoxOffset;

		private Button buttonOK;

		private Button buttonCancel;

		public FormUserCal()
		{
			InitializeComponent();
			isDone = false;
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
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.label6 = new Label();
			this.textBoxInLow = new TextBox();
			this.textBoxInHi = new TextBox();
			this.textBoxOutLow = new TextBox();
			this.textBoxOutHi = new TextBox();
			this.textBoxScale = new TextBox();
			this.textBoxOffset = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 15);
			this.label1.Size = new Size(90, 13);
			this.label1.Text = "Input low";
			this.label2.AutoSize = true;
			this.label2.Location = new Point(12, 41);
			this.label2.Size = new Size(90, 13);
			this.label2.Text = "Input high";
			this.label3.AutoSize = true;
			this.label3.Location = new Point(12, 67);
			this.label3.Size = new Size(90, 13);
			this.label3.Text = "Output low";
			this.label4.AutoSize = true;
			this.label4.Location = new Point(12, 93);
			this.label4.Size = new Size(90, 13);
			this.label4.Text = "Output high";
			this.label5.AutoSize = true;
			this.label5.Location = new Point(12, 119);
			this.label5.Size = new Size(90, 13);
			this.label5.Text = "Scale";
			this.label6.AutoSize = true;
			this.label6.Location = new Point(12, 145);
			this.label6.Size = new Size(90, 13);
			this.label6.Text = "Offset";
			this.textBoxInLow.Location = new Point(108, 12);
			this.textBoxInLow.Name = "textBoxInLow";
			this.textBoxInLow.Size = new Size(120, 20);
			this.textBoxInLow.TabIndex = 0;
			this.textBoxInLow.Text = "0";
			this.textBoxInHi.Location = new Point(108, 38);
			this.textBoxInHi.Name = "textBoxInHi";
			this.textBoxInHi.Size = new Size(120, 20);
			this.textBoxInHi.TabIndex = 1;
			this.textBoxInHi.Text = "100";
			this.textBoxOutLow.Location = new Point(108, 64);
			this.textBoxOutLow.Name = "textBoxOutLow";
			this.textBoxOutLow.Size = new Size(120, 20);
			this.textBoxOutLow.TabIndex = 2;
			this.textBoxOutHi.Location = new Point(108, 90);
			this.textBoxOutHi.Name = "textBoxOutHi";
			this.textBoxOutHi.Size = new Size(120, 20);
			this.textBoxOutHi.TabIndex = 3;
			this.textBoxScale.Location = new Point(108, 116);
			this.textBoxScale.Name = "textBoxScale";
			this.textBoxScale.ReadOnly = true;
			this.textBoxScale.Size = new Size(120, 20);
			this.textBoxScale.TabStop = false;
			this.textBoxOffset.Location = new Point(108, 142);
			this.textBoxOffset.Name = "textBoxOffset";
			this.textBoxOffset.ReadOnly = true;
			this.textBoxOffset.Size = new Size(120, 20);
			this.textBoxOffset.TabStop = false;
			this.buttonOK.Location = new Point(72, 174);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(153, 174);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			base.AcceptButton = this.buttonOK;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(244, 209);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.textBoxOffset);
			base.Controls.Add(this.textBoxScale);
			base.Controls.Add(this.textBoxOutHi);
			base.Controls.Add(this.textBoxOutLow);
			base.Controls.Add(this.textBoxInHi);
			base.Controls.Add(this.textBoxInLow);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormUserCal";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Scaling";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				// An empty or non-numeric field throws FormatException, which is caught below and
				// leaves the form open.
				double inLow = Convert.ToDouble(this.textBoxInLow.Text);
				double inHi = Convert.ToDouble(this.textBoxInHi.Text);
				double outLow = Convert.ToDouble(this.textBoxOutLow.Text);
				double outHi = Convert.ToDouble(this.textBoxOutHi.Text);
				// Equal inputs would make the scale a division by zero.
				if (inLow == inHi)
				{
					MessageBox.Show("Input low and input high must differ.", "ERROR");
					return;
				}
				// Input 4 to 20 mapped to output 0 to 100 gives scale 100 / 16 = 6.25 and offset 0
				// - 6.25 * 4 = -25.
				double scale = (outHi - outLow) / (inHi - inLow);
				this.textBoxScale.Text = scale.ToString();
				this.textBoxOffset.Text = (outLow - scale * inLow).ToString();
				isDone = true;
				// isDone is set only on this path, so Cancel and the error paths leave it false.
				base.Close();
			}
			catch (FormatException)
			{
				MessageBox.Show("Field Must Contain a Number.", "ERROR");
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			isDone = false;
			base.Close();
		}
	}
}
