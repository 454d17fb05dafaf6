/*
 * Reads a multi-screen status listing from a serial-connected device into form controls, and runs
 * the per-channel scaling and calibration dialogs. ProcessShowN drives the device page by page: it
 * sends a SHOW command, consumes lines in a fixed order, waits for the paging prompt, and sends a
 * carriage return to advance. Every read therefore depends on the device printing exactly the
 * expected lines. The dialog handlers pass the stored CalBot/CalTop and UserBot/UserTop strings
 * and the GACO/OFCO boxes into modal forms, and copy results back only when the dialog class's
 * static isDone flag is set. The menu variants also probe serialPort1 first, then upload the
 * password, the GACO and OFCO values and WRITE.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;

namespace ZALRELIO
{
	public partial class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Fills either the channel-1 or the channel-2 controls from the device's SHOW listing; the
		/// caller is expected to have serialPort1 open, since every ReadLine here uses it directly
		/// and throws on timeout or a closed port.
		/// </summary>
		private void ProcessShowN(int channel)
		{
			// Channel 2 sends "SHOW2". Any channel other than 1 or 2 still sends the command, but
			// nothing is read back and no control changes.
			spWrite("SHOW" + channel);
			if ( channel == 1 ){
				// Each ReadLine consumes exactly one line of the response, in order. The number of
				// discarded reads must match the device output exactly, because one extra or
				// missing line shifts every later parse onto the wrong row.
				serialPort1.ReadLine(); //SHOW1   NTI  (backspace)(backspace)(backspace)(backspace)
				serialPort1.ReadLine();//SFTW0-23-5664   HARD0-23-5664
				serialPort1.ReadLine();//ZERO		IRNG	%FS	URNG	OVER	IRNG	%FS	URNG	OVER
				serialPort1.ReadLine();//		+00000000	+00.000	00.000	00.000	+99990000	+100.00	100.00	100.00

				serialPort1.ReadLine();//+000895_+001088	(Displayed Value, Impedance, Temperature)
				serialPort1.ReadLine();//ENGINEERING UNITS
				serialPort1.ReadLine();//(Default: 4,4,CLEAR)
				serialPort1.ReadLine();//(7)
				serialPort1.ReadLine();//<2>
				serialPort1.ReadLine();//LAST_CAL_DATE
				serialPort1.ReadLine();//FIRST_CAL_DATE
				// Drops the first eight characters of the line and keeps the rest as the units
				// text; a line shorter than eight characters throws ArgumentOutOfRangeException,
				// which reaches the caller.
				textBoxS1Units.Text	= removeCRandNL(serialPort1.ReadLine()).Substring(8); //(Has "PSIG" here)

				serialPort1.ReadLine();//PV _URNG 	-062.0		(-12.0 PSIG)
				serialPort1.ReadLine();//PV _LRNG		+750.0		(+750.0 PSIG)
				serialPort1.ReadLine();//PV _SP		+750.0		(+0.0 PSIG)
				serialPort1.ReadLine();//PV _MDMP		+05.000		(+05.000 PSIG)
				serialPort1.ReadLine();//PV _SMPL		+0012		(+0012 PSIG)
				serialPort1.ReadLine();//PV _OFFS		-0380		(-380 PSIG)

				// The over/under-range line is cut twice. Each cut skips its keyword plus three
				// following characters (10+3 and 11+3). The overrange value is then taken up to
				// the next tab, while everything after the underrange keyword is kept. If a
				// keyword is absent, LastIndexOf gives -1 and the cut starts at index 12 or 13 of
				// the string instead of failing.
				string temp = removeCRandNL(serialPort1.ReadLine());
				temp = temp.Substring(temp.LastIndexOf("OVERRANGED") + 13);
				textBoxMOVERRANGED1.Text = temp.Substring(0,temp.IndexOf("\t"));
				temp = temp.Substring(temp.LastIndexOf("UNDERRANGED") + 14);
				textBoxMUNDERRANGED1.Text = temp;

				// Skips any further lines until the paging prompt appears. Each miss sleeps 100 ms
				// and reads again, with no retry limit, so only the port's read timeout stops a
				// device that never prints the prompt.
				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}

				// A 100 ms pause after the prompt is seen, before the carriage return is sent; the
				// following ReadLine discards the separator line printed after the page change.
				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen
				serialPort1.ReadLine();//-----------------------------------------

				// These five reads pass over the page header, the column heading and the UNDER
				// row, so that the next four reads land on the HH, H, L and LL rows in that order.
				serialPort1.ReadLine();//SHOW1  NTI   (backspace)(backspace)(backspace)(backspace)
				serialPort1.ReadLine();//CH1 MODE: LEVEL    FLOW CHARACTERIZATION: LINEAR
				serialPort1.ReadLine();//        #/4095   %FS  TABLE PERCENTAGE %FS #/4095  CALIBRATION STATUS
				serialPort1.ReadLine();//UNDER   -0062.0     0     -04.7    000.0   0000    TRACKING MODE: FAST
				serialPort1.ReadLine();
				// HH:		+0091.0	}100.2	+100.2	4093	{		warning
				string temp2 = serialPort1.ReadLine();
				// Three tab skips, then cutting at the next tab, take the fourth tab-delimited
				// field. A bracket the meter puts before the value, joined to it or in a field of
				// its own, is passed over: "HH:\t\t+0091.0\t}100.2\t+100.2\t4093" gives "100.2" and
				// "L:\t\t-0100.0\t}\t1.7\t 01.7" gives "1.7". Any other change in the number of
				// tabs changes which column is read.
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				// The field is divided by 10 before display, so 4015 would show as 401.5.
				// Convert.ToSingle uses the current culture.
				float HH = (System.Convert.ToSingle(temp2)/10);
				// The row "HH:\t\t+0091.0\t}100.2\t+100.2\t4093" parses to 100.2, which becomes
				// about 10.02 here. The float is formatted with the current culture before being
				// written to the spinner's Text.
				numericUpDownHH1.Text = HH.ToString();
				// H:		+0075.0	 98.3	 98.3	4015	++
				temp2 = serialPort1.ReadLine();
				// Same four-step cut as the HH row. For "H:\t\t+0075.0\t 98.3\t 98.3\t4015" the
				// field is " 98.3": the space survives TrimStart, but Convert.ToSingle accepts
				// surrounding whitespace, so the result is 98.3, shown as about 9.83.
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float H = (System.Convert.ToSingle(temp2)/10);
				numericUpDownH1.Text = H.ToString();
				// L:		-0100.0		1.7	 01.7	 069
				temp2 = serialPort1.ReadLine();
				// A row with fewer than four tabs after the first field makes the final IndexOf
				// return -1, and Substring(0,-1) throws.
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float L = (System.Convert.ToSingle(temp2)/10);
				numericUpDownL1.Text = L.ToString();
				// LL:		-0120.0	}	 0.0	 000.0	0				warning
				temp2 = serialPort1.ReadLine();
				// For "LL:\t\t-0120.0\t}\t 0.0\t 000.0" the trim removes the "}" and the tab that
				// follows it, leaving " 0.0", which parses to 0 and displays as 0.
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float LL = (System.Convert.ToSingle(temp2)/10);
				numericUpDownLL1.Text = LL.ToString();

				// Waits for the prompt that ends the limits page, then advances to the next page.
				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}

				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen

				// This second prompt wait passes over the whole following page without parsing
				// anything. Its lines are simply discarded until the prompt appears, and then
				// Enter moves on to the equation page.
				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}

				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen

				// These two header reads position the stream on the first equation row; the seven
				// rows that follow are read in a fixed order: CH, DAC, HH, H, L, LL, SPAN.
				serialPort1.ReadLine();//SHOW1   NTI
				serialPort1.ReadLine();//EQUATION FROM 4096 COUNT TABLE
				// CH1		=		1923	*	X8	+	-048
				temp = removeCRandNL(serialPort1.ReadLine());
				// Keeps the text that starts two characters after the first "=", so one separator
				// character is dropped and any further padding stays in the textbox. A line with
				// no "=" yields the line from index 1.
				EQNCH1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// DAC1		=		0024	*	X8	+	0069
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNDAC1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// HH		=		1718	*	X8	+	-024
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNHH1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// H		=		1463	*	X8	+	0020
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNH1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// L		=		033		*	X8	+	0018
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNL1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// LL		=		-159	*	X8	+	0020
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNLL1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// SPAN		=		netNominalSpan *
				temp = removeCRandNL(serialPort1.ReadLine());
				// The SPAN row is cut the same way. After it the method stops reading rows itself
				// and hands over to waitForPrompt.
				EQNSP1textBox.Text = temp.Substring(temp.IndexOf("=") + 2);

				// Back to the monitor screen once the device echoes a "*".
				waitForPrompt();
			}

			else if ( channel == 2 ){

				// Channel 2 repeats the channel-1 sequence line for line and differs only in the
				// target controls, so any change in the device output has to be made in both
				// branches to keep them in step.
				serialPort1.ReadLine(); //SHOW1   NTI  (backspace)(backspace)(backspace)(backspace)
				serialPort1.ReadLine();//SFTW0-23-5664   HARD0-23-5664
				serialPort1.ReadLine();//ZERO		IRNG	%FS	URNG	OVER	IRNG	%FS	URNG	OVER
				serialPort1.ReadLine();//		+00000000	+00.000	00.000	00.000	+99990000	+100.00	100.00	100.00

				serialPort1.ReadLine();//+000895_+001088	(Displayed Value, Impedance, Temperature)
				serialPort1.ReadLine();//ENGINEERING UNITS
				serialPort1.ReadLine();//(Default: 4,4,CLEAR)
				serialPort1.ReadLine();//(7)
				serialPort1.ReadLine();//<2>
				serialPort1.ReadLine();//LAST_CAL_DATE
				serialPort1.ReadLine();//FIRST_CAL_DATE
				textBoxS2Units.Text	= removeCRandNL(serialPort1.ReadLine()).Substring(8); //(Has "PSIG" here)

				serialPort1.ReadLine();//PV _URNG 	-062.0		(-12.0 PSIG)
				serialPort1.ReadLine();//PV _LRNG		+750.0		(+750.0 PSIG)
				serialPort1.ReadLine();//PV _SP		+750.0		(+0.0 PSIG)
				serialPort1.ReadLine();//PV _MDMP		+05.000		(+05.000 PSIG)
				serialPort1.ReadLine();//PV _SMPL		+0012		(+0012 PSIG)
				// As in channel 1, this is the last discarded header line before the
				// over/under-range line that is parsed next.
				serialPort1.ReadLine();//PV _OFFS		-0380		(-380 PSIG)	//5664

				string temp = removeCRandNL(serialPort1.ReadLine());
				temp = temp.Substring(temp.LastIndexOf("OVERRANGED") + 13);
				textBoxMOVERRANGED2.Text = temp.Substring(0,temp.IndexOf("\t"));
				temp = temp.Substring(temp.LastIndexOf("UNDERRANGED") + 14);
				textBoxMUNDERRANGED2.Text = temp;

				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}

				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen
				serialPort1.ReadLine();//-----------------------------------------

				serialPort1.ReadLine();//SHOW1  NTI   (backspace)(backspace)(backspace)(backspace)
				serialPort1.ReadLine();//CH1 MODE: LEVEL    FLOW CHARACTERIZATION: LINEAR
				serialPort1.ReadLine();//        #/4095   %FS  TABLE PERCENTAGE %FS #/4095  CALIBRATION STATUS
				serialPort1.ReadLine();//UNDER   -0062.0     0     -04.7    000.0   0000    TRACKING MODE: FAST
				serialPort1.ReadLine();
				// HH:		+0091.0	}100.2	+100.2	4093	{		warning
				string temp2 = serialPort1.ReadLine();
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float HH = (System.Convert.ToSingle(temp2)/10);
				numericUpDownHH2.Text = HH.ToString();
				// H:		+0075.0	 98.3	 98.3	4015	++
				temp2 = serialPort1.ReadLine();
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float H = (System.Convert.ToSingle(temp2)/10);
				numericUpDownH2.Text = H.ToString();
				// L:		-0100.0	}	1.7	 01.7	 069
				temp2 = serialPort1.ReadLine();
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float L = (System.Convert.ToSingle(temp2)/10);
				numericUpDownL2.Text = L.ToString();
				// LL:		-0120.0	}	 0.0	 000.0	0				warning
				temp2 = serialPort1.ReadLine();
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1);
				temp2 = temp2.Substring(temp2.IndexOf("\t")+1).TrimStart('}', '{', '\t');
				temp2 = temp2.Substring(0,temp2.IndexOf("\t"));
				float LL = (System.Convert.ToSingle(temp2)/10);
				numericUpDownLL2.Text = LL.ToString();

				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}
				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen

				// As in channel 1, this wait and Enter skip one unparsed page to reach the
				// equation listing.
				if ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") ){
					do {
						Thread.Sleep(100);
					} while ( !serialPort1.ReadLine().Contains("Press ENTER to show next, BACKSPACE to show previous, ESC to quit.") );
				}

				Thread.Sleep(100);
				serialPort1.Write("\r"); //Enter to move to next screen

				serialPort1.ReadLine();//SHOW1   NTI
				serialPort1.ReadLine();//EQUATION FROM 65536 COUNT TABLE
				// CH1		=		1923	*	X8	+	-048
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNCH2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// DAC1		=		0024	*	X8	+	0069
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNDAC2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// HH		=		1718	*	X8	+	-024
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNHH2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// H		=		1463	*	X8	+	0020
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNH2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// L		=		033		*	X8	+	0018
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNL2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// LL		=		-159	*	X8	+	0020
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNLL2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);
				// SPAN		=		netNominalSpan *
				temp = removeCRandNL(serialPort1.ReadLine());
				EQNSP2textBox.Text = temp.Substring(temp.IndexOf("=") + 2);

				// Ends the channel-2 listing the same way as channel 1.
				waitForPrompt();
			}
		}

		/// <summary>
		/// Opens the user-scaling dialog for channel 1, pre-filled with the last accepted output
		/// low/high strings. Only when the dialog reports completion are the scale and offset boxes
		/// and the stored low/high strings updated; a cancelled dialog leaves all four unchanged.
		/// </summary>
		private void calculateButton1_Click(object sender, System.EventArgs e)
		{
			FormUserCal formUserCal = new FormUserCal();
			formUserCal.textBoxOutLow.Text	=	UserBot1;
			formUserCal.textBoxOutHi.Text	=	UserTop1;

			formUserCal.ShowDialog();

			// isDone is read from the class, not from this instance, so its value is whatever the
			// dialog last set for any FormUserCal.
			if ( FormUserCal.isDone )
			{
				scale1Box.Text = formUserCal.textBoxScale.Text;
				offset1Box.Text = formUserCal.textBoxOffset.Text;

				UserBot1 = formUserCal.textBoxOutLow.Text;
				UserTop1 = formUserCal.textBoxOutHi.Text;
			}
		}

		/// <summary>
		/// Same flow as channel 1, using UserBot2/UserTop2 and the channel-2 scale and offset
		/// boxes.
		/// </summary>
		private void calculateButton2_Click(object sender, System.EventArgs e)
		{
			FormUserCal formUserCal = new FormUserCal();
			formUserCal.textBoxOutLow.Text	=	UserBot2;
			formUserCal.textBoxOutHi.Text	=	UserTop2;

			formUserCal.ShowDialog();

			if ( FormUserCal.isDone )
			{
				scale2Box.Text = formUserCal.textBoxScale.Text;
				offset2Box.Text = formUserCal.textBoxOffset.Text;

				UserBot2 = formUserCal.textBoxOutLow.Text;
				UserTop2 = formUserCal.textBoxOutHi.Text;
			}
		}

		/// <summary>
		/// Same flow as channel 1, using UserBot3/UserTop3 and the channel-3 boxes.
		/// </summary>
		private void calculateButton3_Click(object sender, System.EventArgs e)
		{
			FormUserCal formUserCal = new FormUserCal();
			formUserCal.textBoxOutLow.Text	=	UserBot3;
			formUserCal.textBoxOutHi.Text	=	UserTop3;

			formUserCal.ShowDialog();

			if ( FormUserCal.isDone )
			{
				scale3Box.Text = formUserCal.textBoxScale.Text;
				offset3Box.Text = formUserCal.textBoxOffset.Text;

				UserBot3 = formUserCal.textBoxOutLow.Text;
				UserTop3 = formUserCal.textBoxOutHi.Text;
			}
		}

		/// <summary>
		/// Same flow as channel 1, using UserBot4/UserTop4 and the channel-4 boxes.
		/// </summary>
		private void calculateButton4_Click(object sender, System.EventArgs e)
		{
			FormUserCal formUserCal = new FormUserCal();
			formUserCal.textBoxOutLow.Text	=	UserBot4;
			formUserCal.textBoxOutHi.Text	=	UserTop4;

			formUserCal.ShowDialog();

			if ( FormUserCal.isDone )
			{
				scale4Box.Text = formUserCal.textBoxScale.Text;
				offset4Box.Text = formUserCal.textBoxOffset.Text;

				UserBot4 = formUserCal.textBoxOutLow.Text;
				UserTop4 = formUserCal.textBoxOutHi.Text;
			}
		}

		/// <summary>
		/// Runs the calibration dialog for channel 1 without touching serialPort1 here. Accepted
		/// results are only copied back into the GACO/OFCO boxes and the stored desired low/high
		/// strings.
		/// </summary>
		private void calibrateButton1_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			//disable all other buttons
			calibrateButton1.Enabled = false;
			// All four calibrate buttons stay disabled while the modal dialog runs. Both the
			// success path and the catch block re-enable them.
			calibrateButton2.Enabled = false;
			calibrateButton3.Enabled = false;
			calibrateButton4.Enabled = false;

			try
			{
				// The character delay is parsed as a 16-bit integer. Text that is not a whole
				// number, or lies outside -32768..32767, throws here before any dialog opens, and
				// the catch block reports it with the same serial-error message.
				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "1", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot1;
				formInitCal.textBoxDesHigh.Text	= CalTop1;

				formInitCal.textBoxGaco.Text = GACO1Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO1Box.Text;

				formInitCal.ShowDialog();

				// Uses the static completion flag, so the boxes and stored strings are overwritten
				// only after a completed dialog.
				if (FormInitCal.isDone )
				{
					GACO1Box.Text	= formInitCal.textBoxGaco.Text;
					OFCO1Box.Text	= formInitCal.textBoxOfco.Text;

					CalBot1	= formInitCal.textBoxDesLow.Text;
					CalTop1	= formInitCal.textBoxDesHigh.Text;
				}

				progressBar1.Value = 0;
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
			}
			catch ( Exception ex )
			{
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
				progressBar1.Value = 0;
				// In debug mode the full exception text is shown; otherwise any exception,
				// whatever its source, produces the fixed "No response from unit." text.
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Identical to calibrateButton1_Click except that it passes channel "2" and uses
		/// CalBot2/CalTop2 and the channel-2 GACO/OFCO boxes; it still uses baudBox1 and
		/// AddressBox1.
		/// </summary>
		private void calibrateButton2_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			//disable all other buttons
			calibrateButton1.Enabled = false;
			calibrateButton2.Enabled = false;
			calibrateButton3.Enabled = false;
			calibrateButton4.Enabled = false;

			try
			{
				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "2", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot2;
				formInitCal.textBoxDesHigh.Text	= CalTop2;

				formInitCal.textBoxGaco.Text = GACO2Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO2Box.Text;

				formInitCal.ShowDialog();

				if (FormInitCal.isDone )
				{
					GACO2Box.Text	= formInitCal.textBoxGaco.Text;
					OFCO2Box.Text	= formInitCal.textBoxOfco.Text;

					CalBot2	= formInitCal.textBoxDesLow.Text;
					CalTop2	= formInitCal.textBoxDesHigh.Text;
				}

				progressBar1.Value = 0;
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
			}
			catch ( Exception ex )
			{
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
				progressBar1.Value = 0;
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Channel "3" version of the same flow, with CalBot3/CalTop3 and the channel-3 boxes.
		/// </summary>
		private void calibrateButton3_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			//disable all other buttons
			calibrateButton1.Enabled = false;
			calibrateButton2.Enabled = false;
			calibrateButton3.Enabled = false;
			calibrateButton4.Enabled = false;

			try
			{
				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "3", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot3;
				formInitCal.textBoxDesHigh.Text	= CalTop3;

				formInitCal.textBoxGaco.Text = GACO3Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO3Box.Text;

				formInitCal.ShowDialog();

				if (FormInitCal.isDone )
				{
					GACO3Box.Text	= formInitCal.textBoxGaco.Text;
					OFCO3Box.Text	= formInitCal.textBoxOfco.Text;

					CalBot3	= formInitCal.textBoxDesLow.Text;
					CalTop3	= formInitCal.textBoxDesHigh.Text;
				}

				progressBar1.Value = 0;
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
			}
			catch ( Exception ex )
			{
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
				progressBar1.Value = 0;
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Channel "4" version of the same flow, with CalBot4/CalTop4 and the channel-4 boxes.
		/// </summary>
		private void calibrateButton4_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			//disable all other buttons
			calibrateButton1.Enabled = false;
			calibrateButton2.Enabled = false;
			calibrateButton3.Enabled = false;
			calibrateButton4.Enabled = false;

			try
			{
				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "4", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot4;
				formInitCal.textBoxDesHigh.Text	= CalTop4;

				formInitCal.textBoxGaco.Text = GACO4Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO4Box.Text;

				formInitCal.ShowDialog();

				if (FormInitCal.isDone )
				{
					GACO4Box.Text	= formInitCal.textBoxGaco.Text;
					OFCO4Box.Text	= formInitCal.textBoxOfco.Text;

					CalBot4	= formInitCal.textBoxDesLow.Text;
					CalTop4	= formInitCal.textBoxDesHigh.Text;
				}

				progressBar1.Value = 0;
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
			}
			catch ( Exception ex )
			{
				//enable them again
				calibrateButton1.Enabled = true;
				calibrateButton2.Enabled = true;
				calibrateButton3.Enabled = true;
				calibrateButton4.Enabled = true;
				progressBar1.Value = 0;
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Shows the About dialog modally with the form's Version string in its label.
			FormAbout formAbout = new FormAbout();
			formAbout.labelVersion.Text = Version;
			formAbout.ShowDialog();
		}

		/// <summary>
		/// Menu path for channel-1 calibration. Unlike the button handler, it checks the port, runs
		/// the dialog, and on completion uploads the results to the device and commits them with
		/// WRITE.
		/// </summary>
		private void channel1ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			try
			{
				// Closing first lets the new baud rate and port name be applied, since SerialPort
				// rejects a PortName change while open.
				if ( serialPort1.IsOpen )
				{
					serialPort1.Close();
				}

				// Opening and immediately closing checks that the port exists and can be opened. A
				// failure, such as "COM" plus a bad number or a non-numeric baud, jumps to the
				// catch before the dialog is shown, and the port is left closed while the dialog
				// runs.
				serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
				serialPort1.PortName = "COM" + portBox.Text;
				serialPort1.Open();
				serialPort1.Close();

				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "1", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot1;
				formInitCal.textBoxDesHigh.Text	= CalTop1;

				formInitCal.textBoxGaco.Text		= GACO1Box.Text;
				formInitCal.textBoxOfco.Text		= OFCO1Box.Text;

				formInitCal.ShowDialog();

				if ( FormInitCal.isDone )
				{
					// The upload order matters. The password goes first, when one is entered, then
					// GACO1 and OFCO1 with the dialog values appended (a GACO value of 1.0234
					// sends "GACO11.0234"), and then WRITE. CalBot1/CalTop1 are updated only if
					// every upload returned without throwing.
					if ( !serialPort1.IsOpen ){ serialPort1.Open(); }						
					if (!currentPasswordTextBox.Text.Equals(""))
					{
						spUpload(currentPasswordTextBox.Text);
						labelProgressBar.Text = "";
					}
					spUpload("GACO1" + formInitCal.textBoxGaco.Text);
					spUpload("OFCO1" + formInitCal.textBoxOfco.Text);
					spUpload("WRITE");
					CalBot1		= formInitCal.textBoxDesLow.Text;
					CalTop1		= formInitCal.textBoxDesHigh.Text;
					// Waits half a second after WRITE before the port is closed below.
					Thread.Sleep(500);
				}

				serialPort1.Close();
				progressBar1.Value = 0;
           }
			catch ( Exception ex )
			{	
				// On any failure the progress bar is reset and the port closed before the message
				// is shown; SerialPort.Close on an already closed port does nothing.
				progressBar1.Value = 0;
				serialPort1.Close();
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Channel-2 version of the menu calibration: it sends GACO2/OFCO2 and updates
		/// CalBot2/CalTop2, with the same probe, password, WRITE and delay.
		/// </summary>
		private void channel2ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			try
			{
				if ( serialPort1.IsOpen )
				{
					serialPort1.Close();
				}

				serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
				serialPort1.PortName = "COM" + portBox.Text;
				serialPort1.Open();
				serialPort1.Close();

				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "2", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot2;
				formInitCal.textBoxDesHigh.Text	= CalTop2;

				formInitCal.textBoxGaco.Text		= GACO2Box.Text;
				formInitCal.textBoxOfco.Text		= OFCO2Box.Text;

				formInitCal.ShowDialog();

				if ( FormInitCal.isDone )
				{
					if ( !serialPort1.IsOpen ){ serialPort1.Open(); }						
					if (!currentPasswordTextBox.Text.Equals(""))
					{
						spUpload(currentPasswordTextBox.Text);
						labelProgressBar.Text = "";
					}
					spUpload("GACO2" + formInitCal.textBoxGaco.Text);
					spUpload("OFCO2" + formInitCal.textBoxOfco.Text);
					spUpload("WRITE");
					CalBot2		= formInitCal.textBoxDesLow.Text;
					CalTop2		= formInitCal.textBoxDesHigh.Text;
					Thread.Sleep(500);
				}

				serialPort1.Close();
				progressBar1.Value = 0;
			}
			catch ( Exception ex )
			{
				progressBar1.Value = 0;
				serialPort1.Close();
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Channel-3 version of the menu calibration, sending GACO3/OFCO3 and updating
		/// CalBot3/CalTop3.
		/// </summary>
		private void channel3ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			try
			{
				if ( serialPort1.IsOpen )
				{
					serialPort1.Close();
				}

				serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
				serialPort1.PortName = "COM" + portBox.Text;
				serialPort1.Open();
				serialPort1.Close();

				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "3", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot3;
				formInitCal.textBoxDesHigh.Text	= CalTop3;

				formInitCal.textBoxGaco.Text = GACO3Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO3Box.Text;

				formInitCal.ShowDialog();

				if (FormInitCal.isDone )
				{
					if ( !serialPort1.IsOpen ){ serialPort1.Open(); }						
					if (!currentPasswordTextBox.Text.Equals(""))
					{
						spUpload(currentPasswordTextBox.Text);
						labelProgressBar.Text = "";
					}
					spUpload("GACO3" + formInitCal.textBoxGaco.Text);
					spUpload("OFCO3" + formInitCal.textBoxOfco.Text);
					spUpload("WRITE");
					CalBot3		= formInitCal.textBoxDesLow.Text;
					CalTop3		= formInitCal.textBoxDesHigh.Text;
					Thread.Sleep(500);
				}

				serialPort1.Close();
				progressBar1.Value = 0;

			}
			catch ( Exception ex )
			{
				progressBar1.Value = 0;
				serialPort1.Close();
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		/// <summary>
		/// Channel-4 version of the menu calibration, sending GACO4/OFCO4 and updating
		/// CalBot4/CalTop4.
		/// </summary>
		private void channel4ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			FormInitCal formInitCal = null;

			try
			{
				if ( serialPort1.IsOpen )
				{
					serialPort1.Close();
				}

				serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
				serialPort1.PortName = "COM" + portBox.Text;
				serialPort1.Open();
				serialPort1.Close();

				formInitCal = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "4", AddressBox1.Text, debug, false, currentPasswordTextBox.Text);
				formInitCal.textBoxDesLow.Text	= CalBot4;
				formInitCal.textBoxDesHigh.Text	= CalTop4;

				formInitCal.textBoxGaco.Text = GACO4Box.Text;
				formInitCal.textBoxOfco.Text	= OFCO4Box.Text;

				formInitCal.ShowDialog();

				if (FormInitCal.isDone )
				{
					if ( !serialPort1.IsOpen ){ serialPort1.Open(); }						
					if (!currentPasswordTextBox.Text.Equals(""))
					{
						spUpload(currentPasswordTextBox.Text);
						labelProgressBar.Text = "";
					}
					spUpload("GACO4" + formInitCal.textBoxGaco.Text);
					spUpload("OFCO4" + formInitCal.textBoxOfco.Text);
					spUpload("WRITE");
					CalBot4		= formInitCal.textBoxDesLow.Text;
					CalTop4		= formInitCal.textBoxDesHigh.Text;
					Thread.Sleep(500);
				}

				serialPort1.Close();
				progressBar1.Value = 0;

			}
			catch ( Exception ex )
			{
				progressBar1.Value = 0;
				serialPort1.Close();
				if( debug )	{	MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString()); }
				else		{	MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit."); }
			}
		}

		private void helpToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			// Passes a bare PDF file name to Process.Start, so the name is resolved against the
			// current working directory, not against the executable's folder.
			System.Diagnostics.Process.Start("VALVOBEX NTM GUI Help.pdf");
		}

		private void usersManualToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The model number text is inserted as it stands into the query string of a fixed web
			// address.
			System.Diagnostics.Process.Start("http://www.instrument-maker.example/configurator/nts/index.php?sec=manual&sub=html&pn="+this.modelNumbertextBox.Text+"&frame=blank");
		}

		private void pictureBox1_Click(object sender, System.EventArgs e)
		{
			// Opens the fixed web address held in this string when the logo picture is clicked.
			System.Diagnostics.Process.Start("www.instrument-maker.example");
		}

		/// <summary>
		/// Checks that the channel-1 HH limit is not below H, L or LL. Equal values pass. If HH is
		/// lower than any of them, HH is replaced with the H value, so HH 90 with H 95 becomes 95,
		/// and the ordering message is shown.
		/// </summary>
		private void HH1textBox_LostFocus(object sender, System.EventArgs e)
		{
			try
			{
				if ( (Convert.ToDouble(HH1textBox.Text) < Convert.ToDouble(H1textBox.Text)) || (Convert.ToDouble(HH1textBox.Text) < Convert.ToDouble(L1textBox.Text)) || (Convert.ToDouble(HH1textBox.Text) < Convert.ToDouble(LL1textBox.Text)) )
				{
					HH1textBox.Text = Convert.ToDouble(H1textBox.Text).ToString();
					MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL"
						, "Limit Error");
				}
			}
			catch (Exception Ex) { Ex.ToString();
				// If H1textBox itself is not numeric, it is taken as 0 first.
				NonDigits(H1textBox);
				// In the catch path HH is always reset to the H value, whichever of the four boxes
				// failed to parse.
				HH1textBox.Text = Convert.ToDouble(H1textBox.Text).ToString();
				MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL"
					, "Limit Error");
			}
		}
	}
}
