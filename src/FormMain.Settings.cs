using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        // Shared by every FormMain instance; the static constructor sets them.
        private static byte[] escape;
        private static bool unlocked;
        private static bool debug;
        private static string NameOfFile;
        private static bool close;
        private static bool saved;
        private static int numberOfChannels;
        private static string Version;
        private static string Series;
        private static string ModelNumber;
        private static string CalBot1, CalTop1, CalBot2, CalTop2, CalBot3, CalTop3, CalBot4, CalTop4;
        private static string UserBot1, UserTop1, UserBot2, UserTop2, UserBot3, UserTop3, UserBot4, UserTop4;
        private static string DacBot1, DacTop1, DacBot2, DacTop2, DacBot3, DacTop3, DacBot4, DacTop4;

        // Tabs on one printed sheet, and the page count that goes with it.
        private int PagesPerSheet = 1;
        private int PagesToPrint = 11;

        // The settings file being read or written.
        private StreamReader fileStreamReader;
        private StreamWriter fileStreamWriter;

        /// <summary>
        /// The meter's channel settings in the order they travel: the meter's word and the field
        /// that holds it ({0} is the channel, {1} the relay). A third entry names the calibration
        /// check box that must be on for the row to be uploaded; those rows are read by that box.
        /// </summary>
        private static readonly string[][] channelSettings =
        {
            new[] { "MODE", "CH{0}ScomboBox" },
            new[] { "LIM", "CH{0}LIMcomboBox" },
            new[] { "CHAR", "CH{0}LcomboBox" },
            new[] { "TUNIT", "CH{0}TUNITcomboBox" },
            new[] { "PEAK", "CH{0}PEAKcomboBox" },
            new[] { "UNITS", "textBoxS{0}Units" },
            new[] { "HH", "HH{0}textBox" },
            new[] { "H", "H{0}textBox" },
            new[] { "L", "L{0}textBox" },
            new[] { "LL", "LL{0}textBox" },
            new[] { "UR", "UR{0}textBox" },
            new[] { "OR", "OR{0}textBox" },
            new[] { "DL", "textBoxDL{0}" },
            new[] { "DH", "textBoxDH{0}" },
            new[] { "DLYHH", "numericUpDownHH{0}" },
            new[] { "DLYH", "numericUpDownH{0}" },
            new[] { "DLYL", "numericUpDownL{0}" },
            new[] { "DLYLL", "numericUpDownLL{0}" },
            new[] { "MSGHH", "textBoxMHH{0}" },
            new[] { "MSGH", "textBoxMH{0}" },
            new[] { "MSGL", "textBoxML{0}" },
            new[] { "MSGLL", "textBoxMLL{0}" },
            new[] { "MSGOR", "textBoxMOVERRANGE{0}" },
            new[] { "MSGUR", "textBoxMUNDERRANGE{0}" },
            new[] { "DSPOR", "textBoxMOVERRANGED{0}" },
            new[] { "DSPUR", "textBoxMUNDERRANGED{0}" },
            new[] { "RLYHH", "HH{0}R{1}comboBox" },
            new[] { "RLYH", "H{0}R{1}comboBox" },
            new[] { "RLYL", "L{0}R{1}comboBox" },
            new[] { "RLYLL", "LL{0}R{1}comboBox" },
            new[] { "RLYN", "N{0}R{1}comboBox" },
            new[] { "ACTHH", "HH{0}CMDtextBox" },
            new[] { "ACTH", "H{0}CMDtextBox" },
            new[] { "ACTL", "L{0}CMDtextBox" },
            new[] { "ACTLL", "LL{0}CMDtextBox" },
            new[] { "ACTN", "N{0}CMDtextBox" },
            new[] { "ACTPANIC", "PANIC{0}CMDtextBox" },
            new[] { "SCALE", "scale{0}Box" },
            new[] { "OFFSET", "offset{0}Box" },
            new[] { "GACO", "GACO{0}Box", "recalibrate{0}CheckBox" },
            new[] { "OFCO", "OFCO{0}Box", "recalibrate{0}CheckBox" },
            new[] { "DGACO", "textBoxDacGaco{0}", "checkBoxDac{0}Cal" },
            new[] { "DOFCO", "textBoxDacOfco{0}", "checkBoxDac{0}Cal" },
            new[] { "DSCALE", "textBoxDSCALE{0}" },
            new[] { "DOFFSET", "textBoxDOFFSET{0}" },
        };

        /// <summary>
        /// The fields that hold one setting of a channel: the four R1 to R4 boxes of a relay row,
        /// one field otherwise, and none where the form has no such field (DSCALE and DOFFSET
        /// exist for outputs 1 and 2 only). Output 1's gain box is DacTextBox.
        /// </summary>
        private Control[] settingFields(string[] setting, int channel)
        {
            Control[] fields = new Control[setting[0].StartsWith("RLY") ? 4 : 1];
            for (int i = 0; i < fields.Length; i++)
            {
                string name = String.Format(setting[1], channel, i + 1);
                Control[] found = Controls.Find(name.Equals("textBoxDacGaco1") ? "DacTextBox" : name, true);
                if (found.Length == 0)
                {
                    return new Control[0];
                }
                fields[i] = found[0];
            }
            return fields;
        }

        /// <summary>
        /// A setting as the meter takes it: a relay row as its four characters, a delay in tenths.
        /// </summary>
        private string getSetting(Control[] fields)
        {
            string value = "";
            foreach (Control field in fields)
            {
                value += field is NumericUpDown ? (Convert.ToSingle(field.Text) * 10f).ToString() : field.Text;
            }
            return value;
        }

        private void setSetting(Control[] fields, string value)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields.Length > 1)
                {
                    fields[i].Text = value.Substring(i, 1);
                }
                else if (fields[i] is NumericUpDown)
                {
                    ((NumericUpDown)fields[i]).Value = Convert.ToDecimal(value) / 10;
                }
                else
                {
                    fields[i].Text = value;
                }
            }
        }

        /// <summary>
        /// Sends every setting of one channel to the meter. Gains and offsets go only while their
        /// calibration check box is on.
        /// </summary>
        private void uploadChannelConfiguration(int channel)
        {
            foreach (string[] setting in channelSettings)
            {
                Control[] fields = settingFields(setting, channel);
                if (fields.Length > 0
                    && (setting.Length == 2 || ((CheckBox)Controls.Find(String.Format(setting[2], channel), true)[0]).Checked))
                {
                    spUpload(setting[0] + channel + getSetting(fields));
                }
            }
        }

        /// <summary>
        /// Reads every setting of one channel back from a meter newer than firmware 1.01. Gains and
        /// offsets are read by their calibration check boxes instead.
        /// </summary>
        private void processEDump(int channel)
        {
            foreach (string[] setting in channelSettings)
            {
                Control[] fields = settingFields(setting, channel);
                if (setting.Length == 2 && fields.Length > 0)
                {
                    setSetting(fields, getResponse(setting[0] + channel, 1));
                }
            }
        }

        /// <summary>
        /// Reads one channel from firmware 1.01 through its SHOW and SHOWACT listings.
        /// </summary>
        private void processNotEDump(int channel)
        {
            ProcessShowN(channel);
            ProcessShowAct(channel);
        }

        /// <summary>
        /// Puts every setting field back to its plain default: limits in order, a plain scale, the
        /// first entry of each list, no delays and empty texts.
        /// </summary>
        private void loadDefaultValues()
        {
            string[] numbers = { "HH", "100", "H", "80", "L", "20", "LL", "0", "UR", "0", "OR", "100", "DL", "0", "DH", "100",
                                 "SCALE", "1", "OFFSET", "0", "DSCALE", "1", "DOFFSET", "0" };
            for (int channel = 1; channel <= 4; channel++)
            {
                foreach (string[] setting in channelSettings)
                {
                    int number = Array.IndexOf(numbers, setting[0]);
                    foreach (Control field in settingFields(setting, channel))
                    {
                        if (field is ComboBox)
                        {
                            ((ComboBox)field).SelectedIndex = 0;
                        }
                        else if (field is NumericUpDown)
                        {
                            ((NumericUpDown)field).Value = 0;
                        }
                        else if (setting.Length == 2)
                        {
                            field.Text = number >= 0 ? numbers[number + 1] : "";
                        }
                    }
                }
            }
            comboBoxFIX.SelectedIndex = 0;
            CHPOLLcomboBox.SelectedIndex = 0;
            comboBoxResponse.SelectedIndex = 0;
            numericUpDownIDelay.Value = 0;
            numericUpDownStimer.Value = 0;
        }

        /// <summary>
        /// Writes the model, the new address and baud, the meter's settings and then every
        /// channel's settings to a settings file, one value a line with its name as the comment.
        /// </summary>
        private void saveConfiguration(string path)
        {
            fileStreamWriter = new StreamWriter(path);
            writeLineWithComment(modelNumbertextBox.Text, "MODEL");
            writeLineWithComment(AddressBox2.Text, "ADDR");
            writeLineWithComment(baudBox2.Text, "BAUD");
            writeLineWithComment(comboBoxFIX.Text, "FIX");
            writeLineWithComment(CHPOLLcomboBox.Text, "POLL");
            writeLineWithComment(comboBoxResponse.Text, "RESPONSE");
            writeLineWithComment(numericUpDownIDelay.Text, "IDELAY");
            writeLineWithComment(numericUpDownStimer.Text, "STIMER");
            for (int channel = 1; channel <= 4; channel++)
            {
                foreach (string[] setting in channelSettings)
                {
                    Control[] fields = settingFields(setting, channel);
                    if (fields.Length > 0)
                    {
                        writeLineWithComment(getSetting(fields), setting[0] + channel);
                    }
                }
            }
            fileStreamWriter.Close();
            saved = true;
            NameOfFile = path;
            FileNametextBox.Text = path;
        }

        /// <summary>
        /// Asks for a settings file and reads it in the order saveConfiguration writes it, applying
        /// its model first. Mode 1 comes from the start dialog: there a cancelled choice shows the
        /// model dialog again. Mode 2 (the menu) leaves the form as it was.
        /// </summary>
        private void loadConfiguration(int mode)
        {
            openFileDialog1.Filter = "VALVOBEX NTM GUI FILES (*.otk)|*.otk|All files (*.*)|*.*";
            if (openFileDialog1.ShowDialog() != DialogResult.OK)
            {
                if (mode == 1)
                {
                    FormModel.fileOpen = false;
                    FormModel.done = false;
                }
                return;
            }
            fileStreamReader = new StreamReader(openFileDialog1.FileName);
            modelNumbertextBox.Text = readLineWithComment();
            Series = modelNumbertextBox.Text.Substring(0, 3);
            ModelNumber = modelNumbertextBox.Text.Substring(3);
            loadDefaultSelections();
            enableFromModel();
            AddressBox2.Text = readLineWithComment();
            baudBox2.Text = readLineWithComment();
            comboBoxFIX.Text = readLineWithComment();
            CHPOLLcomboBox.Text = readLineWithComment();
            comboBoxResponse.Text = readLineWithComment();
            numericUpDownIDelay.Text = readLineWithComment();
            numericUpDownStimer.Text = readLineWithComment();
            for (int channel = 1; channel <= 4; channel++)
            {
                foreach (string[] setting in channelSettings)
                {
                    Control[] fields = settingFields(setting, channel);
                    if (fields.Length > 0)
                    {
                        setSetting(fields, readLineWithComment());
                    }
                }
            }
            fileStreamReader.Close();
            saved = true;
            NameOfFile = openFileDialog1.FileName;
            FileNametextBox.Text = NameOfFile;
        }

        /// <summary>
        /// After a channel is picked on the Table and Poly tab, enables the table or the polynomial
        /// group as that channel's characterization asks.
        /// </summary>
        private void checkBoxLogic()
        {
            ComboBox characterization = checkBoxChannel1.Checked ? CH1LcomboBox : checkBoxChannel2.Checked ? CH2LcomboBox
                : checkBoxChannel3.Checked ? CH3LcomboBox : checkBoxChannel4.Checked ? CH4LcomboBox : null;
            if (characterization != null)
            {
                UserTablegroupBox.Enabled = characterization.Text.Contains("USER TABLE");
                UserPolygroupBox.Enabled = characterization.Text.Contains("USER POLY");
            }
        }

        /// <summary>
        /// Appends one prompt line to GUIprompt.xml beside the program. The file is opened and
        /// closed for each line, as the debug log is.
        /// </summary>
        private void CreateXMLPrompt(string prompt)
        {
            StreamWriter writer = File.AppendText(Application.StartupPath + "\\GUIprompt.xml");
            writer.WriteLine(prompt);
            writer.Close();
        }

        private string guiVersion
        {
            get { return Version; }
        }

        private string tabName
        {
            get { return tabControlMeterSettings.SelectedTab.Text; }
        }

        /// <summary>
        /// Turns non digital input to zero: a box whose text is not a number gets "0".
        /// </summary>
        private void NonDigits(TextBox box)
        {
            double number;
            if (!double.TryParse(box.Text, out number))
            {
                box.Text = "0";
            }
        }

        /// <summary>
        /// A limit set passed its order check with a new value, so the settings have changed.
        /// </summary>
        private void AlarmH1LModelSelected()
        {
            saved = false;
        }

        /// <summary>
        /// Draws a control with its fields. Mono's DrawToBitmap paints a control without its
        /// children, so each visible child is drawn after it, at its offset.
        /// </summary>
        private void drawToBitmap(Control control, Bitmap bitmap, Rectangle bound)
        {
            control.DrawToBitmap(bitmap, bound);
            foreach (Control child in control.Controls)
            {
                if (child.Visible)
                {
                    drawToBitmap(child, bitmap, new Rectangle(bound.X + child.Left, bound.Y + child.Top, child.Width, child.Height));
                }
            }
        }
    }
}
