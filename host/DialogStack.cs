using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrivaVan.Host
{
    /// <summary>
    /// A dialog, action sheet, prompt or toast on screen, waiting for one of its answers (a prompt
    /// takes any text). Back gives it its cancel answer; a toast has none.
    /// </summary>
    public sealed class Dialog
    {
        public string Kind, Text, Cancel;
        public IList<string> Answers;
        public bool TakesAnyText;
        public Action<string> Respond;

        public override string ToString() => $"[{Kind}] {Text}  (answer: {string.Join(" / ", Answers)}{(TakesAnyText ? " / any text" : string.Empty)})";
    }

    /// <summary>
    /// The dialogs on screen: the page alerts, action sheets and prompts Xamarin.Forms sends to the
    /// platform, and toasts. Each is printed as it opens; `answer` closes the newest one that has
    /// the answer given.
    /// </summary>
    public sealed class DialogStack
    {
        private readonly List<Dialog> _open = new List<Dialog>();

        public DialogStack()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                Open("alert", Join(a.Title, a.Message), a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel }, a.Cancel, false,
                    answer => a.SetResult(a.Accept != null && string.Equals(answer, a.Accept, StringComparison.OrdinalIgnoreCase))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                Open("action sheet", a.Title, (a.Buttons ?? new string[0]).Concat(new[] { a.Destruction, a.Cancel }).Where(b => b != null).ToList(), a.Cancel, false, a.SetResult));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
                Open("prompt", Join(a.Title, a.Message), new[] { a.Accept, a.Cancel }, a.Cancel, true,
                    answer => a.SetResult(string.Equals(answer, a.Cancel, StringComparison.OrdinalIgnoreCase) ? null : answer)));
        }

        public IReadOnlyList<Dialog> Showing()
        {
            lock (_open)
            {
                return _open.ToList();
            }
        }

        public Dialog Open(string kind, string text, IList<string> answers, string cancel, bool takesAnyText, Action<string> respond)
        {
            var dialog = new Dialog { Kind = kind, Text = text, Answers = answers, Cancel = cancel, TakesAnyText = takesAnyText, Respond = respond };
            lock (_open)
            {
                _open.Add(dialog);
            }
            Console.WriteLine(dialog);
            return dialog;
        }

        /// <summary>Closes the dialog unanswered (a toast that timed out); false if it was answered.</summary>
        public bool Close(Dialog dialog)
        {
            lock (_open)
            {
                return _open.Remove(dialog);
            }
        }

        /// <summary>Answers the newest dialog with this button, else the newest prompt with the text.</summary>
        public bool Answer(string text)
        {
            Func<string, bool> same = a => string.Equals(a, text, StringComparison.OrdinalIgnoreCase);
            return Respond(d => d.Answers.Any(same), d => d.TakesAnyText, d => d.Answers.FirstOrDefault(same) ?? text);
        }

        /// <summary>The back button cancels the newest dialog that can be cancelled; false if none.</summary>
        public bool CancelNewest() => Respond(d => d.Cancel != null, d => false, d => d.Cancel);

        private bool Respond(Func<Dialog, bool> takes, Func<Dialog, bool> takesOtherwise, Func<Dialog, string> answerOf)
        {
            Dialog dialog;
            lock (_open)
            {
                dialog = _open.LastOrDefault(takes) ?? _open.LastOrDefault(takesOtherwise);
                _open.Remove(dialog);
            }
            if (dialog == null)
            {
                return false;
            }
            Console.WriteLine($"[{dialog.Kind}] answered: {answerOf(dialog)}");
            dialog.Respond(answerOf(dialog));
            return true;
        }

        private static string Join(string title, string message) => string.IsNullOrEmpty(title) ? message : $"{title} | {message}";
    }
}
