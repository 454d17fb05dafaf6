using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRELIO.Tests
{
    /// <summary>
    /// Drives the program's own forms from a test: private members are reached by reflection, and
    /// the dialogs that open are answered from a timer that ticks inside their modal loops.
    /// </summary>
    static class Gui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The folder that holds stubs/, src/ and tests/.</summary>
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>A field or property; target is the object, or the type for a static member.</summary>
        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, Any);
            return (T)(field != null ? field.GetValue(target is Type ? null : target) : type.GetProperty(name, Any).GetValue(target));
        }

        public static void Set(object target, string name, object value)
        {
            Type type = target as Type ?? target.GetType();
            type.GetField(name, Any).SetValue(target is Type ? null : target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(name, Any).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Runs a control's event handler the way its event does.</summary>
        public static void Handle(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the action and returns the texts of the message boxes it showed. Each message box
        /// is answered with the first of the answers it offers (OK when none is given); every other
        /// dialog that opens is handed once to the dialog callback.
        /// </summary>
        public static List<string> Answer(Action action, Action<Form> dialog = null, params string[] answers)
        {
            List<string> messages = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            answers = answers.Concat(new[] { "OK" }).ToArray();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 150 })
            {
                timer.Tick += (sender, e) =>
                {
                    handled.RemoveWhere(form => !form.Visible);
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!form.Visible || !handled.Add(form))
                        {
                            continue;
                        }
                        // Answered after this tick, so that the timer goes on ticking in a dialog the answer opens.
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            messages.Add(Get<string>(form, "msgbox_text"));
                            form.BeginInvoke(new Action(form.Controls.OfType<Button>().First(b => answers.Contains(b.Text)).PerformClick));
                        }
                        else if (dialog != null && form.Modal)
                        {
                            Form shown = form;
                            form.BeginInvoke(new Action(() => dialog(shown)));
                        }
                    }
                };
                timer.Start();
                action();
            }
            return messages;
        }

        /// <summary>Opens FormMain through its own model dialog, answered with the given model.</summary>
        public static FormMain Start(string model)
        {
            FormMain main = null;
            Answer(() => main = new FormMain(), form => ChooseModel((FormModel)form, model));
            main.Show();
            Application.DoEvents();
            return main;
        }

        public static void ChooseModel(FormModel dialog, string model)
        {
            ComboBox[] digits = { dialog.comboBoxModel4, dialog.comboBoxModel5, dialog.comboBoxModel6, dialog.comboBoxModel7,
                                  dialog.comboBoxModel8, dialog.comboBoxModel9, dialog.comboBoxModel10, dialog.comboBoxModel11,
                                  dialog.comboBoxModel12, dialog.comboBoxModel13, dialog.comboBoxModel14 };
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i].Text = model.Substring(i, 1);
            }
            dialog.buttonOK.PerformClick();
        }

        /// <summary>Answers an open or save file dialog with the given path, or cancels it when the path is null.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            if (path != null)
            {
                dialog.Controls.OfType<ComboBox>().ElementAt(1).Text = path;
            }
            string[] buttons = path == null ? new[] { "Cancel" } : new[] { "Save", "Open" };
            dialog.Controls.OfType<Button>().First(b => buttons.Contains(b.Text)).PerformClick();
        }

        /// <summary>Closes FormMain without its save prompt.</summary>
        public static void Close(FormMain main)
        {
            Set(typeof(FormMain), "close", true);
            main.Close();
            Set(typeof(FormMain), "close", false);
        }
    }

    /// <summary>
    /// The meter stand-in joined to COM1 in the working directory (stubs/start-meter.sh), with a
    /// zero character delay expected of the form; it runs until disposed.
    /// </summary>
    sealed class Meter : IDisposable
    {
        readonly Process socat;

        public Meter(params string[] options)
        {
            File.Delete("COM1");
            File.Delete("meter.log");
            socat = Process.Start(new ProcessStartInfo("bash", Gui.Root + "/stubs/start-meter.sh . " + string.Join(" ", options)) { UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists("COM1"); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>The lines the meter has received, as its log holds them.</summary>
        public string[] Received
        {
            get { return File.Exists("meter.log") ? File.ReadAllLines("meter.log") : new string[0]; }
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            File.Delete("COM1");
        }
    }
}
