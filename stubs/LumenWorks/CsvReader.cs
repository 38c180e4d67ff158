// Stands in for LumenWorks.Framework.IO.Csv.CsvReader (LumenWorks CSV reader), handing on to CsvHelper's CsvReader.
using System;
using System.IO;
using System.Linq;
using CsvHelper;

namespace LumenWorks.Framework.IO.Csv
{
	public class CsvReader : IDisposable
	{
		private readonly CsvHelper.CsvReader m_Reader;
		private bool m_HasRecord;

		// LumenWorks' defaults: comma, '#' comment lines, unquoted values trimmed, empty lines skipped.
		public CsvReader(TextReader reader, bool hasHeaders)
		{
			CsvReaderOptions options = new CsvReaderOptions
			{
				Separator = ',',
				HasHeader = hasHeaders,
				CommentPrefix = '#',
				TrimWhitespace = true,
				SkipEmptyLines = true
			};
			m_Reader = CsvHelper.CsvReader.Create(reader, options, false);
		}

		public string[] GetFieldHeaders()
		{
			return m_Reader.Headers.ToArray();
		}

		public bool ReadNextRecord()
		{
			m_HasRecord = m_Reader.Read();
			return m_HasRecord;
		}

		// A field the record lacks reads as empty.
		public string this[int field]
		{
			get
			{
				if (!m_HasRecord)
				{
					throw new InvalidOperationException("No current record.");
				}
				return m_Reader.GetString(field);
			}
		}

		public void Dispose()
		{
			m_Reader.Dispose();
		}
	}
}
