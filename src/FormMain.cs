/*
 * Runs the main window's startup. After setting up the components, the combo logic and the COM
 * list, it shows a model-selection dialog repeatedly until that dialog's static flags report it is
 * done. Each pass either builds the model number from the dialog's combo boxes and loads defaults,
 * or loads a saved configuration. It then sets 25-unit margins and landscape printing for both
 * print documents. Disposal releases the designer's component container.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Windows.Forms.DataVisualization.Charting;

namespace ZALRELIO
{
    public partial class FormMain : Form
    {
        public FormMain()
        {
            // Get Model Number
            InitializeComponent();
            CHxLcomboLogic();

            populateCom();

            FormModel formModel = new FormModel();
            // FormModel reports its results through static flags, so the loop is skipped when a
            // selection has already been marked done.
            if (FormModel.done== false)
            {
                do
                {
                    // The Cancel button is hidden and the exit menu item is shown, so leaving at
                    // startup goes through the exit flag.
                    formModel.buttonCancel.Visible = false;
                    formModel.buttonOK.Location = new System.Drawing.Point(312, 139);
                    formModel.exitToolStripMenuItem.Visible = true;
                    if (!FormModel.done)
                        FormModel.withLogo = true;
                    formModel.ShowDialog();
                    // Exit sets close and breaks out of the loop even if done is still false.
                    if (FormModel.exit == true)
                    {
                        close = true;
                        break;
                    }
                    if (!FormModel.fileOpen && FormModel.done == true && !FormModel.exit)
                    {
                        Series = formModel.labelSeries.Text;
                        // The model number joins combo boxes 4 to 14 in order, and the series
                        // label is kept as a separate prefix.
                        ModelNumber = formModel.comboBoxModel4.Text + formModel.comboBoxModel5.Text +
                                formModel.comboBoxModel6.Text + formModel.comboBoxModel7.Text +
                                formModel.comboBoxModel8.Text + formModel.comboBoxModel9.Text +
                                formModel.comboBoxModel10.Text + formModel.comboBoxModel11.Text +
                                formModel.comboBoxModel12.Text + formModel.comboBoxModel13.Text +
                                formModel.comboBoxModel14.Text;

                        modelNumbertextBox.Text = Series + ModelNumber;
                        loadDefaultSelections();
                        loadDefaultValues();
                        enableFromModel();
                    }
                    else if (FormModel.fileOpen)
                    {
                        loadConfiguration(1);
                    }
                }
                while (!FormModel.done);
             }
            // Reached on both the exit path and the done path, so the dialog is always disposed.
            formModel.Dispose();
            // sets the print paramenters
            pageSetupDialog1.PageSettings.Margins.Left = 25;
            pageSetupDialog1.PageSettings.Margins.Right = 25;
            pageSetupDialog1.PageSettings.Margins.Top = 25;
            pageSetupDialog1.PageSettings.Margins.Bottom = 25;
            pageSetupDialog1.PageSettings.Landscape = true;

            // Setting up printing defaults landscape or portrait
            printDocumentSinglePage.DefaultPageSettings.Landscape = pageSetupDialog1.PageSettings.Landscape;
            printDocumentAllPages.DefaultPageSettings.Landscape = pageSetupDialog1.PageSettings.Landscape; 
        }
        #region Dispose code

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not from a finalizer.
            if (disposing)
            {
                DisposeComponents();
            }
            base.Dispose(disposing);
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        #endregion      
    }   
}
