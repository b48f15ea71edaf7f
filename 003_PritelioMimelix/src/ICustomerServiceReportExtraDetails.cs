/*
 * One key and value pair for a customer service report.
 */
namespace Pritelio.Mimelix
{
    public interface ICustomerServiceReportExtraDetails
    {
        string Key { get; }
        string Value { get; }
    }
}
