/*
 * Asks the user to build a model number: a fixed series label, then one pick-list for each of
 * positions 4 to 14, with dashes between groups. The result goes back through static flags. done
 * means the user finished, fileOpen means Open was chosen, and exit means the form was left
 * without a model. FormClosing turns every close into exit unless OK or Open cleared justClose
 * first. A full-size logo covers the fields until a click or a timer tick hides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ZALRELIO
{
	public class FormModel : Form
	{
		private IContainer components;

		/// <summary>
		/// These flags are static so the caller can read them after the form is gone. The
		/// constructor resets all five, so withLogo must be set after construction and before
		/// showing.
		/// </summary>
		public static bool fileOpen = false;

		public static bool done = false;

		public static bool exit = false;

		public static bool justClose = true;

		public static bool withLogo = false;

		private Label label1;

		public Button buttonOK;

		public ComboBox comboBoxModel4;

		public Label labelSeries;

		private Label label3;

		private Label label4;

		public ComboBox comboBoxModel5;

		private Label label5;

		public ComboBox comboBoxModel6;

		private Label label6;

		public ComboBox comboBoxModel7;

		private Label label7;

		public ComboBox comboBoxModel8;

		private Label label8;

		public ComboBox comboBoxModel9;

		private Label label9;

		public ComboBox comboBoxModel10;

		private Label label10;

		public ComboBox comboBoxModel11;

		private Label label11;

		public ComboBox comboBoxModel12;

		private Label labelDigit10;

		public ComboBox comboBoxModel13;

		public MenuStrip menuStrip1;

		private ToolStripMenuItem fileToolStripMenuItem;

		private ToolStripMenuItem openToolStripMenuItem;

		public ToolStripMenuItem exitToolStripMenuItem;

		public Button buttonCancel;

		private Label labelDigit11;

		public ComboBox comboBoxModel14;

		private Label label12;

		private Label label13;

		private Label label14;

		private Timer timer1;

		private PictureBox pictureBoxLogo;

		public FormModel()
		{
			InitializeComponent();
			done = false;
			exit = false;
			fileOpen = false;
			justClose = true;
			withLogo = false;
			base.Activate();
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
			this.components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormModel));
			this.label1 = new Label();
			this.buttonOK = new Button();
			this.comboBoxModel4 = new ComboBox();
			this.labelSeries = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.comboBoxModel5 = new ComboBox();
			this.label5 = new Label();
			this.comboBoxModel6 = new ComboBox();
			this.label6 = new Label();
			this.comboBoxModel7 = new ComboBox();
			this.label7 = new Label();
			this.comboBoxModel8 = new ComboBox();
			this.label8 = new Label();
			this.comboBoxModel9 = new ComboBox();
			this.label9 = new Label();
			this.comboBoxModel10 = new ComboBox();
			this.label10 = new Label();
			this.comboBoxModel11 = new ComboBox();
			this.label11 = new Label();
			this.comboBoxModel12 = new ComboBox();
			this.labelDigit10 = new Label();
			this.comboBoxModel13 = new ComboBox();
			this.menuStrip1 = new MenuStrip();
			this.fileToolStripMenuItem = new ToolStripMenuItem();
			this.openToolStripMenuItem = new ToolStripMenuItem();
			this.exitToolStripMenuItem = new ToolStripMenuItem();
			this.buttonCancel = new Button();
			this.labelDigit11 = new Label();
			this.comboBoxModel14 = new ComboBox();
			this.label12 = new Label();
			this.label13 = new Label();
			this.label14 = new Label();
			this.timer1 = new Timer(this.components);
			this.pictureBoxLogo = new PictureBox();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pictureBoxLogo).BeginInit();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label1.Location = new Point(270, 30);
			this.label1.Name = "label1";
			this.label1.Size = new Size(210, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Please Select Model Number";
			this.buttonOK.Location = new Point(293, 135);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 11;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.comboBoxModel4.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel4.FormattingEnabled = true;
			this.comboBoxModel4.Items.AddRange(new object[36]
			{
				"0",
				"1",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9",
				"A",
				"B",
				"C",
				"D",
				"E",
				"F",
				"G",
				"H",
				"I",
				"J",
				"K",
				"L",
				"M",
				"N",
				"O",
				"P",
				"Q",
				"R",
				"S",
				"T",
				"U",
				"V",
				"W",
				"X",
				"Y",
				"Z"
			});
			this.comboBoxModel4.Location = new Point(99, 83);
			this.comboBoxModel4.Name = "comboBoxModel4";
			this.comboBoxModel4.Size = new Size(40, 21);
			this.comboBoxModel4.TabIndex = 0;
			this.labelSeries.AutoSize = true;
			this.labelSeries.Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.labelSeries.Location = new Point(15, 83);
			this.labelSeries.Name = "labelSeries";
			this.labelSeries.Size = new Size(45, 20);
			this.labelSeries.TabIndex = 3;
			this.labelSeries.Text = "NTM";
			this.label3.AutoSize = true;
			this.label3.Location = new Point(113, 67);
			this.label3.Name = "label3";
			this.label3.Size = new Size(13, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "4";
			this.label4.AutoSize = true;
			this.label4.Location = new Point(161, 67);
			this.label4.Name = "label4";
			this.label4.Size = new Size(13, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "5";
			this.comboBoxModel5.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel5.FormattingEnabled = true;
			this.comboBoxModel5.Items.AddRange(new object[3]
			{
				"0",
				"1",
				"9"
			});
			this.comboBoxModel5.Location = new Point(147, 83);
			this.comboBoxModel5.Name = "comboBoxModel5";
			this.comboBoxModel5.Size = new Size(40, 21);
			this.comboBoxModel5.TabIndex = 1;
			this.label5.AutoSize = true;
			this.label5.Location = new Point(209, 67);
			this.label5.Name = "label5";
			this.label5.Size = new Size(13, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "6";
			this.comboBoxModel6.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel6.FormattingEnabled = true;
			this.comboBoxModel6.Items.AddRange(new object[5]
			{
				"0",
				"I",
				"M",
				"E",
				"9"
			});
			this.comboBoxModel6.Location = new Point(195, 83);
			this.comboBoxModel6.Name = "comboBoxModel6";
			this.comboBoxModel6.Size = new Size(40, 21);
			this.comboBoxModel6.TabIndex = 2;
			this.label6.AutoSize = true;
			this.label6.Location = new Point(257, 67);
			this.label6.Name = "label6";
			this.label6.Size = new Size(13, 13);
			this.label6.TabIndex = 10;
			this.label6.Text = "7";
			this.comboBoxModel7.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel7.FormattingEnabled = true;
			this.comboBoxModel7.Items.AddRange(new object[5]
			{
				"1",
				"2",
				"3",
				"4",
				"9"
			});
			this.comboBoxModel7.Location = new Point(243, 83);
			this.comboBoxModel7.Name = "comboBoxModel7";
			this.comboBoxModel7.Size = new Size(40, 21);
			this.comboBoxModel7.TabIndex = 3;
			this.label7.AutoSize = true;
			this.label7.Location = new Point(341, 67);
			this.label7.Name = "label7";
			this.label7.Size = new Size(13, 13);
			this.label7.TabIndex = 12;
			this.label7.Text = "8";
			this.comboBoxModel8.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel8.FormattingEnabled = true;
			this.comboBoxModel8.Items.AddRange(new object[6]
			{
				"0",
				"2",
				"3",
				"4",
				"5",
				"6"
			});
			this.comboBoxModel8.Location = new Point(327, 83);
			this.comboBoxModel8.Name = "comboBoxModel8";
			this.comboBoxModel8.Size = new Size(40, 21);
			this.comboBoxModel8.TabIndex = 4;
			this.label8.AutoSize = true;
			this.label8.Location = new Point(389, 67);
			this.label8.Name = "label8";
			this.label8.Size = new Size(13, 13);
			this.label8.TabIndex = 14;
			this.label8.Text = "9";
			this.comboBoxModel9.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel9.FormattingEnabled = true;
			this.comboBoxModel9.Items.AddRange(new object[10]
			{
				"0",
				"1",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9"
			});
			this.comboBoxModel9.Location = new Point(375, 83);
			this.comboBoxModel9.Name = "comboBoxModel9";
			this.comboBoxModel9.Size = new Size(40, 21);
			this.comboBoxModel9.TabIndex = 5;
			this.label9.AutoSize = true;
			this.label9.Location = new Point(434, 67);
			this.label9.Name = "label9";
			this.label9.Size = new Size(19, 13);
			this.label9.TabIndex = 16;
			this.label9.Text = "10";
			this.comboBoxModel10.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel10.FormattingEnabled = true;
			this.comboBoxModel10.Items.AddRange(new object[6]
			{
				"0",
				"1",
				"2",
				"3",
				"4",
				"9"
			});
			this.comboBoxModel10.Location = new Point(423, 83);
			this.comboBoxModel10.Name = "comboBoxModel10";
			this.comboBoxModel10.Size = new Size(40, 21);
			this.comboBoxModel10.TabIndex = 6;
			this.label10.AutoSize = true;
			this.label10.Location = new Point(518, 66);
			this.label10.Name = "label10";
			this.label10.Size = new Size(19, 13);
			this.label10.TabIndex = 18;
			this.label10.Text = "11";
			this.comboBoxModel11.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel11.FormattingEnabled = true;
			this.comboBoxModel11.Items.AddRange(new object[10]
			{
				"0",
				"1",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9"
			});
			this.comboBoxModel11.Location = new Point(507, 83);
			this.comboBoxModel11.Name = "comboBoxModel11";
			this.comboBoxModel11.Size = new Size(40, 21);
			this.comboBoxModel11.TabIndex = 7;
			this.label11.AutoSize = true;
			this.label11.Location = new Point(566, 66);
			this.label11.Name = "label11";
			this.label11.Size = new Size(19, 13);
			this.label11.TabIndex = 20;
			this.label11.Text = "12";
			this.comboBoxModel12.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel12.FormattingEnabled = true;
			this.comboBoxModel12.Items.AddRange(new object[10]
			{
				"0",
				"1",
				"2",
				"3",
				"4",
				"5",
				"6",
				"7",
				"8",
				"9"
			});
			this.comboBoxModel12.Location = new Point(555, 83);
			this.comboBoxModel12.Name = "comboBoxModel12";
			this.comboBoxModel12.Size = new Size(40, 21);
			this.comboBoxModel12.TabIndex = 8;
			this.labelDigit10.AutoSize = true;
			this.labelDigit10.Location = new Point(614, 66);
			this.labelDigit10.Name = "labelDigit10";
			this.labelDigit10.Size = new Size(19, 13);
			this.labelDigit10.TabIndex = 22;
			this.labelDigit10.Text = "13";
			this.comboBoxModel13.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel13.FormattingEnabled = true;
			this.comboBoxModel13.Items.AddRange(new object[2]
			{
				"0",
				"9"
			});
			this.comboBoxModel13.Location = new Point(603, 83);
			this.comboBoxModel13.Name = "comboBoxModel13";
			this.comboBoxModel13.Size = new Size(40, 21);
			this.comboBoxModel13.TabIndex = 9;
			this.menuStrip1.BackColor = SystemColors.ControlLight;
			this.menuStrip1.BackgroundImageLayout = ImageLayout.Center;
			this.menuStrip1.Items.AddRange(new ToolStripItem[1]
			{
				this.fileToolStripMenuItem
			});
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(734, 24);
			this.menuStrip1.TabIndex = 13;
			this.menuStrip1.Text = "menuStrip1";
			this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[2]
			{
				this.openToolStripMenuItem,
				this.exitToolStripMenuItem
			});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			this.openToolStripMenuItem.Size = new Size(103, 22);
			this.openToolStripMenuItem.Text = "Open";
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new Size(103, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(381, 135);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 12;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			this.labelDigit11.AutoSize = true;
			this.labelDigit11.Location = new Point(662, 66);
			this.labelDigit11.Name = "labelDigit11";
			this.labelDigit11.Size = new Size(19, 13);
			this.labelDigit11.TabIndex = 24;
			this.labelDigit11.Text = "14";
			this.comboBoxModel14.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxModel14.FormattingEnabled = true;
			this.comboBoxModel14.Items.AddRange(new object[2]
			{
				"0",
				"9"
			});
			this.comboBoxModel14.Location = new Point(651, 83);
			this.comboBoxModel14.Name = "comboBoxModel14";
			this.comboBoxModel14.Size = new Size(40, 21);
			this.comboBoxModel14.TabIndex = 10;
			this.label12.AutoSize = true;
			this.label12.Font = new Font("Microsoft Sans Serif", 24f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label12.Location = new Point(63, 75);
			this.label12.Name = "label12";
			this.label12.Size = new Size(28, 37);
			this.label12.TabIndex = 28;
			this.label12.Text = "-";
			this.label13.AutoSize = true;
			this.label13.Font = new Font("Microsoft Sans Serif", 24f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label13.Location = new Point(291, 75);
			this.label13.Name = "label13";
			this.label13.Size = new Size(28, 37);
			this.label13.TabIndex = 29;
			this.label13.Text = "-";
			this.label14.AutoSize = true;
			this.label14.Font = new Font("Microsoft Sans Serif", 24f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.label14.Location = new Point(471, 75);
			this.label14.Name = "label14";
			this.label14.Size = new Size(28, 37);
			this.label14.TabIndex = 30;
			this.label14.Text = "-";
			this.timer1.Enabled = true;
			this.timer1.Interval = 3000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.pictureBoxLogo.BackgroundImageLayout = ImageLayout.None;
			this.pictureBoxLogo.Image = (System.Drawing.Image)resources.GetObject("pictureBoxLogo.Image");
			this.pictureBoxLogo.Location = new Point(0, 0);
			this.pictureBoxLogo.Name = "pictureBoxLogo";
			this.pictureBoxLogo.Size = new Size(734, 171);
			this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBoxLogo.TabIndex = 31;
			this.pictureBoxLogo.TabStop = false;
			this.pictureBoxLogo.Click += new System.EventHandler(this.pictureBoxLogo_Click);
			base.AcceptButton = this.buttonOK;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.BackColor = SystemColors.Control;
			this.BackgroundImageLayout = ImageLayout.None;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(734, 172);
			base.Controls.Add(this.pictureBoxLogo);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.label14);
			base.Controls.Add(this.label13);
			base.Controls.Add(this.label12);
			base.Controls.Add(this.labelDigit11);
			base.Controls.Add(this.comboBoxModel14);
			base.Controls.Add(this.labelDigit10);
			base.Controls.Add(this.comboBoxModel13);
			base.Controls.Add(this.label11);
			base.Controls.Add(this.comboBoxModel12);
			base.Controls.Add(this.label10);
			base.Controls.Add(this.comboBoxModel11);
			base.Controls.Add(this.label9);
			base.Controls.Add(this.comboBoxModel10);
			base.Controls.Add(this.label8);
			base.Controls.Add(this.comboBoxModel9);
			base.Controls.Add(this.label7);
			base.Controls.Add(this.comboBoxModel8);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.comboBoxModel7);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.comboBoxModel6);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.comboBoxModel5);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.labelSeries);
			base.Controls.Add(this.comboBoxModel4);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.menuStrip1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			base.MainMenuStrip = this.menuStrip1;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormModel";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Model Number";
			base.TopMost = true;
			base.Shown += new System.EventHandler(this.FormModel_Shown);
			base.FormClosing += new FormClosingEventHandler(this.FormModel_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.pictureBoxLogo).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Every box is a DropDownList, so Text is empty only while nothing is picked, and all
			// eleven positions must be chosen.
			if (!this.comboBoxModel4.Text.Equals("") && !this.comboBoxModel5.Text.Equals("") && !this.comboBoxModel6.Text.Equals("") && !this.comboBoxModel7.Text.Equals("") && !this.comboBoxModel8.Text.Equals("") && !this.comboBoxModel9.Text.Equals("") && !this.comboBoxModel10.Text.Equals("") && !this.comboBoxModel11.Text.Equals("") && !this.comboBoxModel12.Text.Equals("") && !this.comboBoxModel13.Text.Equals("") && !this.comboBoxModel14.Text.Equals(""))
			{
				// justClose is cleared only for a complete model, so closing the window after the
				// message below still counts as Exit.
				justClose = false;
				done = true;
				// The OK result is set here, once the fields are checked, rather than on the button:
				// Mono closes a dialog as soon as a button's DialogResult is set, before its Click
				// handler runs, so FormClosing would still see justClose and take it for Exit.
				base.DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show("Please Fill In All Model Options", "Select Model");
				// No DialogResult is set here, so the form stays open for another try.
				done = false;
			}
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			fileOpen = true;
			done = true;
			// Clearing justClose keeps FormClosing from also setting exit.
			justClose = false;
			base.Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// justClose stays true, so FormClosing also sets exit, and Cancel is reported the same
			// as Exit or closing the window.
			done = true;
			base.Close();
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			exit = true;
			done = true;
			base.Close();
		}

		private void FormModel_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (justClose)
			{
				exit = true;
				done = true;
			}
		}

		private void FormModel_Shown(object sender, EventArgs e)
		{
			if (!withLogo)
			{
				this.pictureBoxLogo.Visible = false;
			}
			// justClose is reset on every showing, so a close counts as Exit until OK or Open
			// clears it.
			justClose = true;
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// timer1 runs from construction every three seconds, and hiding an already hidden logo
			// does nothing.
			this.pictureBoxLogo.Visible = false;
		}

		private void pictureBoxLogo_Click(object sender, EventArgs e)
		{
			this.pictureBoxLogo.Visible = false;
		}
	}
}
