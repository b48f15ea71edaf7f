/*
 * Shows error dialogs from plain text, or from an exception with area and heading, optionally as
 * warnings.
 */
using System;
using JetBrains.Annotations;

namespace Pritelio.Mimelix
{
    public interface IShowErrorDialog
    {
        void Show(string text, bool warningOnly);
        void Show(ExceptionFeedbackArea area, Exception ex, string text, string heading, bool warningOnly);
    }
}
