// Stand-in for the Acr.UserDialogs package, which no registry serves here: its dialogs are the
// console's. Only the members that src/ calls.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Prints the title and message and reads the answer as one line of standard input: OK for
        /// an answer that starts with y or o, Cancel for anything else and at the end of input.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title)
        {
            Console.WriteLine("[" + title + "] " + message);
            Console.WriteLine("OK (y) / Cancel (n)?");
            var answer = Console.In.ReadLine()?.Trim().ToLowerInvariant() ?? "";
            return Task.FromResult(answer.StartsWith("y") || answer.StartsWith("o"));
        }

        public IDisposable Loading(string title, Action onCancel, string cancelText, bool show)
        {
            if (show)
            {
                Console.WriteLine("[" + title + "]");
            }
            return new Loader();
        }

        public void ShowError(string message, int timeoutMillis)
        {
            Console.WriteLine("[Error] " + message);
        }

        class Loader : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
