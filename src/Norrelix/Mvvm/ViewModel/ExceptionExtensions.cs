using System;
using System.Text;

namespace Norrelix.Mvvm.ViewModel
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception's type, message and stack trace, followed by those of each inner
        /// exception.
        /// </summary>
        public static string ToStringRecursive(this Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                text.AppendLine($"{current.GetType().FullName}: {current.Message}");
                text.AppendLine(current.StackTrace);
            }
            return text.ToString();
        }
    }
}
