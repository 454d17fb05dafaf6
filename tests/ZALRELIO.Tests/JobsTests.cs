/*
 * Drives the main form through jobs that need no meter attached: saving and reopening settings
 * files, the start-up model dialog, closing with unsaved changes, changing the model, checking
 * limit entries, the table and polynomial tab, the scaling dialogs, the service unlock and the
 * about box. Each test builds a form through Gui.Start or the constructor, works its controls and
 * handlers by name through the Gui helpers, and closes it in a finally block so a failed assertion
 * does not leave a form open. Gui.Answer runs an action and, as the assertions use it, returns the
 * texts of the message boxes raised, answers them with the given button and hands any other dialog
 * to the callback. Several tests change static fields of FormMain or FormPassword, such as saved,
 * unlocked and ModelNumber, which outlive the form, so tests that must undo them do so in finally.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZALRELIO.Tests
{
    /// <summary>The jobs that need no meter.</summary>
    public class JobsTests
    {
        /// <summary>
        /// Shorthand for Gui.Get limited to controls, so the tests read each field of the form by
        /// its name.
        /// </summary>
        static T Field<T>(FormMain main, string name) where T : Control
        {
            return Gui.Get<T>(main, name);
        }

        [Fact]
        public void SettingsFileKeepsEveryFieldAndIgnoresComments()
        {
            // The file is deleted first so the save writes it fresh and the first-line check
            // cannot pass on a file left by an earlier run.
            string file = Path.GetFullPath("round.otk");
            File.Delete(file);
            // Start takes the model digits alone; the default file name checked next is built from
            // them with the NTM prefix and the .otk extension.
            FormMain main = Gui.Start("00020003000");
            try
            {
                Assert.Equal("NTM00020003000.otk", Gui.Get<string>(typeof(FormMain), "NameOfFile"));
                // One field of each kind a settings file stores is moved off its default: text
                // box, numeric up-down, combo boxes and an address box.
                Field<TextBox>(main, "textBoxS2Units").Text = "PSIG";
                Field<NumericUpDown>(main, "numericUpDownHH1").Text = "1.5";
                Field<ComboBox>(main, "HH2R3comboBox").Text = "3";
                Field<ComboBox>(main, "comboBoxFIX").Text = "SCI";
                Field<TextBox>(main, "AddressBox2").Text = "4";
                // Save As is answered by choosing the file, then Yes to the one message box it
                // raises; afterwards plain Save is enabled because the form now holds a file name.
                Gui.Answer(() => Gui.Handle(main, "saveAsToolStripMenuItem_Click"), dialog => Gui.ChooseFile(dialog, file), "Yes");
                Assert.True(Gui.Get<ToolStripMenuItem>(main, "saveToolStripMenuItem").Enabled);
                // The first line holds the model number followed by $MODEL, and each later line is
                // a value, $ and a key; setting HH2R3 to 3 puts 3 in the third of four places of
                // the relay value with - in the others.
                Assert.Equal("NTM00020003000$MODEL", File.ReadLines(file).First());
                Assert.Contains("--3-$RLYHH2", File.ReadLines(file));

                // Save As cancelled writes nothing and keeps the file's name.
                Field<TextBox>(main, "HH1textBox").Text = "130";
                // ChooseFile with null cancels the file dialog, so the edit of HH1 to 130 must not
                // reach the file.
                Gui.Answer(() => Gui.Handle(main, "saveAsToolStripMenuItem_Click"), dialog => Gui.ChooseFile(dialog, null));
                Assert.DoesNotContain("130$HH1", File.ReadLines(file));
                Assert.Equal(file, Field<TextBox>(main, "FileNametextBox").Text);

                Field<TextBox>(main, "HH1textBox").Text = "140";
                // Plain Save asks for no file and writes to the name kept from Save As.
                Gui.Handle(main, "saveToolStripMenuItem_Click");
                Assert.Contains("140$HH1", File.ReadLines(file));
                // The HH1 line is rewritten with a new value and words after its key, so the open
                // below shows that text past the key is skipped; ToArray reads the whole file
                // before WriteAllLines opens it for writing.
                File.WriteAllLines(file, File.ReadLines(file).Select(line => line == "140$HH1" ? "145$HH1 edited by hand" : line).ToArray());

                // Defaults and a different address are loaded first, so every value checked after
                // opening must have come from the file.
                Gui.Call(main, "loadDefaultValues");
                Field<TextBox>(main, "AddressBox2").Text = "1";
                // Open raises no message box, so only the file dialog is answered.
                Gui.Answer(() => Gui.Handle(main, "openToolStripMenuItem_Click"), dialog => Gui.ChooseFile(dialog, file));
                Assert.Equal("145", Field<TextBox>(main, "HH1textBox").Text);
                Assert.Equal("PSIG", Field<TextBox>(main, "textBoxS2Units").Text);
                // The numeric up-down set through Text reads back as the decimal 1.5.
                Assert.Equal(1.5m, Field<NumericUpDown>(main, "numericUpDownHH1").Value);
                Assert.Equal("3", Field<ComboBox>(main, "HH2R3comboBox").Text);
                Assert.Equal("SCI", Field<ComboBox>(main, "comboBoxFIX").Text);
                Assert.Equal("4", Field<TextBox>(main, "AddressBox2").Text);
            }
            finally
            {
                // Closing in finally also covers the case where an assertion above failed.
                Gui.Close(main);
            }
        }

        [Fact]
        public void StartDialogOpensAFileAndShowsAgainWhenTheChoiceIsCancelled()
        {
            // A copy of the checked-in start.otk is placed in the working directory so the file
            // dialog can be given its full path.
            string file = Path.GetFullPath("start.otk");
            File.WriteAllLines(file, File.ReadAllLines(Path.Combine(Gui.Root, "tests/ZALRELIO.Tests/start.otk")));
            int shown = 0;
            FormMain main = null;
            // The constructor itself shows the model dialog; the callback presses Open in it, then
            // cancels the first file dialog and chooses the file in the second.
            Gui.Answer(() => main = new FormMain(), dialog =>
            {
                if (dialog is FormModel)
                {
                    shown++;
                    Gui.Handle(dialog, "openToolStripMenuItem_Click");
                }
                else
                {
                    // shown is 1 at the first file dialog, so that one is cancelled, and the model
                    // dialog must be shown a second time for the file to be chosen.
                    Gui.ChooseFile(dialog, shown == 1 ? null : file);
                }
            });
            try
            {
                // Two showings prove the model dialog came back after the cancelled choice.
                Assert.Equal(2, shown);
                // The model number and HH3 limit come from the file, and the channel groups follow
                // that model: C31 enabled, C41 not.
                Assert.Equal("NTM01030002000", Field<TextBox>(main, "modelNumbertextBox").Text);
                Assert.Equal("150", Field<TextBox>(main, "HH3textBox").Text);
                Assert.True(Field<GroupBox>(main, "C31").Enabled);
                Assert.False(Field<GroupBox>(main, "C41").Enabled);
            }
            finally
            {
                Gui.Close(main);
            }
        }

        [Fact]
        public void ClosingWithUnsavedChangesAsksToSave()
        {
            string file = Path.GetFullPath("closing.otk");
            File.Delete(file);
            FormMain main = Gui.Start("00020003000");
            // A key press on the form comes before the close, and the close then asks the save
            // question that the test checks.
            Gui.Call(main, "FormKeyDown", main, new KeyEventArgs(Keys.A));
            // Cancel to the save question stops the close, so the form is still alive.
            Assert.Equal(new[] { "Save changes to file before exit?" }, Gui.Answer(main.Close, null, "Cancel"));
            Assert.False(main.IsDisposed);
            // Yes saves through a file dialog before the form closes, so the form ends disposed
            // and the file exists; the test has no finally block.
            Gui.Answer(main.Close, dialog => Gui.ChooseFile(dialog, file), "Yes");
            Assert.True(main.IsDisposed);
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void ModelNumberMenuAppliesTheNewModel()
        {
            FormMain main = Gui.Start("00020003000");
            try
            {
                string shownDigit = null;
                // The callback records the digit the dialog shows for the current model before
                // choosing the new one.
                Gui.Answer(() => Gui.Handle(main, "modelNumberToolStripMenuItem_Click"), dialog =>
                {
                    shownDigit = ((FormModel)dialog).comboBoxModel7.Text;
                    Gui.ChooseModel((FormModel)dialog, "01040005000");
                });
                Assert.Equal("2", shownDigit);
                // Applying the new model updates the model box, enables the matching channel and
                // analog output groups and sets the character delay.
                Assert.Equal("NTM01040005000", Field<TextBox>(main, "modelNumbertextBox").Text);
                Assert.True(Field<GroupBox>(main, "C41").Enabled);
                Assert.True(Field<GroupBox>(main, "groupBoxDAC3").Enabled);
                Assert.False(Field<GroupBox>(main, "groupBoxDAC4").Enabled);
                Assert.Equal("5", Gui.Get<ToolStripComboBox>(main, "toolStripComboBoxCharacterDelay").Text);

                // Before any model is set the dialog opens empty; a model without analog outputs enables none.
                Gui.Set(typeof(FormMain), "ModelNumber", "");
                // With the static model cleared, the dialog is given a model for which neither the
                // first analog output group nor the first PID group is enabled.
                Gui.Answer(() => Gui.Handle(main, "modelNumberToolStripMenuItem_Click"), dialog => Gui.ChooseModel((FormModel)dialog, "00020000000"));
                Assert.Equal("NTM00020000000", Field<TextBox>(main, "modelNumbertextBox").Text);
                Assert.False(Field<GroupBox>(main, "groupBoxDAC1").Enabled);
                Assert.False(Field<GroupBox>(main, "groupBoxPID1").Enabled);
            }
            finally
            {
                Gui.Close(main);
            }
        }

        [Fact]
        public void LimitEntriesAreCheckedWhenLeft()
        {
            // The prompt log beside the program is deleted so the test sees only what this run
            // writes; it is deleted again in finally.
            string prompts = Path.Combine(Application.StartupPath, "GUIprompt.xml");
            File.Delete(prompts);
            FormMain main = Gui.Start("00020003000");
            try
            {
                TabPage tabPageCommunication = Gui.Get<TabPage>(main, "tabPageCommunication");
                // 120 lies above the default HH1 of 100, so leaving H1 breaks the HH > H order and
                // raises the message.
                Field<TextBox>(main, "H1textBox").Text = "120";
                Assert.Equal(new[] { "Limits need to assigned as follows:\nHH > H > L > LL" }, Gui.Answer(() => Gui.Handle(main, "H1textBox_LostFocus")));
                // The entry is put back to 20, the Communication tab's image index turns to 1
                // while the error stands, and the error is logged to GUIprompt.xml.
                Assert.Equal("20", Field<TextBox>(main, "H1textBox").Text);
                Assert.Equal(1, tabPageCommunication.ImageIndex);
                Assert.Contains("Limit Error", File.ReadAllText(prompts));

                // A non-number in LL2 is replaced by 0 without a message box.
                Field<TextBox>(main, "LL2textBox").Text = "x";
                // saved is set to true first so that the check below shows leaving the box clears
                // it.
                Gui.Set(typeof(FormMain), "saved", true);
                Assert.Empty(Gui.Answer(() => Gui.Handle(main, "LL2textBox_LostFocus")));
                Assert.Equal("0", Field<TextBox>(main, "LL2textBox").Text);
                // With the limits in order again the tab's image index returns to 0.
                Assert.Equal(0, tabPageCommunication.ImageIndex);
                Assert.False(Gui.Get<bool>(typeof(FormMain), "saved"));

                // A limit left empty, as a settings file can leave it, counts as 0 when HH is checked against it.
                Field<TextBox>(main, "H1textBox").Text = "";
                Field<TextBox>(main, "HH1textBox").Text = "50";
                Assert.Equal(new[] { "Limits need to assigned as follows:\nHH > H > L > LL" }, Gui.Answer(() => Gui.Handle(main, "HH1textBox_LostFocus")));
                // The refused HH1 entry is set to 0 after the message.
                Assert.Equal("0", Field<TextBox>(main, "HH1textBox").Text);

                TextBox box = Field<TextBox>(main, "textBoxDL1");
                KeyEventArgs letter = new KeyEventArgs(Keys.A);
                // The error box opens once the key is handled, and the key is not typed.
                Assert.Equal(new[] { "Field Must Contain a Number." }, Gui.Answer(() => { Gui.Call(main, "DisplayTextBox_KeyDown", box, letter); Application.DoEvents(); }));
                Assert.True(letter.SuppressKeyPress);
                // A digit and the Delete key pass without a message.
                foreach (Keys key in new[] { Keys.D7, Keys.Delete })
                {
                    Assert.Empty(Gui.Answer(() => { Gui.Call(main, "DisplayTextBox_KeyDown", box, new KeyEventArgs(key)); Application.DoEvents(); }));
                }

                // Changing the combo box text alone raises the warning; no handler is called by
                // name.
                var warning = Gui.Answer(() => Field<ComboBox>(main, "CH2LIMcomboBox").Text = "OFF");
                Assert.StartsWith("It is recommended that limit checking be enabled.", warning.Single());
            }
            finally
            {
                Gui.Close(main);
                File.Delete(prompts);
            }
        }

        [Fact]
        public void TableAndPolyTabFollowsTheCharacterizations()
        {
            FormMain main = Gui.Start("00040003000");
            try
            {
                TabControl tabs = Field<TabControl>(main, "tabControlMeterSettings");
                TabPage tablePoly = Gui.Get<TabPage>(main, "tabPageTableAndPoly");
                // The tab order is recorded before the table and poly tab appears, to check later
                // that it is inserted without moving the other tabs.
                string[] others = tabs.TabPages.Cast<TabPage>().Select(page => page.Name).ToArray();
                // One channel set to a user table and another to a user polynomial is what makes
                // the tab appear.
                Field<ComboBox>(main, "CH3LcomboBox").Text = "USER TABLE";
                Field<ComboBox>(main, "CH2LcomboBox").Text = "USER POLY";
                tabs.SelectedTab = tablePoly;
                // The tab is placed just before the analog outputs tab.
                Assert.Equal(tabs.TabPages.IndexOf(Gui.Get<TabPage>(main, "tabPageAnalogOutputs")) - 1, tabs.TabPages.IndexOf(tablePoly));
                Assert.Equal(others, tabs.TabPages.Cast<TabPage>().Select(page => page.Name).Where(name => name != "tabPageTableAndPoly"));
                // Channel 1, set to neither, gets no visible checkbox; channel 2 starts checked,
                // so only the polynomial group is enabled.
                Assert.False(Field<CheckBox>(main, "checkBoxChannel1").Visible);
                Assert.True(Field<CheckBox>(main, "checkBoxChannel2").Checked);
                Assert.True(Field<GroupBox>(main, "UserPolygroupBox").Enabled);
                Assert.False(Field<GroupBox>(main, "UserTablegroupBox").Enabled);

                // The channel checkboxes allow one choice at a time: checking 3 unchecks 2 and
                // moves the enabled group to the table.
                Field<CheckBox>(main, "checkBoxChannel3").Checked = true;
                Assert.False(Field<CheckBox>(main, "checkBoxChannel2").Checked);
                Assert.True(Field<GroupBox>(main, "UserTablegroupBox").Enabled);
                Assert.False(Field<GroupBox>(main, "UserPolygroupBox").Enabled);

                Field<ComboBox>(main, "CH3LcomboBox").Text = "LINEAR";
                Field<ComboBox>(main, "CH2LcomboBox").Text = "SQUARE ROOT";
                // With no user table or polynomial left the tab is removed and the recorded order
                // returns.
                Assert.Equal(others, tabs.TabPages.Cast<TabPage>().Select(page => page.Name));
            }
            finally
            {
                Gui.Close(main);
            }
        }

        [Fact]
        public void ScalingWorksOutScaleAndOffset()
        {
            FormMain main = Gui.Start("00020003000");
            try
            {
                // Inputs 4 to 20 onto 0 to 100: scale 6.25, offset -25.
                var messages = Gui.Answer(() => Gui.Handle(main, "calculateButton2_Click"), dialog =>
                {
                    // Equal low and high inputs are refused with a message and the dialog stays
                    // open; with high 20 the mapping onto 0 to 100 gives scale 100 / (20 - 4) =
                    // 6.25 and offset 0 - 4 × 6.25 = -25.
                    Gui.Get<TextBox>(dialog, "textBoxInLow").Text = "4";
                    Gui.Get<TextBox>(dialog, "textBoxInHi").Text = "4";
                    Gui.Handle(dialog, "buttonOK_Click");
                    Gui.Get<TextBox>(dialog, "textBoxInHi").Text = "20";
                    Gui.Handle(dialog, "buttonOK_Click");
                });
                Assert.Equal(new[] { "Input low and input high must differ." }, messages);
                Assert.Equal("6.25", Field<TextBox>(main, "scale2Box").Text);
                Assert.Equal("-25", Field<TextBox>(main, "offset2Box").Text);

                // Output 1 in 4 to 20 onto 10 to 50 of the default 0 to 100 input: scale 0.4, offset 10.
                Gui.Answer(() => Gui.Handle(main, "buttonDacScale1_Click"), dialog =>
                {
                    // Only the output range is changed: (50 - 10) / (100 - 0) = 0.4 for the scale,
                    // and output 10 at input 0 gives the offset 10.
                    Gui.Get<TextBox>(dialog, "textBoxOutLow").Text = "10";
                    Gui.Get<TextBox>(dialog, "textBoxOutHi").Text = "50";
                    Gui.Handle(dialog, "buttonOK_Click");
                });
                Assert.Equal("0.4", Field<TextBox>(main, "textBoxDSCALE1").Text);
                Assert.Equal("10", Field<TextBox>(main, "textBoxDOFFSET1").Text);
                // The chosen output high is kept in the static DacTop1 of FormMain.
                Assert.Equal("50", Gui.Get<string>(typeof(FormMain), "DacTop1"));
            }
            finally
            {
                Gui.Close(main);
            }
        }

        [Fact]
        public void ServiceUnlockRefusesEveryPasswordTheProjectDoesNotHold()
        {
            FormMain main = Gui.Start("00020003000");
            // Control+Alt+U on the form opens the password dialog.
            KeyEventArgs unlock = new KeyEventArgs(Keys.U | Keys.Control | Keys.Alt);
            try
            {
                // With no service password set on FormPassword, the typed word is refused, the
                // model number stays read-only and the static unlocked flag stays false.
                Gui.Answer(() => Gui.Call(main, "FormKeyDown", main, unlock), dialog =>
                {
                    Gui.Get<TextBox>(dialog, "textBoxPassword").Text = "service";
                    Gui.Handle(dialog, "buttonOK_Click");
                });
                Assert.True(Field<TextBox>(main, "modelNumbertextBox").ReadOnly);
                Assert.False(Gui.Get<bool>(typeof(FormMain), "unlocked"));

                // Giving FormPassword a service password lets the same entry unlock the model
                // number.
                Gui.Set(typeof(FormPassword), "servicePassword", "service");
                Gui.Answer(() => Gui.Call(main, "FormKeyDown", main, unlock), dialog =>
                {
                    Gui.Get<TextBox>(dialog, "textBoxPassword").Text = "service";
                    Gui.Handle(dialog, "buttonOK_Click");
                });
                Assert.False(Field<TextBox>(main, "modelNumbertextBox").ReadOnly);
                Assert.True(Gui.Get<bool>(typeof(FormMain), "unlocked"));
            }
            finally
            {
                // The static password and both unlocked flags are put back so later tests start
                // locked.
                Gui.Set(typeof(FormPassword), "servicePassword", null);
                Gui.Set(typeof(FormMain), "unlocked", false);
                FormPassword.unlocked = false;
                Gui.Close(main);
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndAddressesDropAsterisks()
        {
            FormMain main = Gui.Start("00020003000");
            try
            {
                string version = null;
                // The about dialog is closed from the callback after its version label is read, so
                // Answer can return.
                Gui.Answer(() => Gui.Handle(main, "aboutToolStripMenuItem_Click"), dialog =>
                {
                    version = Gui.Get<Label>(dialog, "labelVersion").Text;
                    dialog.Close();
                });
                Assert.Equal("VALVOBEX NTM GUI V1.01", version);
                // Asterisks typed into an address box are removed as the text is set.
                Field<TextBox>(main, "AddressBox2").Text = "*1*2";
                Assert.Equal("12", Field<TextBox>(main, "AddressBox2").Text);
                // Help opens the manual by this name from the working directory.
                Assert.True(File.Exists("VALVOBEX NTM GUI Help.pdf"));
            }
            finally
            {
                Gui.Close(main);
            }
        }
    }
}
