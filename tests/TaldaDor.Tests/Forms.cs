using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Controls;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// Drives the add-in's windows as a user would: finds, types, clicks and answers the dialogs that open.
    /// </summary>
    static class Forms
    {
        /// <summary>Runs the message loop until done() holds or the time is up; returns done().</summary>
        public static bool Pump(Func<bool> done, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>
        /// Runs run() and hands each form that opens meanwhile, modal ones included, to onDialog,
        /// posted to the form's message loop so that a dialog it opens in turn is handed on too. A failure
        /// closes the forms opened since and is thrown once run() returns.
        /// </summary>
        public static void WithDialogs(Action run, Action<Form> onDialog)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var seen = new HashSet<Form>(before);
            ExceptionDispatchInfo failure = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible && seen.Add(form))
                            form.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    onDialog(form);
                                }
                                catch (Exception ex)
                                {
                                    failure = failure ?? ExceptionDispatchInfo.Capture(ex);
                                    foreach (Form opened in Application.OpenForms.Cast<Form>().Except(before).ToList())
                                        opened.Close();
                                }
                            }));
                };
                timer.Start();
                run();
            }
            failure?.Throw();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<Control> Tree(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Tree(c)));
        }

        public static void Click(Control parent, string button)
        {
            Find<Button>(parent, button).PerformClick();
        }

        /// <summary>A click on a label, which has no PerformClick.</summary>
        public static void ClickLabel(Control parent, string label)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Find<Label>(parent, label), new object[] { EventArgs.Empty });
        }

        public static void TypeText(Control parent, string name, string text)
        {
            UIUtils.TextBoxSetText(parent, Find<TextBox>(parent, name), text);
        }

        public static LoginPanelsContainer Panels(LoginDialog dialog)
        {
            return dialog.Controls.OfType<LoginPanelsContainer>().Single();
        }

        /// <summary>Types user name and password into the login dialog's sign-in view and confirms.</summary>
        public static LoginPanelsContainer SignIn(LoginDialog dialog, string user, string password)
        {
            LoginPanelsContainer container = Panels(dialog);
            Assert.Equal(LoginViewType.NormalLogin, container.CurrentLoginView);
            TypeText(container.CurrentLoginControl, "Email", user);
            TypeText(container.CurrentLoginControl, "Password", password);
            container.ConfirmButton.PerformClick();
            return container;
        }
    }
}
