/*
 * Opens a product web page chosen by link id, passing the lowercased enum name and the escaped
 * product name as query values, and hands the result to Navigate.
 */
using System;
using System.Globalization;
using Pritelio.Atlanta.Common;
using Pritelio.Atlanta.Extensions;
using Pritelio.Atlanta.Program;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class SameSpotsWebLink
    {
        public enum LinkId
        {
            SameSpotsPluginCsvProteinFileFormat,
        }

        public static void Show(LinkId linkId)
        {
                // The name is lowercased, so SameSpotsPluginCsvProteinFileFormat is sent as
                // samespotsplugincsvproteinfileformat.
                string linkIdName = Enum.GetName(typeof(LinkId), linkId).ToLower();
                Uri uri = new Uri(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "http://www.spotvendor.example/products/progenesis/samespots/forward.asp?p={0}&app={1}",
                        linkIdName,
                        Uri.EscapeUriString(ProgramVersionInfo.Product))
                    );
                uri.Navigate();
        }
    }
}
