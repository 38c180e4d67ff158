/*
 * Holds one row of a static CSV table as 24 byte properties: the 23 in the run B1001 to B1023,
 * plus B4021. Read takes a CsvReaderAdapter and a line number. It fills every property by passing
 * the property's own name to GetByte as the column header. Through FEBaseStaticModel, the same row
 * can also be filled from a header-to-text dictionary by DeserializeCSVData, which finds
 * properties by reflection rather than through these literal strings.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_1 : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// Each property is a byte, so a stored value can only range from 0 to 255.
        /// </summary>
        public byte B1001 { get; set; }
        public byte B1002 { get; set; }
        public byte B1003 { get; set; }
        public byte B1004 { get; set; }
        public byte B1005 { get; set; }
        public byte B1006 { get; set; }
        public byte B1007 { get; set; }
        public byte B1008 { get; set; }
        public byte B1009 { get; set; }
        public byte B1010 { get; set; }
        public byte B1011 { get; set; }
        public byte B1012 { get; set; }
        public byte B1013 { get; set; }
        public byte B1014 { get; set; }
        public byte B1015 { get; set; }
        public byte B1016 { get; set; }
        public byte B1017 { get; set; }
        public byte B1018 { get; set; }
        public byte B1019 { get; set; }
        public byte B1020 { get; set; }
        public byte B1021 { get; set; }
        public byte B1022 { get; set; }
        public byte B1023 { get; set; }
        /// <summary>
        /// B4021 falls outside the B10xx numbering but is read from the same row, and its header
        /// string in Read has to match the CSV column exactly.
        /// </summary>
        public byte B4021 { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // nLineNumber is passed unchanged to every GetByte call, so all 24 values come from
            // the same row.
            this.B1001 = csvReader.GetByte("B1001", nLineNumber);
            this.B1002 = csvReader.GetByte("B1002", nLineNumber);
            this.B1003 = csvReader.GetByte("B1003", nLineNumber);
            this.B1004 = csvReader.GetByte("B1004", nLineNumber);
            this.B1005 = csvReader.GetByte("B1005", nLineNumber);
            this.B1006 = csvReader.GetByte("B1006", nLineNumber);
            this.B1007 = csvReader.GetByte("B1007", nLineNumber);
            this.B1008 = csvReader.GetByte("B1008", nLineNumber);
            this.B1009 = csvReader.GetByte("B1009", nLineNumber);
            this.B1010 = csvReader.GetByte("B1010", nLineNumber);
            this.B1011 = csvReader.GetByte("B1011", nLineNumber);
            this.B1012 = csvReader.GetByte("B1012", nLineNumber);
            this.B1013 = csvReader.GetByte("B1013", nLineNumber);
            this.B1014 = csvReader.GetByte("B1014", nLineNumber);
            this.B1015 = csvReader.GetByte("B1015", nLineNumber);
            this.B1016 = csvReader.GetByte("B1016", nLineNumber);
            this.B1017 = csvReader.GetByte("B1017", nLineNumber);
            this.B1018 = csvReader.GetByte("B1018", nLineNumber);
            this.B1019 = csvReader.GetByte("B1019", nLineNumber);
            this.B1020 = csvReader.GetByte("B1020", nLineNumber);
            this.B1021 = csvReader.GetByte("B1021", nLineNumber);
            this.B1022 = csvReader.GetByte("B1022", nLineNumber);
            this.B1023 = csvReader.GetByte("B1023", nLineNumber);
            this.B4021 = csvReader.GetByte("B4021", nLineNumber);
        }
    }
}
