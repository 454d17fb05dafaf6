/*
 * Drives the main form against a meter answering on COM1, started for each test by a Meter whose
 * Received list holds the commands the form sent. Connect builds a form with address and password,
 * the test button must succeed before the meter jobs are enabled, and Upload sends the Settings
 * table and resets the form so a later download must bring every value back from the meter. Garble
 * puts noise on the line before a command, and Calibrate scripts the two-point dialogs that input
 * and output calibration share. Each form is closed in finally inside the using block, before its
 * meter is disposed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZALRELIO.Tests
{
    /// <summary>The jobs that talk to the meter, against its stand-in on COM1.</summary>
    public class MeterTests
    {
        // Settings away from every default, by field: channels 1 and 2, then the meter's own.
        static readonly Dictionary<string, string> Settings = new Dictionary<string, string>
        {
            { "CH1ScomboBox", "FLOW" }, { "CH2TUNITcomboBox", "MIN" }, { "CH1PEAKcomboBox", "PEAK" },
            { "textBoxS1Units", "PSIG" }, { "textBoxS2Units", "GPM" },
            { "HH1textBox", "150" }, { "H1textBox", "120" }, { "L1textBox", "10" }, { "LL1textBox", "5" },
            { "UR2textBox", "-5" }, { "OR2textBox", "95" }, { "textBoxDL1", "2" }, { "textBoxDH1", "98" },
            { "numericUpDownHH1", "1.5" }, { "numericUpDownLL2", "0.3" },
            { "textBoxMHH1", "TOO HIGH" }, { "textBoxMUNDERRANGE2", "UNDER" }, { "textBoxMOVERRANGED1", "OVR" },
            { "HH1R1comboBox", "1" }, { "HH1R4comboBox", "4" }, { "N2R2comboBox", "2" },
            { "HH1CMDtextBox", "S2STOP" }, { "PANIC2CMDtextBox", "S3RUN" },
            { "scale1Box", "2.5" }, { "offset1Box", "-1" }, { "textBoxDSCALE1", "3" }, { "textBoxDOFFSET2", "0.5" },
            { "comboBoxFIX", "3" }, { "CHPOLLcomboBox", "ON" }, { "comboBoxResponse", "NET" },
            { "numericUpDownIDelay", "7" }, { "numericUpDownStimer", "2.5" },
        };

        /// <summary>
        /// Builds a form for the same model each time and fills the address and password the test
        /// button sends; by default address 1 and a cleared password box.
        /// </summary>
        static FormMain Connect(string address = "1", string password = "")
        {
            FormMain main = Gui.Start("00020003000");
            Gui.Get<TextBox>(main, "AddressBox1").Text = address;
            Gui.Get<TextBox>(main, "currentPasswordTextBox").Text = password;
            return main;
        }

        static T Field<T>(FormMain main, string name) where T : Control
        {
            return Gui.Get<T>(main, name);
        }

        /// <summary>Leaves "S1" on the meter's line, as noise would, so that its next command is rejected once.</summary>
        static void Garble(FormMain main)
        {
            // The form's own port is borrowed, opened for the write and closed again so the form
            // finds it as it left it; the 200 ms pause lets the write finish before the close.
            System.IO.Ports.SerialPort port = Gui.Get<System.IO.Ports.SerialPort>(main, "serialPort1");
            port.PortName = "COM1";
            port.Open();
            port.Write("S1");
            System.Threading.Thread.Sleep(200);
            port.Close();
        }

        [Fact]
        public void TestAtTheRightAddressEnablesTheMeterJobs()
        {
            using (new Meter())
            {
                FormMain main = Connect();
                try
                {
                    // The port list holds the single entry 1.
                    Assert.Equal(new[] { "1" }, Field<ComboBox>(main, "portBox").Items.Cast<string>());
                    // A valid answer enables download, upload, recalibration and the calibrate
                    // menu, and fills in the firmware revision the meter reports.
                    Assert.Equal(new[] { "Meter response valid." }, Gui.Answer(() => Gui.Handle(main, "testbutton_Click")));
                    Assert.True(Field<Button>(main, "downloadButton").Enabled);
                    Assert.True(Field<Button>(main, "uploadButton").Enabled);
                    Assert.True(Field<CheckBox>(main, "recalibrate1CheckBox").Enabled);
                    Assert.True(Gui.Get<ToolStripMenuItem>(main, "calibrateToolStripMenuItem").Enabled);
                    Assert.Equal("1.02", Field<TextBox>(main, "firmwareRevisiontextBox").Text);
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        [Fact]
        public void TestRefusesAWrongAddressAndAMissingPassword()
        {
            // The meter holds a password, so the test button fails until the form sends it.
            using (new Meter("--password", "secret"))
            {
                FormMain main = Connect("7");
                try
                {
                    // At address 7 the form asks whether the meter has a different address; No
                    // leaves the meter jobs disabled.
                    var messages = Gui.Answer(() => Gui.Handle(main, "testbutton_Click"), null, "No");
                    Assert.Equal("Does the meter have a different address", messages[0]);
                    Assert.False(Field<Button>(main, "downloadButton").Enabled);

                    Field<TextBox>(main, "AddressBox1").Text = "1";
                    // At the right address but with no password the meter's answer is refused with
                    // the password hint.
                    messages = Gui.Answer(() => Gui.Handle(main, "testbutton_Click"));
                    Assert.Equal(new[] { "ERROR: Meter response invalid.\r\nCheck password." }, messages);
                    Assert.False(Field<Button>(main, "downloadButton").Enabled);

                    Field<TextBox>(main, "currentPasswordTextBox").Text = "secret";
                    Assert.Equal(new[] { "Meter response valid." }, Gui.Answer(() => Gui.Handle(main, "testbutton_Click")));

                    // The password sent again after one rejection unlocks the meter.
                    Garble(main);
                    // Checking recalibrate reads gain 1 from the meter despite the garbled first
                    // try, with no message box.
                    Assert.Empty(Gui.Answer(() => Field<CheckBox>(main, "recalibrate1CheckBox").Checked = true));
                    Assert.Equal("1", Field<TextBox>(main, "GACO1Box").Text);
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        /// <summary>Tests the meter, uploads the settings above to it, then clears the form.</summary>
        static void Upload(FormMain main, Meter meter)
        {
            // The meter is tested first because upload is only enabled after a valid answer.
            Gui.Answer(() => Gui.Handle(main, "testbutton_Click"));
            foreach (var setting in Settings)
            {
                // Field<Control> sets Text on any control, so combo boxes and numeric up-downs
                // take their values through Text too.
                Field<Control>(main, setting.Key).Text = setting.Value;
            }
            // Upload asks for confirmation, answered Yes, and its last message reports completion.
            var messages = Gui.Answer(() => Gui.Handle(main, "uploadButton_Click"), null, "Yes");
            Assert.Equal("Upload Complete.", messages.Last());
            // Each command is S, the address 1, the setting's key and its value: the 1.5 delay
            // goes as 15, relays 1 and 4 of HH1 as 1--4, and the 2.5 timer as 25.
            Assert.Contains("S1HH1150", meter.Received);
            Assert.Contains("S1DLYHH115", meter.Received);
            Assert.Contains("S1RLYHH11--4", meter.Received);
            Assert.Contains("S1MSGHH1TOO HIGH", meter.Received);
            Assert.Contains("S1UR2-5", meter.Received);
            Assert.Contains("S1STIMER25", meter.Received);
            // No HH3 command is sent for this model.
            Assert.DoesNotContain(meter.Received, line => line.StartsWith("S1HH3"));
            // Defaults are reloaded so a download must restore every value from the meter.
            Gui.Call(main, "loadDefaultValues");
        }

        [Fact]
        public void DownloadGivesBackWhatUploadSent()
        {
            using (Meter meter = new Meter())
            {
                FormMain main = Connect();
                try
                {
                    // Upload checks the form before sending: an empty display limit and then L1
                    // above H1 each stop it with a message, and the meter has received nothing.
                    Field<TextBox>(main, "textBoxDL3").Text = "";
                    Assert.Equal(new[] { "Field Must Contain a Number." }, Gui.Answer(() => Gui.Handle(main, "uploadButton_Click")));
                    Field<TextBox>(main, "textBoxDL3").Text = "0";
                    Field<TextBox>(main, "L1textBox").Text = "130";
                    Assert.Equal(new[] { "HH limit must be greater than H limit which must be greater than L limit which must greater than LL limit." },
                        Gui.Answer(() => Gui.Handle(main, "uploadButton_Click")));
                    Assert.Empty(meter.Received);

                    Upload(main, meter);
                    // After Upload the form holds the default HH1 of 100, so the loop below proves
                    // the values came back from the meter.
                    Assert.Equal("100", Field<TextBox>(main, "HH1textBox").Text);
                    Assert.Equal("Download Complete.", Gui.Answer(() => Gui.Handle(main, "downloadButton_Click")).Last());
                    foreach (var setting in Settings)
                    {
                        // The key is joined to both sides so a failing assertion names the field.
                        Assert.Equal(setting.Key + "=" + setting.Value, setting.Key + "=" + Field<Control>(main, setting.Key).Text);
                    }
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        [Fact]
        public void DownloadFromFirmware101ReadsTheListings()
        {
            // The meter reports firmware 1.01; the download must still restore the uploaded values
            // and fill the equation boxes, whose tab-separated text is checked exactly.
            using (Meter meter = new Meter("--firmware", "1.01"))
            {
                FormMain main = Connect();
                try
                {
                    Upload(main, meter);
                    Assert.Equal("Download Complete.", Gui.Answer(() => Gui.Handle(main, "downloadButton_Click")).Last());
                    Assert.Equal("1.01", Field<TextBox>(main, "firmwareRevisiontextBox").Text);
                    Assert.Equal("PSIG", Field<TextBox>(main, "textBoxS1Units").Text);
                    Assert.Equal("GPM", Field<TextBox>(main, "textBoxS2Units").Text);
                    Assert.Equal("TOO HIGH", Field<TextBox>(main, "textBoxMHH1").Text);
                    Assert.Equal("UNDER", Field<TextBox>(main, "textBoxMUNDERRANGE2").Text);
                    Assert.Equal("OVR", Field<TextBox>(main, "textBoxMOVERRANGED1").Text);
                    Assert.Equal(1.5m, Field<NumericUpDown>(main, "numericUpDownHH1").Value);
                    Assert.Equal("4", Field<ComboBox>(main, "HH1R4comboBox").Text);
                    // HH1R2 was never set, so it reads back as -.
                    Assert.Equal("-", Field<ComboBox>(main, "HH1R2comboBox").Text);
                    Assert.Equal("S3RUN", Field<TextBox>(main, "PANIC2CMDtextBox").Text);
                    Assert.Equal("\t2.5\t*\tX\t+\t-1", Field<TextBox>(main, "EQNCH1textBox").Text);
                    Assert.Equal("\t150", Field<TextBox>(main, "EQNHH1textBox").Text);
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        [Fact]
        public void SettingsSavedAfterTestOpenAgain()
        {
            string file = Path.GetFullPath("tested.otk");
            File.Delete(file);
            using (new Meter())
            {
                FormMain main = Connect();
                try
                {
                    // The meter is tested before the save, as the test name says.
                    Gui.Answer(() => Gui.Handle(main, "testbutton_Click"));
                    Field<TextBox>(main, "HH1textBox").Text = "150";
                    Gui.Answer(() => Gui.Handle(main, "saveAsToolStripMenuItem_Click"), dialog => Gui.ChooseFile(dialog, file), "Yes");
                    Gui.Call(main, "loadDefaultValues");
                    // The interval delay is changed after defaults, and opening the file puts back
                    // the saved 0.
                    Field<NumericUpDown>(main, "numericUpDownIDelay").Text = "9";
                    Gui.Answer(() => Gui.Handle(main, "openToolStripMenuItem_Click"), dialog => Gui.ChooseFile(dialog, file));
                    Assert.Equal("0", Field<NumericUpDown>(main, "numericUpDownIDelay").Text);
                    Assert.Equal("150", Field<TextBox>(main, "HH1textBox").Text);
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        /// <summary>Takes both points of an open FormInitCal: Low and High with the actual values, then OK.</summary>
        static void Calibrate(Form dialog, string low, string high, string inputs = null)
        {
            // When an inputs file is given, the reading the meter will return is written to it
            // before each point is taken.
            if (inputs != null)
            {
                File.WriteAllText(inputs, low);
            }
            // Each point is taken from the meter first and its actual value typed after; OK then
            // works out the new gain and offset.
            Gui.Handle(dialog, "buttonLow_Click");
            Gui.Get<TextBox>(dialog, "textBoxActLow").Text = low;
            if (inputs != null)
            {
                File.WriteAllText(inputs, high);
            }
            Gui.Handle(dialog, "buttonHigh_Click");
            Gui.Get<TextBox>(dialog, "textBoxActHigh").Text = high;
            Gui.Handle(dialog, "buttonOK_Click");
        }

        [Fact]
        public void InputCalibrationReadsTheChannelAndWritesGainAndOffset()
        {
            // The meter reads the channel input from this file, starting at 0.
            string inputs = Path.GetFullPath("inputs.txt");
            File.WriteAllText(inputs, "0");
            using (Meter meter = new Meter("--inputs", inputs))
            {
                FormMain main = Connect();
                try
                {
                    Garble(main);
                    Assert.Empty(Gui.Answer(() => Field<CheckBox>(main, "recalibrate1CheckBox").Checked = true));
                    Assert.Equal("1", Field<TextBox>(main, "GACO1Box").Text);
                    Assert.Equal("0", Field<TextBox>(main, "OFCO1Box").Text);

                    // From gain 2, offset 1: raw 2 reads 2 where 0 is wanted, raw 52 reads 52 where
                    // 100 is, so k = 2, gain 4, offset 0 + (1 - 2) * 2 = -2.
                    Field<TextBox>(main, "GACO1Box").Text = "2";
                    Field<TextBox>(main, "OFCO1Box").Text = "1";
                    // Both points are read from the meter with the S1READ1 command.
                    Gui.Answer(() => Gui.Handle(main, "calibrateButton1_Click"), dialog => Calibrate(dialog, "2", "52", inputs));
                    Assert.Contains("S1READ1", meter.Received);
                    Assert.Equal("4", Field<TextBox>(main, "GACO1Box").Text);
                    Assert.Equal("-2", Field<TextBox>(main, "OFCO1Box").Text);

                    Field<TextBox>(main, "GACO1Box").Text = "2";
                    Field<TextBox>(main, "OFCO1Box").Text = "1";
                    // The menu route also sends the results to the meter, gain, offset and then
                    // WRITE, as its last three commands.
                    Gui.Answer(() => Gui.Handle(main, "channel1ToolStripMenuItem_Click"), dialog => Calibrate(dialog, "2", "52", inputs));
                    Assert.Equal(new[] { "S1GACO14", "S1OFCO1-2", "S1WRITE" }, meter.Received.Skip(meter.Received.Length - 3));
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        [Fact]
        public void OutputCalibrationDrivesTheOutputAndWorksOutGainAndOffset()
        {
            using (Meter meter = new Meter())
            {
                FormMain main = Connect();
                try
                {
                    // Checking the output calibration box reads gain 1 and offset 0 into the form.
                    Field<CheckBox>(main, "checkBoxDac1Cal").Checked = true;
                    Assert.Equal("1", Field<TextBox>(main, "DacTextBox").Text);
                    Assert.Equal("0", Field<TextBox>(main, "textBoxDacOfco1").Text);

                    // From gain 2, offset 1 the ammeter shows 4 and 20.4 for 4 and 20 wanted:
                    // k = 16 / 16.4, gain 2k, offset 1 + 2 * 4 - 2k * 4 = 9 - 8k.
                    Field<TextBox>(main, "DacTextBox").Text = "2";
                    Field<TextBox>(main, "textBoxDacOfco1").Text = "1";
                    // The dialog drives output 1 to 4 and to 20, each sent with two decimals.
                    Gui.Answer(() => Gui.Handle(main, "buttonDacCal1_Click"), dialog => Calibrate(dialog, "4", "20.4"));
                    Assert.Contains("S1DOUT14.00", meter.Received);
                    Assert.Contains("S1DOUT120.00", meter.Received);
                    // Compared to six places, since 16 / 16.4 = 0.975609... does not end.
                    Assert.Equal(2 * 16 / 16.4, double.Parse(Field<TextBox>(main, "DacTextBox").Text), 6);
                    Assert.Equal(9 - 8 * 16 / 16.4, double.Parse(Field<TextBox>(main, "textBoxDacOfco1").Text), 6);
                }
                finally
                {
                    Gui.Close(main);
                }
            }
        }

        [Fact]
        public void ResetDefaultTerminalAndDebugReachTheMeter()
        {
            // The debug log beside the program is deleted so the check sees only this run's
            // commands.
            string debugLog = Path.Combine(Application.StartupPath, "debug.txt");
            File.Delete(debugLog);
            using (Meter meter = new Meter())
            {
                FormMain main = Connect();
                try
                {
                    // With debug On, the reset command is also written to debug.txt.
                    Field<ComboBox>(main, "ComboBoxDebug").Text = "On";
                    Gui.Handle(main, "resetMeterToolStripMenuItem_Click");
                    Assert.Contains("S1RESET", meter.Received);
                    Assert.Contains("S1RESET", File.ReadAllLines(debugLog));
                    Field<ComboBox>(main, "ComboBoxDebug").Text = "Off";

                    Gui.Handle(main, "defaultMeterToolStripMenuItem_Click");
                    Assert.Contains("S1DEFAULT", meter.Received);

                    string shown = null;
                    Gui.Answer(() => Gui.Handle(main, "terminalToolStripMenuItem_Click"), terminal =>
                    {
                        Gui.Get<TextBox>(terminal, "textBoxCommand").Text = "HH1";
                        Gui.Handle(terminal, "buttonSend_Click");
                        TextBox output = Gui.Get<TextBox>(terminal, "textBoxOutput");
                        // The loop pumps messages every 100 ms, at most 30 times, until the * that
                        // closes the reply shows in the output.
                        for (int i = 0; i < 30 && !output.Text.Contains("*"); i++)
                        {
                            System.Threading.Thread.Sleep(100);
                            Application.DoEvents();
                        }
                        shown = output.Text;
                        terminal.Close();
                    });
                    // The output shows the sent command with its address prefix, the reply 100 and
                    // the closing *.
                    Assert.Equal("S1HH1\r\n100\r\n*", shown);
                }
                finally
                {
                    // Debug is turned off again in case an assertion failed while it was on.
                    Field<ComboBox>(main, "ComboBoxDebug").Text = "Off";
                    Gui.Close(main);
                    File.Delete(debugLog);
                }
            }
        }
    }
}
