/*
 * Runs a meter's serial exchange from three button handlers: a connection test, a download of the
 * meter's settings into the form, and an upload of the form's settings back to it. Each handler
 * opens serialPort1 at the baud and port typed in the form, sends ESC, sends the current password
 * if one is set, and goes on only when comTest returns 0. The send helpers build each command as
 * 'S', the address in AddressBox1, the text and a carriage return, and write it one character at a
 * time. spWrite and spWriteNoCheck check no reply, spUpload and spUploadUntilSuccess resend until
 * the meter answers '*', and getResponse returns one line of the reply. They share the port, the
 * progress bar and the address box, and all of it runs on the UI thread, so the form repaints only
 * where Refresh is called.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Disables every control that can start another serial exchange, runs the ESC, password
        /// and comTest handshake, and re-enables them all only when processShow also accepts the
        /// meter's listing; any other outcome leaves only the test button enabled.
        /// </summary>
        private void testbutton_Click(object sender, EventArgs e)
        {
            testbutton.Enabled = false;
            downloadButton.Enabled = false;
            uploadButton.Enabled = false;
            calibrateToolStripMenuItem.Enabled = false;
            resetToolStripMenuItem.Enabled = false;
            terminalToolStripMenuItem.Enabled = false;
            recalibrate1CheckBox.Enabled = false;
            recalibrate2CheckBox.Enabled = false;
            recalibrate3CheckBox.Enabled = false;
            recalibrate4CheckBox.Enabled = false;
            checkBoxDac1Cal.Enabled = false;
            checkBoxDac2Cal.Enabled = false;
            checkBoxDac3Cal.Enabled = false;
            checkBoxDac4Cal.Enabled = false;
            try
            {
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                // Convert.ToInt32 throws on a baud text that is not a number, and that ends in the
                // catch below like any port failure.
                serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
                serialPort1.PortName = "COM" + portBox.Text;
                serialPort1.Open();
                // ESC goes through spUpload, which shows no message box when ESC is left
                // unanswered, so a meter that ignores it does not stop the handshake here.
                spUpload("\u001B");
                Thread.Sleep(100);
                labelProgressBar.Text = "";
                // The password is sent unchecked with spWriteNoCheck, which also drains whatever
                // the meter answers before comTest runs.
                if (!currentPasswordTextBox.Text.Equals(""))
                {
                    spWriteNoCheck(currentPasswordTextBox.Text);
                    labelProgressBar.Text = "";
                }
                // comTest returns 0 on success; a result of 3 is treated like any other failure
                // but shows no message box here.
                int result = comTest();
                if (result == 0)
                {
                    if (processShow())
                    {
                        // Drops the first three characters of the model number text, e.g.
                        // "ABC1234" gives "1234"; the upload later sends it as "SETUP1234". Text
                        // shorter than three characters makes Substring throw, which ends in the
                        // catch.
                        ModelNumber = modelNumbertextBox.Text.Substring(3);
                        MessageBox.Show("Meter response valid.", "Meter Response", MessageBoxButtons.OK);
                        spWriteNoCheck("RESET");
                        loadDefaultSelections();
                        enableFromModel();
                        Thread.Sleep(2000);
                        testbutton.Enabled = true;
                        downloadButton.Enabled = true;
                        uploadButton.Enabled = true;
                        calibrateToolStripMenuItem.Enabled = true;
                        resetToolStripMenuItem.Enabled = true;
                        terminalToolStripMenuItem.Enabled = true;
                        recalibrate1CheckBox.Enabled = true;
                        recalibrate2CheckBox.Enabled = true;
                        recalibrate3CheckBox.Enabled = true;
                        recalibrate4CheckBox.Enabled = true;
                        checkBoxDac1Cal.Enabled = true;
                        checkBoxDac2Cal.Enabled = true;
                        checkBoxDac3Cal.Enabled = true;
                        checkBoxDac4Cal.Enabled = true;
                    }
                    else
                    {
                        MessageBox.Show("ERROR: Meter response invalid.\r\nCheck communication settings.", "Meter Response", MessageBoxButtons.OK);
                        spWriteNoCheck("RESET");
                        Thread.Sleep(2000);
                        testbutton.Enabled = true;
                        downloadButton.Enabled = false;
                        uploadButton.Enabled = false;
                        calibrateToolStripMenuItem.Enabled = false;
                        resetToolStripMenuItem.Enabled = false;
                        terminalToolStripMenuItem.Enabled = false;
                        recalibrate1CheckBox.Enabled = false;
                        recalibrate2CheckBox.Enabled = false;
                        recalibrate3CheckBox.Enabled = false;
                        recalibrate4CheckBox.Enabled = false;
                        checkBoxDac1Cal.Enabled = false;
                        checkBoxDac2Cal.Enabled = false;
                        checkBoxDac3Cal.Enabled = false;
                        checkBoxDac4Cal.Enabled = false;
                    }
                    // Closed after both outcomes; each handler reopens the port with the form's
                    // current settings anyway.
                    serialPort1.Close();
                    progressBar1.Value = 0;
                }
                else
                {
                    if (result != 3)
                    {
                        MessageBox.Show("ERROR: Meter response invalid.\r\nCheck communication settings.", "Meter Response", MessageBoxButtons.OK);
                    }
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    progressBar1.Value = 0;
                    Thread.Sleep(2000);
                    testbutton.Enabled = true;
                    downloadButton.Enabled = false;
                    uploadButton.Enabled = false;
                    calibrateToolStripMenuItem.Enabled = false;
                    resetToolStripMenuItem.Enabled = false;
                    terminalToolStripMenuItem.Enabled = false;
                    recalibrate1CheckBox.Enabled = false;
                    recalibrate2CheckBox.Enabled = false;
                    recalibrate3CheckBox.Enabled = false;
                    recalibrate4CheckBox.Enabled = false;
                    checkBoxDac1Cal.Enabled = false;
                    checkBoxDac2Cal.Enabled = false;
                    checkBoxDac3Cal.Enabled = false;
                    checkBoxDac4Cal.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                serialPort1.Close();
                progressBar1.Value = 0;
                Thread.Sleep(2000);
                testbutton.Enabled = true;
                downloadButton.Enabled = false;
                uploadButton.Enabled = false;
                calibrateToolStripMenuItem.Enabled = false;
                resetToolStripMenuItem.Enabled = false;
                terminalToolStripMenuItem.Enabled = false;
                recalibrate1CheckBox.Enabled = false;
                recalibrate2CheckBox.Enabled = false;
                recalibrate3CheckBox.Enabled = false;
                recalibrate4CheckBox.Enabled = false;
                checkBoxDac1Cal.Enabled = false;
                checkBoxDac2Cal.Enabled = false;
                checkBoxDac3Cal.Enabled = false;
                checkBoxDac4Cal.Enabled = false;
                // The same debug flag chooses between the full exception text and a short message,
                // and turns on the debug.txt log in the send helpers.
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                }
            }
        }

        /// <summary>
        /// Reads the meter's settings into the form: after the same handshake as the test,
        /// processShow fills the general fields, then channels 1 to numberOfChannels are read one
        /// by one, with processEDump for firmware revisions above 1.01 and processNotEDump for
        /// older firmware on meters with at most two channels.
        /// </summary>
        private void downloadButton_Click(object sender, EventArgs e)
        {
            downloadButton.Enabled = false;
            uploadButton.Enabled = false;
            testbutton.Enabled = false;
            // The handler blocks the UI thread for the whole transfer, so Refresh repaints the
            // disabled buttons before the serial work starts.
            this.Refresh();
            try
            {
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
                serialPort1.PortName = "COM" + portBox.Text;
                serialPort1.Open();
                spUpload("\u001B");
                Thread.Sleep(100);
                labelProgressBar.Text = "";
                if (!currentPasswordTextBox.Text.Equals(""))
                {
                    spWriteNoCheck(currentPasswordTextBox.Text);
                    labelProgressBar.Text = "";
                }
                if (comTest() == 0)
                {
                    this.Refresh();
                    if (processShow())
                    {
                        // Example: revision text "1.02" takes the processEDump path, while "1.01"
                        // falls to the channel-count test. Text that is not a number makes
                        // Convert.ToSingle throw, ending in the catch.
                        if (Convert.ToSingle(firmwareRevisiontextBox.Text) > 1.01)
                        {
                            for (int channel = 1; channel <= numberOfChannels; channel++)
                            {
                                this.Refresh();
                                processEDump(channel);
                            }
                            spWrite("RESET");
                        }
                        else if (numberOfChannels <= 2)
                        {
                            for (int channel = 1; channel <= numberOfChannels; channel++)
                            {
                                this.Refresh();
                                processNotEDump(channel);
                            }
                            spWrite("RESET");
                        }
                        // Copies the live baud, address and password into the boxes the upload
                        // compares against, so an upload right after a download sends no BAUD or
                        // ADDR change and keeps the same password unless the user edits them.
                        baudBox2.Text = baudBox1.Text;
                        AddressBox2.Text = AddressBox1.Text;
                        newPasswordTextBox.Text = currentPasswordTextBox.Text;
                    }
                    else
                    {
                        MessageBox.Show("ERROR: Meter response invalid.\r\nCheck communication settings.", "Meter Response", MessageBoxButtons.OK);
                        spWriteNoCheck("RESET");
                        Thread.Sleep(500);
                        testbutton.Enabled = true;
                        downloadButton.Enabled = false;
                        uploadButton.Enabled = false;
                        serialPort1.Close();
                        progressBar1.Value = 0;
                        return;
                    }
                    // Reached only when processShow accepted the listing.
                    serialPort1.Close();
                    progressBar1.Value = 0;
                    MessageBox.Show("Download Complete.", "Meter Response", MessageBoxButtons.OK);
                    downloadButton.Enabled = true;
                    uploadButton.Enabled = true;
                    testbutton.Enabled = true;
                }
                else
                {
                    // After a failed comTest this handler re-enables download and upload, unlike
                    // testbutton_Click, which leaves them disabled.
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    Thread.Sleep(500);
                    downloadButton.Enabled = true;
                    uploadButton.Enabled = true;
                    testbutton.Enabled = true;
                    MessageBox.Show("ERROR: Meter response invalid.\r\nCheck communication settings.", "Meter Response", MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                serialPort1.Close();
                progressBar1.Value = 0;
                Thread.Sleep(500);
                downloadButton.Enabled = true;
                uploadButton.Enabled = true;
                testbutton.Enabled = true;
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                }
            }
        }

        /// <summary>
        /// Checks that limits are in order before anything is sent: DL &lt;= DH, LL &lt;= L &lt;= H
        /// &lt;= HH, and UR &lt;= OR, for all four channels. Equal values pass. Every box must
        /// parse as a number, even for channels the model lacks; one that does not stops the
        /// upload with the error box.
        /// </summary>
        private void uploadButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToSingle(textBoxDL1.Text) > Convert.ToSingle(textBoxDH1.Text)
                    || Convert.ToSingle(textBoxDL2.Text) > Convert.ToSingle(textBoxDH2.Text)
                    || Convert.ToSingle(textBoxDL3.Text) > Convert.ToSingle(textBoxDH3.Text)
                    || Convert.ToSingle(textBoxDL4.Text) > Convert.ToSingle(textBoxDH4.Text))
                {
                    MessageBox.Show("DH limit must be greater than DL limit.", "ERROR", MessageBoxButtons.OK);
                    return;
                }
                if (Convert.ToSingle(LL1textBox.Text) > Convert.ToSingle(L1textBox.Text)
                    || Convert.ToSingle(L1textBox.Text) > Convert.ToSingle(H1textBox.Text)
                    || Convert.ToSingle(H1textBox.Text) > Convert.ToSingle(HH1textBox.Text)
                    || Convert.ToSingle(LL2textBox.Text) > Convert.ToSingle(L2textBox.Text)
                    || Convert.ToSingle(L2textBox.Text) > Convert.ToSingle(H2textBox.Text)
                    || Convert.ToSingle(H2textBox.Text) > Convert.ToSingle(HH2textBox.Text)
                    || Convert.ToSingle(LL3textBox.Text) > Convert.ToSingle(L3textBox.Text)
                    || Convert.ToSingle(L3textBox.Text) > Convert.ToSingle(H3textBox.Text)
                    || Convert.ToSingle(H3textBox.Text) > Convert.ToSingle(HH3textBox.Text)
                    || Convert.ToSingle(LL4textBox.Text) > Convert.ToSingle(L4textBox.Text)
                    || Convert.ToSingle(L4textBox.Text) > Convert.ToSingle(H4textBox.Text)
                    || Convert.ToSingle(H4textBox.Text) > Convert.ToSingle(HH4textBox.Text))
                {
                    MessageBox.Show("HH limit must be greater than H limit which must be greater than L limit which must greater than LL limit.", "ERROR", MessageBoxButtons.OK);
                    return;
                }
                if (Convert.ToSingle(UR1textBox.Text) > Convert.ToSingle(OR1textBox.Text)
                    || Convert.ToSingle(UR2textBox.Text) > Convert.ToSingle(OR2textBox.Text)
                    || Convert.ToSingle(UR3textBox.Text) > Convert.ToSingle(OR3textBox.Text)
                    || Convert.ToSingle(UR4textBox.Text) > Convert.ToSingle(OR4textBox.Text))
                {
                    MessageBox.Show("OR limit must be greater than UR limit.", "ERROR", MessageBoxButtons.OK);
                    return;
                }
            }
            catch (FormatException)
            {
                MessageBox.Show("Field Must Contain a Number.", "ERROR", MessageBoxButtons.OK);
                return;
            }
            // Only Yes goes on; No, Cancel and closing the box all return before the port is
            // touched.
            if (MessageBox.Show("The following action will permantly overwrite all meter settings, are you sure?", "UPLOAD", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
            {
                return;
            }
            downloadButton.Enabled = false;
            uploadButton.Enabled = false;
            testbutton.Enabled = false;
            this.Refresh();
            try
            {
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
                serialPort1.PortName = "COM" + portBox.Text;
                serialPort1.Open();
                spUpload("\u001B");
                Thread.Sleep(100);
                labelProgressBar.Text = "";
                if (!currentPasswordTextBox.Text.Equals(""))
                {
                    spWriteNoCheck(currentPasswordTextBox.Text);
                    labelProgressBar.Text = "";
                }
                if (comTest() == 0)
                {
                    // With unlocked set and firmware above 1.01, the meter is first sent DEFAULT
                    // and then SETUP with the ModelNumber trimmed by testbutton_Click. After an
                    // acknowledged DEFAULT, spUpload moves the port to 9600 baud, and ReadExisting
                    // here discards whatever arrived meanwhile.
                    if (unlocked && Convert.ToSingle(firmwareRevisiontextBox.Text) > 1.01)
                    {
                        spUpload("\u001B");
                        spUpload("DEFAULT");
                        Thread.Sleep(250);
                        serialPort1.ReadExisting();
                        spUpload("SETUP" + ModelNumber);
                    }
                    // Each channel from 1 to numberOfChannels is sent by
                    // uploadChannelConfiguration, with a repaint before each.
                    for (int channel = 1; channel <= numberOfChannels; channel++)
                    {
                        this.Refresh();
                        uploadChannelConfiguration(channel);
                    }
                    // SCI is sent as it stands; any other choice gets the FIX prefix, so a choice
                    // of "3" is sent as "FIX3".
                    if (comboBoxFIX.Text.Equals("SCI"))
                    {
                        spUpload(comboBoxFIX.Text);
                    }
                    else
                    {
                        spUpload("FIX" + comboBoxFIX.Text);
                    }
                    // AddressBox1 is updated right after ADDR because every helper builds its
                    // prefix from AddressBox1, so every later command in this upload goes to the
                    // new address.
                    if (!AddressBox1.Text.Equals(AddressBox2.Text))
                    {
                        spUpload("ADDR" + AddressBox2.Text);
                        AddressBox1.Text = AddressBox2.Text;
                    }
                    spUpload("IDELAY" + numericUpDownIDelay.Text);
                    // The spin box value is scaled by ten, e.g. 1.5 becomes 15 and is sent as
                    // "STIMER15".
                    float sleepTimer = Convert.ToSingle(numericUpDownStimer.Text) * 10f;
                    spUpload("STIMER" + sleepTimer.ToString());
                    // The second test catches a port left at 9600 by DEFAULT: with both baud boxes
                    // at "19200" but the port at 9600, "9600" differs from "19200", so BAUD19200
                    // is sent and the port follows. spUpload shows no message box when BAUD goes
                    // unanswered.
                    if (!baudBox1.Text.Equals(baudBox2.Text) || !Convert.ToString(serialPort1.BaudRate).Equals(baudBox2.Text))
                    {
                        spUpload("BAUD" + baudBox2.Text);
                        baudBox1.Text = baudBox2.Text;
                        // BaudRate is changed on the closed port and the port is reopened below,
                        // so the remaining commands go out at the new rate.
                        serialPort1.Close();
                        serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);
                    }
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                    }
                    Thread.Sleep(250);
                    spUpload("POLL" + CHPOLLcomboBox.Text);
                    // Sent through spUpload, whose debug log masks any command that starts with
                    // PASSWORD.
                    spUpload("PASSWORD" + newPasswordTextBox.Text);
                    // currentPasswordTextBox is updated before the unchecked send because
                    // spWriteNoCheck masks its log line only when the text equals
                    // currentPasswordTextBox. The unchecked send repeats the password step every
                    // handler takes right after ESC.
                    currentPasswordTextBox.Text = newPasswordTextBox.Text;
                    if (!newPasswordTextBox.Text.Equals(""))
                    {
                        spWriteNoCheck(currentPasswordTextBox.Text);
                        labelProgressBar.Text = "";
                    }
                    // The response choice is sent as a bare command, followed by RUN, WRITE and an
                    // unchecked RESET, each with its own pause before the port is closed.
                    spUpload(comboBoxResponse.Text);
                    spUpload("RUN");
                    Thread.Sleep(200);
                    spUpload("WRITE");
                    Thread.Sleep(1000);
                    spWriteNoCheck("RESET");
                    Thread.Sleep(2000);
                    serialPort1.Close();
                    progressBar1.Value = 0;
                    labelProgressBar.Text = "";
                    MessageBox.Show("Upload Complete.", "Meter Response", MessageBoxButtons.OK);
                    downloadButton.Enabled = true;
                    uploadButton.Enabled = true;
                    testbutton.Enabled = true;
                }
                else
                {
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    Thread.Sleep(500);
                    downloadButton.Enabled = true;
                    uploadButton.Enabled = true;
                    testbutton.Enabled = true;
                    MessageBox.Show("ERROR: Meter response invalid.\r\nCheck communication settings.", "Meter Response", MessageBoxButtons.OK);
                }
            }
            catch (Exception ex)
            {
                serialPort1.Close();
                progressBar1.Value = 0;
                Thread.Sleep(500);
                downloadButton.Enabled = true;
                uploadButton.Enabled = true;
                testbutton.Enabled = true;
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                }
            }
        }

        /// <summary>
        /// Writes "S\r\n" straight to the port, without the address prefix, and returns true when
        /// what arrives within 250 ms contains an 'S'. Otherwise it sends LOC through spWrite and
        /// discards the reply before returning false.
        /// </summary>
        private bool checkEcho()
        {
            serialPort1.Write("S\r\n");
            Thread.Sleep(250);
            if (serialPort1.ReadExisting().Contains("S"))
            {
                return true;
            }
            spWrite("LOC");
            serialPort1.ReadExisting();
            return false;
        }

        /// <summary>
        /// Lists each port name from COM0 to COM20 that can be opened right now, closing each one
        /// again; names that throw on Open, such as missing or busy ports, are skipped. PortName
        /// stays at COM20 afterwards, and every handler sets it again before opening.
        /// </summary>
        private void populateCom()
        {
            portBox.Items.Clear();
            for (int port = 0; port <= 20; port++)
            {
                serialPort1.PortName = "COM" + port.ToString();
                try
                {
                    serialPort1.Open();
                    if (serialPort1.IsOpen)
                    {
                        portBox.Items.Add(port.ToString());
                        serialPort1.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // With no port found the box shows "none", which the handlers turn into the name
            // "COMnone" and then fail to open.
            if (portBox.Items.Count > 0)
            {
                portBox.SelectedIndex = 0;
            }
            else
            {
                portBox.Text = "none";
            }
        }

        /// <summary>
        /// The list is rebuilt on every drop-down, so ports that appear after start-up are offered
        /// too.
        /// </summary>
        private void portBox_DropDown(object sender, EventArgs e)
        {
            populateCom();
        }

        /// <summary>
        /// Sends one command without waiting for an acknowledgement: input is flushed first, each
        /// character is followed by the character delay plus 25 ms, and a 250 ms pause ends the
        /// call. Example: address "01" and "RESET" give "S01RESET\r", nine characters, so a 10 ms
        /// delay takes about 9 × 35 = 315 ms plus 250 ms.
        /// </summary>
        private void spWrite(string toSend)
        {
            string command = "S" + AddressBox1.Text + toSend + "\r";
            if (debug)
            {
                StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                writer.WriteLine(command);
                writer.Close();
            }
            Thread.Sleep(5);
            serialPort1.ReadExisting();
            for (int i = 0; i < command.Length; i++)
            {
                serialPort1.Write(command.Substring(i, 1));
                // Convert.ToInt16 throws FormatException on delay text that is not a number;
                // inside the button handlers that ends in their catch.
                Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));
                Thread.Sleep(25);
                // The bar steps once per character and wraps to 0 at its Maximum; the up, down, up
                // steps leave it one higher than before.
                if (progressBar1.Value == progressBar1.Maximum)
                {
                    progressBar1.Value = 0;
                }
                else
                {
                    progressBar1.Value = progressBar1.Value + 1;
                    progressBar1.Value = progressBar1.Value - 1;
                    progressBar1.Value = progressBar1.Value + 1;
                }
                progressBar1.Refresh();
            }
            Thread.Sleep(250);
        }

        /// <summary>
        /// Like spWrite, but with a fixed 30 ms after each character whatever the delay box says,
        /// and it drains the meter's answer after the 250 ms pause, so that answer cannot be read
        /// as the reply to the next command.
        /// </summary>
        private void spWriteNoCheck(string toSend)
        {
            string command = "S" + AddressBox1.Text + toSend + "\r";
            if (debug)
            {
                StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                // When the text sent equals the current password, only the prefix and asterisks
                // are logged.
                writer.WriteLine(toSend.Equals(currentPasswordTextBox.Text) ? "S" + AddressBox1.Text + "********" : command);
                writer.Close();
            }
            serialPort1.ReadExisting();
            for (int i = 0; i < command.Length; i++)
            {
                serialPort1.Write(command.Substring(i, 1));
                Thread.Sleep(30);
                if (progressBar1.Value == progressBar1.Maximum)
                {
                    progressBar1.Value = 0;
                }
                else
                {
                    progressBar1.Value = progressBar1.Value + 1;
                    progressBar1.Value = progressBar1.Value - 1;
                    progressBar1.Value = progressBar1.Value + 1;
                }
                progressBar1.Refresh();
            }
            Thread.Sleep(250);
            serialPort1.ReadExisting();
        }

        /// <summary>
        /// Sends a command and waits for the meter's verdict: '*' accepts it, while '?' or about a
        /// second of silence triggers a resend after 100 ms. attempt counts from 1 and the loop
        /// goes on while it is at most 10, so a command goes out at most 11 times.
        /// </summary>
        private void spUpload(string toSend)
        {
            string command = "S" + AddressBox1.Text + toSend + "\r";
            char received = '\0';
            int waitCount = 0;
            int attempt = 0;
            bool acknowledged = false;
            do
            {
                attempt++;
                if (debug)
                {
                    StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                    writer.WriteLine(toSend.StartsWith("PASSWORD") ? "S" + AddressBox1.Text + "PASSWORD********" : command);
                    writer.Close();
                }
                Thread.Sleep(5);
                // Input is flushed before every send so that a byte left from an earlier command
                // cannot be taken as this command's '*'.
                serialPort1.ReadExisting();
                if (command.Contains("\u001B"))
                {
                    labelProgressBar.Text = command.Substring(0, command.Length - 2) + "ESC";
                }
                else
                {
                    labelProgressBar.Text = command;
                }
                labelProgressBar.Refresh();
                for (int i = 0; i < command.Length; i++)
                {
                    serialPort1.Write(command.Substring(i, 1));
                    Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));
                    if (progressBar1.Value == progressBar1.Maximum)
                    {
                        progressBar1.Value = 0;
                    }
                    else
                    {
                        progressBar1.Value = progressBar1.Value + 1;
                        progressBar1.Value = progressBar1.Value - 1;
                        progressBar1.Value = progressBar1.Value + 1;
                    }
                    progressBar1.Refresh();
                }
                while (true)
                {
                    // received is reset after each attempt, so every resend waits for the meter's
                    // own reply to it.
                    if (received == '*')
                    {
                        acknowledged = true;
                        break;
                    }
                    // Each wait pass costs about 2 ms when no byte is pending, so 500 idle passes
                    // give up after roughly one second. Each '.' resets the count once, so a meter
                    // that keeps sending dots holds this loop open, and one that goes silent after
                    // a dot is given up on.
                    if (received == '?' || waitCount >= 500)
                    {
                        break;
                    }
                    if (received == '.')
                    {
                        if (progressBar1.Value == progressBar1.Maximum)
                        {
                            progressBar1.Value = 0;
                        }
                        else
                        {
                            progressBar1.Value = progressBar1.Value + 1;
                            progressBar1.Value = progressBar1.Value - 1;
                            progressBar1.Value = progressBar1.Value + 1;
                        }
                        waitCount = 0;
                        received = '\0';
                    }
                    // Any other character is read and ignored but still counts as a pass; a pass
                    // that reads a byte skips the 2 ms sleep.
                    if (serialPort1.BytesToRead != 0)
                    {
                        received = (char)serialPort1.ReadChar();
                    }
                    else
                    {
                        Thread.Sleep(2);
                    }
                    progressBar1.Refresh();
                    waitCount++;
                }
                if (acknowledged)
                {
                    break;
                }
                // A '?' or a timeout both lead here, so a rejected command is resent the same way
                // as an unanswered one.
                Thread.Sleep(100);
                waitCount = 0;
                received = '\0';
            } while (attempt <= 10);

            if (!acknowledged)
            {
                // An unanswered BAUD or ESC gives no message box, while every other failure names
                // the full command. In both cases the input is drained and the caller goes on as
                // if the command had succeeded.
                if (!toSend.Contains("BAUD") && !toSend.Contains("\u001B"))
                {
                    MessageBox.Show("Command not recognized: " + command, "RESPONSE ERROR");
                }
                serialPort1.ReadExisting();
                return;
            }
            // After an acknowledged DEFAULT the port is brought to 9600 baud. At another rate it
            // is reopened at 9600 and given 3 s before the input is flushed. Already at 9600, one
            // line and then everything up to the next '*' are read, which block until the port's
            // read timeout, followed by a 1 s pause.
            if (toSend.Equals("DEFAULT"))
            {
                if (serialPort1.BaudRate != 9600)
                {
                    serialPort1.Close();
                    serialPort1.BaudRate = 9600;
                    serialPort1.Open();
                    Thread.Sleep(3000);
                    serialPort1.ReadExisting();
                }
                else
                {
                    serialPort1.ReadLine();
                    while (serialPort1.ReadChar() != '*')
                    {
                    }
                    Thread.Sleep(1000);
                }
            }
            Thread.Sleep(50);
        }

        /// <summary>
        /// Same protocol as spUpload, but with a fixed 500 ms pause before listening and a shorter
        /// wait: 100 passes of about 5 ms each. It also reports every unacknowledged command, BAUD
        /// included. received is likewise reset after each attempt.
        /// </summary>
        private void spUploadUntilSuccess(string command)
        {
            string message = "S" + AddressBox1.Text + command + "\r";
            char received = '\0';
            int waitCount = 0;
            int attempt = 0;
            bool acknowledged = false;
            do
            {
                attempt++;
                if (debug)
                {
                    StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                    writer.WriteLine(message);
                    writer.Close();
                }
                Thread.Sleep(5);
                serialPort1.ReadExisting();
                labelProgressBar.Text = message;
                labelProgressBar.Refresh();
                for (int i = 0; i < message.Length; i++)
                {
                    serialPort1.Write(message.Substring(i, 1));
                    Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));
                    // The extra 25 ms after each character matches spWrite.
                    Thread.Sleep(25);
                    if (progressBar1.Value == progressBar1.Maximum)
                    {
                        progressBar1.Value = 0;
                    }
                    else
                    {
                        progressBar1.Value = progressBar1.Value + 1;
                        progressBar1.Value = progressBar1.Value - 1;
                        progressBar1.Value = progressBar1.Value + 1;
                    }
                    progressBar1.Refresh();
                }
                Thread.Sleep(500);
                while (true)
                {
                    if (received == '*')
                    {
                        acknowledged = true;
                        break;
                    }
                    if (received == '?' || waitCount >= 100)
                    {
                        break;
                    }
                    // Unlike spUpload, the 5 ms sleep follows every pass whether or not a byte was
                    // read, and a '.' has no special meaning, so dots only use up passes.
                    if (serialPort1.BytesToRead != 0)
                    {
                        received = (char)serialPort1.ReadChar();
                    }
                    progressBar1.Refresh();
                    Thread.Sleep(5);
                    waitCount++;
                }
                if (acknowledged)
                {
                    break;
                }
                Thread.Sleep(250);
                waitCount = 0;
                received = '\0';
            } while (attempt <= 10);

            // On failure the message box appears for every command, and the caller goes on as if
            // the command had succeeded.
            if (!acknowledged)
            {
                MessageBox.Show("Command not recognized: " + message, "RESPONSE ERROR");
                serialPort1.ReadExisting();
                return;
            }
            if (command.Equals("DEFAULT"))
            {
                if (serialPort1.BaudRate != 9600)
                {
                    serialPort1.Close();
                    serialPort1.BaudRate = 9600;
                    serialPort1.Open();
                    Thread.Sleep(3000);
                    serialPort1.ReadExisting();
                }
                else
                {
                    serialPort1.ReadLine();
                    while (serialPort1.ReadChar() != '*')
                    {
                    }
                    Thread.Sleep(1000);
                }
            }
            Thread.Sleep(100);
        }

        /// <summary>
        /// Sends a command and collects every character up to and including the first '*' or '?',
        /// then cuts one line out of it. ReadChar blocks, so a meter that sends neither ends the
        /// wait only when the port's read timeout throws.
        /// </summary>
        private string getResponse(string command, int line)
        {
            string response = "";
            serialPort1.ReadExisting();
            string message = "S" + AddressBox1.Text + command + "\r";
            if (debug)
            {
                StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                writer.WriteLine(message);
                writer.Close();
            }
            Thread.Sleep(5);
            for (int i = 0; i < message.Length; i++)
            {
                serialPort1.Write(message.Substring(i, 1));
                Thread.Sleep(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text));
                if (progressBar1.Value == progressBar1.Maximum)
                {
                    progressBar1.Value = 0;
                }
                else
                {
                    progressBar1.Value = progressBar1.Value + 1;
                    progressBar1.Value = progressBar1.Value - 1;
                    progressBar1.Value = progressBar1.Value + 1;
                }
                progressBar1.Refresh();
            }
            char received = '\0';
            while (received != '*' && received != '?')
            {
                received = (char)serialPort1.ReadChar();
                response = response + received.ToString();
            }
            if (debug)
            {
                StreamWriter writer = File.AppendText(Application.StartupPath + "\\debug.txt");
                writer.WriteLine(response);
                writer.Close();
            }
            if (line == 1)
            {
                response = response.Substring(response.IndexOf('\n'));
                response = response.Substring(0, response.IndexOf('\r'));
            }
            else
            {
                // Any value of line other than 1 picks the second line: "echo\r\nA\r\nB\r\n*"
                // becomes "A\r\nB\r\n*", then "\nB\r\n*", then "\nB". A reply with too few line
                // feeds makes Substring throw ArgumentOutOfRangeException.
                response = response.Substring(response.IndexOf('\n') + 1);
                response = response.Substring(response.IndexOf('\n'));
                response = response.Substring(0, response.IndexOf('\r'));
            }
            response = removeCRandNL(response);
            return removeCRandNL(response);
        }

        /// <summary>
        /// Keeps pressing Enter every 100 ms until the meter sends its '*' prompt, which drains
        /// what is left of a listing and leaves it at its monitor screen. A meter that stays
        /// silent for the port's read timeout ends the wait, as ReadLine does, with a
        /// TimeoutException.
        /// </summary>
        private void waitForPrompt()
        {
            // waited counts only the 100 ms sleeps, so a ReadTimeout of 1000 allows ten presses of
            // Enter before the TimeoutException.
            int waited = 0;
            while (!serialPort1.ReadExisting().Contains("*")) //back to independent monitor screen
            {
                if (waited >= serialPort1.ReadTimeout)
                    throw new TimeoutException();
                serialPort1.Write("\r"); //Enter to move to next screen
                Thread.Sleep(100);
                waited += 100;
            }
        }
    }
}
