using System;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class IncorrectDataFormatException : Exception
    {
        public IncorrectDataFormatException(string message) : base(message) { }
    }
}
