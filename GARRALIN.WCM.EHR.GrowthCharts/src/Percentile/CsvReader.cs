/*
 * Reads a comma-separated byte stream into objects of T by column position, keeping one byte
 * buffer and the last byte read as instance state. The caller reads the header line with
 * ReadHeader, sets a ColumnHandler on each wanted HeaderDefinition, then enumerates ReadLines on
 * the same stream. Columns with no handler are skipped. Each row creates a new T and passes every
 * non-empty handled cell to its handler, which parses the text into the record. Because _lastByte
 * and _buffer live on the instance, one reader can serve several streams only one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GalvoZa.Xo.Components.PediatricGrowthChart.Percentile
{
    class CsvReader<T>
        where T : class, new()
    {
        #region Nested Types

        /// <summary>
        /// Names are split on commas without trimming and looked up case-sensitively; with a
        /// duplicate name both columns stay in Headers, but the indexer reaches only the last one.
        /// </summary>
        public class CsvHeaders
        {
            #region Private Field Declarations

            private readonly Dictionary<string, HeaderDefinition> _lookup = new Dictionary<string, HeaderDefinition>();

            #endregion

            #region Public Constructors

            public CsvHeaders(string headerLine)
            {
                var headers = headerLine.Split(',');
                Headers = new HeaderDefinition[headers.Length];
                for (int i = 0; i < headers.Length; i++)
                {
                    var h = headers[i];
                    var d = new HeaderDefinition(h);
                    Headers[i] = d;
                    _lookup[h] = d;
                }
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Returns null for an unknown name, so a caller that sets Handler through it needs the
            /// column to exist.
            /// </summary>
            public HeaderDefinition this[string headerName]
            {
                get
                {
                    return (_lookup.TryGetValue(headerName, out HeaderDefinition def)) ? def : null;
                }
            }

            #endregion

            #region Public Fields

            public readonly HeaderDefinition[] Headers;

            #endregion
        }

        public class HeaderDefinition
        {
            #region Public Constructors

            public HeaderDefinition(string name)
            {
                Handler = null;
                Name = name;
            }

            #endregion

            #region Public Properties

            public string Name { get; }

            #endregion

            #region Public Fields

            public ColumnHandler Handler;

            #endregion
        }

        /// <summary>
        /// Called once per non-empty cell of a handled column, in header order, on the record being
        /// built for the current row.
        /// </summary>
        public delegate void ColumnHandler(T record, string columnValue);

        #endregion

        #region Private Field Declarations

        private const int CR = 13;
        private const int COMMA = 44;
        private const int EOF = -1;
        /// <summary>
        /// Holds one cell or header line; one longer than 1024 bytes overruns the array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024];
        /// <summary>
        /// The last byte read from the stream; the value -1 (end of stream) is what ends ReadLines.
        /// </summary>
        private int _lastByte;
        private int _cellLength;

        #endregion

        #region Public Methods and Operators

        public CsvHeaders ReadHeader(Stream s)
        {
            return new CsvHeaders(_readLine(s));
        }

        public IEnumerable<T> ReadLines(Stream s, CsvHeaders headerDefinitions)
        {
            // Handlers are copied when enumeration starts, so they must be set on the header
            // before iterating; setting them later has no effect on a running enumeration.
            var handlers = headerDefinitions.Headers.Select(x => x.Handler).ToArray();
            // Cells are matched to columns purely by count, not by line breaks, so every row must
            // have exactly as many cells as the header or later values shift into the wrong
            // columns.
            while (_lastByte != EOF)
            {
                var rec = new T();
                bool isValid = false;
                foreach (var h in handlers)
                {
                    if (h == null)
                        _skipCell(s);
                    else
                    {
                        string cell = _readCell(s);
                        // _cellLength is the length of the cell just read. Empty cells never reach
                        // a handler, and a row whose handled cells are all empty is dropped, which
                        // removes the blank record read at a trailing CR LF.
                        if (_cellLength != 0)
                        {
                            isValid = true;
                            h(rec, cell);
                        }
                    }
                }
                if (isValid)
                    yield return rec;
            }
        }

        #endregion

        #region Private Methods and Operators

        /// <summary>
        /// Reads up to a comma, CR or end of stream. There is no quote handling, so quotes stay in
        /// the text and a quoted comma still splits the cell; bytes are decoded as ASCII.
        /// </summary>
        private string _readCell(Stream s)
        {
            _cellLength = 0;
            while ((_lastByte = s.ReadByte()) != COMMA && _lastByte != CR && _lastByte != EOF)
                _buffer[_cellLength++] = (byte)_lastByte;
            // Consumes the LF of CR LF. _lastByte stays CR, so the outer loop does not end here.
            if (_lastByte == CR)
                s.ReadByte();
            return Encoding.ASCII.GetString(_buffer, 0, _cellLength);
        }

        /// <summary>
        /// After the CR the next byte (normally LF) is read into _lastByte, so a header followed by
        /// end of stream leaves _lastByte at -1 and ReadLines yields nothing.
        /// </summary>
        private string _readLine(Stream s)
        {
            int i = 0;
            while ((_lastByte = s.ReadByte()) != CR && _lastByte != EOF)
                _buffer[i++] = (byte)_lastByte;
            if (_lastByte == CR)
                _lastByte = s.ReadByte();
            return Encoding.ASCII.GetString(_buffer, 0, i);
        }

        /// <summary>
        /// Same stop rules as _readCell, but discards the bytes without touching the buffer or
        /// _cellLength.
        /// </summary>
        private void _skipCell(Stream s)
        {
            while ((_lastByte = s.ReadByte()) != COMMA && _lastByte != CR && _lastByte != EOF)
            { }
            if (_lastByte == CR)
                s.ReadByte();
        }

        #endregion
    }
}
