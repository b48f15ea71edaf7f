/*
 * Replacement for the members of the Java Access database reader (jackcess, run through a Java
 * bridge) that the sample list import calls. It reads a real Access file by handing on to
 * mdbtools' mdb-export (Debian package mdbtools); every value comes back as text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;

namespace java.lang
{
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace java.io
{
    public class File
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }
    }
}

namespace java.util
{
    public interface Map
    {
        object get(object key);
    }

    public interface List
    {
        object[] toArray();
    }
}

namespace com.healthmarketscience.jackcess
{
    public class Database
    {
        readonly string path;

        Database(string path)
        {
            this.path = path;
        }

        public static Database open(java.io.File file)
        {
            if (!System.IO.File.Exists(file.Path)) throw new java.lang.Exception("File not found: " + file.Path);
            return new Database(file.Path);
        }

        // Nothing is held open between reads: mdb-export runs once for each table.
        public void close()
        {
        }

        public Table getTable(string name)
        {
            var start = new ProcessStartInfo("mdb-export", "\"" + path + "\" \"" + name + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            string output, error;
            try
            {
                using (var process = Process.Start(start))
                {
                    output = process.StandardOutput.ReadToEnd();
                    error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0) throw new java.lang.Exception(error.Trim());
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new java.lang.Exception("mdb-export could not be started: " + e.Message);
            }
            using (var parser = new TextFieldParser(new StringReader(output)) { Delimiters = new[] { "," }, HasFieldsEnclosedInQuotes = true })
            {
                var columns = parser.ReadFields() ?? new string[0];
                var rows = new List<java.util.Map>();
                while (!parser.EndOfData)
                    rows.Add(new Row(columns, parser.ReadFields()));
                return new Table(columns.Select(c => new Column(c)).ToArray(), rows);
            }
        }
    }

    public class Table : IEnumerable
    {
        readonly Column[] columns;
        readonly List<java.util.Map> rows;

        internal Table(Column[] columns, List<java.util.Map> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public java.util.List getColumns() => new ColumnList(columns);

        public IEnumerator GetEnumerator() => rows.GetEnumerator();

        class ColumnList : java.util.List
        {
            readonly Column[] columns;
            public ColumnList(Column[] columns) { this.columns = columns; }
            public object[] toArray() => columns.Cast<object>().ToArray();
        }
    }

    public class Column
    {
        readonly string name;

        public Column(string name)
        {
            this.name = name;
        }

        public string getName() => name;
    }

    class Row : java.util.Map
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public Row(string[] columns, string[] fields)
        {
            for (int i = 0; i < columns.Length && i < fields.Length; i++) values[columns[i]] = fields[i];
        }

        public object get(object key) => values.TryGetValue((string)key, out var value) ? value : null;
    }
}
