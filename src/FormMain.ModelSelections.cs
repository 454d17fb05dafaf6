/*
 * Controls which parts of the configuration form can be used, driven by the model number, and also
 * holds a keyboard unlock, a few menu handlers and a line reader that strips comments.
 * loadDefaultSelections disables nearly every configurable control. enableFromModel then reads
 * ModelNumber by position: character 1 picks a meter picture, character 2 may raise the character
 * delay, character 4 sets the channel count for setChannels, and character 8 sets both the relay
 * and analog output counts for setRelay and setDAC. Outside their zero cases those three only turn
 * controls on, so the reset must run before each model change. readLineWithComment reads the
 * shared fileStreamReader.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Serialization;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// FormKeyDown is basically there to make a kind of keyboard shortcut for the unlock button. The Form alt control U combo
        /// unlocks the form. Any other key marks the form as not saved.
        /// </summary>
        private void FormKeyDown(object sender, KeyEventArgs e)
        {              
            // Alt and Control must both be held with U. Any other key, including Ctrl+Alt alone or
            // Ctrl+Alt with another letter, goes to the else branch and marks the form unsaved.
            if (e.Alt && e.Control == true && e.KeyCode == Keys.U) //detect ctrl-alt-u combination - GENERAL UNLOCK
            {
                // A new password dialog is built for each unlock attempt.
                FormPassword passWord = new FormPassword();
                // ShowDialog is modal and blocks until the dialog closes, so FormPassword.unlocked
                // below holds the result of this attempt.
                passWord.ShowDialog();        
                // ShowDialog does not dispose a form when it closes, so the dialog is disposed
                // here by hand. FormPassword.unlocked can still be read afterwards because it is a
                // static member and does not belong to the disposed instance.
                passWord.Dispose();
                // The result is read from a static member of FormPassword, not from the dialog
                // instance, so it can keep the value of an earlier attempt.
                if (FormPassword.unlocked)
                {
                    // The model number can only be typed in while unlocked. Changing it changes
                    // which controls enableFromModel turns on.
                    modelNumbertextBox.ReadOnly = false;
                    // The form keeps its own unlocked field in step with the dialog result. From
                    // here it stays true until a later failed attempt, or other code, sets it
                    // false.
                    unlocked = true;

                }
                else
                {
                    // A failed or cancelled attempt relocks the form, even if it was unlocked
                    // before.
                    modelNumbertextBox.ReadOnly = true;
                    // The text box and the unlocked field are always set together, so they cannot
                    // disagree after an attempt. Neither branch touches the saved flag, so
                    // pressing Ctrl+Alt+U never marks the form unsaved.
                    unlocked = false;

                }
       
            }
            else
            {
                // This runs on every other keystroke, including navigation keys that change
                // nothing, so the form counts as unsaved after any key press.
                saved = false;
            }
        }
       
        

      
        /// <summary>
        /// This selection state will disable form controls that are obviously not desired to
        /// be selected.  It is a base state from which further enabling occurs as the part is
        /// selected
        /// </summary>
        private void loadDefaultSelections()
        {
            // This is the baseline before enableFromModel turns controls on. The test button stays
            // usable whatever the model.
            testbutton.Enabled = true;
            // Download and upload start disabled and are not re-enabled by setChannels, setRelay
            // or setDAC.
            downloadButton.Enabled = false;
            // uploadButton is switched off along with downloadButton. No method in this file turns
            // either back on, so after a model is applied both stay disabled until something else
            // enables them.
            uploadButton.Enabled = false;            
                 
            // Channel 1 controls are disabled here too. setChannels turns them back on for every
            // channel count, so channel 1 is always on once a model is applied.
            C11.Enabled = false;
            C12.Enabled = false;
            C13.Enabled = false;
            C14.Enabled = false;

            // setChannels turns C21 to C24 back on only for a count of 2 or more, and C31 to C34
            // only for 3 or more. C41 to C44 come back only through its default case, so a
            // one-channel model keeps all twelve of these disabled.
            C21.Enabled = false;
            C22.Enabled = false;
            C23.Enabled = false;
            C24.Enabled = false;

            C31.Enabled = false;
            C32.Enabled = false;
            C33.Enabled = false;
            C34.Enabled = false;

            C41.Enabled = false;            
            C42.Enabled = false;            
            C43.Enabled = false;            
            C44.Enabled = false;

            // No method in this file enables the recalibrate check boxes again, so they stay
            // disabled after enableFromModel whatever the model.
            recalibrate1CheckBox.Enabled = false;
            recalibrate2CheckBox.Enabled = false;
            recalibrate3CheckBox.Enabled = false;
            recalibrate4CheckBox.Enabled = false;

            // S1 and S2 come back on in the channel 1 part of setChannels. Every model applied
            // through enableFromModel therefore enables both, whatever its channel count.
            S1.Enabled = false;
            S2.Enabled = false;

            //CH1
            CH1ScomboBox.Enabled = false;
            CH1LIMcomboBox.Enabled = false;
            CH1LcomboBox.Enabled = false;
            CH1TUNITcomboBox.Enabled = false;
            textBoxS1Units.Enabled = false;
            CH1PEAKcomboBox.Enabled = false;
            // D13 and EQ1 are grouped with the CH1 combo boxes both here and in setChannels, and
            // are always restored together with them.
            D13.Enabled = false;
            EQ1.Enabled = false;

            //CH2
            CH2ScomboBox.Enabled = false;
            CH2LIMcomboBox.Enabled = false;
            CH2LcomboBox.Enabled = false;
            CH2TUNITcomboBox.Enabled = false;
            textBoxS2Units.Enabled = false;
            CH2PEAKcomboBox.Enabled = false;
            D23.Enabled = false;
            EQ2.Enabled = false;

            //CH3
            CH3ScomboBox.Enabled = false;
            CH3LIMcomboBox.Enabled = false;
            CH3LcomboBox.Enabled = false;
            CH3TUNITcomboBox.Enabled = false;
            textBoxS3Units.Enabled = false;
            CH3PEAKcomboBox.Enabled = false;
            D33.Enabled = false;
            EQ3.Enabled = false;

            //CH4
            CH4ScomboBox.Enabled = false;
            CH4LIMcomboBox.Enabled = false;
            CH4LcomboBox.Enabled = false;
            CH4TUNITcomboBox.Enabled = false;
            textBoxS4Units.Enabled = false;
            CH4PEAKcomboBox.Enabled = false;
            D43.Enabled = false;
            EQ4.Enabled = false;

            // D11, D12, D14 and D15 are kept apart from D13 but follow the same rule. setChannels
            // re-enables the D1 set for every count, and the D2, D3 and D4 sets only when the
            // channel count reaches that channel.
            D11.Enabled = false;
            D12.Enabled = false;
            D14.Enabled = false;
            D15.Enabled = false;

            D21.Enabled = false;
            D22.Enabled = false;
            D24.Enabled = false;
            D25.Enabled = false;

            D31.Enabled = false;
            D32.Enabled = false;
            D34.Enabled = false;
            D35.Enabled = false;

            D41.Enabled = false;
            D42.Enabled = false;
            D44.Enabled = false;
            D45.Enabled = false;

            // These relay, action and panic group boxes are turned on again by setChannels or
            // setRelay, depending on the model.
            groupBoxRelay.Enabled = false;
            groupBoxActions.Enabled = false;
            groupBoxPanic.Enabled = false;
            
            // Relay combo boxes are named by row prefix (N, HH, H, L, LL), then channel digit,
            // then relay column R1 to R4, giving twenty boxes per channel. setRelay enables them
            // one whole channel at a time, all twenty together.
            N1R1comboBox.Enabled = false;
            N1R2comboBox.Enabled = false;
            N1R3comboBox.Enabled = false;
            N1R4comboBox.Enabled = false;

            HH1R1comboBox.Enabled = false;
            HH1R2comboBox.Enabled = false;
            HH1R3comboBox.Enabled = false;
            HH1R4comboBox.Enabled = false;

            H1R1comboBox.Enabled = false;
            H1R2comboBox.Enabled = false;
            H1R3comboBox.Enabled = false;
            H1R4comboBox.Enabled = false;

            L1R1comboBox.Enabled = false;
            L1R2comboBox.Enabled = false;
            L1R3comboBox.Enabled = false;
            L1R4comboBox.Enabled = false;

            LL1R1comboBox.Enabled = false;
            LL1R2comboBox.Enabled = false;
            LL1R3comboBox.Enabled = false;
            LL1R4comboBox.Enabled = false;

            // The CMD text boxes, PANIC ones included, are enabled by setChannels and not by
            // setRelay. They follow the channel count even on a model whose eighth character gives
            // zero relays.
            N1CMDtextBox.Enabled = false;
            HH1CMDtextBox.Enabled = false;
            H1CMDtextBox.Enabled = false;
            L1CMDtextBox.Enabled = false;
            LL1CMDtextBox.Enabled = false;
            PANIC1CMDtextBox.Enabled = false;

            // The channel 2 relay boxes come back only with setRelay(2) or higher. enableFromModel
            // calls that for any eighth model character other than '0', '1' or '2'.
            N2R1comboBox.Enabled = false;
            N2R2comboBox.Enabled = false;
            N2R3comboBox.Enabled = false;
            N2R4comboBox.Enabled = false;

            HH2R1comboBox.Enabled = false;
            HH2R2comboBox.Enabled = false;
            HH2R3comboBox.Enabled = false;
            HH2R4comboBox.Enabled = false;

            H2R1comboBox.Enabled = false;
            H2R2comboBox.Enabled = false;
            H2R3comboBox.Enabled = false;
            H2R4comboBox.Enabled = false;

            L2R1comboBox.Enabled = false;
            L2R2comboBox.Enabled = false;
            L2R3comboBox.Enabled = false;
            L2R4comboBox.Enabled = false;

            LL2R1comboBox.Enabled = false;
            LL2R2comboBox.Enabled = false;
            LL2R3comboBox.Enabled = false;
            LL2R4comboBox.Enabled = false;

            N2CMDtextBox.Enabled = false;
            HH2CMDtextBox.Enabled = false;
            H2CMDtextBox.Enabled = false;
            L2CMDtextBox.Enabled = false;
            LL2CMDtextBox.Enabled = false;
            PANIC2CMDtextBox.Enabled = false;

            // The channel 3 relay boxes need setRelay(3) or more, which comes from any eighth
            // character other than '0' to '4'.
            N3R1comboBox.Enabled = false;
            N3R2comboBox.Enabled = false;
            N3R3comboBox.Enabled = false;
            N3R4comboBox.Enabled = false;

            HH3R1comboBox.Enabled = false;
            HH3R2comboBox.Enabled = false;
            HH3R3comboBox.Enabled = false;
            HH3R4comboBox.Enabled = false;

            H3R1comboBox.Enabled = false;
            H3R2comboBox.Enabled = false;
            H3R3comboBox.Enabled = false;
            H3R4comboBox.Enabled = false;

            L3R1comboBox.Enabled = false;
            L3R2comboBox.Enabled = false;
            L3R3comboBox.Enabled = false;
            L3R4comboBox.Enabled = false;

            LL3R1comboBox.Enabled = false;
            LL3R2comboBox.Enabled = false;
            LL3R3comboBox.Enabled = false;
            LL3R4comboBox.Enabled = false;

            N3CMDtextBox.Enabled = false;
            HH3CMDtextBox.Enabled = false;
            H3CMDtextBox.Enabled = false;
            L3CMDtextBox.Enabled = false;
            LL3CMDtextBox.Enabled = false;
            PANIC3CMDtextBox.Enabled = false;

            // The channel 4 relay boxes are enabled only by the default case of setRelay.
            // enableFromModel reaches it when the eighth character is '7', '8', '9' or anything
            // that is not a digit.
            N4R1comboBox.Enabled = false;
            N4R2comboBox.Enabled = false;
            N4R3comboBox.Enabled = false;
            N4R4comboBox.Enabled = false;

            HH4R1comboBox.Enabled = false;
            HH4R2comboBox.Enabled = false;
            HH4R3comboBox.Enabled = false;
            HH4R4comboBox.Enabled = false;

            H4R1comboBox.Enabled = false;
            H4R2comboBox.Enabled = false;
            H4R3comboBox.Enabled = false;
            H4R4comboBox.Enabled = false;

            L4R1comboBox.Enabled = false;
            L4R2comboBox.Enabled = false;
            L4R3comboBox.Enabled = false;
            L4R4comboBox.Enabled = false;

            LL4R1comboBox.Enabled = false;
            LL4R2comboBox.Enabled = false;
            LL4R3comboBox.Enabled = false;
            LL4R4comboBox.Enabled = false;

            N4CMDtextBox.Enabled = false;
            HH4CMDtextBox.Enabled = false;
            H4CMDtextBox.Enabled = false;
            L4CMDtextBox.Enabled = false;
            LL4CMDtextBox.Enabled = false;
            PANIC4CMDtextBox.Enabled = false;

            // The limit group boxes are re-enabled by setChannels whatever the channel count.
            groupBoxLimitDelays.Enabled = false;
            groupBoxLimitMessagesSerial.Enabled = false;
            groupBoxLimitMessagesDisplay.Enabled = false;

            //CH1
            numericUpDownHH1.Enabled = false;
            // setChannels re-enables the channel 1 limit values and messages for every count. The
            // matching controls for channels 2 to 4 depend on the count, as with the other
            // per-channel controls.
            numericUpDownH1.Enabled = false;
            numericUpDownL1.Enabled = false;
            numericUpDownLL1.Enabled = false;
            textBoxMOVERRANGE1.Enabled = false;
            textBoxMHH1.Enabled = false;
            textBoxMH1.Enabled = false;
            textBoxML1.Enabled = false;
            textBoxMLL1.Enabled = false;
            textBoxMUNDERRANGE1.Enabled = false;

            // The OVERRANGED and UNDERRANGED boxes sit apart from the other message boxes. Every
            // method here still enables and disables them together with the same channel.
            textBoxMOVERRANGED1.Enabled = false;
            textBoxMUNDERRANGED1.Enabled = false;

            //CH2
            numericUpDownHH2.Enabled = false;
            numericUpDownH2.Enabled = false;
            numericUpDownL2.Enabled = false;
            numericUpDownLL2.Enabled = false;
            textBoxMOVERRANGE2.Enabled = false;
            textBoxMHH2.Enabled = false;
            textBoxMH2.Enabled = false;
            textBoxML2.Enabled = false;
            textBoxMLL2.Enabled = false;
            textBoxMUNDERRANGE2.Enabled = false;

            textBoxMOVERRANGED2.Enabled = false;
            textBoxMUNDERRANGED2.Enabled = false;
            
            //CH3
            numericUpDownHH3.Enabled = false;
            numericUpDownH3.Enabled = false;
            numericUpDownL3.Enabled = false;
            numericUpDownLL3.Enabled = false;
            textBoxMOVERRANGE3.Enabled = false;
            textBoxMHH3.Enabled = false;
            textBoxMH3.Enabled = false;
            textBoxML3.Enabled = false;
            textBoxMLL3.Enabled = false;
            textBoxMUNDERRANGE3.Enabled = false;

            textBoxMOVERRANGED3.Enabled = false;
            textBoxMUNDERRANGED3.Enabled = false;

            //CH4
            numericUpDownHH4.Enabled = false;
            numericUpDownH4.Enabled = false;
            numericUpDownL4.Enabled = false;
            numericUpDownLL4.Enabled = false;
            textBoxMOVERRANGE4.Enabled = false;
            textBoxMHH4.Enabled = false;
            textBoxMH4.Enabled = false;
            textBoxML4.Enabled = false;
            textBoxMLL4.Enabled = false;
            textBoxMUNDERRANGE4.Enabled = false;

            textBoxMOVERRANGED4.Enabled = false;
            textBoxMUNDERRANGED4.Enabled = false;
            
            // The analog output groups come in fives per output: two calibration boxes, the output
            // box, the PID box and the PID status box. setDAC enables them five at a time.
            groupBoxDacCal1.Enabled = false;
            // The calibration boxes run two per output, so output n uses groupBoxDacCal(2n-1) and
            // groupBoxDacCal(2n). For example, output 3 uses groupBoxDacCal5 and groupBoxDacCal6,
            // and setDAC follows the same pairing.
            groupBoxDacCal2.Enabled = false;
            groupBoxDAC1.Enabled = false;
            groupBoxPID1.Enabled = false;
            groupBoxPIDStatus1.Enabled = false;

            groupBoxDacCal3.Enabled = false;
            groupBoxDacCal4.Enabled = false;
            groupBoxDAC2.Enabled = false;
            groupBoxPID2.Enabled = false;
            groupBoxPIDStatus2.Enabled = false;

            groupBoxDacCal5.Enabled = false;
            groupBoxDacCal6.Enabled = false;
            groupBoxDAC3.Enabled = false;
            groupBoxPID3.Enabled = false;
            groupBoxPIDStatus3.Enabled = false;

            groupBoxDacCal7.Enabled = false;
            groupBoxDacCal8.Enabled = false;
            groupBoxDAC4.Enabled = false;
            groupBoxPID4.Enabled = false;
            groupBoxPIDStatus4.Enabled = false;

            // setDAC handles only group boxes, so these calibration check boxes stay disabled
            // after a model is applied, whatever its output count.
            checkBoxDac1Cal.Enabled = false;
            checkBoxDac2Cal.Enabled = false;
            checkBoxDac3Cal.Enabled = false;
            checkBoxDac4Cal.Enabled = false;

            //menustrip controls
            calibrateToolStripMenuItem.Enabled = false;
            // setChannels enables each channel menu item along with that channel's controls. For
            // example, setChannels(3) enables the items for channels 1 to 3 and leaves
            // channel4ToolStripMenuItem disabled.
            channel1ToolStripMenuItem.Enabled = false;
            channel2ToolStripMenuItem.Enabled = false;
            channel3ToolStripMenuItem.Enabled = false;
            channel4ToolStripMenuItem.Enabled = false;
            // No method in this file turns on calibrateToolStripMenuItem, resetToolStripMenuItem
            // or terminalToolStripMenuItem, so applying a model alone never makes them usable.
            resetToolStripMenuItem.Enabled = false;
            terminalToolStripMenuItem.Enabled = false;
        }

        /// <summary>
        /// This is a various selection process that sets the form to 
        /// appropriately provide NTM configuration choices.
        /// </summary>
        private void enableFromModel()
        {
            //Start at current directory and look for a picture file corresponding to the
            //first letter of the model number.
            
            string picturePath = System.Windows.Forms.Application.StartupPath;

            // Model-based enabling only happens for the NTM series. Any other series leaves the
            // form in whatever state it already had.
            if (Series.Equals("NTM"))
            {
                //find picture
                char cPartC = Convert.ToChar(ModelNumber.Substring(0, 1));
               
                // The picture shown so far is disposed once it is replaced, which also frees its file.
                System.Drawing.Image oldPicture = pictureBoxMeter.Image;
                // The first place looked is a Pictures folder beside the executable.
                if (System.IO.File.Exists(picturePath + @"\Pictures\" + cPartC + ".jpg"))
                {
                    // Image.FromFile keeps the file open for as long as the image is in use.
                    pictureBoxMeter.Image =
                 System.Drawing.Image.FromFile(picturePath + @"\Pictures\" + cPartC + ".jpg");
                }
                else
                {
                    // The fallback goes one folder up from the executable, into a resource tree,
                    // for when the Pictures folder is not beside it.
                    picturePath = picturePath + @"\..";

                    // File.Exists returns false rather than throwing when a path is missing or
                    // cannot be read. The appended "\.." is resolved by the file system, so a
                    // startup folder X\bin is searched as X\NTM Resources\models.
                    if (System.IO.File.Exists(picturePath + @"\NTM Resources\models\" + cPartC + ".jpg"))
                    {
                        // Image.FromFile throws if the file exists but is not a valid image. The
                        // method then stops before the old picture is disposed and before any
                        // controls are enabled for the model.
                        pictureBoxMeter.Image =
                    System.Drawing.Image.FromFile(picturePath + @"\NTM Resources\models\" + cPartC + ".jpg");
                    }
                    else
                    {
                        // With no picture found, the old picture is cleared so it is not shown for
                        // a different model. Invalidate forces a repaint.
                        pictureBoxMeter.Image = null;
                        pictureBoxMeter.Invalidate();
                    }
                }
                // The old picture is disposed only after pictureBoxMeter no longer refers to it,
                // so the control never paints a disposed image. It is null the first time a model
                // is applied, or after a model with no picture, and then nothing is disposed.
                if (oldPicture != null)
                    oldPicture.Dispose();
                // The second character '1' or '4' sets a minimum character delay.
                if (Convert.ToChar(ModelNumber.Substring(1, 1)) == '1' || Convert.ToChar(ModelNumber.Substring(1, 1)) == '4')
                {
                    // The delay combo text must parse as a 16-bit integer, or Convert.ToInt16
                    // throws FormatException. For example, "2" is raised to "5" and "8" is left as
                    // it is.
                    if (Convert.ToInt16(toolStripComboBoxCharacterDelay.Text) < 5)
                    {
                        // Only values below 5 are raised, and the delay is never lowered here. A
                        // value raised for one model therefore stays when a later model has a
                        // different second character. Other second characters skip the check, so
                        // unparsable delay text throws only for models whose second character is
                        // '1' or '4'.
                        toolStripComboBoxCharacterDelay.Text = "5";
                    }
                }
                
                // The fourth character gives the channel count. '1', '2' and '3' map directly. Any
                // other character, including '4' or a letter, gives four channels.
                switch (Convert.ToChar(ModelNumber.Substring(3, 1)))//channels
                {
                   // The fourth character is compared as a character, not as a number. For
                   // example, a fourth character of '2' calls setChannels(2), which enables
                   // channels 1 and 2 and nothing else.
                   case '1':
                        setChannels(1);
                        break;
                   case '2':
                        setChannels(2);
                        break;
                   case '3':
                        setChannels(3);
                        break;
                   // The default takes '4' and also '0', '5' to '9', and any letter or symbol, so
                   // each of these gives a four-channel layout. This means enableFromModel only
                   // ever passes 1 to 4 to setChannels.
                   default:
                        setChannels(4);
                        break;
                }

                // The eighth character is read as a digit by subtracting 48, the code of '0'. For
                // example, '5' gives 5 and maps to setRelay(3). The model number must be at least
                // eight characters long, or Substring throws ArgumentOutOfRangeException.
                switch (Convert.ToChar(ModelNumber.Substring(7, 1)) - 48)
                {
                   // Subtracting 48 turns '0' to '9' into 0 to 9, so only the character '0'
                   // reaches this case, which disables every relay box.
                   case 0:
                        setRelay(0);
                        break;
                    // The digits pair up. '1' and '2' give one relay channel, '3' and '4' give
                    // two, and '5' and '6' give three.
                    case 1:
                    case 2:
                        setRelay(1);
                        break;
                    case 3:
                    case 4:
                        setRelay(2);
                        break;
                    case 5:
                    case 6:
                        setRelay(3);
                        break;
                    // The default catches '7', '8' and '9' and any non-digit. A letter such as 'A'
                    // (code 65) gives 17, and a character below '0' gives a negative number, so
                    // both enable all four relay channels.
                    default:
                        setRelay(4);
                        break;
                }

                // The analog output count is taken from the same eighth character, with the same
                // pairing as the relay switch. For example, '3' gives setRelay(2) and setDAC(2).
                switch (Convert.ToChar(ModelNumber.Substring(7, 1)) - 48)
                {
                    case 0:
                        // setDAC(0) turns off all four output sets, even if an earlier model had
                        // enabled them.
                        setDAC(0);
                        break;
                    case 1:
                    case 2:
                        setDAC(1);
                        break;
                    case 3:
                    case 4:
                        setDAC(2);
                        break;
                    case 5:
                    case 6:
                        setDAC(3);
                        break;
                    // As with the relays, '7' to '9' and any non-digit enable all four output
                    // sets. The relay and analog output counts therefore always come out equal for
                    // a given model number.
                    default:
                        setDAC(4);
                        break;
                }
            }

        }

        /// <summary>
        /// Turns on the controls for channels 1 through numberOfChannels. Each case enables every
        /// lower channel as well, so the counts add up. Channel 1 is handled after the switch for
        /// all counts.
        /// </summary>
        private void setChannels(int numberOfChannels)
        {
            // The action and panic groups are enabled for any channel count, even when setRelay
            // later finds no relays.
            groupBoxActions.Enabled = true;
            // setRelay(0) leaves these two groups alone, so enabling them here keeps them on for
            // every model. The non-zero setRelay cases set them again, which changes nothing.
            groupBoxPanic.Enabled = true;
            // setChannels never disables anything, so it relies on loadDefaultSelections having
            // run first. Called on its own with 2 after a four-channel model, it would leave the
            // channel 3 and 4 controls enabled.
            switch (numberOfChannels)
            {
                // One channel needs nothing in the switch, because channel 1 is set up after it.
                case 1:
                    break;
                // Two channels enable only the channel 2 set listed below. Channel 1 follows after
                // the switch.
                case 2:

                    // Each channel block starts with its four C controls, here C21 to C24.
                    C21.Enabled = true;
                    C22.Enabled = true;
                    C23.Enabled = true;
                    C24.Enabled = true;

                    // The CH2 combo boxes, textBoxS2Units, D23 and EQ2 are enabled together, with
                    // the same grouping loadDefaultSelections uses to disable them.
                    CH2ScomboBox.Enabled = true;
                    CH2LIMcomboBox.Enabled = true;
                    CH2LcomboBox.Enabled = true;
                    CH2TUNITcomboBox.Enabled = true;
                    textBoxS2Units.Enabled = true;
                    CH2PEAKcomboBox.Enabled = true;
                    D23.Enabled = true;
                    EQ2.Enabled = true;

                    D21.Enabled = true;
                    D22.Enabled = true;
                    D24.Enabled = true;
                    D25.Enabled = true;

                    // The channel 2 limit values and message boxes are enabled here. The three
                    // limit group boxes are enabled once after the switch, for every count.
                    numericUpDownHH2.Enabled = true;
                    numericUpDownH2.Enabled = true;
                    numericUpDownL2.Enabled = true;
                    numericUpDownLL2.Enabled = true;
                    textBoxMOVERRANGE2.Enabled = true;
                    textBoxMHH2.Enabled = true;
                    textBoxMH2.Enabled = true;
                    textBoxML2.Enabled = true;
                    textBoxMLL2.Enabled = true;
                    textBoxMUNDERRANGE2.Enabled = true;

                    textBoxMOVERRANGED2.Enabled = true;
                    textBoxMUNDERRANGED2.Enabled = true;

                    // The channel 2 CMD boxes come with the channel, not with the relays. They are
                    // enabled here even when setRelay later disables every relay box.
                    N2CMDtextBox.Enabled = true;
                    HH2CMDtextBox.Enabled = true;
                    H2CMDtextBox.Enabled = true;
                    L2CMDtextBox.Enabled = true;
                    LL2CMDtextBox.Enabled = true;
                    PANIC2CMDtextBox.Enabled = true;

                    // Only the channel 2 menu item is set in this case. The channel 1 item is
                    // enabled after the switch.
                    channel2ToolStripMenuItem.Enabled = true;
                    
                    
                    break;
                // Three channels enable channels 3 and 2. Channel 2 is repeated here because the
                // cases do not fall through.
                case 3:

                    // Channel 3 gets the same set of controls as channel 2, with the channel digit
                    // changed from 2 to 3.
                    C31.Enabled = true;
                    C32.Enabled = true;
                    C33.Enabled = true;
                    C34.Enabled = true;

                    CH3ScomboBox.Enabled = true;
                    CH3LIMcomboBox.Enabled = true;
                    CH3LcomboBox.Enabled = true;
                    CH3TUNITcomboBox.Enabled = true;
                    textBoxS3Units.Enabled = true;
                    CH3PEAKcomboBox.Enabled = true;
                    D33.Enabled = true;
                    EQ3.Enabled = true;

                    D31.Enabled = true;
                    D32.Enabled = true;
                    D34.Enabled = true;
                    D35.Enabled = true;

                    numericUpDownHH3.Enabled = true;
                    numericUpDownH3.Enabled = true;
                    numericUpDownL3.Enabled = true;
                    numericUpDownLL3.Enabled = true;
                    textBoxMOVERRANGE3.Enabled = true;
                    textBoxMHH3.Enabled = true;
                    textBoxMH3.Enabled = true;
                    textBoxML3.Enabled = true;
                    textBoxMLL3.Enabled = true;
                    textBoxMUNDERRANGE3.Enabled = true;

                    textBoxMOVERRANGED3.Enabled = true;
                    textBoxMUNDERRANGED3.Enabled = true;

                    N3CMDtextBox.Enabled = true;
                    HH3CMDtextBox.Enabled = true;
                    H3CMDtextBox.Enabled = true;
                    L3CMDtextBox.Enabled = true;
                    LL3CMDtextBox.Enabled = true;
                    PANIC3CMDtextBox.Enabled = true;

                    // From here the case repeats the whole channel 2 block. A control added to one
                    // channel block must be added to every case that covers that channel, or a
                    // model with more channels would leave it disabled.
                    C21.Enabled = true;
                    C22.Enabled = true;
                    C23.Enabled = true;
                    C24.Enabled = true;

                    CH2ScomboBox.Enabled = true;
                    CH2LIMcomboBox.Enabled = true;
                    CH2LcomboBox.Enabled = true;
                    CH2TUNITcomboBox.Enabled = true;
                    textBoxS2Units.Enabled = true;
                    CH2PEAKcomboBox.Enabled = true;
                    D23.Enabled = true;
                    EQ2.Enabled = true;

                    D21.Enabled = true;
                    D22.Enabled = true;
                    D24.Enabled = true;
                    D25.Enabled = true;

                    numericUpDownHH2.Enabled = true;
                    numericUpDownH2.Enabled = true;
                    numericUpDownL2.Enabled = true;
                    numericUpDownLL2.Enabled = true;
                    textBoxMOVERRANGE2.Enabled = true;
                    textBoxMHH2.Enabled = true;
                    textBoxMH2.Enabled = true;
                    textBoxML2.Enabled = true;
                    textBoxMLL2.Enabled = true;
                    textBoxMUNDERRANGE2.Enabled = true;

                    textBoxMOVERRANGED2.Enabled = true;
                    textBoxMUNDERRANGED2.Enabled = true;

                    N2CMDtextBox.Enabled = true;
                    HH2CMDtextBox.Enabled = true;
                    H2CMDtextBox.Enabled = true;
                    L2CMDtextBox.Enabled = true;
                    LL2CMDtextBox.Enabled = true;
                    PANIC2CMDtextBox.Enabled = true;

                    // Both the channel 2 and channel 3 menu items are set.
                    // channel4ToolStripMenuItem keeps the disabled state from
                    // loadDefaultSelections.
                    channel2ToolStripMenuItem.Enabled = true;
                    channel3ToolStripMenuItem.Enabled = true;
                    break;
                // Any count other than 1, 2 or 3 is treated as four and enables channels 4, 3 and
                // 2.
                default:

                    // enableFromModel only passes 1 to 4. Any other value, such as 0 or a
                    // negative, also lands here and enables all four channels.
                    C41.Enabled = true;
                    C42.Enabled = true;
                    C43.Enabled = true;
                    C44.Enabled = true;

                    CH4ScomboBox.Enabled = true;
                    CH4LIMcomboBox.Enabled = true;
                    CH4LcomboBox.Enabled = true;
                    CH4TUNITcomboBox.Enabled = true;
                    textBoxS4Units.Enabled = true;
                    CH4PEAKcomboBox.Enabled = true;
                    D43.Enabled = true;
                    EQ4.Enabled = true;

                    D41.Enabled = true;
                    D42.Enabled = true;
                    D44.Enabled = true;
                    D45.Enabled = true;

                    numericUpDownHH4.Enabled = true;
                    numericUpDownH4.Enabled = true;
                    numericUpDownL4.Enabled = true;
                    numericUpDownLL4.Enabled = true;
                    textBoxMOVERRANGE4.Enabled = true;
                    textBoxMHH4.Enabled = true;
                    textBoxMH4.Enabled = true;
                    textBoxML4.Enabled = true;
                    textBoxMLL4.Enabled = true;
                    textBoxMUNDERRANGE4.Enabled = true;

                    textBoxMOVERRANGED4.Enabled = true;
                    textBoxMUNDERRANGED4.Enabled = true;

                    N4CMDtextBox.Enabled = true;
                    HH4CMDtextBox.Enabled = true;
                    H4CMDtextBox.Enabled = true;
                    L4CMDtextBox.Enabled = true;
                    LL4CMDtextBox.Enabled = true;
                    PANIC4CMDtextBox.Enabled = true;

                    // Channels 3 and 2 are repeated below, in that order, so a four-channel model
                    // enables every channel's controls in one pass.
                    C31.Enabled = true;
                    C32.Enabled = true;
                    C33.Enabled = true;
                    C34.Enabled = true;

                    CH3ScomboBox.Enabled = true;
                    CH3LIMcomboBox.Enabled = true;
                    CH3LcomboBox.Enabled = true;
                    CH3TUNITcomboBox.Enabled = true;
                    textBoxS3Units.Enabled = true;
                    CH3PEAKcomboBox.Enabled = true;
                    D33.Enabled = true;
                    EQ3.Enabled = true;

                    D31.Enabled = true;
                    D32.Enabled = true;
                    D34.Enabled = true;
                    D35.Enabled = true;

                    numericUpDownHH3.Enabled = true;
                    numericUpDownH3.Enabled = true;
                    numericUpDownL3.Enabled = true;
                    numericUpDownLL3.Enabled = true;
                    textBoxMOVERRANGE3.Enabled = true;
                    textBoxMHH3.Enabled = true;
                    textBoxMH3.Enabled = true;
                    textBoxML3.Enabled = true;
                    textBoxMLL3.Enabled = true;
                    textBoxMUNDERRANGE3.Enabled = true;

                    textBoxMOVERRANGED3.Enabled = true;
                    textBoxMUNDERRANGED3.Enabled = true;

                    N3CMDtextBox.Enabled = true;
                    HH3CMDtextBox.Enabled = true;
                    H3CMDtextBox.Enabled = true;
                    L3CMDtextBox.Enabled = true;
                    LL3CMDtextBox.Enabled = true;
                    PANIC3CMDtextBox.Enabled = true;

                    C21.Enabled = true;
                    C22.Enabled = true;
                    C23.Enabled = true;
                    C24.Enabled = true;

                    CH2ScomboBox.Enabled = true;
                    CH2LIMcomboBox.Enabled = true;
                    CH2LcomboBox.Enabled = true;
                    CH2TUNITcomboBox.Enabled = true;
                    textBoxS2Units.Enabled = true;
                    CH2PEAKcomboBox.Enabled = true;
                    D23.Enabled = true;
                    EQ2.Enabled = true;

                    D21.Enabled = true;
                    D22.Enabled = true;
                    D24.Enabled = true;
                    D25.Enabled = true;

                    numericUpDownHH2.Enabled = true;
                    numericUpDownH2.Enabled = true;
                    numericUpDownL2.Enabled = true;
                    numericUpDownLL2.Enabled = true;
                    textBoxMOVERRANGE2.Enabled = true;
                    textBoxMHH2.Enabled = true;
                    textBoxMH2.Enabled = true;
                    textBoxML2.Enabled = true;
                    textBoxMLL2.Enabled = true;
                    textBoxMUNDERRANGE2.Enabled = true;

                    textBoxMOVERRANGED2.Enabled = true;
                    textBoxMUNDERRANGED2.Enabled = true;

                    N2CMDtextBox.Enabled = true;
                    HH2CMDtextBox.Enabled = true;
                    H2CMDtextBox.Enabled = true;
                    L2CMDtextBox.Enabled = true;
                    LL2CMDtextBox.Enabled = true;
                    PANIC2CMDtextBox.Enabled = true;

                    // All three higher channel menu items are enabled here. Channel 1's item comes
                    // after the switch.
                    channel2ToolStripMenuItem.Enabled = true;
                    channel3ToolStripMenuItem.Enabled = true;
                    channel4ToolStripMenuItem.Enabled = true;
                    break;


            }

            //Channel 1 setup occurs below:

            C11.Enabled = true;
            C12.Enabled = true;
            C13.Enabled = true;
            C14.Enabled = true;

            // S1 and S2 are enabled with channel 1 for every channel count. Nothing in the switch
            // touches them.
            S1.Enabled = true;
            S2.Enabled = true;

            // Channel 1's combo boxes, units box, D13 and EQ1 come on for every count, including
            // values that fall into the default case.
            CH1ScomboBox.Enabled = true;
            CH1LIMcomboBox.Enabled = true;
            CH1LcomboBox.Enabled = true;
            CH1TUNITcomboBox.Enabled = true;
            textBoxS1Units.Enabled = true;
            CH1PEAKcomboBox.Enabled = true;
            D13.Enabled = true;
            EQ1.Enabled = true;

            D11.Enabled = true;
            D12.Enabled = true;
            D14.Enabled = true;
            D15.Enabled = true;

            // The three limit group boxes are enabled once here rather than in the channel blocks,
            // so they are on for every channel count.
            groupBoxLimitDelays.Enabled = true;
            groupBoxLimitMessagesSerial.Enabled = true;
            groupBoxLimitMessagesDisplay.Enabled = true;

            // The channel 1 limit values and messages mirror the per-channel blocks in the switch,
            // with digit 1.
            numericUpDownHH1.Enabled = true;
            numericUpDownH1.Enabled = true;
            numericUpDownL1.Enabled = true;
            numericUpDownLL1.Enabled = true;
            textBoxMOVERRANGE1.Enabled = true;
            textBoxMHH1.Enabled = true;
            textBoxMH1.Enabled = true;
            textBoxML1.Enabled = true;
            textBoxMLL1.Enabled = true;
            textBoxMUNDERRANGE1.Enabled = true;

            textBoxMOVERRANGED1.Enabled = true;
            textBoxMUNDERRANGED1.Enabled = true;

            // The channel 1 CMD boxes, PANIC1CMDtextBox included, are on for every model, whether
            // or not setRelay later enables any relay boxes.
            N1CMDtextBox.Enabled = true;
            HH1CMDtextBox.Enabled = true;
            H1CMDtextBox.Enabled = true;
            L1CMDtextBox.Enabled = true;
            LL1CMDtextBox.Enabled = true;
            PANIC1CMDtextBox.Enabled = true;

            // channel1ToolStripMenuItem is set last. After any call, the enabled channel menu
            // items run from channel 1 up to the given count.
            channel1ToolStripMenuItem.Enabled = true;
            
        }

        /// <summary>
        /// Enables the analog output groups for the first outputs, up to the given count. Zero
        /// disables all four; counts above 3 fall into the default and enable all four.
        /// </summary>
        private void setDAC(int numberOfChannels)
        {
            // As in setChannels, the non-zero cases only enable. setDAC(2) after setDAC(4) leaves
            // outputs 3 and 4 on unless loadDefaultSelections runs in between.
            switch (numberOfChannels)
            {
                // Zero is the only case that disables. It turns off all twenty output group boxes,
                // even those the reset already turned off.
                case 0:
                    groupBoxDacCal1.Enabled = false;
                    groupBoxDacCal2.Enabled = false;
                    groupBoxDAC1.Enabled = false;
                    groupBoxPID1.Enabled = false;
                    groupBoxPIDStatus1.Enabled = false;

                    groupBoxDacCal3.Enabled = false;
                    groupBoxDacCal4.Enabled = false;
                    groupBoxDAC2.Enabled = false;
                    groupBoxPID2.Enabled = false;
                    groupBoxPIDStatus2.Enabled = false;

                    groupBoxDacCal5.Enabled = false;
                    groupBoxDacCal6.Enabled = false;
                    groupBoxDAC3.Enabled = false;
                    groupBoxPID3.Enabled = false;
                    groupBoxPIDStatus3.Enabled = false;

                    groupBoxDacCal7.Enabled = false;
                    groupBoxDacCal8.Enabled = false;
                    groupBoxDAC4.Enabled = false;
                    groupBoxPID4.Enabled = false;
                    groupBoxPIDStatus4.Enabled = false;

                    break;
                // One output enables only the first set of five groups. Groups for higher outputs
                // keep the state they already had.
                case 1:

                    groupBoxDacCal1.Enabled = true;
                    groupBoxDacCal2.Enabled = true;
                    groupBoxDAC1.Enabled = true;
                    groupBoxPID1.Enabled = true;
                    groupBoxPIDStatus1.Enabled = true;

                    break;
                // Two outputs enable the first and second sets of five groups. Outputs 3 and 4 are
                // left as they were.
                case 2:

                    groupBoxDacCal1.Enabled = true;
                    groupBoxDacCal2.Enabled = true;
                    groupBoxDAC1.Enabled = true;
                    groupBoxPID1.Enabled = true;
                    groupBoxPIDStatus1.Enabled = true;

                    groupBoxDacCal3.Enabled = true;
                    groupBoxDacCal4.Enabled = true;
                    groupBoxDAC2.Enabled = true;
                    groupBoxPID2.Enabled = true;
                    groupBoxPIDStatus2.Enabled = true;

                    break;
                // Three outputs enable the first three sets. groupBoxDacCal7, groupBoxDacCal8 and
                // the other output 4 groups are left unchanged.
                case 3:

                    groupBoxDacCal1.Enabled = true;
                    groupBoxDacCal2.Enabled = true;
                    groupBoxDAC1.Enabled = true;
                    groupBoxPID1.Enabled = true;
                    groupBoxPIDStatus1.Enabled = true;

                    groupBoxDacCal3.Enabled = true;
                    groupBoxDacCal4.Enabled = true;
                    groupBoxDAC2.Enabled = true;
                    groupBoxPID2.Enabled = true;
                    groupBoxPIDStatus2.Enabled = true;

                    groupBoxDacCal5.Enabled = true;
                    groupBoxDacCal6.Enabled = true;
                    groupBoxDAC3.Enabled = true;
                    groupBoxPID3.Enabled = true;
                    groupBoxPIDStatus3.Enabled = true;

                    break;
                // The default also covers any count above 3.
                default:

                    // The default repeats the first three sets from case 3 and then adds the
                    // fourth.
                    groupBoxDacCal1.Enabled = true;
                    groupBoxDacCal2.Enabled = true;
                    groupBoxDAC1.Enabled = true;
                    groupBoxPID1.Enabled = true;
                    groupBoxPIDStatus1.Enabled = true;

                    groupBoxDacCal3.Enabled = true;
                    groupBoxDacCal4.Enabled = true;
                    groupBoxDAC2.Enabled = true;
                    groupBoxPID2.Enabled = true;
                    groupBoxPIDStatus2.Enabled = true;

                    groupBoxDacCal5.Enabled = true;
                    groupBoxDacCal6.Enabled = true;
                    groupBoxDAC3.Enabled = true;
                    groupBoxPID3.Enabled = true;
                    groupBoxPIDStatus3.Enabled = true;

                    // The fourth set is enabled only in the default case. enableFromModel reaches
                    // it for an eighth character of '7', '8', '9' or any non-digit.
                    groupBoxDacCal7.Enabled = true;
                    groupBoxDacCal8.Enabled = true;
                    groupBoxDAC4.Enabled = true;
                    groupBoxPID4.Enabled = true;
                    groupBoxPIDStatus4.Enabled = true;
                    break;


            }
        }

        /// <summary>
        /// Enables the relay assignment boxes for channels 1 through numberOfChannels. Each case
        /// enables all lower channels too.
        /// </summary>
        private void setRelay(int numberOfChannels)
        {
            // numberOfChannels counts the channels whose relay boxes are enabled. enableFromModel
            // passes 0 to 4, taken from the eighth model character.
            switch (numberOfChannels)
            {
                // Zero relays disables every relay box explicitly. This clears boxes left enabled
                // by an earlier model, without relying on the earlier reset.
                case 0:
                    // groupBoxActions and groupBoxPanic are not touched here, so for zero relays
                    // they stay as setChannels left them.
                    groupBoxRelay.Enabled = false;
                    N1R1comboBox.Enabled = false;
                    N1R2comboBox.Enabled = false;
                    N1R3comboBox.Enabled = false;
                    N1R4comboBox.Enabled = false;

                    HH1R1comboBox.Enabled = false;
                    HH1R2comboBox.Enabled = false;
                    HH1R3comboBox.Enabled = false;
                    HH1R4comboBox.Enabled = false;

                    H1R1comboBox.Enabled = false;
                    H1R2comboBox.Enabled = false;
                    H1R3comboBox.Enabled = false;
                    H1R4comboBox.Enabled = false;

                    L1R1comboBox.Enabled = false;
                    L1R2comboBox.Enabled = false;
                    L1R3comboBox.Enabled = false;
                    L1R4comboBox.Enabled = false;

                    LL1R1comboBox.Enabled = false;
                    LL1R2comboBox.Enabled = false;
                    LL1R3comboBox.Enabled = false;
                    LL1R4comboBox.Enabled = false;

                    N2R1comboBox.Enabled = false;
                    N2R2comboBox.Enabled = false;
                    N2R3comboBox.Enabled = false;
                    N2R4comboBox.Enabled = false;

                    HH2R1comboBox.Enabled = false;
                    HH2R2comboBox.Enabled = false;
                    HH2R3comboBox.Enabled = false;
                    HH2R4comboBox.Enabled = false;

                    H2R1comboBox.Enabled = false;
                    H2R2comboBox.Enabled = false;
                    H2R3comboBox.Enabled = false;
                    H2R4comboBox.Enabled = false;

                    L2R1comboBox.Enabled = false;
                    L2R2comboBox.Enabled = false;
                    L2R3comboBox.Enabled = false;
                    L2R4comboBox.Enabled = false;

                    LL2R1comboBox.Enabled = false;
                    LL2R2comboBox.Enabled = false;
                    LL2R3comboBox.Enabled = false;
                    LL2R4comboBox.Enabled = false;

                    N3R1comboBox.Enabled = false;
                    N3R2comboBox.Enabled = false;
                    N3R3comboBox.Enabled = false;
                    N3R4comboBox.Enabled = false;

                    HH3R1comboBox.Enabled = false;
                    HH3R2comboBox.Enabled = false;
                    HH3R3comboBox.Enabled = false;
                    HH3R4comboBox.Enabled = false;

                    H3R1comboBox.Enabled = false;
                    H3R2comboBox.Enabled = false;
                    H3R3comboBox.Enabled = false;
                    H3R4comboBox.Enabled = false;

                    L3R1comboBox.Enabled = false;
                    L3R2comboBox.Enabled = false;
                    L3R3comboBox.Enabled = false;
                    L3R4comboBox.Enabled = false;

                    LL3R1comboBox.Enabled = false;
                    LL3R2comboBox.Enabled = false;
                    LL3R3comboBox.Enabled = false;
                    LL3R4comboBox.Enabled = false;

                    N4R1comboBox.Enabled = false;
                    N4R2comboBox.Enabled = false;
                    N4R3comboBox.Enabled = false;
                    N4R4comboBox.Enabled = false;

                    HH4R1comboBox.Enabled = false;
                    HH4R2comboBox.Enabled = false;
                    HH4R3comboBox.Enabled = false;
                    HH4R4comboBox.Enabled = false;

                    H4R1comboBox.Enabled = false;
                    H4R2comboBox.Enabled = false;
                    H4R3comboBox.Enabled = false;
                    H4R4comboBox.Enabled = false;

                    L4R1comboBox.Enabled = false;
                    L4R2comboBox.Enabled = false;
                    L4R3comboBox.Enabled = false;
                    L4R4comboBox.Enabled = false;

                    LL4R1comboBox.Enabled = false;
                    LL4R2comboBox.Enabled = false;
                    LL4R3comboBox.Enabled = false;
                    LL4R4comboBox.Enabled = false;

                    break;
                // The action and panic groups are enabled again alongside the relays in each
                // non-zero case.
                case 1:
                    // One relay channel enables groupBoxRelay and the twenty channel 1 boxes. The
                    // other channels' boxes keep whatever state they had.
                    groupBoxRelay.Enabled = true;
                    groupBoxActions.Enabled = true;
                    groupBoxPanic.Enabled = true;
                    // The channel 1 boxes form five rows of four: N1, HH1, H1, L1 and LL1, each
                    // with columns R1 to R4.
                    N1R1comboBox.Enabled = true;
                    N1R2comboBox.Enabled = true;
                    N1R3comboBox.Enabled = true;
                    N1R4comboBox.Enabled = true;

                    HH1R1comboBox.Enabled = true;
                    HH1R2comboBox.Enabled = true;
                    HH1R3comboBox.Enabled = true;
                    HH1R4comboBox.Enabled = true;

                    H1R1comboBox.Enabled = true;
                    H1R2comboBox.Enabled = true;
                    H1R3comboBox.Enabled = true;
                    H1R4comboBox.Enabled = true;

                    L1R1comboBox.Enabled = true;
                    L1R2comboBox.Enabled = true;
                    L1R3comboBox.Enabled = true;
                    L1R4comboBox.Enabled = true;

                    LL1R1comboBox.Enabled = true;
                    LL1R2comboBox.Enabled = true;
                    LL1R3comboBox.Enabled = true;
                    LL1R4comboBox.Enabled = true;
                    break;
                // Two relay channels enable the channel 1 and channel 2 boxes. Channels 3 and 4
                // are not touched.
                case 2:
                    groupBoxRelay.Enabled = true;
                    groupBoxActions.Enabled = true;
                    groupBoxPanic.Enabled = true;
                    N1R1comboBox.Enabled = true;
                    N1R2comboBox.Enabled = true;
                    N1R3comboBox.Enabled = true;
                    N1R4comboBox.Enabled = true;

                    HH1R1comboBox.Enabled = true;
                    HH1R2comboBox.Enabled = true;
                    HH1R3comboBox.Enabled = true;
                    HH1R4comboBox.Enabled = true;

                    H1R1comboBox.Enabled = true;
                    H1R2comboBox.Enabled = true;
                    H1R3comboBox.Enabled = true;
                    H1R4comboBox.Enabled = true;

                    L1R1comboBox.Enabled = true;
                    L1R2comboBox.Enabled = true;
                    L1R3comboBox.Enabled = true;
                    L1R4comboBox.Enabled = true;

                    LL1R1comboBox.Enabled = true;
                    LL1R2comboBox.Enabled = true;
                    LL1R3comboBox.Enabled = true;
                    LL1R4comboBox.Enabled = true;

                    // The channel 2 rows repeat the channel 1 rows with the channel digit changed,
                    // N2 through LL2, each with four relay columns.
                    N2R1comboBox.Enabled = true;
                    N2R2comboBox.Enabled = true;
                    N2R3comboBox.Enabled = true;
                    N2R4comboBox.Enabled = true;

                    HH2R1comboBox.Enabled = true;
                    HH2R2comboBox.Enabled = true;
                    HH2R3comboBox.Enabled = true;
                    HH2R4comboBox.Enabled = true;

                    H2R1comboBox.Enabled = true;
                    H2R2comboBox.Enabled = true;
                    H2R3comboBox.Enabled = true;
                    H2R4comboBox.Enabled = true;

                    L2R1comboBox.Enabled = true;
                    L2R2comboBox.Enabled = true;
                    L2R3comboBox.Enabled = true;
                    L2R4comboBox.Enabled = true;

                    LL2R1comboBox.Enabled = true;
                    LL2R2comboBox.Enabled = true;
                    LL2R3comboBox.Enabled = true;
                    LL2R4comboBox.Enabled = true;
                    break;
                // Three relay channels add channel 3 to the first two. The channel 4 boxes are
                // left as the reset set them.
                case 3:
                    groupBoxRelay.Enabled = true;
                    groupBoxActions.Enabled = true;
                    groupBoxPanic.Enabled = true;
                    N1R1comboBox.Enabled = true;
                    N1R2comboBox.Enabled = true;
                    N1R3comboBox.Enabled = true;
                    N1R4comboBox.Enabled = true;

                    HH1R1comboBox.Enabled = true;
                    HH1R2comboBox.Enabled = true;
                    HH1R3comboBox.Enabled = true;
                    HH1R4comboBox.Enabled = true;

                    H1R1comboBox.Enabled = true;
                    H1R2comboBox.Enabled = true;
                    H1R3comboBox.Enabled = true;
                    H1R4comboBox.Enabled = true;

                    L1R1comboBox.Enabled = true;
                    L1R2comboBox.Enabled = true;
                    L1R3comboBox.Enabled = true;
                    L1R4comboBox.Enabled = true;

                    LL1R1comboBox.Enabled = true;
                    LL1R2comboBox.Enabled = true;
                    LL1R3comboBox.Enabled = true;
                    LL1R4comboBox.Enabled = true;

                    N2R1comboBox.Enabled = true;
                    N2R2comboBox.Enabled = true;
                    N2R3comboBox.Enabled = true;
                    N2R4comboBox.Enabled = true;

                    HH2R1comboBox.Enabled = true;
                    HH2R2comboBox.Enabled = true;
                    HH2R3comboBox.Enabled = true;
                    HH2R4comboBox.Enabled = true;

                    H2R1comboBox.Enabled = true;
                    H2R2comboBox.Enabled = true;
                    H2R3comboBox.Enabled = true;
                    H2R4comboBox.Enabled = true;

                    L2R1comboBox.Enabled = true;
                    L2R2comboBox.Enabled = true;
                    L2R3comboBox.Enabled = true;
                    L2R4comboBox.Enabled = true;

                    LL2R1comboBox.Enabled = true;
                    LL2R2comboBox.Enabled = true;
                    LL2R3comboBox.Enabled = true;
                    LL2R4comboBox.Enabled = true;

                    // The channel 3 rows added here are the only difference from case 2.
                    N3R1comboBox.Enabled = true;
                    N3R2comboBox.Enabled = true;
                    N3R3comboBox.Enabled = true;
                    N3R4comboBox.Enabled = true;

                    HH3R1comboBox.Enabled = true;
                    HH3R2comboBox.Enabled = true;
                    HH3R3comboBox.Enabled = true;
                    HH3R4comboBox.Enabled = true;

                    H3R1comboBox.Enabled = true;
                    H3R2comboBox.Enabled = true;
                    H3R3comboBox.Enabled = true;
                    H3R4comboBox.Enabled = true;

                    L3R1comboBox.Enabled = true;
                    L3R2comboBox.Enabled = true;
                    L3R3comboBox.Enabled = true;
                    L3R4comboBox.Enabled = true;

                    LL3R1comboBox.Enabled = true;
                    LL3R2comboBox.Enabled = true;
                    LL3R3comboBox.Enabled = true;
                    LL3R4comboBox.Enabled = true;
                    break;
                // Any count other than 0 to 3 enables relays for all four channels.
                default:
                    // The default adds channel 4, so it enables all eighty relay combo boxes,
                    // twenty per channel.
                    groupBoxRelay.Enabled = true;
                    groupBoxActions.Enabled = true;
                    groupBoxPanic.Enabled = true;
                    N1R1comboBox.Enabled = true;
                    N1R2comboBox.Enabled = true;
                    N1R3comboBox.Enabled = true;
                    N1R4comboBox.Enabled = true;

                    HH1R1comboBox.Enabled = true;
                    HH1R2comboBox.Enabled = true;
                    HH1R3comboBox.Enabled = true;
                    HH1R4comboBox.Enabled = true;

                    H1R1comboBox.Enabled = true;
                    H1R2comboBox.Enabled = true;
                    H1R3comboBox.Enabled = true;
                    H1R4comboBox.Enabled = true;

                    L1R1comboBox.Enabled = true;
                    L1R2comboBox.Enabled = true;
                    L1R3comboBox.Enabled = true;
                    L1R4comboBox.Enabled = true;

                    LL1R1comboBox.Enabled = true;
                    LL1R2comboBox.Enabled = true;
                    LL1R3comboBox.Enabled = true;
                    LL1R4comboBox.Enabled = true;

                    N2R1comboBox.Enabled = true;
                    N2R2comboBox.Enabled = true;
                    N2R3comboBox.Enabled = true;
                    N2R4comboBox.Enabled = true;

                    HH2R1comboBox.Enabled = true;
                    HH2R2comboBox.Enabled = true;
                    HH2R3comboBox.Enabled = true;
                    HH2R4comboBox.Enabled = true;

                    H2R1comboBox.Enabled = true;
                    H2R2comboBox.Enabled = true;
                    H2R3comboBox.Enabled = true;
                    H2R4comboBox.Enabled = true;

                    L2R1comboBox.Enabled = true;
                    L2R2comboBox.Enabled = true;
                    L2R3comboBox.Enabled = true;
                    L2R4comboBox.Enabled = true;

                    LL2R1comboBox.Enabled = true;
                    LL2R2comboBox.Enabled = true;
                    LL2R3comboBox.Enabled = true;
                    LL2R4comboBox.Enabled = true;

                    N3R1comboBox.Enabled = true;
                    N3R2comboBox.Enabled = true;
                    N3R3comboBox.Enabled = true;
                    N3R4comboBox.Enabled = true;

                    HH3R1comboBox.Enabled = true;
                    HH3R2comboBox.Enabled = true;
                    HH3R3comboBox.Enabled = true;
                    HH3R4comboBox.Enabled = true;

                    H3R1comboBox.Enabled = true;
                    H3R2comboBox.Enabled = true;
                    H3R3comboBox.Enabled = true;
                    H3R4comboBox.Enabled = true;

                    L3R1comboBox.Enabled = true;
                    L3R2comboBox.Enabled = true;
                    L3R3comboBox.Enabled = true;
                    L3R4comboBox.Enabled = true;

                    LL3R1comboBox.Enabled = true;
                    LL3R2comboBox.Enabled = true;
                    LL3R3comboBox.Enabled = true;
                    LL3R4comboBox.Enabled = true;

                    // The channel 4 rows, N4 through LL4, are set only in this case.
                    N4R1comboBox.Enabled = true;
                    N4R2comboBox.Enabled = true;
                    N4R3comboBox.Enabled = true;
                    N4R4comboBox.Enabled = true;

                    HH4R1comboBox.Enabled = true;
                    HH4R2comboBox.Enabled = true;
                    HH4R3comboBox.Enabled = true;
                    HH4R4comboBox.Enabled = true;

                    H4R1comboBox.Enabled = true;
                    H4R2comboBox.Enabled = true;
                    H4R3comboBox.Enabled = true;
                    H4R4comboBox.Enabled = true;

                    L4R1comboBox.Enabled = true;
                    L4R2comboBox.Enabled = true;
                    L4R3comboBox.Enabled = true;
                    L4R4comboBox.Enabled = true;

                    LL4R1comboBox.Enabled = true;
                    LL4R2comboBox.Enabled = true;
                    LL4R3comboBox.Enabled = true;
                    LL4R4comboBox.Enabled = true;

                    break;
            }
        }
        /// <summary>
        /// Close goes through the normal form closing sequence, so any FormClosing and FormClosed
        /// handlers still run before the form goes away.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Calls the loadConfiguration method that does all the actual reading.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {           

                // Argument 2 selects a mode inside loadConfiguration, whose meaning is defined
                // there.
                loadConfiguration(2);
            
        }

        /// <summary>
        /// a short routine that reads a line and removes the comments starting with $
        /// </summary>
        private string readLineWithComment()
        {
            // Reads from the shared fileStreamReader, so the reader must already be open and
            // placed on the wanted line.
            string strLine = fileStreamReader.ReadLine();
            // At the end of the stream ReadLine returns null, and the Contains call below then
            // throws. Callers must stop before reading past the last line.
            string strStrippedLine;
            // Only text from the last '$' onwards is removed. For example, "a$b$c" returns "a$b",
            // and "12 $ gain" returns "12 " with its trailing space kept.
            if (strLine.Contains("$") == true)
            {
                // LastIndexOf cannot return -1 here because Contains has already found a '$'. A
                // line that starts with '$' gives a zero-length result.
                strStrippedLine = strLine.Substring(0, strLine.LastIndexOf('$'));
            }
            else
            {
                // Lines without '$' come back unchanged, with any leading and trailing spaces
                // kept.
                strStrippedLine = strLine;
            }
            // Neither branch trims, so callers get the line's surrounding whitespace along with
            // its text.
            return strStrippedLine;
        }

        /// <summary>
        /// Saves the configuration to NameOfFile (as in File-Save)
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Saves to the current NameOfFile without asking for a name, so NameOfFile must
            // already be set.
            saveConfiguration(NameOfFile); 
        }
        
    }
}
