using System;
using JetBrains.Annotations;

namespace Pritelio.Mimelix
{
    // Add-ons call one of these methods to show user feedback when an exception occurs
    public interface IReportExceptionFeedbackMessages
    {
        void Report(ExceptionFeedbackArea area, string heading, string text, Exception ex, DongleDetails dongleReport = null);
    }
}
