/*
 * Handles the main form's limit boxes and several serial-port menu and calibration actions. Each
 * LostFocus handler parses its own box and the other three limits of its set. It accepts the value
 * only while HH, H, L and LL stay in order; otherwise it copies a neighbouring limit into the box,
 * logs through CreateXMLPrompt and marks all five tabs with the error icon. The serial actions
 * share serialPort1: each closes it, applies baudBox1 and portBox, opens it, sends any password,
 * issues its commands and closes it again. The dialogs run modally and report back through a
 * static isDone.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;


namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        #region Validate Limits

        /// <summary>
        /// The check also parses L1, LL1 and HH1. An empty or non-numeric neighbour therefore sends
        /// even a good H1 to the catch, where H1 is overwritten with L1.
        /// </summary>
        private void H1textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(H1textBox);

            try
            {
                // H1 is accepted only when LL1 <= H1 <= HH1 and H1 >= L1. Equal limits pass
                // because every check uses >= or <=. For example, HH=100, H=80, L=20, LL=0 accepts
                // H=80, while H=120 is replaced by L's value of 20.
                if (Convert.ToDouble(H1textBox.Text) >= Convert.ToDouble(L1textBox.Text) && Convert.ToDouble(H1textBox.Text) >= Convert.ToDouble(LL1textBox.Text) && Convert.ToDouble(H1textBox.Text) <= Convert.ToDouble(HH1textBox.Text))
                {
                    // Index 0 on all five tab icons marks the limits as valid. Index 1 in the
                    // other branches marks an error, so every tab shows the same state whichever
                    // tab the user is on.
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    // Runs only after the limits pass the check, so whatever this updates sees
                    // ordered limits.
                    AlarmH1LModelSelected();
                }
                else
                {
                    // Converting and calling ToString normalises the copy, so an L1 of 020.50 is
                    // written into H1 as 20.5. The copied value is not checked again against HH1.
                    H1textBox.Text = Convert.ToDouble(L1textBox.Text).ToString();
                    // Logs the same wording the message box shows, tagged with guiVersion and
                    // tabName.
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    // The error icons are set after the box has been reset, so every tab shows the
                    // error even though H1 now holds a value that may pass.
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    // The box is reset before the message appears, so dismissing the message
                    // leaves H1 holding L1's value.
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // The comparison threw, usually because a field is empty or not a number. This
                // falls back the same way as the failed check, with L1 taken as 0 when it is not a
                // number either.
                NonDigits(L1textBox);
                // This conversion runs outside the try, so it depends on NonDigits having left a
                // number in L1.
                H1textBox.Text = Convert.ToDouble(L1textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Unlike the other limit handlers, L1 is not passed through NonDigits first. A non-numeric
        /// L1 goes straight to the catch and is replaced by LL1.
        /// </summary>
        private void L1textBox_LostFocus(object sender, EventArgs e)
        {
            try
            {
                // L1 must sit between LL1 and H1, and at or below HH1.
                if (Convert.ToDouble(L1textBox.Text) <= Convert.ToDouble(H1textBox.Text) && Convert.ToDouble(L1textBox.Text) >= Convert.ToDouble(LL1textBox.Text) && Convert.ToDouble(L1textBox.Text) <= Convert.ToDouble(HH1textBox.Text))
                {
                    // Reached only when the new value leaves the order or is not a number. H is
                    // put back to this set's L so the set stays in order, but the prompt is still
                    // logged and shown.
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    // Reached only when L1 passes all three comparisons, so the update runs with
                    // L1 in order against the rest of its set.
                    AlarmH1LModelSelected();
                }
                else
                {
                    // A rejected L falls back to LL's value, which satisfies LL <= L as long as LL
                    // itself is in order.
                    L1textBox.Text = Convert.ToDouble(LL1textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // NonDigits runs on LL1 rather than L1, because LL1 is the value copied in and
                // L1's own text is overwritten anyway.
                NonDigits(LL1textBox);
                L1textBox.Text = Convert.ToDouble(LL1textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// LL must be at or below every other limit in its set.
        /// </summary>
        private void LL1textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(LL1textBox);

            try
            {
                // Example: with L=20, H=80 and HH=100, LL=0 and LL=20 are accepted. LL=30 is above
                // L and is replaced by 20.
                if (Convert.ToDouble(LL1textBox.Text) <= Convert.ToDouble(H1textBox.Text) && Convert.ToDouble(LL1textBox.Text) <= Convert.ToDouble(HH1textBox.Text) && Convert.ToDouble(LL1textBox.Text) <= Convert.ToDouble(L1textBox.Text))
                {
                    // A pass sets all five icons to 0 even if another set was last marked as
                    // failing. The icons show only the result of the most recent check.
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // A rejected LL is set equal to L. This keeps LL <= L, and the message box
                    // still reports the error.
                    LL1textBox.Text = Convert.ToDouble(L1textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // L1 is run through NonDigits before it is copied, because a failed parse of L1 is
                // one way to reach this catch.
                NonDigits(L1textBox);
                LL1textBox.Text = Convert.ToDouble(L1textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// HH must be at or above every other limit in its set. A rejected HH falls back to H's
        /// value.
        /// </summary>
        private void HH2textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(HH2textBox);

            try
            {
                // Only the lower three limits are compared here. HH has no upper bound in this
                // check.
                if (Convert.ToDouble(HH2textBox.Text) >= Convert.ToDouble(H2textBox.Text) && Convert.ToDouble(HH2textBox.Text) >= Convert.ToDouble(L2textBox.Text) && Convert.ToDouble(HH2textBox.Text) >= Convert.ToDouble(LL2textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    // Every set, this one included, calls the same AlarmH1LModelSelected after a
                    // pass.
                    AlarmH1LModelSelected();
                }
                else
                {
                    // Example: with H=80, L=20 and LL=0, HH=80 or anything above is accepted.
                    // HH=70 is replaced by 80.
                    HH2textBox.Text = Convert.ToDouble(H2textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // H2 is processed and then copied, so after a failed parse HH2 ends up equal to
                // H2.
                NonDigits(H2textBox);
                HH2textBox.Text = Convert.ToDouble(H2textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as H1, applied to set 2.
        /// </summary>
        private void H2textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(H2textBox);

            try
            {
                // Example: with HH=50, L=10 and LL=5, any H from 10 to 50 is accepted. H=60
                // becomes 10, the value of L2.
                if (Convert.ToDouble(H2textBox.Text) >= Convert.ToDouble(L2textBox.Text) && Convert.ToDouble(H2textBox.Text) >= Convert.ToDouble(LL2textBox.Text) && Convert.ToDouble(H2textBox.Text) <= Convert.ToDouble(HH2textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // The copied value is not checked again, so the set is in order afterwards
                    // only if L2 itself is at or below HH2.
                    H2textBox.Text = Convert.ToDouble(L2textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // L2 goes through NonDigits before it is copied, since L2 may be the box whose
                // parse failed.
                NonDigits(L2textBox);
                H2textBox.Text = Convert.ToDouble(L2textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Set 2 L calls NonDigits, unlike L1.
        /// </summary>
        private void L2textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(L2textBox);

            try
            {
                // Example: with H=50, HH=60 and LL=5, any L from 5 to 50 is accepted. L=2 is below
                // LL and is replaced by 5.
                if (Convert.ToDouble(L2textBox.Text) <= Convert.ToDouble(H2textBox.Text) && Convert.ToDouble(L2textBox.Text) >= Convert.ToDouble(LL2textBox.Text) && Convert.ToDouble(L2textBox.Text) <= Convert.ToDouble(HH2textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // Falling back to LL2's value guarantees L2 >= LL2, whatever L2 held before.
                    L2textBox.Text = Convert.ToDouble(LL2textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(LL2textBox);
                L2textBox.Text = Convert.ToDouble(LL2textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as LL1. LL2 must be at or below L2, H2 and HH2, and a rejected value becomes
        /// L2.
        /// </summary>
        private void LL2textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(LL2textBox);

            try
            {
                // Example: with L=10, H=50 and HH=60, LL=12 fails only the L comparison and is set
                // to 10.
                if (Convert.ToDouble(LL2textBox.Text) <= Convert.ToDouble(H2textBox.Text) && Convert.ToDouble(LL2textBox.Text) <= Convert.ToDouble(HH2textBox.Text) && Convert.ToDouble(LL2textBox.Text) <= Convert.ToDouble(L2textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    LL2textBox.Text = Convert.ToDouble(L2textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(L2textBox);
                LL2textBox.Text = Convert.ToDouble(L2textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as HH2, for set 3. HH3 must be at or above H3, L3 and LL3, and a rejected
        /// value becomes H3.
        /// </summary>
        private void HH3textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(HH3textBox);

            try
            {
                // All three comparisons use >=, so an HH3 equal to H3 passes. With H3=40, HH3=40
                // is accepted and HH3=39.9 becomes 40.
                if (Convert.ToDouble(HH3textBox.Text) >= Convert.ToDouble(H3textBox.Text) && Convert.ToDouble(HH3textBox.Text) >= Convert.ToDouble(L3textBox.Text) && Convert.ToDouble(HH3textBox.Text) >= Convert.ToDouble(LL3textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    HH3textBox.Text = Convert.ToDouble(H3textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // H3 goes through NonDigits before its value is copied, because its parse may be
                // the one that failed.
                NonDigits(H3textBox);
                HH3textBox.Text = Convert.ToDouble(H3textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as H1 and H2, for set 3. LL3 and L3 must be at or below H3 and HH3 at or above
        /// it, and a rejected H3 becomes L3.
        /// </summary>
        private void H3textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(H3textBox);

            try
            {
                if (Convert.ToDouble(H3textBox.Text) >= Convert.ToDouble(L3textBox.Text) && Convert.ToDouble(H3textBox.Text) >= Convert.ToDouble(LL3textBox.Text) && Convert.ToDouble(H3textBox.Text) <= Convert.ToDouble(HH3textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // Example: with L3=15 and HH3=40, H3=45 is replaced by 15, and the message box
                    // then reports the error.
                    H3textBox.Text = Convert.ToDouble(L3textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(L3textBox);
                H3textBox.Text = Convert.ToDouble(L3textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Set 3 runs NonDigits on L3 before the check, like set 2 and unlike set 1.
        /// </summary>
        private void L3textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(L3textBox);

            try
            {
                // Example: with LL3=0, H3=40 and HH3=50, any L3 from 0 to 40 is accepted. L3=41
                // becomes 0.
                if (Convert.ToDouble(L3textBox.Text) <= Convert.ToDouble(H3textBox.Text) && Convert.ToDouble(L3textBox.Text) >= Convert.ToDouble(LL3textBox.Text) && Convert.ToDouble(L3textBox.Text) <= Convert.ToDouble(HH3textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    L3textBox.Text = Convert.ToDouble(LL3textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // LL3 supplies the fallback value, so it is processed first.
                NonDigits(LL3textBox);
                L3textBox.Text = Convert.ToDouble(LL3textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as LL1 and LL2, for set 3.
        /// </summary>
        private void LL3textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(LL3textBox);

            try
            {
                // The && stops at the first false comparison, but H3 is parsed first. A blank H3
                // therefore reaches the catch even when LL3 is below L3.
                if (Convert.ToDouble(LL3textBox.Text) <= Convert.ToDouble(H3textBox.Text) && Convert.ToDouble(LL3textBox.Text) <= Convert.ToDouble(HH3textBox.Text) && Convert.ToDouble(LL3textBox.Text) <= Convert.ToDouble(L3textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // LL3 takes L3's value, so a rejection makes the two equal. For example, L3=15
                    // leaves LL3=15.
                    LL3textBox.Text = Convert.ToDouble(L3textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(L3textBox);
                LL3textBox.Text = Convert.ToDouble(L3textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as the other HH handlers, for set 4.
        /// </summary>
        private void HH4textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(HH4textBox);

            try
            {
                // Example: with H4=90, L4=10 and LL4=0, HH4=90 or anything above is accepted.
                // HH4=85 becomes 90.
                if (Convert.ToDouble(HH4textBox.Text) >= Convert.ToDouble(H4textBox.Text) && Convert.ToDouble(HH4textBox.Text) >= Convert.ToDouble(L4textBox.Text) && Convert.ToDouble(HH4textBox.Text) >= Convert.ToDouble(LL4textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    // This call sits inside the try, so an exception from it is handled like a
                    // parse failure: HH4 is overwritten with H4, and the error icons and message
                    // appear.
                    AlarmH1LModelSelected();
                }
                else
                {
                    HH4textBox.Text = Convert.ToDouble(H4textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(H4textBox);
                HH4textBox.Text = Convert.ToDouble(H4textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as H1, H2 and H3, for set 4.
        /// </summary>
        private void H4textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(H4textBox);

            try
            {
                // Example: with L4=10, LL4=0 and HH4=90, any H4 from 10 to 90 is accepted. H4=5 is
                // below L4 and is replaced by 10.
                if (Convert.ToDouble(H4textBox.Text) >= Convert.ToDouble(L4textBox.Text) && Convert.ToDouble(H4textBox.Text) >= Convert.ToDouble(LL4textBox.Text) && Convert.ToDouble(H4textBox.Text) <= Convert.ToDouble(HH4textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    H4textBox.Text = Convert.ToDouble(L4textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(L4textBox);
                H4textBox.Text = Convert.ToDouble(L4textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as L2 and L3, for set 4, including the NonDigits call on entry.
        /// </summary>
        private void L4textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(L4textBox);

            try
            {
                if (Convert.ToDouble(L4textBox.Text) <= Convert.ToDouble(H4textBox.Text) && Convert.ToDouble(L4textBox.Text) >= Convert.ToDouble(LL4textBox.Text) && Convert.ToDouble(L4textBox.Text) <= Convert.ToDouble(HH4textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    // Example: with LL4=0, H4=60 and HH4=90, L4=70 is above H4 and becomes 0.
                    L4textBox.Text = Convert.ToDouble(LL4textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                NonDigits(LL4textBox);
                L4textBox.Text = Convert.ToDouble(LL4textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }

        /// <summary>
        /// Same rule as the other LL handlers, for set 4.
        /// </summary>
        private void LL4textBox_LostFocus(object sender, EventArgs e)
        {
            //turn non digital input to zero
            NonDigits(LL4textBox);

            try
            {
                // Example: with L4=10, H4=60 and HH4=90, LL4=10 or anything below is accepted.
                // LL4=11 becomes 10.
                if (Convert.ToDouble(LL4textBox.Text) <= Convert.ToDouble(H4textBox.Text) && Convert.ToDouble(LL4textBox.Text) <= Convert.ToDouble(HH4textBox.Text) && Convert.ToDouble(LL4textBox.Text) <= Convert.ToDouble(L4textBox.Text))
                {
                    tabPageCommunication.ImageIndex = 0;
                    tabPageInputs.ImageIndex = 0;
                    tabPageAlarms.ImageIndex = 0;
                    tabPageRelays.ImageIndex = 0;
                    tabPageCalibration.ImageIndex = 0;

                    AlarmH1LModelSelected();
                }
                else
                {
                    LL4textBox.Text = Convert.ToDouble(L4textBox.Text).ToString();
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                    tabPageCommunication.ImageIndex = 1;
                    tabPageInputs.ImageIndex = 1;
                    tabPageAlarms.ImageIndex = 1;
                    tabPageRelays.ImageIndex = 1;
                    tabPageCalibration.ImageIndex = 1;
                    MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Only L4 is processed here, so a non-numeric H4 or HH4 that caused the catch
                // keeps its text.
                NonDigits(L4textBox);
                LL4textBox.Text = Convert.ToDouble(L4textBox.Text).ToString();
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" limits=\"Limits need to assigned as follows:\nHH > H > L > LL\" success=\"" + tabName + ", Limit Error" + "\">");
                tabPageCommunication.ImageIndex = 1;
                tabPageInputs.ImageIndex = 1;
                tabPageAlarms.ImageIndex = 1;
                tabPageRelays.ImageIndex = 1;
                tabPageCalibration.ImageIndex = 1;
                MessageBox.Show("Limits need to assigned as follows:\nHH > H > L > LL", "Limit Error");
            }
        }
        #endregion

        #region Model Number File Name Change

        /// <summary>
        /// Keeps the save path's folder and swaps only the file name for the model number plus the
        /// .otk extension. For example, C:\data\old.otk with model 1234 becomes
        /// C:\data\1234.otk. An empty model box leaves the name unchanged.
        /// </summary>
        private void modelNumbertextBox_TextChanged(object sender, EventArgs e)
        {
            // Runs on every keystroke. Typing 1, 2 and 3 in turn gives 1.otk, then 12.otk, then
            // 123.otk, keeping the folder each time. Clearing the box keeps the last name, so
            // deleting 123 one key at a time ends at 1.otk.
            if (modelNumbertextBox.Text.Length > 0)
            {
                // If NameOfFile has no backslash, LastIndexOf returns -1, and -1 + 1 gives
                // Substring(0, 0). The whole name is then replaced with no folder.
                NameOfFile = NameOfFile.Substring(0, (NameOfFile.LastIndexOf('\\'))+1) + modelNumbertextBox.Text + ".otk";
            }
        }

        #endregion
 
        #region Reset Meter - Serial Port

        /// <summary>
        /// Opens the port with the current baud and COM settings and sends RESET without waiting
        /// for an acknowledgement, since the meter restarts. The port is closed again afterwards.
        /// </summary>
        private void resetMeterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Closing first lets BaudRate and PortName be changed. Open would fail on a port
                // that is already open.
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }

                // Convert.ToInt32 throws on a non-numeric baud text before the port settings
                // change.
                serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                // portBox holds only the port number, so "COM" is prefixed here.
                serialPort1.PortName = "COM" + portBox.Text;               //set com
                serialPort1.Open();                                        //Open Port

                //if there is a password, put in DPU response mode
                if (!currentPasswordTextBox.Text.Equals(""))
                {
                    // The logged text masks the password. Only spUpload receives the real value.
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Reset meter. Password Sent. Serial terminated\" password=\"********\" success=\"" + tabName + "\">");
                    spUpload(currentPasswordTextBox.Text);
                    labelProgressBar.Text = "";
                }

                // Drops bytes left over from the password exchange so they are not read as the
                // reply to the commands that follow.
                serialPort1.ReadExisting();                         //clear input buffer
                // The empty write goes out before RESET, seemingly to bring the meter's command
                // line to a known start.
                spWriteNoCheck("");
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Reset meter. No check write performed\" success=\"" + tabName + "\">");
                spWriteNoCheck("RESET");                            //RESET meter

                // The meter gets 250 ms to answer before whatever has arrived is drained unread.
                Thread.Sleep(250);                                  //Delay
                serialPort1.ReadExisting();                         //Make sure in hose mode

                // The port is left closed, and every handler here closes it first if it is open,
                // so each action starts from the same state.
                serialPort1.Close();                                //Close Port
                // Returns the progress bar to zero; the catch below does the same, so both
                // outcomes end with an empty bar.
                progressBar1.Value = 0;
            }
            catch (Exception error)
            {
               // Any failure, whether a bad baud text, a missing port or an I/O error, closes the
               // port and resets the progress bar. The full exception text is shown only in debug
               // mode.
               serialPort1.Close();
                progressBar1.Value = 0;
               if (debug)
               {

                   // In debug mode the log and the message box both get the full exception text,
                   // including the stack trace.
                   CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                   MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
               }
               else
               {
                   CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                   MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
               }
               
            }
        } // end of reset Meter

        #endregion

        #region Defaults Meter - Serial Port

        /// <summary>
        /// Same sequence as reset, except spWrite is used. Per the log text, that write checks the
        /// reply and retries, so the DEFAULT command is confirmed.
        /// </summary>
        private void defaultMeterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Same open sequence as reset: close the port if it is open, apply the baud rate
                // and COM number, then open it.
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }

                serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                serialPort1.PortName = "COM" + portBox.Text;               //set com
                serialPort1.Open();                                        //Open Port

                //if there is a password, put in DPU response mode
                if (!currentPasswordTextBox.Text.Equals(""))
                {
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Defaults set in meter. Password Sent. Serial terminated\" password=\"********\" success=\"" + tabName + "\">");
                    spUpload(currentPasswordTextBox.Text);
                    labelProgressBar.Text = "";
                }
                
                
                serialPort1.ReadExisting();                                   //clear input buffer
                spWrite("");
                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Defaults set in meter. Write performed with check and retry\" success=\"" + tabName + "\">");
                // Sends DEFAULT, which resets every setting in the meter to its factory value.
                spWrite("DEFAULT");                                  //set all to defaults

                Thread.Sleep(250);                                  //Delay
                // Whatever arrives during the 250 ms pause is thrown away unread before the
                // hose-mode entry is logged.
                serialPort1.ReadExisting();                         //Make sure in hose mode

                CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Hose Mode Reset\" success=\"" + tabName + "\">");
                serialPort1.Close();                                //Close Port
                progressBar1.Value = 0;
            }
            catch (Exception error)
            {
                serialPort1.Close();
                progressBar1.Value = 0;
                if (debug)
                {

                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                    MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                }
                else
                {
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                    MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                }

            }
        } // end of defaults Meter

        #endregion

        #region Limit Checking
        /// <summary>
        /// Only shows a warning. The selection stays as chosen and nothing is sent to the meter.
        /// </summary>
        private void comboBoxLIM_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shown on every selection change, including turning checking on or setting the value
            // from code.
            MessageBox.Show("It is recommended that limit checking be enabled. The unit will not react if a limit is exceeded when limit checking is turned off.", "WARNING");
        }
        #endregion


        #region Auxilary Input802

        /// <summary>
        /// Checking the box enables the output 1 calibration controls and reads the current gain
        /// (DGACO1) and offset (DOFCO1) from the meter. Unchecking disables and clears them without
        /// touching the meter.
        /// </summary>
        private void checkBoxDac1Cal_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxDac1Cal.Checked)
            {
                // Output 1's gain box is DacTextBox; outputs 2 to 4 use textBoxDacGacoN.
                DacTextBox.Enabled = true;
                labelDacGaco1.Enabled = true;
                textBoxDacOfco1.Enabled = true;
                labelDacOfco1.Enabled = true;
                // The controls are enabled before the read, so they stay usable even when the read
                // below fails.
                buttonDacCal1.Enabled = true;
                try
                {
                    //Open serial port - Run Mode
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                    serialPort1.PortName = "COM" + portBox.Text;               //set com
                    serialPort1.Open();                                        //Open Port

                    //if there is a password, put in DPU response mode
                    if (!currentPasswordTextBox.Text.Equals(""))
                    {
                        CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Send Password DPUCalEditor. Update current password to meter, close port\" password=\"********\" success=\"" + tabName + "\">");
                        spUpload(currentPasswordTextBox.Text);
                        labelProgressBar.Text = "";
                    }

                    //UPDATE_UNTIL_SUCCESS
                    spUploadUntilSuccess("STOP");

                    //delay
                    Thread.Sleep(250);

                    // The meter is stopped before the values are read and restarted after. The 250
                    // ms pause and the buffer drain keep STOP's reply out of the getResponse
                    // results.
                    serialPort1.ReadExisting();                                  //clear input buffer

                    //Get values
                    DacTextBox.Text = getResponse("DGACO1", 1);
                    // Each getResponse call passes 1, and its result string goes into the box as
                    // returned, without being parsed.
                    textBoxDacOfco1.Text = getResponse("DOFCO1", 1);

                    //UPDATE_UNTIL_SUCCESS
                    spUploadUntilSuccess("RUN");

                    //delay
                    Thread.Sleep(250);

                    // The meter is back in RUN here. Draining its reply leaves the port empty
                    // before it closes.
                    serialPort1.ReadExisting();                                   //clear input buffer

                    // The progress bar is reset before the port closes; the catch path leaves the
                    // bar as it was.
                    progressBar1.Value = 0;
                    serialPort1.Close();                                        //Close Port
                }
                catch (Exception error)
                {
                    // The meter is not sent RUN on this path. An error after STOP leaves it
                    // stopped.
                    serialPort1.Close();
                    if (debug)
                    {
                        CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                        MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                    }
                    else
                    {
                        CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                        MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                    }
                }
            }
            else
            {
                // Unchecking disables every output 1 calibration control and empties both boxes,
                // so a FormInitCal opened for this output later would start with a blank gain and
                // offset.
                DacTextBox.Enabled = false;
                labelDacGaco1.Enabled = false;
                textBoxDacOfco1.Enabled = false;
                labelDacOfco1.Enabled = false;
                buttonDacCal1.Enabled = false;
                DacTextBox.Text = "";
                textBoxDacOfco1.Text = "";
            }
        }

        /// <summary>
        /// Same as output 1, for output 2, reading DGACO2 and DOFCO2.
        /// </summary>
        private void checkBoxDac2Cal_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxDac2Cal.Checked)
            {
                textBoxDacGaco2.Enabled = true;
                labelDacGaco2.Enabled = true;
                textBoxDacOfco2.Enabled = true;
                labelDacOfco2.Enabled = true;
                buttonDacCal2.Enabled = true;
                    // The try covers everything from port setup to RUN, so a failure at any step
                    // shows a single error and leaves the boxes enabled with whatever text they
                    // held.
                    try
                    {
                        //Open serial port - Run Mode
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                        serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                        serialPort1.PortName = "COM" + portBox.Text;               //set com
                        serialPort1.Open();                                        //Open Port

                        //if there is a password, put in DPU response mode
                        if (!currentPasswordTextBox.Text.Equals(""))
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Send Password DPUCalEditor. Update current password to meter, close port\" password=\"********\" success=\"" + tabName + "\">");
                            spUpload(currentPasswordTextBox.Text);
                            labelProgressBar.Text = "";
                        }

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("STOP");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                  //clear input buffer

                        //Get values
                        textBoxDacGaco2.Text = getResponse("DGACO2", 1);
                        // Gain is read before offset, so a failure on DOFCO2 leaves the new gain
                        // in its box and the offset box unchanged.
                        textBoxDacOfco2.Text = getResponse("DOFCO2", 1);

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("RUN");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                   //clear input buffer

                        progressBar1.Value = 0;
                        serialPort1.Close();                                        //Close Port
                    }
                    catch (Exception error)
                    {
                        serialPort1.Close();
                        if (debug)
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                        }
                        else
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                        }
                    }
            }
            else
            {
                textBoxDacGaco2.Enabled = false;
                labelDacGaco2.Enabled = false;
                textBoxDacOfco2.Enabled = false;
                labelDacOfco2.Enabled = false;
                buttonDacCal2.Enabled = false;
                textBoxDacGaco2.Text = "";
                textBoxDacOfco2.Text = "";
            }
        }

        /// <summary>
        /// Same as output 1, for output 3, reading DGACO3 and DOFCO3.
        /// </summary>
        private void checkBoxDac3Cal_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxDac3Cal.Checked)
            {
                textBoxDacGaco3.Enabled = true;
                labelDacGaco3.Enabled = true;
                textBoxDacOfco3.Enabled = true;
                labelDacOfco3.Enabled = true;
                buttonDacCal3.Enabled = true;
                    try
                    {
                        //Open serial port - Run Mode
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                        serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                        serialPort1.PortName = "COM" + portBox.Text;               //set com
                        serialPort1.Open();                                        //Open Port

                        //if there is a password, put in DPU response mode
                        if (!currentPasswordTextBox.Text.Equals(""))
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Send Password DPUCalEditor. Update current password to meter, close port\" password=\"********\" success=\"" + tabName + "\">");
                            spUpload(currentPasswordTextBox.Text);
                            labelProgressBar.Text = "";
                        }

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("STOP");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                  //clear input buffer

                        //Get values
                        textBoxDacGaco3.Text = getResponse("DGACO3", 1);
                        // Both query strings end in the output number, 3, which picks the output
                        // being read.
                        textBoxDacOfco3.Text = getResponse("DOFCO3", 1);

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("RUN");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                   //clear input buffer
                        progressBar1.Value = 0;
                        serialPort1.Close();                                        //Close Port
                    }
                    catch (Exception error)
                    {
                        serialPort1.Close();
                        if (debug)
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                        }
                        else
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                        }
                    }
            }
            else
            {
                // Unchecking changes only the form; nothing is sent to the meter.
                textBoxDacGaco3.Enabled = false;
                labelDacGaco3.Enabled = false;
                textBoxDacOfco3.Enabled = false;
                labelDacOfco3.Enabled = false;
                buttonDacCal3.Enabled = false;
                textBoxDacGaco3.Text = "";
                textBoxDacOfco3.Text = "";
            }
        }

        /// <summary>
        /// Same as output 1, for output 4, reading DGACO4 and DOFCO4.
        /// </summary>
        private void checkBoxDac4Cal_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxDac4Cal.Checked)
            {
                textBoxDacGaco4.Enabled = true;
                labelDacGaco4.Enabled = true;
                textBoxDacOfco4.Enabled = true;
                labelDacOfco4.Enabled = true;
                buttonDacCal4.Enabled = true;
                    try
                    {
                        //Open serial port - Run Mode
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                        serialPort1.BaudRate = Convert.ToInt32(baudBox1.Text);     //Set Baud
                        serialPort1.PortName = "COM" + portBox.Text;               //set com
                        serialPort1.Open();                                        //Open Port

                        //if there is a password, put in DPU response mode
                        if (!currentPasswordTextBox.Text.Equals(""))
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" serial=\"Send Password DPUCalEditor. Update current password to meter, close port\" password=\"********\" success=\"" + tabName + "\">");
                            spUpload(currentPasswordTextBox.Text);
                            labelProgressBar.Text = "";
                        }

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("STOP");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                  //clear input buffer

                        //Get values
                        textBoxDacGaco4.Text = getResponse("DGACO4", 1);
                        // As with the other outputs, the returned strings are shown as getResponse
                        // gives them, with no check that they are numbers.
                        textBoxDacOfco4.Text = getResponse("DOFCO4", 1);

                        //UPDATE_UNTIL_SUCCESS
                        spUploadUntilSuccess("RUN");

                        //delay
                        Thread.Sleep(250);

                        serialPort1.ReadExisting();                                   //clear input buffer
                        progressBar1.Value = 0;
                        serialPort1.Close();                                        //Close Port
                    }
                    catch (Exception error)
                    {
                        // The port is closed, but on this path the progress bar is not reset.
                        serialPort1.Close();
                        if (debug)
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                        }
                        else
                        {
                            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                            MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                        }
                    }
            }
            else
            {
                textBoxDacGaco4.Enabled = false;
                labelDacGaco4.Enabled = false;
                textBoxDacOfco4.Enabled = false;
                labelDacOfco4.Enabled = false;
                buttonDacCal4.Enabled = false;
                textBoxDacGaco4.Text = "";
                textBoxDacOfco4.Text = "";
            }
        }

        /// <summary>
        /// Opens the scale dialog preloaded with the output 1 low and high outputs it last
        /// returned. Scale, offset and range are copied back only when the dialog reports
        /// completion.
        /// </summary>
        private void buttonDacScale1_Click(object sender, EventArgs e)
        {
            // Logged as Input Scale, the same entry the output 2 button writes.
            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" user=\"Input Scale\" success=\"" + tabName + "\">");
            // A new dialog is created on each click; only the two preloaded boxes carry values
            // over from earlier runs.
            FormUserCal formUserCal = new FormUserCal();
            formUserCal.textBoxOutLow.Text = DacBot1;
            formUserCal.textBoxOutHi.Text = DacTop1;
            // ShowDialog blocks until the dialog closes, so the isDone check below sees its final
            // value.
            formUserCal.ShowDialog();
            // isDone is read from the FormUserCal type, not from this dialog instance, so it holds
            // whatever the last dialog of that type set.
            if (FormUserCal.isDone)
            {
                textBoxDSCALE1.Text = formUserCal.textBoxScale.Text;
                textBoxDOFFSET1.Text = formUserCal.textBoxOffset.Text;
                DacBot1 = formUserCal.textBoxOutLow.Text;
                DacTop1 = formUserCal.textBoxOutHi.Text;
            }
        }

        /// <summary>
        /// Same as output 1, using the output 2 fields.
        /// </summary>
        private void buttonDacScale2_Click(object sender, EventArgs e)
        {
            CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" user=\"Input Scale\" success=\"" + tabName + "\">");
            FormUserCal formUserCal = new FormUserCal();
            formUserCal.textBoxOutLow.Text = DacBot2;
            formUserCal.textBoxOutHi.Text = DacTop2;
            formUserCal.ShowDialog();
            // Output 2 keeps its own DacBot2 and DacTop2, so each output remembers its range
            // separately.
            if (FormUserCal.isDone)
            {
                textBoxDSCALE2.Text = formUserCal.textBoxScale.Text;
                textBoxDOFFSET2.Text = formUserCal.textBoxOffset.Text;
                DacBot2 = formUserCal.textBoxOutLow.Text;
                DacTop2 = formUserCal.textBoxOutHi.Text;
            }
        }

        /// <summary>
        /// Opens calibration for output 1 with targets of 4.00 to 20.00 and the current gain and
        /// offset. All four calibration buttons are disabled while it runs so that no second
        /// calibration can start on the shared port.
        /// </summary>
        private void buttonDacCal1_Click(object sender, EventArgs e)
        {
            labelProgressBar.Text = "";
            FormInitCal dac = null;

            // Disabled before the try, so every exit path below must enable them again.
            buttonDacCal1.Enabled = false;
            buttonDacCal2.Enabled = false;
            buttonDacCal3.Enabled = false;
            buttonDacCal4.Enabled = false;
            try
            {
                // "1" selects output 1. The character delay must parse as a 16-bit integer, or the
                // catch branch runs before the dialog opens.
                dac = new FormInitCal(Convert.ToInt16(toolStripComboBoxCharacterDelay.Text), baudBox1.Text, portBox.Text, "1", AddressBox1.Text, debug,true, currentPasswordTextBox.Text);
                // FormInitCal sends the desired point as DOUT1 followed by this text, so the low
                // point goes out as DOUT14.00.
                dac.textBoxDesLow.Text = "4.00";
                dac.textBoxDesHigh.Text = "20.00";
                // The current gain and offset seed the dialog, and OK there scales them instead of
                // computing new ones from nothing.
                dac.textBoxGaco.Text = DacTextBox.Text;
                dac.textBoxOfco.Text = textBoxDacOfco1.Text;
                // Errors during Low or High are caught and shown inside the dialog, so they do not
                // reach this handler's catch.
                dac.ShowDialog();
                // As with FormUserCal, isDone is read from the type and not from dac.
                if (FormInitCal.isDone)
                {
                    DacTextBox.Text = dac.textBoxGaco.Text;
                    textBoxDacOfco1.Text = dac.textBoxOfco.Text;
                }
                // ShowDialog only hides a form when it closes, so its text is still readable
                // above; Dispose releases it here.
                dac.Dispose();
                progressBar1.Value = 0;

                // The buttons are re-enabled on both the success and error paths. All four are
                // enabled even if some output boxes are unchecked.
                buttonDacCal1.Enabled = true;
                buttonDacCal2.Enabled = true;
                buttonDacCal3.Enabled = true;
                buttonDacCal4.Enabled = true;
            }
            catch (Exception error)
            {
                progressBar1.Value = 0;

                buttonDacCal1.Enabled = true;
                buttonDacCal2.Enabled = true;
                buttonDacCal3.Enabled = true;
                buttonDacCal4.Enabled = true;
                // A character delay that is not a 16-bit integer, such as 40000, also ends up here
                // and is reported with the same serial-port wording.
                if (debug)
                {
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" user=\"Initial Calibration\" success=\"" + tabName + ", Serial Port Communications Error:" + error.ToString() + "\">");
                    MessageBox.Show("Serial Port Communications Error:\n" + error.ToString());
                }
                else
                {
                    CreateXMLPrompt("<GUI version=\"" + guiVersion + "\" user=\"Initial Calibration\" success=\"" + tabName + ", Serial Port Communications Error: No response from unit." + "\">");
                    MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                }
            }
        }


        #endregion
    }
}
