/*
 * Drives a meter over serialPort1 by typing text commands character by character and parsing its
 * listings into the form's controls. getResponseNoCheck sends a command prefixed with "S" and the
 * address from AddressBox1, then returns the cleaned reply. comTest wakes the meter and checks
 * that it answers at that address. processShow and ProcessShowAct read the multi-line SHOW and
 * SHOWACT listings line by line at fixed offsets, so the order of ReadLine calls must match the
 * meter's line layout. Every exchange clears unread input first and advances progressBar1 while it
 * waits.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;


namespace ZALRELIO
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sends one addressed command and returns the meter's reply with the echoed line and line
        /// breaks removed; for example, address "01" and command "RD" send "S01RD\r", and a reply
        /// of "S01RD\r\n12.50\r\n" comes back as "12.5".
        /// </summary>
        string getResponseNoCheck(string command)
        {

            string msg = "";
            // Discards any bytes already buffered, so the reply read below holds only what follows
            // this command.
            serialPort1.ReadExisting();
            // The frame is "S", then the address exactly as typed in AddressBox1, then the
            // command, then a carriage return.
            String tempCommand = "S" + AddressBox1.Text + command + "\r";
            if (debug)
            {
                // In debug mode, each outgoing frame is appended to debug.txt in the startup
                // folder, and each reply is appended after it further down.
                StreamWriter w = File.AppendText(Application.StartupPath + "\\debug.txt");
                w.WriteLine(tempCommand);
                w.Close();
            }
            Thread.Sleep(5);
            int charcounter1 = 0;
            // Characters go out one at a time with a pause after each, so sending a six-character
            // frame with a 10 ms delay takes at least 60 ms.
            if (charcounter1 < tempCommand.Length)
            {
                do
                {
                    serialPort1.Write(tempCommand.Substring(charcounter1, 1));

                    // The per-character delay comes from the toolbar combo box, so its text must
                    // parse as a whole number within Int16 range.
                    Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));
                    // The net change is one step per character, and the bar wraps to zero at its
                    // maximum so it keeps moving during long exchanges.
                    if (progressBar1.Value == progressBar1.Maximum)
                        progressBar1.Value = 0;
                    else
                    {
                        progressBar1.Value = progressBar1.Value + 1;
                        progressBar1.Value = progressBar1.Value - 1;
                        progressBar1.Value = progressBar1.Value + 1;
                    }
                    progressBar1.Refresh();


                    charcounter1 = charcounter1 + 1;

                } while (charcounter1 < tempCommand.Length);
            }
            // The meter gets 250 ms to start answering; if nothing has arrived by then, msg stays
            // empty and an empty string is returned.
            Thread.Sleep(250);
            if (serialPort1.BytesToRead > 0)
            {
                do
                {
                    char thischar = (char)serialPort1.ReadChar();
                    msg = msg + thischar;
                    // After each character the loop waits 20 ms, then checks the buffer again, so
                    // reading ends at the first gap longer than that with nothing pending.
                    Thread.Sleep(20);
                } while (serialPort1.BytesToRead > 0);
            }

            if (debug)
            {
                StreamWriter w = File.AppendText(Application.StartupPath + "\\debug.txt");
                w.WriteLine(msg);
                w.Close();
            }
            // Both branches keep only the text after the first '\n'. This drops the echoed
            // command line, whether or not the echo matched; a reply with no '\n', or none at all,
            // is kept whole.
            if (msg.Contains(tempCommand))
            {
                msg = msg.Substring(msg.IndexOf('\n') + 1);
                msg = removeCRandNL(msg);
                return removeCRandNL(msg);
            }
            else
            {
                msg = msg.Substring(msg.IndexOf('\n') + 1);
                msg = removeCRandNL(msg);
                return removeCRandNL(msg);
            }


        }

        /// <summary>
        /// Strips CR and LF, then rewrites anything that parses as a double in the current culture
        /// in its shortest form. For example, "005.50" becomes "5.5" and "0010" becomes "10". Text
        /// that isn't a number is returned unchanged apart from the line breaks.
        /// </summary>
        private string removeCRandNL(string response)
        {
            response = response.Replace("\r", "");
            response = response.Replace("\n", "");
            response = response.Replace("\r\n", "");
            response = response.Replace(Environment.NewLine, "");
            double floatResponse;
            // The parse uses the current culture, so a reply such as "1,5" may be read as a number
            // or left as text depending on the system's decimal separator.
            if (double.TryParse(response, out floatResponse))    
            {
                response = floatResponse.ToString();
            }
            return response;
        }

        /// <summary>
        /// Returns 0 when the meter answers at the current address, 1 when no '?' arrives after the
        /// address is sent, 2 when no '*' arrives after STOP, and 3 when the reply asks for a
        /// password.
        /// </summary>
        private short comTest()
        {

            // Stale input is dropped so that the PASSWORD check below sees only what arrives after
            // the two escape bytes.
            serialPort1.ReadExisting();
            // Sends the first byte of escape twice, with 500 ms and then 250 ms pauses, before an
            // empty spWrite and the password check.
            serialPort1.Write(escape, 0, 1);
            System.Threading.Thread.Sleep(500);
            serialPort1.Write(escape, 0, 1);
            System.Threading.Thread.Sleep(250);
            spWrite("");
            if (serialPort1.ReadExisting().Contains("PASSWORD"))
            {
                MessageBox.Show("ERROR: Meter response invalid."+ "\r\n" + "Check password.", "Meter Response", MessageBoxButtons.OK);
                progressBar1.Value = 0;
                return 3;
            }
            // The '*' marker is expected in reply to STOP; bytes before it are read and thrown
            // away one at a time.
            spWrite("STOP");
            System.Threading.Thread.Sleep(250);
                // charcounter counts loop passes, not characters received, and each pass sleeps at
                // least 5 ms, so the 500-pass limit is at least 2.5 s of waiting.
                Int16 charcounter = 0;
                char readChar = '\0';
                while(!readChar.Equals('*'))
                {
                    if (serialPort1.BytesToRead > 0)
                    {
                        readChar = (char)serialPort1.ReadChar();
                    }
                    if (progressBar1.Value == progressBar1.Maximum)
                        progressBar1.Value = 0;
                    else
                    {
                        progressBar1.Value = progressBar1.Value + 1;
                        progressBar1.Value = progressBar1.Value - 1;
                        progressBar1.Value = progressBar1.Value + 1;
                    }
                    progressBar1.Refresh();

                    if (charcounter < 500)
                        charcounter++;
                    else
                    {
                        progressBar1.Value = 0;
                        return 2;
                    }
                    System.Threading.Thread.Sleep(5);
                }
            // Whatever followed the '*' is discarded before the address probe is sent.
            serialPort1.ReadExisting();

            // The probe is the addressed frame with no command: "S", the AddressBox1 text, then a
            // carriage return.
            String tempCommand = "S" + AddressBox1.Text  + "\r";
            int charcounter1 = 0;
            if (charcounter1 < tempCommand.Length)
            {
                do
                {
                    serialPort1.Write(tempCommand.Substring(charcounter1, 1));

                    System.Threading.Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));

                    charcounter1 = charcounter1 + 1;

                } while (charcounter1 < tempCommand.Length);
            }
            // The '?' wait allows 1000 passes, twice the STOP limit, so it lasts at least 5 s.
            System.Threading.Thread.Sleep(500);
            charcounter = 0;
            readChar = '\0';
            while (!readChar.Equals('?'))
            {
                if (serialPort1.BytesToRead > 0)
                {
                    readChar = (char)serialPort1.ReadChar();
                }
                if (progressBar1.Value == progressBar1.Maximum)
                    progressBar1.Value = 0;
                else
                {
                    progressBar1.Value = progressBar1.Value + 1;
                    progressBar1.Value = progressBar1.Value - 1;
                    progressBar1.Value = progressBar1.Value + 1;
                }
                progressBar1.Refresh();

                if (charcounter < 1000)
                    charcounter++;
                else
                {
                    // The second message appears only if the user answers Yes; the method returns
                    // 1 either way.
                    if(MessageBox.Show("Does the meter have a different address","No Response", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        MessageBox.Show("ERROR: Meter response invalid."+ "\r\n" + "Please Update Address.", "Meter Response", MessageBoxButtons.OK);
                    progressBar1.Value = 0;
                    return 1;
                }
                System.Threading.Thread.Sleep(5);
            }
            // Reaching here means both the '*' and the '?' markers were seen within their limits.
            return 0;
        }

        /// <summary>
        /// Removes trailing space characters only; tabs and leading spaces stay. "AB  " gives "AB",
        /// and both "   " and "" give "".
        /// </summary>
        String SubstringNoSpaces(String text)
        {
            int index = text.Length - 1;
            int counter = 0;

            if (index >= 0)
            {


                // Walks back from the last character while it is a space; the break stops the walk
                // at the start of a string made only of spaces.
                while (text.Substring(index, 1).Equals(" "))
                {
                    counter = counter + 1;
                    index = index - 1;

                    if (index < 0)
                        break;
                }
            }
            // counter holds how many trailing spaces were found, so that many characters are cut
            // from the end.
            return text.Substring(0, text.Length - counter);
        }

        /// <summary>
        /// Process Show gathers all the information read from the meter by typing Show while the
        /// meter is in shell mode it then populated the boxes on the GUI
        /// </summary>
        private bool processShow()
        {
            // Returns false, leaving every control unchanged, when no "Model: " line turns up;
            // returns true after filling the controls and the STIMER box.
            string show;
            spWrite("SHOW");
           

            // The fixed 1 s pause gives the meter time to start the listing; ReadLine then waits
            // for each full line as the port's NewLine and ReadTimeout settings allow.
            System.Threading.Thread.Sleep(1000);
            show = serialPort1.ReadLine();
            int counter1 = 0;
            // Lines before the model line are skipped, up to 16 more reads beyond the first, after
            // which the check below decides.
            while (!show.Contains("Model: "))
            {
                show = serialPort1.ReadLine();
                counter1 = counter1 + 1;
                if (counter1 >= 16)
                    break;
            }
            if (show.Contains("Model: "))
            {
                // The model box is set only when at least 11 characters follow offset 11 after
                // "Model: ".
                if (show.Substring(show.LastIndexOf("Model: ") + 11).Length >= 11)
                {
                    // The model text joins the three characters right after "Model: " with
                    // everything from the fifth character onward, dropping the fourth. "Model:
                    // ABC-12345678901" gives "ABC12345678901".
                    modelNumbertextBox.Text = removeCRandNL(show.Substring(show.LastIndexOf("Model: ") + 7,3) + show.Substring(show.LastIndexOf("Model: ") + 11));
                }
                // The line after the model line selects which layout the rest of the listing is
                // parsed with.
                string tempString = serialPort1.ReadLine();
                // A line with "Address:" is taken as the layout shown as firmware "1.01"; any
                // other line is taken as "1.02".
                if (tempString.Contains("Address:"))
                {
                    firmwareRevisiontextBox.Text = "1.01";
                    // Here the channel count is the last two characters of the line, so "Number of
                    // Channels:\t4" parses "\t4" as 4, since the parse accepts leading white
                    // space.
                    if (tempString.Contains("Number of Channels:\t"))
                        numberOfChannels = Convert.ToInt16(tempString.Substring(tempString.Length - 2));
                    // One line is skipped, and the next holds the polling and fix settings that
                    // the checks below read.
                    serialPort1.ReadLine();
                    string tempString2 = serialPort1.ReadLine();
                    
                    // Any "Polling:" line containing "ON" selects ON; any other polling line
                    // selects OFF.
                    if (tempString2.Contains("Polling:\t"))
                    {
                        if (tempString2.Contains("ON"))
                            CHPOLLcomboBox.Text = "ON";
                        else
                            CHPOLLcomboBox.Text = "OFF";
                    }
                    

                    // The fix value is the text after the last tab: values below 8 become the
                    // selected index directly, and 8 or more all select index 8. "\t3" selects 3
                    // and "\t12" selects 8.
                    if (tempString2.Contains("Serial DFix:\t"))
                    {
                        if(Convert.ToInt16(tempString2.Substring(tempString2.LastIndexOf("\t")+1)) < 8)
                            comboBoxFIX.SelectedIndex = Convert.ToInt16(tempString2.Substring(tempString2.LastIndexOf("\t")+1));
                        else
                            comboBoxFIX.SelectedIndex = 8;
                    }
                        

                    // The following line gives the response mode, LOC if it contains "LOC" and NET
                    // otherwise, and the delay value after its last tab.
                    show = serialPort1.ReadLine();
                    if (show.Contains("LOC"))
                        comboBoxResponse.Text = "LOC";
                    else
                        comboBoxResponse.Text = "NET";

                    // removeCRandNL also reformats a numeric delay, so "005" shows as "5".
                    numericUpDownIDelay.Text = removeCRandNL(show.Substring(show.LastIndexOf("\t") + 1));

                    // The rest of the listing is flushed before the next command.
                    waitForPrompt();
                    serialPort1.ReadExisting();
                    // The STIMER reply is divided by ten for display, so a reply of "25" shows as
                    // 2.5; a reply that isn't a number makes Convert.ToSingle throw.
                    Single floatTemp = Convert.ToSingle(getResponse("STIMER", 1));
                    floatTemp = floatTemp / 10;
                    numericUpDownStimer.Text = floatTemp.ToString();
                }
                else
                {
                    // This branch parses the same following lines as the one above; only the
                    // firmware text and the width of the channel-count field differ.
                    firmwareRevisiontextBox.Text = "1.02";
                    // The channel count here is taken from the last three characters, which allows
                    // two-digit counts such as "\t12".
                    if (tempString.Contains("Number of Channels:\t"))
                        numberOfChannels = Convert.ToInt16(tempString.Substring(tempString.Length - 3));
                    serialPort1.ReadLine();
                    string tempString2 = serialPort1.ReadLine();

                    if (tempString2.Contains("Polling:\t"))
                    {
                        if (tempString2.Contains("ON"))
                            CHPOLLcomboBox.Text = "ON";
                        else
                            CHPOLLcomboBox.Text = "OFF";
                    }
                    if (tempString2.Contains("Serial DFix:\t"))
                    {
                        if (Convert.ToInt16(tempString2.Substring(tempString2.LastIndexOf("\t") + 1)) < 8)
                            comboBoxFIX.SelectedIndex = Convert.ToInt16(tempString2.Substring(tempString2.LastIndexOf("\t") + 1));
                        else
                            comboBoxFIX.SelectedIndex = 8;
                    }
                        

                    show = serialPort1.ReadLine();
                    if (show.Contains("LOC"))
                        comboBoxResponse.Text = "LOC";
                    else
                        comboBoxResponse.Text = "NET";

                    numericUpDownIDelay.Text = removeCRandNL(show.Substring(show.LastIndexOf("\t") + 1));

                    waitForPrompt();
                    serialPort1.ReadExisting();
                    Single floatTemp = Convert.ToSingle(getResponse("STIMER", 1));
                    floatTemp = floatTemp / 10;
                    numericUpDownStimer.Text = floatTemp.ToString();
                }
                // Clears any text left after the STIMER exchange before returning.
                serialPort1.ReadExisting();
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Only channels 1 and 2 are parsed, each into its own set of controls; any other channel
        /// sends the command and then just drains the listing.
        /// </summary>
        private void ProcessShowAct(int channel)
        {
            // The command is SHOWACT followed by the channel number, so channel 2 sends
            // "SHOWACT2".
            spWrite("SHOWACT" + channel);
            if (channel == 1)
            {
                // The first two lines of the listing carry nothing used here and are read and
                // dropped.
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                // Each relay row keeps the text after a fixed-width prefix (three characters on HH
                // and LL rows, two on H, L and N rows), and its four relay flags then sit at
                // offsets 0, 3, 6 and 9.
                string highLimits = serialPort1.ReadLine().Substring(3);
                // A '-' flag selects the first item of the combo box; any other flag character is
                // put in as the box text. After the prefix, "1  -  3  -" sets R1 to "1", R3 to
                // "3", and R2 and R4 to index 0.
                if (highLimits[0].Equals('-'))
                    HH1R1comboBox.SelectedIndex = 0;
                else
                    HH1R1comboBox.Text = highLimits[0].ToString();
                if (highLimits[3].Equals('-'))
                    HH1R2comboBox.SelectedIndex = 0;
                else
                    HH1R2comboBox.Text = highLimits[3].ToString();
                if (highLimits[6].Equals('-'))
                    HH1R3comboBox.SelectedIndex = 0;
                else
                    HH1R3comboBox.Text = highLimits[6].ToString();

                if (highLimits[9].Equals('-'))
                    HH1R4comboBox.SelectedIndex = 0;
                else
                    HH1R4comboBox.Text = highLimits[9].ToString();

                // The H, L, LL and N rows follow in that order, each read with its own prefix
                // width as above.
                String readIn = serialPort1.ReadLine().Substring(2);
                if (readIn[0].Equals('-'))
                    H1R1comboBox.SelectedIndex = 0;
                else
                    H1R1comboBox.Text = readIn[0].ToString();

                if (readIn[3].Equals('-'))
                    H1R2comboBox.SelectedIndex = 0;
                else
                    H1R2comboBox.Text = readIn[3].ToString();
                if (readIn[6].Equals('-'))
                    H1R3comboBox.SelectedIndex = 0;
                else
                    H1R3comboBox.Text = readIn[6].ToString();
                if (readIn[9].Equals('-'))
                    H1R4comboBox.SelectedIndex = 0;
                else
                    H1R4comboBox.Text = readIn[9].ToString();

                string lowLimits = serialPort1.ReadLine().Substring(2);
                if (lowLimits[0].Equals('-'))
                    L1R1comboBox.SelectedIndex = 0;
                else
                    L1R1comboBox.Text = lowLimits[0].ToString();
                if (lowLimits[3].Equals('-'))
                    L1R2comboBox.SelectedIndex = 0;
                else
                    L1R2comboBox.Text = lowLimits[3].ToString();
                if (lowLimits[6].Equals('-'))
                    L1R3comboBox.SelectedIndex = 0;
                else
                    L1R3comboBox.Text = lowLimits[6].ToString();

                if (lowLimits[9].Equals('-'))
                    L1R4comboBox.SelectedIndex = 0;
                else
                    L1R4comboBox.Text = lowLimits[9].ToString();


                // Rows shorter than ten characters after the prefix make the index at offset 9
                // throw, so the layout must match exactly.
                string underLimits = serialPort1.ReadLine().Substring(3);
                if (underLimits[0].Equals('-'))
                    LL1R1comboBox.SelectedIndex = 0;
                else
                    LL1R1comboBox.Text = underLimits[0].ToString();
                if (underLimits[3].Equals('-'))
                    LL1R2comboBox.SelectedIndex = 0;
                else
                    LL1R2comboBox.Text = underLimits[3].ToString();
                if (underLimits[6].Equals('-'))
                    LL1R3comboBox.SelectedIndex = 0;
                else
                    LL1R3comboBox.Text = underLimits[6].ToString();

                if (underLimits[9].Equals('-'))
                    LL1R4comboBox.SelectedIndex = 0;
                else
                    LL1R4comboBox.Text = underLimits[9].ToString();

                // The N row is the last of the five relay rows; the command section starts two
                // lines after it.
                string normalLimits = serialPort1.ReadLine().Substring(2);
                if (normalLimits[0].Equals('-'))
                    N1R1comboBox.SelectedIndex = 0;
                else
                    N1R1comboBox.Text = normalLimits[0].ToString();
                if (normalLimits[3].Equals('-'))
                    N1R2comboBox.SelectedIndex = 0;
                else
                    N1R2comboBox.Text = normalLimits[3].ToString();
                if (normalLimits[6].Equals('-'))
                    N1R3comboBox.SelectedIndex = 0;
                else
                    N1R3comboBox.Text = normalLimits[6].ToString();
                if (normalLimits[9].Equals('-'))
                    N1R4comboBox.SelectedIndex = 0;
                else
                    N1R4comboBox.Text = normalLimits[9].ToString();
                // Two separator lines sit between the relay rows and the command rows.
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                // Line breaks are stripped before the prefix is cut off, so each command box gets
                // the rest of its line without CR or LF.
                HH1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(3);
                H1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                L1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                LL1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(3);
                N1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                // The PANIC row has a six-character prefix, the longest among the command rows.
                PANIC1CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(6);
                // Two more lines separate the command rows from the message rows.
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                // The message rows are cut after prefixes of 5, 4, 4 and 5 characters for HH, H, L
                // and LL, and then 12 and 13 for the over-range and under-range rows.
                textBoxMHH1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(5);
                textBoxMH1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(4);
                textBoxML1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(4);
                textBoxMLL1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(5);

                // The over-range and under-range lines are the last rows parsed before the
                // remaining listing is drained.
                textBoxMOVERRANGE1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(12);
                textBoxMUNDERRANGE1.Text = removeCRandNL(serialPort1.ReadLine()).Substring(13);
            }
            else if (channel == 2)
            {
                // Channel 2 reads the same line layout as channel 1 in the same order, only into
                // the controls numbered 2.
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                string highLimits = serialPort1.ReadLine().Substring(3);
                if (highLimits[0].Equals('-'))
                    HH2R1comboBox.SelectedIndex = 0;
                else
                    HH2R1comboBox.Text = highLimits[0].ToString();
                if (highLimits[3].Equals('-'))
                    HH2R2comboBox.SelectedIndex = 0;
                else
                    HH2R2comboBox.Text = highLimits[3].ToString();
                if (highLimits[6].Equals('-'))
                    HH2R3comboBox.SelectedIndex = 0;
                else
                    HH2R3comboBox.Text = highLimits[6].ToString();

                if (highLimits[9].Equals('-'))
                    HH2R4comboBox.SelectedIndex = 0;
                else
                    HH2R4comboBox.Text = highLimits[9].ToString();

                string readIn = serialPort1.ReadLine().Substring(2);
                if (readIn[0].Equals('-'))
                    H2R1comboBox.SelectedIndex = 0;
                else
                    H2R1comboBox.Text = readIn[0].ToString();

                if (readIn[3].Equals('-'))
                    H2R2comboBox.SelectedIndex = 0;
                else
                    H2R2comboBox.Text = readIn[3].ToString();
                if (readIn[6].Equals('-'))
                    H2R3comboBox.SelectedIndex = 0;
                else
                    H2R3comboBox.Text = readIn[6].ToString();
                if (readIn[9].Equals('-'))
                    H2R4comboBox.SelectedIndex = 0;
                else
                    H2R4comboBox.Text = readIn[9].ToString();

                string lowLimits = serialPort1.ReadLine().Substring(2);
                if (lowLimits[0].Equals('-'))
                    L2R1comboBox.SelectedIndex = 0;
                else
                    L2R1comboBox.Text = lowLimits[0].ToString();
                if (lowLimits[3].Equals('-'))
                    L2R2comboBox.SelectedIndex = 0;
                else
                    L2R2comboBox.Text = lowLimits[3].ToString();
                if (lowLimits[6].Equals('-'))
                    L2R3comboBox.SelectedIndex = 0;
                else
                    L2R3comboBox.Text = lowLimits[6].ToString();

                if (lowLimits[9].Equals('-'))
                    L2R4comboBox.SelectedIndex = 0;
                else
                    L2R4comboBox.Text = lowLimits[9].ToString();


                string underLimits = serialPort1.ReadLine().Substring(3);
                if (underLimits[0].Equals('-'))
                    LL2R1comboBox.SelectedIndex = 0;
                else
                    LL2R1comboBox.Text = underLimits[0].ToString();
                if (underLimits[3].Equals('-'))
                    LL2R2comboBox.SelectedIndex = 0;
                else
                    LL2R2comboBox.Text = underLimits[3].ToString();
                if (underLimits[6].Equals('-'))
                    LL2R3comboBox.SelectedIndex = 0;
                else
                    LL2R3comboBox.Text = underLimits[6].ToString();

                if (underLimits[9].Equals('-'))
                    LL2R4comboBox.SelectedIndex = 0;
                else
                    LL2R4comboBox.Text = underLimits[9].ToString();

                string normalLimits = serialPort1.ReadLine().Substring(2);
                if (normalLimits[0].Equals('-'))
                    N2R1comboBox.SelectedIndex = 0;
                else
                    N2R1comboBox.Text = normalLimits[0].ToString();
                if (normalLimits[3].Equals('-'))
                    N2R2comboBox.SelectedIndex = 0;
                else
                    N2R2comboBox.Text = normalLimits[3].ToString();
                if (normalLimits[6].Equals('-'))
                    N2R3comboBox.SelectedIndex = 0;
                else
                    N2R3comboBox.Text = normalLimits[6].ToString();
                if (normalLimits[9].Equals('-'))
                    N2R4comboBox.SelectedIndex = 0;
                else
                    N2R4comboBox.Text = normalLimits[9].ToString();
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                HH2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(3);
                H2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                L2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                LL2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(3);
                N2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(2);
                PANIC2CMDtextBox.Text = removeCRandNL(serialPort1.ReadLine()).Substring(6);
                serialPort1.ReadLine();
                serialPort1.ReadLine();
                textBoxMHH2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(5);
                textBoxMH2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(4);
                textBoxML2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(4);
                textBoxMLL2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(5);
                textBoxMOVERRANGE2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(12);
                textBoxMUNDERRANGE2.Text = removeCRandNL(serialPort1.ReadLine()).Substring(13);
            }
            // What is left of the listing is drained.
            waitForPrompt();
        }
    }
}
