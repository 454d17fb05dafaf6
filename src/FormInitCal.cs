/*
 * Runs two-point calibration over the dialog's own serial port. Each Low or High click opens the
 * port, sends the password if one is set, then either drives the output with DOUT or reads the
 * input with READ, and closes the port again. Every command goes through exchange, which wraps it
 * with the unit address and waits for a terminator. OK turns the desired and actual pairs into new
 * gain and offset text, and the static isDone tells the caller whether to copy them back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ZALRELIO
{
	/// <summary>
	/// Two-point calibration of an input channel or, in output mode, of an analog output. Low and
	/// High take the meter to each point: an input is read with READ, an output is driven to the
	/// desired value with DOUT and the user types what the ammeter shows. OK works out the new
	/// gain and offset from the current ones.
	/// </summary>
	public class FormInitCal : Form
	{
		private IContainer components;

		/// <summary>
		/// Static, so every instance shares it. The constructor resets it, so closing with the
		/// title bar leaves it false; only OK sets it to true.
		/// </summary>
		public static bool isDone = false;

		/// <summary>
		/// Milliseconds slept after each character is sent. With 10 and a 12-character frame, the
		/// sends take about 120 ms.
		/// </summary>
		private short charDelay;

		private string baud;

		private string port;

		private string channel;

		private string address;

		private bool debug;

		private bool dac;

		private string password;

		private SerialPort serialPort;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Label label5;

		private Label label6;

		public TextBox textBoxDesLow;

		public TextBox textBoxDesHigh;

		private TextBox textBoxActLow;

		private TextBox textBoxActHigh;

		public TextBox textBoxGaco;

		public TextBox textBoxOfco;

		private Button buttonLow;

		private Button buttonHigh;

		private Button buttonOK;

		private Button buttonCancel;

		public FormInitCal(short charDelay, string baud, string port, string channel, string address, bool debug, bool dac, string password)
		{
			InitializeComponent();
			isDone = false;
			this.charDelay = charDelay;
			this.baud = baud;
			this.port = port;
			this.channel = channel;
			this.address = address;
			this.debug = debug;
			this.dac = dac;
			this.password = password;
			this.Text = (dac ? "Output " : "Channel ") + channel + " Calibration";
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
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.label4 = new Label();
			this.label5 = new Label();
			this.label6 = new Label();
			this.textBoxDesLow = new TextBox();
			this.textBoxDesHigh = new TextBox();
			this.textBoxActLow = new TextBox();
			this.textBoxActHigh = new TextBox();
			this.textBoxGaco = new TextBox();
			this.textBoxOfco = new TextBox();
			this.buttonLow = new Button();
			this.buttonHigh = new Button();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			base.SuspendLayout();
			this.serialPort.ReadTimeout = 3000;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(80, 12);
			this.label1.Size = new Size(100, 13);
			this.label1.Text = "Desired";
			this.label2.AutoSize = true;
			this.label2.Location = new Point(190, 12);
			this.label2.Size = new Size(100, 13);
			this.label2.Text = "Actual";
			this.label3.AutoSize = true;
			this.label3.Location = new Point(12, 35);
			this.label3.Size = new Size(60, 13);
			this.label3.Text = "Low";
			this.label4.AutoSize = true;
			this.label4.Location = new Point(12, 61);
			this.label4.Size = new Size(60, 13);
			this.label4.Text = "High";
			this.label5.AutoSize = true;
			this.label5.Location = new Point(12, 97);
			this.label5.Size = new Size(60, 13);
			this.label5.Text = "Gain";
			this.label6.AutoSize = true;
			this.label6.Location = new Point(12, 123);
			this.label6.Size = new Size(60, 13);
			this.label6.Text = "Offset";
			this.textBoxDesLow.Location = new Point(80, 32);
			this.textBoxDesLow.Name = "textBoxDesLow";
			this.textBoxDesLow.Size = new Size(100, 20);
			this.textBoxDesLow.TabIndex = 0;
			this.textBoxDesHigh.Location = new Point(80, 58);
			this.textBoxDesHigh.Name = "textBoxDesHigh";
			this.textBoxDesHigh.Size = new Size(100, 20);
			this.textBoxDesHigh.TabIndex = 3;
			this.textBoxActLow.Location = new Point(190, 32);
			this.textBoxActLow.Name = "textBoxActLow";
			this.textBoxActLow.Size = new Size(100, 20);
			this.textBoxActLow.TabIndex = 2;
			this.textBoxActHigh.Location = new Point(190, 58);
			this.textBoxActHigh.Name = "textBoxActHigh";
			this.textBoxActHigh.Size = new Size(100, 20);
			this.textBoxActHigh.TabIndex = 5;
			this.textBoxGaco.Location = new Point(80, 94);
			this.textBoxGaco.Name = "textBoxGaco";
			this.textBoxGaco.Size = new Size(100, 20);
			this.textBoxGaco.TabIndex = 6;
			this.textBoxOfco.Location = new Point(80, 120);
			this.textBoxOfco.Name = "textBoxOfco";
			this.textBoxOfco.Size = new Size(100, 20);
			this.textBoxOfco.TabIndex = 7;
			this.buttonLow.Location = new Point(300, 30);
			this.buttonLow.Name = "buttonLow";
			this.buttonLow.Size = new Size(75, 23);
			this.buttonLow.TabIndex = 1;
			this.buttonLow.Text = "Low";
			this.buttonLow.UseVisualStyleBackColor = true;
			this.buttonLow.Click += new System.EventHandler(this.buttonLow_Click);
			this.buttonHigh.Location = new Point(300, 56);
			this.buttonHigh.Name = "buttonHigh";
			this.buttonHigh.Size = new Size(75, 23);
			this.buttonHigh.TabIndex = 4;
			this.buttonHigh.Text = "High";
			this.buttonHigh.UseVisualStyleBackColor = true;
			this.buttonHigh.Click += new System.EventHandler(this.buttonHigh_Click);
			this.buttonOK.Location = new Point(219, 152);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 8;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(300, 152);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new Size(387, 187);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.buttonHigh);
			base.Controls.Add(this.buttonLow);
			base.Controls.Add(this.textBoxOfco);
			base.Controls.Add(this.textBoxGaco);
			base.Controls.Add(this.textBoxActHigh);
			base.Controls.Add(this.textBoxActLow);
			base.Controls.Add(this.textBoxDesHigh);
			base.Controls.Add(this.textBoxDesLow);
			base.Controls.Add(this.label6);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FormInitCal";
			base.StartPosition = FormStartPosition.CenterParent;
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Sends "S" + address + command + CR a character at a time and returns the reply up to
		/// its '*' or '?'. The exchange goes to debug.txt when debug is on.
		/// </summary>
		private string exchange(string command)
		{
			string message = "S" + this.address + command + "\r";
			string response = "";
			// Discards anything already buffered, so the reply loop reads only this command's
			// answer.
			this.serialPort.ReadExisting();
			for (int i = 0; i < message.Length; i++)
			{
				this.serialPort.Write(message.Substring(i, 1));
				Thread.Sleep(this.charDelay);
			}
			char received = '\0';
			// Reads until '*' or '?' and keeps the terminator in the result. A silent unit makes
			// ReadChar throw after the 3000 ms ReadTimeout, and measure catches that.
			while (received != '*' && received != '?')
			{
				received = (char)this.serialPort.ReadChar();
				response = response + received.ToString();
			}
			if (this.debug)
			{
				StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
				writer.WriteLine(message);
				writer.WriteLine(response);
				writer.Close();
			}
			return response;
		}

		/// <summary>
		/// Takes the meter to one calibration point: an output is driven to the desired value, an
		/// input's reading (the line after the echo) goes into the actual box.
		/// </summary>
		private void measure(TextBox desired, TextBox actual)
		{
			try
			{
				this.serialPort.BaudRate = Convert.ToInt32(this.baud);
				this.serialPort.PortName = "COM" + this.port;
				this.serialPort.Open();
				if (!this.password.Equals(""))
				{
					// The password goes out in the same S-plus-address frame as any command, and
					// its reply is thrown away.
					exchange(this.password);
				}
				if (this.dac)
				{
					exchange("DOUT" + this.channel + desired.Text);
				}
				else
				{
					string reading = exchange("READ" + this.channel);
					// Keeps the text after the first newline, up to the next carriage return. A
					// reply of READ1, CR, LF, 12.5, CR, LF, * gives 12.5. If no carriage return
					// follows the newline, Substring throws and control moves to the catch.
					reading = reading.Substring(reading.IndexOf('\n') + 1);
					actual.Text = reading.Substring(0, reading.IndexOf('\r'));
				}
				this.serialPort.Close();
			}
			catch (Exception ex)
			{
				// Close runs whether or not Open succeeded, so this path covers a bad baud text, a
				// port that cannot open, and read timeouts alike.
				this.serialPort.Close();
				if (this.debug)
				{
					MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
				}
				else
				{
					MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
				}
			}
		}

		private void buttonLow_Click(object sender, EventArgs e)
		{
			measure(this.textBoxDesLow, this.textBoxActLow);
		}

		private void buttonHigh_Click(object sender, EventArgs e)
		{
			measure(this.textBoxDesHigh, this.textBoxActHigh);
		}

		/// <summary>
		/// With gain g, offset o, desired dL and dH, actual aL and aH, and k = (dH - dL) / (aH - aL),
		/// the new gain is g * k. An input's new offset is dL + (o - aL) * k; an output's is
		/// o + g * dL - g * k * aL.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				double gain = Convert.ToDouble(this.textBoxGaco.Text);
				double offset = Convert.ToDouble(this.textBoxOfco.Text);
				double desLow = Convert.ToDouble(this.textBoxDesLow.Text);
				double desHigh = Convert.ToDouble(this.textBoxDesHigh.Text);
				double actLow = Convert.ToDouble(this.textBoxActLow.Text);
				double actHigh = Convert.ToDouble(this.textBoxActHigh.Text);
				// Example: desired 4 and 20 with actual 4.1 and 19.9 gives k = 16 / 15.8, about
				// 1.0127. Double division does not throw, so equal actual readings give an
				// infinite or NaN k.
				double k = (desHigh - desLow) / (actHigh - actLow);
				double newGain = gain * k;
				double newOffset = this.dac ? offset + gain * desLow - newGain * actLow : desLow + (offset - actLow) * k;
				this.textBoxGaco.Text = newGain.ToString();
				this.textBoxOfco.Text = newOffset.ToString();
				// Set only after both boxes are written, so a caller that sees true always finds
				// the new values in textBoxGaco and textBoxOfco.
				isDone = true;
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
