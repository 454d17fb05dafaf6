/*
 * The caller fills baud, port, address and password before showing the form. Shown opens the port,
 * sends the password and starts a 100 ms poll whose ticks copy incoming text to the output box.
 * Closing the form stops the poll and the port.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace ZALRELIO
{
	/// <summary>
	/// A terminal to the meter: each typed command goes out as "S" + address + command + CR, and
	/// everything the meter sends back is shown.
	/// </summary>
	public class FormTerminal : Form
	{
		private IContainer components;

		public string baud;

		public string port;

		public string address;

		public string password;

		private SerialPort serialPort;

		private Timer timerRead;

		private TextBox textBoxOutput;

		private TextBox textBoxCommand;

		private Button buttonSend;

		public FormTerminal()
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
			this.components = new Container();
			this.serialPort = new SerialPort(this.components);
			this.timerRead = new Timer(this.components);
			this.textBoxOutput = new TextBox();
			this.textBoxCommand = new TextBox();
			this.buttonSend = new Button();
			base.SuspendLayout();
			this.timerRead.Interval = 100;
			this.timerRead.Tick += new System.EventHandler(this.timerRead_Tick);
			this.textBoxOutput.Location = new Point(12, 12);
			this.textBoxOutput.Multiline = true;
			this.textBoxOutput.Name = "textBoxOutput";
			this.textBoxOutput.ReadOnly = true;
			this.textBoxOutput.ScrollBars = ScrollBars.Vertical;
			this.textBoxOutput.Size = new Size(460, 300);
			this.textBoxOutput.TabStop = false;
			this.textBoxCommand.Location = new Point(12, 320);
			this.textBoxCommand.Name = "textBoxCommand";
			this.textBoxCommand.Size = new Size(379, 20);
			this.textBoxCommand.TabIndex = 0;
			this.buttonSend.Location = new Point(397, 318);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new Size(75, 23);
			this.buttonSend.TabIndex = 1;
			this.buttonSend.Text = "Send";
			this.buttonSend.UseVisualStyleBackColor = true;
			this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
			base.AcceptButton = this.buttonSend;
			base.ClientSize = new Size(484, 352);
			base.Controls.Add(this.buttonSend);
			base.Controls.Add(this.textBoxCommand);
			base.Controls.Add(this.textBoxOutput);
			base.Name = "FormTerminal";
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Terminal";
			base.Shown += new System.EventHandler(this.FormTerminal_Shown);
			base.FormClosed += new FormClosedEventHandler(this.FormTerminal_FormClosed);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void FormTerminal_Shown(object sender, EventArgs e)
		{
			try
			{
				this.serialPort.BaudRate = Convert.ToInt32(this.baud);
				// port holds only the number, so "3" opens COM3. A non-numeric baud throws before
				// Open, and the timer never starts.
				this.serialPort.PortName = "COM" + this.port;
				this.serialPort.Open();
				// An empty password skips the unlock line.
				if (!this.password.Equals(""))
				{
					this.serialPort.Write("S" + this.address + this.password + "\r");
				}
				this.timerRead.Start();
			}
			catch (Exception)
			{
				MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
			}
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			try
			{
				// With address "01" and command "R" this writes "S01R\r". If the port never
				// opened, Write throws and the message is shown.
				this.serialPort.Write("S" + this.address + this.textBoxCommand.Text + "\r");
				this.textBoxCommand.Text = "";
				this.textBoxCommand.Focus();
			}
			catch (Exception)
			{
				MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
			}
		}

		private void timerRead_Tick(object sender, EventArgs e)
		{
			if (this.serialPort.IsOpen && this.serialPort.BytesToRead > 0)
			{
				// Polling from a UI timer keeps this update on the UI thread, and one reply may
				// arrive over several ticks.
				this.textBoxOutput.AppendText(this.serialPort.ReadExisting());
			}
		}

		private void FormTerminal_FormClosed(object sender, FormClosedEventArgs e)
		{
			this.timerRead.Stop();
			this.serialPort.Close();
		}
	}
}
