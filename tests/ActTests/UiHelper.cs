using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ActTests
{
    /// <summary>Acts on windows as a user would: finds controls and answers modal dialogs.</summary>
    internal static class UiHelper
    {
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }

        public static T Find<T>(Control parent, string text = null) where T : Control
        {
            return All(parent).OfType<T>().First(c => text == null || c.Text == text);
        }

        /// <summary>Runs action, answering the first open form that matches with answer (polled by a timer,
        /// so it works while a modal loop runs).</summary>
        public static void Answering(Func<Form, bool> match, Action<Form> answer, Action action)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        /// <summary>Runs action; on the first matching form, refuse does something that the form answers
        /// with a message box (closed here); once the form is still open a few ticks later, answer runs.</summary>
        public static void AnsweringAfterRefusal(Func<Form, bool> match, Action<Form> refuse, Action<Form> answer, Action action)
        {
            int refused = 0;
            Answering(f => match(f) && refused > 0 && ++refused > 3, answer, () => Answering(f => match(f) && refused == 0,
                f => Answering(m => m.GetType().Name == "MessageBoxForm", m => { refused = 1; m.Close(); }, () => refuse(f)), action));
        }
    }
}

