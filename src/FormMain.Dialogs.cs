/*
 * Holds the main form's shared static defaults and several of its dialog and input handlers. The
 * static constructor seeds file, flag, model and per-channel range values that later handlers read
 * and overwrite. The DAC calibration buttons for channels 2 to 4 pass the form's serial settings
 * to a modal FormInitCal. They copy gain and offset back only when that dialog's static isDone
 * flag is set. The model number dialog repeats until FormModel.done is true, and closing asks to
 * save unless saved or close is set. The numeric text boxes route their KeyDown events through one
 * shared key filter.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.ComponentModel.Design;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {

        /// <summary>
        /// Runs once, before FormMain is first used, so every instance starts from these values
        /// until a handler changes them. Range values are kept as strings: calibration and user
        /// ranges are 0 to 100, and DAC ranges are 4 to 20, for each of four channel slots. escape
        /// holds the single byte 27, the ASCII ESC code.
        /// </summary>
        static FormMain()
        {
            escape = new byte[1] { 27 };
            unlocked = false;
            debug = false;
            // Offered as the default name in the save dialog that FormMain_FormClosing shows.
            NameOfFile = "NTM.otk";
            // close makes FormMain_Load shut the form at once, and it suppresses the save prompt.
            // saved also suppresses that prompt.
            close = false;
            saved = false;

            numberOfChannels = 1;

            Version = "VALVOBEX NTM GUI V1.01";
            // Series and ModelNumber start empty, so the model dialog opens with its combo boxes
            // blank until a model has been chosen.
            Series = "";
            ModelNumber = "";

            CalBot1 = "0";
            CalTop1 = "100";
            CalBot2 = "0";
            CalTop2 = "100";
            CalBot3 = "0";
            CalTop3 = "100";
            CalBot4 = "0";
            CalTop4 = "100";

            UserBot1 = "0";
            UserTop1 = "100";
            UserBot2 = "0";
            UserTop2 = "100";
            UserBot3 = "0";
            UserTop3 = "100";
            UserBot4 = "0";
            UserTop4 = "100";

            DacBot1 = "4";
            DacTop1 = "20";
            DacBot2 = "4";
            DacTop2 = "20";
            DacBot3 = "4";
            DacTop3 = "20";
            DacBot4 = "4";
            DacTop4 = "20";
        }



        /// <summary>
        /// Disables all four DAC calibration buttons so no second calibration can start while this
        /// one runs, and re-enables them on both the success and the error path. Convert.ToInt16
        /// throws on a character delay that is not a whole number or is outside -32768 to 32767.
        /// The catch below reports that the same way as a serial error.
        /// </summary>
        private void buttonDacCal2_Click(object sender, EventArgs e)
        {
            FormInitCal dac = null;
            this.buttonDacCal1.Enabled = false;
            this.buttonDacCal2.Enabled = false;
            this.buttonDacCal3.Enabled = false;
            this.buttonDacCal4.Enabled = false;
            try
            {
                // The fourth argument is the channel number as text, "2" here. The address, debug
                // flag and current password are read from the main form at this moment.
                dac = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "2", AddressBox1.Text, debug, true, currentPasswordTextBox.Text);
                dac.textBoxDesLow.Text = "4.00"; //factory values
                dac.textBoxDesHigh.Text = "20.00";
                // The dialog starts from this channel's current gain and offset coefficients, so
                // it edits the existing values.
                dac.textBoxGaco.Text = this.textBoxDacGaco2.Text;
                dac.textBoxOfco.Text = this.textBoxDacOfco2.Text;
                dac.ShowDialog();
                // isDone is static on FormInitCal and is read only after ShowDialog returns. If it
                // is not set, the main form's coefficients stay as they were, for example when the
                // dialog is closed without finishing.
                if (FormInitCal.isDone)
                {
                    textBoxDacGaco2.Text = dac.textBoxGaco.Text;
                    textBoxDacOfco2.Text = dac.textBoxOfco.Text;
                }
                dac.Dispose();
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
            }
            catch (Exception ex)
            {
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
                // With debug on, the full exception text is shown, stack trace included. Otherwise
                // only a fixed no-response message appears, whatever the actual cause.
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {


                    MessageBox.Show("Serial Port Communications Error:\n" +   "No response from unit.");

                }
            }
        }

        /// <summary>
        /// Same sequence as buttonDacCal2_Click, but it passes channel "3" and reads and writes
        /// textBoxDacGaco3 and textBoxDacOfco3.
        /// </summary>
        private void buttonDacCal3_Click(object sender, EventArgs e)
        {
            FormInitCal dac = null;
            this.buttonDacCal1.Enabled = false;
            this.buttonDacCal2.Enabled = false;
            this.buttonDacCal3.Enabled = false;
            this.buttonDacCal4.Enabled = false;
            try
            {
                dac = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text,"3", AddressBox1.Text, debug, true, currentPasswordTextBox.Text);
                dac.textBoxDesLow.Text = "4.00"; //factory values
                dac.textBoxDesHigh.Text = "20.00"; //factory values
                dac.textBoxGaco.Text = this.textBoxDacGaco3.Text;
                dac.textBoxOfco.Text = this.textBoxDacOfco3.Text;
                dac.ShowDialog();
                if (FormInitCal.isDone)
                {
                    textBoxDacGaco3.Text = dac.textBoxGaco.Text;
                    textBoxDacOfco3.Text = dac.textBoxOfco.Text;
                }
                dac.Dispose();
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
            }
            catch (Exception ex)
            {
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {


                    MessageBox.Show("Serial Port Communications Error:\n" +   "No response from unit.");

                }
            }
        }

        /// <summary>
        /// Same sequence as buttonDacCal2_Click, but it passes channel "4" and reads and writes
        /// textBoxDacGaco4 and textBoxDacOfco4.
        /// </summary>
        private void buttonDacCal4_Click(object sender, EventArgs e)
        {
            FormInitCal dac = null;
            this.buttonDacCal1.Enabled = false;
            this.buttonDacCal2.Enabled = false;
            this.buttonDacCal3.Enabled = false;
            this.buttonDacCal4.Enabled = false;
            try
            {
                dac = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "4", AddressBox1.Text, debug, true, currentPasswordTextBox.Text);
                dac.textBoxDesLow.Text = "4.00"; //factory values
                dac.textBoxDesHigh.Text = "20.00"; //factory values
                dac.textBoxGaco.Text = this.textBoxDacGaco4.Text;
                dac.textBoxOfco.Text = this.textBoxDacOfco4.Text;
                dac.ShowDialog();
                if (FormInitCal.isDone)
                {
                    textBoxDacGaco4.Text = dac.textBoxGaco.Text;
                    textBoxDacOfco4.Text = dac.textBoxOfco.Text;
                }
                dac.Dispose();
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
            }
            catch (Exception ex)
            {
                progressBar1.Value = 0;
                this.buttonDacCal1.Enabled = true;
                this.buttonDacCal2.Enabled = true;
                this.buttonDacCal3.Enabled = true;
                this.buttonDacCal4.Enabled = true;
                if (debug)
                {
                    MessageBox.Show("Serial Port Communications Error:\n" + ex.ToString());
                }
                else
                {


                    MessageBox.Show("Serial Port Communications Error:\n" +   "No response from unit.");

                }
            }
        }




        /// <summary>
        /// Opens the model selector with its menu hidden and prefills it from the stored model
        /// number. It then keeps the user in the dialog until a model is confirmed.
        /// </summary>
        private void modelNumberToolStripMenuItem_Click(object sender, EventArgs e)
        {

            FormModel formModelNumber = new FormModel();
            formModelNumber.menuStrip1.Visible = false;

            // Each character of an 11-character ModelNumber goes to its own combo box, from
            // position 4 to position 14. A shorter one, such as the empty default set in the static
            // constructor before any model is chosen, leaves the boxes empty.
            if (FormMain.ModelNumber.Length >= 11)
            {
                formModelNumber.comboBoxModel4.Text = FormMain.ModelNumber.Substring(0, 1);
                formModelNumber.comboBoxModel5.Text = FormMain.ModelNumber.Substring(1, 1);
                formModelNumber.comboBoxModel6.Text = FormMain.ModelNumber.Substring(2, 1);
                formModelNumber.comboBoxModel7.Text = FormMain.ModelNumber.Substring(3, 1);
                formModelNumber.comboBoxModel8.Text = FormMain.ModelNumber.Substring(4, 1);
                formModelNumber.comboBoxModel9.Text = FormMain.ModelNumber.Substring(5, 1);
                formModelNumber.comboBoxModel10.Text = FormMain.ModelNumber.Substring(6, 1);
                formModelNumber.comboBoxModel11.Text = FormMain.ModelNumber.Substring(7, 1);
                formModelNumber.comboBoxModel12.Text = FormMain.ModelNumber.Substring(8, 1);
                formModelNumber.comboBoxModel13.Text = FormMain.ModelNumber.Substring(9, 1);
                formModelNumber.comboBoxModel14.Text = FormMain.ModelNumber.Substring(10, 1);
            }




            // FormModel.done is static. Once an earlier selection has set it, the dialog is not
            // shown again here, and only the button states below change.
            if ( !FormModel.done)
            {
                do
                {
                    // Series is copied back after every close of the dialog, even one that is not
                    // OK. The model number and the defaults change only when the result is OK and
                    // done is set.
                    DialogResult result = formModelNumber.ShowDialog();
                    FormMain.Series = formModelNumber.labelSeries.Text;
                    if (result == DialogResult.OK && FormModel.done)
                    {
                        // Concatenates the eleven single-character boxes in order. For example,
                        // boxes holding "A", "1", "0" and so on produce "A10…", and the text box
                        // then shows Series followed by that string.
                        FormMain.ModelNumber = formModelNumber.comboBoxModel4.Text+ formModelNumber.comboBoxModel5.Text + formModelNumber.comboBoxModel6.Text + formModelNumber.comboBoxModel7.Text + formModelNumber.comboBoxModel8.Text + formModelNumber.comboBoxModel9.Text + formModelNumber.comboBoxModel10.Text + formModelNumber.comboBoxModel11.Text + formModelNumber.comboBoxModel12.Text + formModelNumber.comboBoxModel13.Text + formModelNumber.comboBoxModel14.Text;
                        modelNumbertextBox.Text = FormMain.Series +  FormMain.ModelNumber;
                        // Defaults are loaded and controls enabled only after ModelNumber has been
                        // updated, so these steps see the new model.
                        loadDefaultSelections();
                        loadDefaultValues();
                        enableFromModel();
                    }
                } while (!FormModel.done);
            }

            // Runs whether or not the dialog was shown. It enables testing and disables download
            // and upload.
            this.testbutton.Enabled = true;

            this.downloadButton.Enabled = false;
            this.uploadButton.Enabled = false;
        }

        /// <summary>
        /// Any selection other than exactly "On" turns debug off. The flag is read when a dialog is
        /// built, so a change affects the next calibration rather than one already open.
        /// </summary>
        private void ComboBoxDebug_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ComboBoxDebug.Text.Equals("On"))
            {

                debug = true;
            }
            else
            {
                debug = false;
            }
        }

        private void terminalToolStripMenuItem_Click(object sender, EventArgs e)
        {


            // The terminal gets the current baud, port, address and password as text before it
            // opens modally. Changes made on the main form while it is open do not reach it.
            FormTerminal terminal = new FormTerminal();
            terminal.baud = baudBox1.Text;
            terminal.port = portBox.Text;
            terminal.address = AddressBox1.Text;
            terminal.password = this.currentPasswordTextBox.Text;
            terminal.ShowDialog();



        }

        /// <summary>
        /// If close was already set before loading, the form closes right away. Because close is
        /// true, FormMain_FormClosing then skips the save prompt. Otherwise the first page is
        /// selected.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            Activate();
            if (close)
            {
                Close();
            }
            else
            {
                this.PagesToolStripComboBox.SelectedIndex = 0;
            }
        }




        /// <summary>
        /// Removes only the first '*'. Setting Text raises TextChanged again, so the handler
        /// repeats until none remain. For example, "1**2" becomes "1*2", then "12".
        /// </summary>
        private void AddressBox1_TextChanged(object sender, EventArgs e)
        {
            if (this.AddressBox1.Text.Contains("*"))
            {
                String editedAddress1;
                editedAddress1 = this.AddressBox1.Text;
                editedAddress1 = editedAddress1.Remove(editedAddress1.IndexOf('*'), 1);
                AddressBox1.Text = editedAddress1;

            }

        }
        /// <summary>
        /// Same repeated '*' removal as AddressBox1_TextChanged, applied to AddressBox2.
        /// </summary>
        private void AddressBox2_TextChanged(object sender, EventArgs e)
        {
            if (this.AddressBox2.Text.Contains("*"))
            {
                String editedAddress2;
                editedAddress2 = this.AddressBox2.Text;
                editedAddress2 = editedAddress2.Remove(editedAddress2.IndexOf('*'), 1);
                AddressBox2.Text = editedAddress2;

            }

        }

        /// <summary>
        /// Prompts only when neither saved nor close is set. No closes without saving. Cancel, or
        /// cancelling the file dialog after Yes, keeps the form open through e.Cancel.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {

            if (!saved && !close)
            {

                DialogResult res = MessageBox.Show("Save changes to file before exit?", "Save Configuration", MessageBoxButtons.YesNoCancel);

                if (res == DialogResult.Yes)
                {

                    saveFileDialog1.Filter = "VALVOBEX NTM GUI FILES (*.otk)|*.otk|All files (*.*)|*.*";
                    saveFileDialog1.CreatePrompt = true;
                    saveFileDialog1.OverwritePrompt = true;
                    saveFileDialog1.FileName = NameOfFile;

                    DialogResult result = saveFileDialog1.ShowDialog();
                    // NameOfFile takes whatever the dialog holds, even when the dialog is
                    // cancelled, so a later prompt offers that name.
                    NameOfFile = saveFileDialog1.FileName;
                    if (result == DialogResult.OK)
                    {
                        // Saves to the chosen path, and the form then closes because e.Cancel
                        // stays false.
                        saveConfiguration(NameOfFile);
                    }
                    else
                    {
                        e.Cancel = true;
                    }


                }
                else if (res == DialogResult.Cancel)
                {
            
                        e.Cancel = true;
                }

            }
        }


        /// <summary>
        /// Digits from either the main keyboard or the number pad are accepted, together with E for
        /// exponents, minus, decimal point, Backspace, Delete and the arrow, Home and End keys. Any
        /// other key is not typed and shows the error box once the key is handled: a box shown
        /// within the handler would let the key's character reach the field while it is open. The
        /// handlers below hand their keys to this one.
        /// </summary>
        private void TableAndPolytextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {

            // The test uses KeyCode, which ignores Shift, Ctrl and Alt. So Shift+D1 passes as D1,
            // and both upper- and lower-case E are allowed.
            if (!(e.KeyCode == Keys.E || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.Decimal || e.KeyCode == Keys.OemMinus || e.KeyCode == Keys.OemPeriod || e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Home || e.KeyCode == Keys.End || e.KeyCode == Keys.D0 || e.KeyCode == Keys.D1 || e.KeyCode == Keys.D2 || e.KeyCode == Keys.D3 || e.KeyCode == Keys.D4 || e.KeyCode == Keys.D5 || e.KeyCode == Keys.D6 || e.KeyCode == Keys.D7 || e.KeyCode == Keys.D8 || e.KeyCode == Keys.D9 || e.KeyCode == Keys.NumPad0 || e.KeyCode == Keys.NumPad1 || e.KeyCode == Keys.NumPad2 || e.KeyCode == Keys.NumPad3 || e.KeyCode == Keys.NumPad4 || e.KeyCode == Keys.NumPad5 || e.KeyCode == Keys.NumPad6 || e.KeyCode == Keys.NumPad7 || e.KeyCode == Keys.NumPad8 || e.KeyCode == Keys.NumPad9))
            {
                // SuppressKeyPress also marks the event handled, so no KeyPress follows and the
                // character never reaches the box.
                e.SuppressKeyPress = true;
                BeginInvoke(new Action(() => MessageBox.Show("Field Must Contain a Number.", "ERROR", MessageBoxButtons.OK)));
            }

        }

        /// <summary>
        /// Calibration boxes use the shared numeric filter. Passing e on lets SuppressKeyPress, if
        /// set there, block this key.
        /// </summary>
        private void CalibrationBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            TableAndPolytextBox_KeyDown(sender, e);
        }

        /// <summary>
        /// Equation boxes get the same numeric key filter through the shared handler.
        /// </summary>
        private void EquationTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            TableAndPolytextBox_KeyDown(sender, e);
        }
        /// <summary>
        /// Display boxes get the same numeric key filter through the shared handler.
        /// </summary>
        private void DisplayTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            TableAndPolytextBox_KeyDown(sender, e);
        }
        /// <summary>
        /// DAC range and coefficient boxes get the same numeric key filter through the shared
        /// handler.
        /// </summary>
        private void DacTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            TableAndPolytextBox_KeyDown(sender, e);
        }
    }
}
