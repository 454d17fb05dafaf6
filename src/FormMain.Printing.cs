/*
 * Prints the settings tab control, handles Save As and page setup, reads a channel's GACO/OFCO
 * values from the unit over a serial port, and keeps the channel selectors in step. Both print
 * documents take a bitmap of tabControlMeterSettings and scale it uniformly into the printable
 * area taken from pageSetupDialog1, so page setup must have copied its choices there. The
 * all-pages document prints by changing the selected tab, and on the table/poly tab the checked
 * channel checkbox, between captures. That is why its callers reset the tab and the first visible
 * channel before and after. The recalibrate handlers open serialPort1 for one exchange and close
 * it again on success or failure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing.Printing;
using System.IO.Compression;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Asks for a target file and, on OK, keeps the chosen path in NameOfFile and passes it to
        /// saveConfiguration. Once a file has been saved, the plain Save item is enabled.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "VALVOBEX NTM GUI FILES (*.otk)|*.otk|All files (*.*)|*.*";
            saveFileDialog1.CreatePrompt = true;
            saveFileDialog1.OverwritePrompt = true;
            if (saved)
            {
                saveFileDialog1.FileName = NameOfFile.Substring(NameOfFile.LastIndexOf('\\') + 1);
            }
            else
            {
                saveFileDialog1.FileName = NameOfFile;
            }
            DialogResult r = saveFileDialog1.ShowDialog();
            // Only a name the user confirmed with OK is kept and written; Cancel leaves both alone.
            if (r == DialogResult.OK) 
            {
                NameOfFile = saveFileDialog1.FileName;
                saveConfiguration(NameOfFile);
                saveToolStripMenuItem.Enabled = true;
            }
        }
        /// <summary>
        /// Writes one line made of the value, a '$' separator and the comment. For example,
        /// ("9600", "baud") writes "9600$baud". fileStreamWriter must already be open, because this
        /// method neither opens nor closes it.
        /// </summary>
        private void writeLineWithComment(string value, string comment)
        {
            fileStreamWriter.WriteLine(value + '$' + comment) ;
        }

        /// <summary>
        /// Lets the user choose paper, orientation, margins and printer, and applies the result to
        /// both print documents so single-page and all-pages output match. Any exception, including
        /// one from the dialog itself, is shown in a message box instead of propagating.
        /// </summary>
        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {

                // Fresh settings objects are used each time so that nothing from an earlier dialog
                // run leaks in. Only margins and orientation are seeded from the single-page
                // document, so paper size opens at the new PageSettings' default.
                pageSetupDialog1.PageSettings = new PageSettings();
                pageSetupDialog1.PrinterSettings = new PrinterSettings();

                pageSetupDialog1.PageSettings.Margins = this.printDocumentSinglePage.DefaultPageSettings.Margins;
                pageSetupDialog1.PageSettings.Landscape = this.printDocumentSinglePage.DefaultPageSettings.Landscape;

                // Nothing is copied on Cancel. On OK the four values go to both documents, which
                // keeps them identical. The PrintPage handlers read pageSetupDialog1.PageSettings,
                // so that object also holds the chosen layout.
                if (pageSetupDialog1.ShowDialog() == DialogResult.OK)
                {
                    this.printDocumentSinglePage.DefaultPageSettings.Landscape = pageSetupDialog1.PageSettings.Landscape;
                    this.printDocumentSinglePage.DefaultPageSettings.PaperSize = pageSetupDialog1.PageSettings.PaperSize;
                    this.printDocumentSinglePage.DefaultPageSettings.Margins = pageSetupDialog1.PageSettings.Margins;
                    this.printDocumentSinglePage.PrinterSettings.PrinterName = pageSetupDialog1.PrinterSettings.PrinterName;

                    this.printDocumentAllPages.DefaultPageSettings.Landscape = pageSetupDialog1.PageSettings.Landscape;
                    this.printDocumentAllPages.DefaultPageSettings.PaperSize = pageSetupDialog1.PageSettings.PaperSize;
                    this.printDocumentAllPages.DefaultPageSettings.Margins = pageSetupDialog1.PageSettings.Margins;
                    this.printDocumentAllPages.PrinterSettings.PrinterName = pageSetupDialog1.PrinterSettings.PrinterName;

                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Converts the combo text to a short, which throws FormatException on non-numeric text,
        /// and stores it in PagesPerSheet. The all-pages printer uses PagesPerSheet to size its
        /// composite bitmap.
        /// </summary>
        private void PagesToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.PagesPerSheet = Convert.ToInt16(this.PagesToolStripComboBox.Text);
            // Fixed mapping: 8 gives 1, 4 gives 2, 2 gives 4 and 1 gives 11. Any other number
            // leaves PagesToPrint at its previous value.
            if (this.PagesPerSheet == 8)
            {
                this.PagesToPrint = 1;
            }
            else if (this.PagesPerSheet == 4)
            {
                this.PagesToPrint = 2;
            }
            else if (this.PagesPerSheet == 2)
            {
                this.PagesToPrint = 4;
            }
            else if (this.PagesPerSheet == 1)
            {
                this.PagesToPrint = 11;
            }
        }

        /// <summary>
        /// Shows the single-page preview, which prints only the tab that is currently selected.
        /// Failures are reported in a message box.
        /// </summary>
        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.printPreviewDialogSinglePage.ShowDialog();
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Prints the currently shown tab only after the print dialog returns OK. Cancel prints
        /// nothing.
        /// </summary>
        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.printDialogSinglePage.ShowDialog() == DialogResult.OK)
                {
                    this.printDocumentSinglePage.Print();
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Same behaviour as printPreviewToolStripMenuItem_Click: previews the current tab through
        /// the single-page document.
        /// </summary>
        private void previewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.printPreviewDialogSinglePage.ShowDialog();
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Previews every tab. The all-pages PrintPage handler moves the selected tab and channel
        /// as it renders, so this method sets a known start state and puts the view back
        /// afterwards.
        /// </summary>
        private void previewToolStripMenuItemAllPages_Click(object sender, EventArgs e)
        {
            try
            {
                // When the table/poly tab is present, checking the first visible channel makes
                // that tab's capture start at the lowest-numbered channel. Checking a box clears
                // the other three through the checkBoxChannelN handlers.
                if (this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                {
                    if (this.checkBoxChannel1.Visible)
                    {
                        this.checkBoxChannel1.Checked = true;
                    }
                    else if (this.checkBoxChannel2.Visible)
                    {
                        this.checkBoxChannel2.Checked = true;
                    }
                    else if (this.checkBoxChannel3.Visible)
                    {
                        this.checkBoxChannel3.Checked = true;
                    }
                    else if (this.checkBoxChannel4.Visible)
                    {
                        this.checkBoxChannel4.Checked = true;
                    }
                }
                // The user's tab is saved first, because the preview renders from tab 0 and leaves
                // the control on whatever tab the last page set.
                int savedTabIndex = this.tabControlMeterSettings.SelectedIndex;
                this.tabControlMeterSettings.SelectedIndex = 0;
                // PrintPreviewDialog renders the pages by raising PrintPage on
                // printDocumentAllPages, so the tab switching happens during this call.
                this.printPreviewDialogAllPages.ShowDialog();
                // Restoring the tab and then re-checking the first visible channel returns the
                // form to what the user had, except that the channel goes back to the first
                // visible one.
                this.tabControlMeterSettings.SelectedIndex = savedTabIndex;
                if (this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                {
                    if (this.checkBoxChannel1.Visible)
                    {
                        this.checkBoxChannel1.Checked = true;
                    }
                    else if (this.checkBoxChannel2.Visible)
                    {
                        this.checkBoxChannel2.Checked = true;
                    }
                    else if (this.checkBoxChannel3.Visible)
                    {
                        this.checkBoxChannel3.Checked = true;
                    }
                    else if (this.checkBoxChannel4.Visible)
                    {
                        this.checkBoxChannel4.Checked = true;
                    }
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Prints every tab after the print dialog returns OK. It sets up and restores the same
        /// state as previewToolStripMenuItemAllPages_Click, around Print instead of the preview
        /// dialog.
        /// </summary>
        private void printToolStripMenuItemAllPages_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.printDialogAllPages.ShowDialog() == DialogResult.OK)
                {
                    if (this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                    {
                        if (this.checkBoxChannel1.Visible)
                        {
                            this.checkBoxChannel1.Checked = true;
                        }
                        else if (this.checkBoxChannel2.Visible)
                        {
                            this.checkBoxChannel2.Checked = true;
                        }
                        else if (this.checkBoxChannel3.Visible)
                        {
                            this.checkBoxChannel3.Checked = true;
                        }
                        else if (this.checkBoxChannel4.Visible)
                        {
                            this.checkBoxChannel4.Checked = true;
                        }
                    }
                    int savedTabIndex = this.tabControlMeterSettings.SelectedIndex;
                    this.tabControlMeterSettings.SelectedIndex = 0;
                    // Print raises PrintPage once per sheet until the handler sets HasMorePages to
                    // false. The tab and channel changes happen inside that loop.
                    this.printDocumentAllPages.Print();
                    this.tabControlMeterSettings.SelectedIndex = savedTabIndex;
                    if (this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                    {
                        if (this.checkBoxChannel1.Visible)
                        {
                            this.checkBoxChannel1.Checked = true;
                        }
                        else if (this.checkBoxChannel2.Visible)
                        {
                            this.checkBoxChannel2.Checked = true;
                        }
                        else if (this.checkBoxChannel3.Visible)
                        {
                            this.checkBoxChannel3.Checked = true;
                        }
                        else if (this.checkBoxChannel4.Visible)
                        {
                            this.checkBoxChannel4.Checked = true;
                        }                    
                    }
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Renders the selected tab as one page, scaled uniformly to the largest size that fits
        /// inside the margins.
        /// </summary>
        private void printDocumentSinglePage_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                // The document name comes from FileNametextBox, so the print job is labelled with
                // it.
                printDocumentSinglePage.DocumentName = this.FileNametextBox.Text;
                
                // drawToBitmap captures the control and its fields as they are laid out on screen,
                // at their on-screen size in pixels.
                Bitmap bitmap = new Bitmap(this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                this.Invalidate();
                Rectangle bound = new Rectangle(0 ,0, this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                drawToBitmap(this.tabControlMeterSettings, bitmap, bound);

                // The printable area is the paper size minus the margins, both in hundredths of an
                // inch, which is the printer Graphics' default unit.
                int aspectedWidth = 0, aspectedHeight = 0;

                // PaperSize reports portrait dimensions, so in landscape height and width are
                // swapped before the margins are taken off.
                if (this.pageSetupDialog1.PageSettings.Landscape)
                {
                    aspectedWidth = this.pageSetupDialog1.PageSettings.PaperSize.Height - this.pageSetupDialog1.PageSettings.Margins.Left - this.pageSetupDialog1.PageSettings.Margins.Right;
                    aspectedHeight = this.pageSetupDialog1.PageSettings.PaperSize.Width - this.pageSetupDialog1.PageSettings.Margins.Top - this.pageSetupDialog1.PageSettings.Margins.Bottom;
                }
                else
                {
                    aspectedWidth = this.pageSetupDialog1.PageSettings.PaperSize.Width - this.pageSetupDialog1.PageSettings.Margins.Left - this.pageSetupDialog1.PageSettings.Margins.Right;
                    aspectedHeight = this.pageSetupDialog1.PageSettings.PaperSize.Height - this.pageSetupDialog1.PageSettings.Margins.Top - this.pageSetupDialog1.PageSettings.Margins.Bottom;

                }

                
                // Both branches choose the smaller of the ratios area/bitmap on each axis, so the
                // image may grow or shrink but keeps its shape. For example, a portrait Letter
                // page (850x1100) with 100 margins gives 650x900. A 800x600 bitmap does not fit,
                // and 650/800=0.8125 is less than 900/600=1.5, so the final branch runs: height
                // becomes 600*0.8125 = 487 and width becomes 650.
                if (bitmap.Width <= aspectedWidth && bitmap.Height <= aspectedHeight)
                {
                    if (((double)bitmap.Width / aspectedWidth) > ((double)bitmap.Height / aspectedHeight))
                    {
                        aspectedHeight = (int)(bitmap.Height * ((double)aspectedWidth / bitmap.Width));
                        aspectedWidth = (int)(bitmap.Width * ((double)aspectedWidth / bitmap.Width));
                    }
                    else
                    {
                        aspectedWidth = (int)(bitmap.Width * ((double)aspectedHeight / bitmap.Height));
                        aspectedHeight = (int)(bitmap.Height * ((double)aspectedHeight / bitmap.Height));
                    }
                }
                else if (((double)aspectedWidth / bitmap.Width) > ((double)aspectedHeight / bitmap.Height))
                {
                    aspectedWidth = (int)(bitmap.Width * ((double)aspectedHeight / bitmap.Height));
                    aspectedHeight = (int)(bitmap.Height * ((double)aspectedHeight / bitmap.Height));
                    
                }
                else
                {
                    aspectedHeight = (int)(bitmap.Height * ((double)aspectedWidth / bitmap.Width));
                    aspectedWidth = (int)(bitmap.Width * ((double)aspectedWidth / bitmap.Width));
                }

                // Drawn at the top-left margin corner with the scaled size. The bitmap is disposed
                // immediately because a new one is created for every page.
                e.Graphics.DrawImage(bitmap, this.pageSetupDialog1.PageSettings.Margins.Left, this.pageSetupDialog1.PageSettings.Margins.Top, aspectedWidth, aspectedHeight);
                bitmap.Dispose();
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }

        /// <summary>
        /// Lays PagesPerSheet captures onto one composite bitmap per sheet, advancing through the
        /// tabs, and through each visible channel on the table/poly tab, after every capture.
        /// HasMorePages tells the print system to call again for another sheet until the last tab
        /// is reached.
        /// </summary>
        private void printDocumentAllPages_PrintPage(object sender, PrintPageEventArgs e)
        {
            Bitmap bitmap = null;
            int aspectedWidth = 0, aspectedHeight = 0;

            try
            {
                aspectedHeight = 0;
                aspectedWidth = 0;

                printDocumentAllPages.DocumentName = this.FileNametextBox.Text;

                // The composite is PagesPerSheet tab-sized slots long. The slots run side by side
                // in landscape and are stacked vertically in portrait.
                if (this.pageSetupDialog1.PageSettings.Landscape)
                {
                    bitmap = new Bitmap(this.tabControlMeterSettings.Width * this.PagesPerSheet, this.tabControlMeterSettings.Height);
                }
                else
                {
                    bitmap = new Bitmap(this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height * this.PagesPerSheet);
                }

                // Each pass captures the currently selected tab into the next slot and then moves
                // the selection on, so the next pass captures different content.
                for (int PagesOnSheetCounter = 1; PagesOnSheetCounter <= this.PagesPerSheet; PagesOnSheetCounter++)
                {
                    this.tabControlMeterSettings.Invalidate();
                    if (this.pageSetupDialog1.PageSettings.Landscape)
                    {
                        if (PagesOnSheetCounter == 1)
                        {
                            Rectangle bound = new Rectangle(0, 0, this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                            drawToBitmap(this.tabControlMeterSettings, bitmap, bound);
                        }
                        else
                        {
                            // Slot k starts (k-1) tab-widths to the right. For example, with a
                            // 600-pixel-wide control and 4 per sheet the bitmap is 2400 wide, and
                            // slot 3 starts at x=1200.
                            Rectangle bound = new Rectangle(this.tabControlMeterSettings.Width * (PagesOnSheetCounter - 1), 0, this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                            drawToBitmap(this.tabControlMeterSettings, bitmap, bound);
                        }
                        aspectedWidth = this.pageSetupDialog1.PageSettings.PaperSize.Height - this.pageSetupDialog1.PageSettings.Margins.Left - this.pageSetupDialog1.PageSettings.Margins.Right;
                        aspectedHeight = this.pageSetupDialog1.PageSettings.PaperSize.Width - this.pageSetupDialog1.PageSettings.Margins.Top - this.pageSetupDialog1.PageSettings.Margins.Bottom;
                    }

                    else
                    {
                        if (PagesOnSheetCounter == 1)
                        {
                            Rectangle bound = new Rectangle(0, 0, this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                            drawToBitmap(this.tabControlMeterSettings, bitmap, bound);
                        }
                        else
                        {
                            Rectangle bound = new Rectangle(0, this.tabControlMeterSettings.Height * (PagesOnSheetCounter - 1), this.tabControlMeterSettings.Width, this.tabControlMeterSettings.Height);
                            drawToBitmap(this.tabControlMeterSettings, bitmap, bound);
                        }
                        aspectedWidth = this.pageSetupDialog1.PageSettings.PaperSize.Width - this.pageSetupDialog1.PageSettings.Margins.Left - this.pageSetupDialog1.PageSettings.Margins.Right;
                        aspectedHeight = this.pageSetupDialog1.PageSettings.PaperSize.Height - this.pageSetupDialog1.PageSettings.Margins.Top - this.pageSetupDialog1.PageSettings.Margins.Bottom;

                    }

                        // The whole composite is scaled with the same minimum-ratio rule as the
                        // single page. For example, a 2400x400 composite in landscape Letter with
                        // 100 margins has a 900x650 area. 900/2400=0.375 is less than 650/400, so
                        // it is drawn at 900x150.
                        if (bitmap.Width <= aspectedWidth && bitmap.Height <= aspectedHeight)
                        {
                            if (((double)bitmap.Width / aspectedWidth) > ((double)bitmap.Height / aspectedHeight))
                            {
                                aspectedHeight = (int)(bitmap.Height * ((double)aspectedWidth / bitmap.Width));
                                aspectedWidth = (int)(bitmap.Width * ((double)aspectedWidth / bitmap.Width));
                            }
                            else
                            {
                                aspectedWidth = (int)(bitmap.Width * ((double)aspectedHeight / bitmap.Height));
                                aspectedHeight = (int)(bitmap.Height * ((double)aspectedHeight / bitmap.Height));
                            }
                        }
                        else if (((double)aspectedWidth / bitmap.Width) > ((double)aspectedHeight / bitmap.Height))
                        {
                            aspectedWidth = (int)(bitmap.Width * ((double)aspectedHeight / bitmap.Height));
                            aspectedHeight = (int)(bitmap.Height * ((double)aspectedHeight / bitmap.Height));

                        }
                        else
                        {
                            aspectedHeight = (int)(bitmap.Height * ((double)aspectedWidth / bitmap.Width));
                            aspectedWidth = (int)(bitmap.Width * ((double)aspectedWidth / bitmap.Width));
                        }

                        // This runs on every pass, drawing the composite again at the same
                        // position, so the last draw on a sheet shows every slot filled so far.
                        e.Graphics.DrawImage(bitmap, this.pageSetupDialog1.PageSettings.Margins.Left, this.pageSetupDialog1.PageSettings.Margins.Top, aspectedWidth, aspectedHeight);

                        // The sheet sequence ends once the selected tab reaches the last index.
                        // The tab control is then reset to tab 0, and break leaves any remaining
                        // slots on that sheet unfilled.
                        int lastTab = this.tabControlMeterSettings.TabPages.Count - 1;

                        if (this.tabControlMeterSettings.SelectedIndex >= lastTab)
                        {
                            e.HasMorePages = false;
                            this.tabControlMeterSettings.SelectedIndex = 0;
                            break;
                        }
                        
                        else if (!this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                        {
                            // Without the table/poly tab each capture simply moves on to the next
                            // tab.
                            this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                            e.HasMorePages = true;
                        }
                        else if (this.tabControlMeterSettings.SelectedTab.Equals(this.tabPageTableAndPoly))
                        {
                            // On the table/poly tab the next visible channel after the checked one
                            // is checked, and checking it clears the others through their
                            // handlers. Only when no later channel is visible does the tab
                            // advance. For example, with channels 2 and 4 visible and 2 checked,
                            // the next capture shows channel 4, and after that the tab moves on.
                            if (this.checkBoxChannel1.Visible && this.checkBoxChannel1.Checked)
                            {
                                if (this.checkBoxChannel2.Visible)
                                {
                                    this.checkBoxChannel2.Checked = true;
                                }
                                else if (this.checkBoxChannel3.Visible)
                                {
                                    this.checkBoxChannel3.Checked = true;
                                }
                                else if (this.checkBoxChannel3.Visible)
                                {
                                    this.checkBoxChannel3.Checked = true;
                                }
                                else if (this.checkBoxChannel4.Visible)
                                {
                                    this.checkBoxChannel4.Checked = true;
                                }
                                else
                                {
                                    this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                                }
                            }
                            else if (this.checkBoxChannel2.Visible && this.checkBoxChannel2.Checked)
                            {
                                if (this.checkBoxChannel3.Visible)
                                {
                                    this.checkBoxChannel3.Checked = true;
                                }
                                else if (this.checkBoxChannel3.Visible)
                                {
                                    this.checkBoxChannel3.Checked = true;
                                }
                                else if (this.checkBoxChannel4.Visible)
                                {
                                    this.checkBoxChannel4.Checked = true;
                                }
                                else
                                {
                                    this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                                }
                            }
                            else if (this.checkBoxChannel3.Visible && this.checkBoxChannel3.Checked)
                            {
                                if (this.checkBoxChannel4.Visible)
                                {
                                    this.checkBoxChannel4.Checked = true;
                                }
                                else
                                {
                                    this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                                }
                            }
                            else if (this.checkBoxChannel4.Visible && this.checkBoxChannel4.Checked)
                            {
                                this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                            }

                        // Set after every table/poly step, so another sheet is requested even if
                        // this capture filled the sheet's last slot.
                        e.HasMorePages = true;

                    }
                    else
                    {
                        // Applies to every tab other than the table/poly one while that tab
                        // exists.
                        this.tabControlMeterSettings.SelectedIndex = this.tabControlMeterSettings.SelectedIndex + 1;
                        e.HasMorePages = true;
                    }
                }
                // This point is reached after the loop ends or after break, so each sheet's
                // composite is released. An exception skips this line and goes to the message box.
                bitmap.Dispose();
            }
            catch (Exception excep)
            {
                MessageBox.Show(excep.ToString());
            }
        }
    
        /// <summary>
        /// Checking the box enables channel 1's GACO/OFCO fields and its calibrate button, then
        /// reads the current values from the unit. Unchecking disables and clears them.
        /// </summary>
        private void recalibrate1CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.recalibrate1CheckBox.Checked)
            {
                this.GACO1Box.Enabled = true;
                this.GACO1label.Enabled = true;
                this.OFCO1Box.Enabled = true;
                this.OFCO1label.Enabled = true;
                this.calibrateButton1.Enabled = true;
                try
                {
                    // PortName and BaudRate are set only on a closed port, because SerialPort
                    // rejects a PortName change while open.
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    this.serialPort1.BaudRate = Convert.ToInt32(this.baudBox1.Text);
                    // The port name is built from the box's number, so "3" gives "COM3". BaudRate
                    // comes from baudBox1, and text that is not a number throws a FormatException,
                    // which lands in the catch.
                    this.serialPort1.PortName = "COM" + this.portBox.Text;
                    this.serialPort1.Open();
                    // The password is sent first only when one was entered. The progress label is
                    // then cleared.
                    if (!this.currentPasswordTextBox.Text.Equals(""))
                    {
                        this.spUpload(this.currentPasswordTextBox.Text);
                        this.labelProgressBar.Text = "";
                    }
                    // After "STOP" the handler waits 250 ms and discards any buffered input, so
                    // the getResponse reads that follow do not pick up leftover bytes.
                    this.spUploadUntilSuccess("STOP");
                    Thread.Sleep(250);
                    this.serialPort1.ReadExisting();
                    // Each value is requested by name through getResponse and shown in its box.
                    this.GACO1Box.Text = this.getResponse("GACO1", 1);
                    this.OFCO1Box.Text = this.getResponse("OFCO1", 1);
                    // "RUN" is sent after both reads, followed by the same wait and discard. The
                    // port is then closed, so no other handler finds it open.
                    this.spUploadUntilSuccess("RUN");
                    Thread.Sleep(250);
                    this.serialPort1.ReadExisting();
                    this.progressBar1.Value = 0;
                    this.serialPort1.Close();
                }
                catch (Exception msg)
                {
                    // On any failure the port is closed and a message shown, with the full
                    // exception text only when debug is set.
                    serialPort1.Close();
                    if (debug)
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + msg.ToString());
                    }
                    else
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                    }
                    // Unchecking the box raises this handler again in its else branch, which
                    // disables and clears the fields.
                    this.recalibrate1CheckBox.Checked = false;
                }
            }
            else
            {
                // The fields are cleared so that no stale values remain once the box is unchecked.
                this.GACO1Box.Enabled = false;
                this.GACO1label.Enabled = false;
                this.OFCO1Box.Enabled = false;
                this.OFCO1label.Enabled = false;
                this.calibrateButton1.Enabled = false;
                this.GACO1Box.Text = "";
                this.OFCO1Box.Text = "";
            }

        }

        /// <summary>
        /// Same sequence as recalibrate1CheckBox_CheckedChanged for channel 2's fields, but with
        /// 100 ms waits after STOP and RUN.
        /// </summary>
        private void recalibrate2CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.recalibrate2CheckBox.Checked)
            {
                this.GACO2Box.Enabled = true;
                this.GACO2label.Enabled = true;
                this.OFCO2Box.Enabled = true;
                this.OFCO2label.Enabled = true;
                this.calibrateButton2.Enabled = true;
                try
                {
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    this.serialPort1.BaudRate = Convert.ToInt32(this.baudBox1.Text);
                    this.serialPort1.PortName = "COM" + this.portBox.Text;
                    this.serialPort1.Open();
                    if (!this.currentPasswordTextBox.Text.Equals(""))
                    {
                        this.spUpload(this.currentPasswordTextBox.Text);
                        this.labelProgressBar.Text = "";
                    }
                    this.spUploadUntilSuccess("STOP");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.GACO2Box.Text = this.getResponse("GACO2", 1);
                    this.OFCO2Box.Text = this.getResponse("OFCO2", 1);
                    this.spUploadUntilSuccess("RUN");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.progressBar1.Value = 0;
                    this.serialPort1.Close();
                }
                catch (Exception msg)
                {
                    serialPort1.Close();
                    if (debug)
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + msg.ToString());
                    }
                    else
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                    }
                    this.recalibrate2CheckBox.Checked = false;
                }
            }
            else
            {
                this.GACO2Box.Enabled = false;
                this.GACO2label.Enabled = false;
                this.OFCO2Box.Enabled = false;
                this.OFCO2label.Enabled = false;
                this.calibrateButton2.Enabled = false;
                this.GACO2Box.Text = "";
                this.OFCO2Box.Text = "";
            }
        }

        /// <summary>
        /// Same sequence as recalibrate1CheckBox_CheckedChanged for channel 3's fields, with 100 ms
        /// waits.
        /// </summary>
        private void recalibrate3CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.recalibrate3CheckBox.Checked)
            {
                this.GACO3Box.Enabled = true;
                this.GACO3label.Enabled = true;
                this.OFCO3Box.Enabled = true;
                this.OFCO3label.Enabled = true;
                this.calibrateButton3.Enabled = true;
                try
                {
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    this.serialPort1.BaudRate = Convert.ToInt32(this.baudBox1.Text);
                    this.serialPort1.PortName = "COM" + this.portBox.Text;
                    this.serialPort1.Open();
                    if (!this.currentPasswordTextBox.Text.Equals(""))
                    {
                        this.spUpload(this.currentPasswordTextBox.Text);
                        this.labelProgressBar.Text = "";
                    }
                    this.spUploadUntilSuccess("STOP");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.GACO3Box.Text = this.getResponse("GACO3", 1);
                    this.OFCO3Box.Text = this.getResponse("OFCO3", 1);
                    this.spUploadUntilSuccess("RUN");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.progressBar1.Value = 0;
                    this.serialPort1.Close();
                }
                catch (Exception msg)
                {
                    serialPort1.Close();
                    if (debug)
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + msg.ToString());
                    }
                    else
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                    }
                    this.recalibrate3CheckBox.Checked = false;
                }
            }
            else
            {
                this.GACO3Box.Enabled = false;
                this.GACO3label.Enabled = false;
                this.OFCO3Box.Enabled = false;
                this.OFCO3label.Enabled = false;
                this.calibrateButton3.Enabled = false;
                this.GACO3Box.Text = "";
                this.OFCO3Box.Text = "";
            }

        }

        /// <summary>
        /// Same sequence as recalibrate1CheckBox_CheckedChanged for channel 4's fields, with 100 ms
        /// waits.
        /// </summary>
        private void recalibrate4CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.recalibrate4CheckBox.Checked)
            {
                this.GACO4Box.Enabled = true;
                this.GACO4label.Enabled = true;
                this.OFCO4Box.Enabled = true;
                this.OFCO4label.Enabled = true;
                this.calibrateButton4.Enabled = true;
                try
                {
                    if (serialPort1.IsOpen)
                    {
                        serialPort1.Close();
                    }
                    this.serialPort1.BaudRate = Convert.ToInt32(this.baudBox1.Text);
                    this.serialPort1.PortName = "COM" + this.portBox.Text;
                    this.serialPort1.Open();
                    if (!this.currentPasswordTextBox.Text.Equals(""))
                    {
                        this.spUpload(this.currentPasswordTextBox.Text);
                        this.labelProgressBar.Text = "";
                    }
                    this.spUploadUntilSuccess("STOP");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.GACO4Box.Text = this.getResponse("GACO4", 1);
                    this.OFCO4Box.Text = this.getResponse("OFCO4", 1);
                    this.spUploadUntilSuccess("RUN");
                    Thread.Sleep(100);
                    this.serialPort1.ReadExisting();
                    this.progressBar1.Value = 0;
                    this.serialPort1.Close();
                }
                catch (Exception msg)
                {
                    serialPort1.Close();
                    if (debug)
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + msg.ToString());
                    }
                    else
                    {
                        MessageBox.Show("Serial Port Communications Error:\n" + "No response from unit.");
                    }
                    this.recalibrate4CheckBox.Checked = false;
                }
            }
            else
            {
                this.GACO4Box.Enabled = false;
                this.GACO4label.Enabled = false;
                this.OFCO4Box.Enabled = false;
                this.OFCO4label.Enabled = false;
                this.calibrateButton4.Enabled = false;
                this.GACO4Box.Text = "";
                this.OFCO4Box.Text = "";
            }

        }

        /// <summary>
        /// All four channel combos share CHxLcomboLogic, which looks at every channel at once, so a
        /// change on any one recomputes the whole table/poly state.
        /// </summary>
        private void CH1LcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CHxLcomboLogic();
            
        }

        private void CH2LcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {   
            CHxLcomboLogic();
            
        }

        private void CH3LcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {  
            CHxLcomboLogic();
            
        }

        private void CH4LcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CHxLcomboLogic();
        }

        /// <summary>
        /// The four channel checkboxes act like radio buttons. Checking one clears the other three,
        /// and unchecking the only checked one re-checks it, so the user cannot end with none
        /// checked.
        /// </summary>
        private void checkBoxChannel1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxChannel1.Checked)
            {
                checkBoxChannel2.Checked = false;
                checkBoxChannel3.Checked = false;
                checkBoxChannel4.Checked = false;

            }
            
            checkBoxLogic();
            // The clears above raise the other handlers, which find their own box unchecked but
            // another still checked, so they change nothing. This test is true only when the user
            // unchecked this box.
            if (!checkBoxChannel1.Checked && !checkBoxChannel2.Checked && !checkBoxChannel3.Checked && !checkBoxChannel4.Checked)
            {
                checkBoxChannel1.Checked = true;
            }
        }

        /// <summary>
        /// Channel 2 version of checkBoxChannel1_CheckedChanged.
        /// </summary>
        private void checkBoxChannel2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxChannel2.Checked)
            {
                checkBoxChannel1.Checked = false;
                checkBoxChannel3.Checked = false;
                checkBoxChannel4.Checked = false;

            }
            
            checkBoxLogic();
            if (!checkBoxChannel1.Checked && !checkBoxChannel2.Checked && !checkBoxChannel3.Checked && !checkBoxChannel4.Checked)
            {
                checkBoxChannel2.Checked = true;
            }
        }

        /// <summary>
        /// Channel 3 version of checkBoxChannel1_CheckedChanged.
        /// </summary>
        private void checkBoxChannel3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxChannel3.Checked)
            {
                checkBoxChannel1.Checked = false;
                checkBoxChannel2.Checked = false;
                checkBoxChannel4.Checked = false;

            }

            checkBoxLogic();
            if (!checkBoxChannel1.Checked && !checkBoxChannel2.Checked && !checkBoxChannel3.Checked && !checkBoxChannel4.Checked)
            {
                checkBoxChannel3.Checked = true;
            }
        }

        /// <summary>
        /// Channel 4 version of checkBoxChannel1_CheckedChanged.
        /// </summary>
        private void checkBoxChannel4_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxChannel4.Checked)
            {
                checkBoxChannel1.Checked = false;
                checkBoxChannel2.Checked = false;
                checkBoxChannel3.Checked = false;

            }

            checkBoxLogic();
            if (!checkBoxChannel1.Checked && !checkBoxChannel2.Checked && !checkBoxChannel3.Checked && !checkBoxChannel4.Checked)
            {
                checkBoxChannel4.Checked = true;
            }
        }

        
        /// <summary>
        /// Shows the table/poly tab and groups only while at least one channel's combo text
        /// contains "USER TABLE" or "USER POLY", and shows a checkbox for each such channel. Both
        /// the print code and the channel handlers depend on this tab and checkbox state.
        /// </summary>
        private void CHxLcomboLogic()
        {
            // Contains is a substring test, so any entry whose text includes either phrase counts.
            if (!(this.CH1LcomboBox.Text.Contains("USER TABLE") || this.CH1LcomboBox.Text.Contains("USER POLY") ||
                this.CH2LcomboBox.Text.Contains("USER TABLE") || this.CH2LcomboBox.Text.Contains("USER POLY") ||
                this.CH3LcomboBox.Text.Contains("USER TABLE") || this.CH3LcomboBox.Text.Contains("USER POLY") ||
                this.CH4LcomboBox.Text.Contains("USER TABLE") || this.CH4LcomboBox.Text.Contains("USER POLY")))
            {
                this.UserTablegroupBox.Enabled = false;
                this.UserPolygroupBox.Enabled = false;
                if (this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                {
                    // The tab is removed only if present. The print handlers check for it before
                    // stepping through channels.
                    this.tabControlMeterSettings.TabPages.Remove(this.tabPageTableAndPoly);
                }
            }
            else
            {
                this.UserTablegroupBox.Enabled = true;
                this.UserPolygroupBox.Enabled = true;
                if (!this.tabControlMeterSettings.TabPages.Contains(this.tabPageTableAndPoly))
                {
                    // The table and poly tab is put just before tabPageAnalogOutputs. Insert places it
                    // there directly; Mono's TabPages[i] setter drops pages when the later ones are
                    // moved.
                    this.tabControlMeterSettings.TabPages.Insert(this.tabControlMeterSettings.TabPages.IndexOf(this.tabPageAnalogOutputs), this.tabPageTableAndPoly);
                }
            }

            // Channels are handled from 4 down to 1, and each visible box is checked, which clears
            // the others. The lowest-numbered visible channel therefore ends up checked. For
            // example, with channels 2 and 3 visible, 3 is checked first and then 2, leaving 2
            // checked.
            if (!(this.CH4LcomboBox.Text.Contains("USER TABLE") || this.CH4LcomboBox.Text.Contains("USER POLY")))
            {
                this.checkBoxChannel4.Visible = false;
            }
            else
            {
                this.checkBoxChannel4.Visible = true;
                this.checkBoxChannel4.Checked = true;
            }

            if (!(this.CH3LcomboBox.Text.Contains("USER TABLE") || this.CH3LcomboBox.Text.Contains("USER POLY")))
            {
                this.checkBoxChannel3.Visible = false;
            }
            else
            {
                this.checkBoxChannel3.Visible = true;
                this.checkBoxChannel3.Checked = true;
            }

            if (!(this.CH2LcomboBox.Text.Contains("USER TABLE") || this.CH2LcomboBox.Text.Contains("USER POLY")))
            {
                this.checkBoxChannel2.Visible = false;
            }
            else
            {
                this.checkBoxChannel2.Visible = true;
                this.checkBoxChannel2.Checked = true;  
            }

            if (!(this.CH1LcomboBox.Text.Contains("USER TABLE") || this.CH1LcomboBox.Text.Contains("USER POLY")))
            {
                this.checkBoxChannel1.Visible = false;
            }
            else
            {
                this.checkBoxChannel1.Visible = true;
                this.checkBoxChannel1.Checked = true;
            }
        }
    }
}
