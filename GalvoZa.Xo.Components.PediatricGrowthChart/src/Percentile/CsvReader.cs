using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    /// <summary>
    /// Byte-wise CSV reader: ASCII only, no quoting, and each row ends in CR plus one more byte,
    /// which is skipped. A cell longer than 1024 bytes throws IndexOutOfRangeException.
    /// </summary>
    public class CsvReader<T> where T : class, new()
    {
        private readonly byte[] _buffer = new byte[1024];
        /// <summary>
        /// _lastByte holds the last byte read and carries over between calls. ReadHeader must run
        /// first on the same stream, and one reader serves one stream at a time.
        /// </summary>
        private int _lastByte;
        /// <summary>
        /// Length of the last cell read; zero means the cell was empty.
        /// </summary>
        private int _cellLength;

        private const int CR = 0x0D;
        private const int COMMA = 0x2C;
        private const int EOF = -1;

        public CsvHeaders ReadHeader(Stream s) => new CsvHeaders(_readLine(s));
        public IEnumerable<T> ReadLines(Stream s, CsvHeaders headerDefinitions)
        {
            ColumnHandler[] handlers = headerDefinitions.Headers.Select(x => x.Handler).ToArray();
            // Ends only when a cell read reaches end of stream.
            while (_lastByte != EOF)
            {
                var record = new T();
                var wroteValue = false;
                foreach (var handler in handlers)
                {
                    // Columns without a handler are still consumed, which keeps later cells
                    // aligned.
                    if (handler == null)
                    {
                        _skipCell(s);
                    }
                    else
                    {
                        string value = _readCell(s);
                        // An empty cell leaves the record's field at its default.
                        if (_cellLength != 0)
                        {
                            wroteValue = true;
                            handler(record, value);
                        }
                    }
                }

                // Rows whose handled cells were all empty, such as a trailing blank line, are
                // dropped.
                if (wroteValue)
                    yield return record;
            }
        }

        private string _readCell(Stream s)
        {
            _cellLength = 0;
            while ((_lastByte = s.ReadByte()) != COMMA && _lastByte != CR && _lastByte != EOF)
            {
                _buffer[_cellLength++] = (byte)_lastByte;
            }
            if (_lastByte == CR)
                s.ReadByte();
            return Encoding.ASCII.GetString(_buffer, 0, _cellLength);
        }

        private string _readLine(Stream s)
        {
            var i = 0;
            while ((_lastByte = s.ReadByte()) != CR && _lastByte != EOF)
                _buffer[i++] = (byte)_lastByte;
            // Unlike _readCell, this leaves the byte after CR in _lastByte. _lastByte is therefore EOF
            // on entry to ReadLines only when the file ends right after the header.
            if (_lastByte == CR)
                _lastByte = s.ReadByte();
            return Encoding.ASCII.GetString(_buffer, 0, i);
        }

        private void _skipCell(Stream s)
        {
            while ((_lastByte = s.ReadByte()) != COMMA && _lastByte != CR && _lastByte != EOF)
            {
                /* skip */
            }
            if (_lastByte == CR)
                s.ReadByte();
        }

        public class CsvHeaders
        {
            private readonly Dictionary<string, HeaderDefinition> _lookup = new Dictionary<string, HeaderDefinition>();
            public readonly HeaderDefinition[] Headers;

            public CsvHeaders(string headerLine)
            {
                // Duplicate header names map to the last such column in the lookup.
                var headerParts = headerLine.Split(','); // ignore escaped
                Headers = new HeaderDefinition[headerParts.Length];
                for (var i = 0; i < headerParts.Length; i++)
                {
                    var headerName = headerParts[i];
                    var headerDefinition = new HeaderDefinition(headerName);
                    Headers[i] = headerDefinition;
                    _lookup[headerName] = headerDefinition;
                }
            }

            /// <summary>
            /// Returns null if not found, so you can remove a column.
            /// Do not assign a .Handler to the result that is unchecked for null.
            /// </summary>
            /// <param name="headerName"></param>
            /// <returns></returns>
            public HeaderDefinition this[string headerName] => _lookup.TryGetValue(headerName, out var result) ? result : null;
        }

        /// <summary>
        /// Called once per non-empty cell of its column to store the value on the record.
        /// </summary>
        public delegate void ColumnHandler(T record, string columnValue);

        public class HeaderDefinition
        {
            public HeaderDefinition(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public ColumnHandler Handler;
        }
    }
}
