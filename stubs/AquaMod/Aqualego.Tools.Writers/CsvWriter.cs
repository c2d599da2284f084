// Stand-in for the host application: a writer of comma-separated lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Velroren.Welnenex.Aqualego.Tools.Writers
{
    public class CsvWriter : IDisposable
    {
        private readonly StreamWriter m_writer;

        public CsvWriter(Stream stream, Encoding encoding, string separator, bool append)
        {
            m_writer = new StreamWriter(stream, encoding ?? new UTF8Encoding(false));
            Separator = separator ?? ",";
        }

        public string Separator { get; private set; }

        public void WriteSeparatedItems(IEnumerable<string> items)
        {
            m_writer.WriteLine(string.Join(Separator, items));
        }

        public void Dispose()
        {
            m_writer.Dispose();
        }
    }
}
