/*
 * Reads delimited text record by record. A field may be quoted; inside quotes the escape character
 * followed by the quote character stands for one quote. Every record must hold as many fields as
 * the first one: fewer is a missing-field error, more or a broken quote is a malformed file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Pritelio.Atlanta.CsvParse
{
    public enum MissingFieldAction
    {
        ParseErrorAndRecovery
    }

    public enum ParseErrorAction
    {
        ThrowException
    }

    public enum RepeatedFieldHeaderAction
    {
        Ignore
    }

    public class MalformedCsvException : Exception
    {
        public MalformedCsvException(string message) : base(message) { }
    }

    public class MissingFieldCsvException : MalformedCsvException
    {
        public MissingFieldCsvException(string message) : base(message) { }
    }

    public class CsvReader : IEnumerable<string[]>, IDisposable
    {
        readonly TextReader reader;
        readonly bool hasHeaders;
        readonly char delimiter;
        readonly char quote;
        readonly char escape;
        readonly char comment;
        readonly bool trimSpaces;
        int lineNumber;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter, char quote, char escape, char comment, bool trimSpaces)
        {
            this.reader = reader;
            this.hasHeaders = hasHeaders;
            this.delimiter = delimiter;
            this.quote = quote;
            this.escape = escape;
            this.comment = comment;
            this.trimSpaces = trimSpaces;
            SkipEmptyLines = true;
            SupportsMultiline = true;
        }

        public bool SkipEmptyLines { get; set; }
        public bool SupportsMultiline { get; set; }
        public MissingFieldAction MissingFieldAction { get; set; }
        public ParseErrorAction DefaultParseErrorAction { get; set; }
        public RepeatedFieldHeaderAction DefaultRepeatedFieldHeaderAction { get; set; }

        public IEnumerator<string[]> GetEnumerator()
        {
            int? fieldCount = null;
            bool headerPending = hasHeaders;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                lineNumber++;
                if ((line.Length == 0 && SkipEmptyLines) || (line.Length > 0 && line[0] == comment))
                    continue;
                var fields = ReadRecord(line);
                if (fieldCount == null)
                    fieldCount = fields.Length;
                else if (fields.Length < fieldCount)
                    throw new MissingFieldCsvException(Describe("has fewer fields than the first record"));
                else if (fields.Length > fieldCount)
                    throw new MalformedCsvException(Describe("has more fields than the first record"));
                if (headerPending)
                    headerPending = false;
                else
                    yield return fields;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        string[] ReadRecord(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            int i = 0;
            while (true)
            {
                i = SkipSpaces(line, i);
                if (i < line.Length && line[i] == quote)
                {
                    i++;
                    while (true)
                    {
                        if (i >= line.Length)
                        {
                            string next;
                            if (!SupportsMultiline || (next = reader.ReadLine()) == null)
                                throw new MalformedCsvException(Describe("has a quoted field that is not closed"));
                            lineNumber++;
                            field.Append('\n');
                            line = next;
                            i = 0;
                        }
                        else if (line[i] == escape && i + 1 < line.Length && line[i + 1] == quote)
                        {
                            field.Append(quote);
                            i += 2;
                        }
                        else if (line[i] == quote)
                        {
                            i++;
                            break;
                        }
                        else
                            field.Append(line[i++]);
                    }
                    i = SkipSpaces(line, i);
                    if (i < line.Length && line[i] != delimiter)
                        throw new MalformedCsvException(Describe("has text after a closing quote"));
                }
                else
                {
                    while (i < line.Length && line[i] != delimiter) field.Append(line[i++]);
                    if (trimSpaces)
                    {
                        var trimmed = field.ToString().Trim();
                        field.Clear().Append(trimmed);
                    }
                }
                fields.Add(field.ToString());
                field.Clear();
                if (i >= line.Length)
                    return fields.ToArray();
                i++;
            }
        }

        int SkipSpaces(string line, int i)
        {
            while (i < line.Length && trimSpaces && char.IsWhiteSpace(line[i]) && line[i] != delimiter) i++;
            return i;
        }

        string Describe(string problem)
        {
            return string.Format(CultureInfo.CurrentCulture, "Line {0} {1}.", lineNumber, problem);
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}

namespace Pritelio.Atlanta
{
    using Pritelio.Atlanta.CsvParse;

    public static class CsvExtensions
    {
        /// <summary>
        /// Reads every record of the text, with the culture's list separator between fields; with
        /// hasHeaders the first record is left out.
        /// </summary>
        public static IEnumerable<string[]> ParseCsv(this TextReader reader, CultureInfo culture, bool hasHeaders)
        {
            return new CsvReader(reader, hasHeaders, culture.TextInfo.ListSeparator[0], '"', '"', '#', true);
        }
    }
}
