/*
 * Holds one row of a static CSV table as 15 byte properties: B6001 to B6014, plus B3026. Read
 * fills each one through GetByte on the given line, from the column whose header equals the
 * property name.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_6 : FEBaseStaticModel, IConfigItem
    {
        public byte B6001 { get; set; }
        public byte B6002 { get; set; }
        public byte B6003 { get; set; }
        public byte B6004 { get; set; }
        public byte B6005 { get; set; }
        public byte B6006 { get; set; }
        public byte B6007 { get; set; }
        public byte B6008 { get; set; }
        public byte B6009 { get; set; }
        public byte B6010 { get; set; }
        public byte B6011 { get; set; }
        public byte B6012 { get; set; }
        public byte B6013 { get; set; }
        public byte B6014 { get; set; }
        /// <summary>
        /// B3026 comes from a different numbered range than the B60xx columns but is read from the
        /// same row, so its header string must match the CSV column exactly.
        /// </summary>
        public byte B3026 { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // Each call uses the same nLineNumber, keeping all 15 values from one row, and each
            // value fits in a byte from 0 to 255.
            this.B6001 = csvReader.GetByte("B6001", nLineNumber);
            this.B6002 = csvReader.GetByte("B6002", nLineNumber);
            this.B6003 = csvReader.GetByte("B6003", nLineNumber);
            this.B6004 = csvReader.GetByte("B6004", nLineNumber);
            this.B6005 = csvReader.GetByte("B6005", nLineNumber);
            this.B6006 = csvReader.GetByte("B6006", nLineNumber);
            this.B6007 = csvReader.GetByte("B6007", nLineNumber);
            this.B6008 = csvReader.GetByte("B6008", nLineNumber);
            this.B6009 = csvReader.GetByte("B6009", nLineNumber);
            this.B6010 = csvReader.GetByte("B6010", nLineNumber);
            this.B6011 = csvReader.GetByte("B6011", nLineNumber);
            this.B6012 = csvReader.GetByte("B6012", nLineNumber);
            this.B6013 = csvReader.GetByte("B6013", nLineNumber);
            this.B6014 = csvReader.GetByte("B6014", nLineNumber);
            this.B3026 = csvReader.GetByte("B3026", nLineNumber);
        }
    }
}
