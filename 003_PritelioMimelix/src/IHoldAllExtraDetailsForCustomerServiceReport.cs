/*
 * Supplies all extra key and value details for a customer service report.
 */
using System.Collections.Generic;

namespace Pritelio.Mimelix
{
    public interface IHoldAllExtraDetailsForCustomerServiceReport
    {
        IEnumerable<ICustomerServiceReportExtraDetails> ExtraDetails { get; }
    }
}
