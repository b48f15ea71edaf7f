using System;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// A list of feature identifiers could not be read from a file.
    /// </summary>
    public class FeatureIdListLoadException : Exception
    {
        public FeatureIdListLoadException(string message, string fileName, Exception innerException = null)
            : base(message, innerException)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        /// <summary>
        /// Whether the user may fix the file by editing it.
        /// </summary>
        public bool OfferEditing { get; set; }
    }
}
