/*
 * Starts the main form under test through the model dialog and checks what it enables. The first
 * test passes a model code to Gui.Start and checks the shown model number, which channel, relay
 * and output groups are enabled, and the tab count. The second test builds FormMain directly and
 * clicks OK on the dialog with nothing filled in, then closes it. It counts every showing of the
 * dialog and checks the one message, that the dialog did not come back, and the static close flag.
 */
using System.Windows.Forms;
using Xunit;

namespace ZALRELIO.Tests
{
    public class StartTests
    {
        [Fact]
        public void ModelDialogEnablesWhatTheModelNames()
        {
            // Digit 4 = '2': two channels; digit 8 = '3': relays, outputs 1 and 2.
            FormMain main = Gui.Start("00020003000");
            try
            {
                // The form shows the code with "NTM" in front of it.
                Assert.Equal("NTM00020003000", Gui.Get<TextBox>(main, "modelNumbertextBox").Text);
                Assert.True(Gui.Get<ComboBox>(main, "CH2ScomboBox").Enabled);
                Assert.True(Gui.Get<GroupBox>(main, "C21").Enabled);
                // With two channels, the group for a third stays disabled.
                Assert.False(Gui.Get<GroupBox>(main, "C31").Enabled);
                Assert.True(Gui.Get<GroupBox>(main, "groupBoxRelay").Enabled);
                Assert.True(Gui.Get<GroupBox>(main, "groupBoxDAC2").Enabled);
                Assert.False(Gui.Get<GroupBox>(main, "groupBoxDAC3").Enabled);
                Assert.Equal(9, Gui.Get<TabControl>(main, "tabControlMeterSettings").TabCount);
                System.Console.WriteLine("cwd=" + System.IO.Directory.GetCurrentDirectory() + " startup=" + Application.StartupPath);
            }
            finally
            {
                Gui.Close(main);
            }
        }

        [Fact]
        public void ClosingTheModelDialogAfterAnIncompleteModelEndsTheProgram()
        {
            int shown = 0;
            FormMain main = null;
            // Gui.Answer runs the constructor, passes each shown dialog to the callback, and
            // returns the message texts, which are checked below.
            var messages = Gui.Answer(() => main = new FormMain(), dialog =>
            {
                shown++;
                // Should the dialog show again, it is left through Exit.
                dialog.VisibleChanged += (sender, e) =>
                {
                    // VisibleChanged also fires when the dialog hides, so only a fresh showing is
                    // counted.
                    if (dialog.Visible)
                    {
                        shown++;
                        // BeginInvoke delays the Exit handler until the dialog has finished
                        // showing.
                        dialog.BeginInvoke(new System.Action(() => Gui.Handle(dialog, "exitToolStripMenuItem_Click")));
                    }
                };
                ((FormModel)dialog).buttonOK.PerformClick();
                // OK with missing options gives a message rather than closing the dialog, so Close
                // is what leaves it.
                dialog.Close();
            });
            try
            {
                Assert.Equal(new[] { "Please Fill In All Model Options" }, messages);
                // A count of one means the dialog was not shown again after closing.
                Assert.Equal(1, shown);
                // The static field close on FormMain is read and must be true.
                Assert.True(Gui.Get<bool>(typeof(FormMain), "close"));
            }
            finally
            {
                Gui.Close(main);
            }
        }
    }
}
