/*
 * Holds one row of a static CSV table as 25 byte properties: B5001 to B5024, plus B3036. Read
 * fills them one by one through GetByte, using each property's own name as the column header and
 * the given line number as the row. The class derives from FEBaseStaticModel and implements
 * IConfigItem. A row can therefore reach these properties either through this explicit Read or
 * through the reflection-based DeserializeCSVData, which looks properties up by name.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_5 : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// A byte property holds only 0 to 255, so a wider value needs a change to both the
        /// property type and its getter in Read.
        /// </summary>
        public byte B5001 { get; set; }
        public byte B5002 { get; set; }
        public byte B5003 { get; set; }
        public byte B5004 { get; set; }
        public byte B5005 { get; set; }
        public byte B5006 { get; set; }
        public byte B5007 { get; set; }
        public byte B5008 { get; set; }
        public byte B5009 { get; set; }
        public byte B5010 { get; set; }
        public byte B5011 { get; set; }
        public byte B5012 { get; set; }
        public byte B5013 { get; set; }
        public byte B5014 { get; set; }
        public byte B5015 { get; set; }
        public byte B5016 { get; set; }
        public byte B5017 { get; set; }
        public byte B5018 { get; set; }
        public byte B5019 { get; set; }
        public byte B5020 { get; set; }
        public byte B5021 { get; set; }
        public byte B5022 { get; set; }
        public byte B5023 { get; set; }
        public byte B5024 { get; set; }
        /// <summary>
        /// B3036 is read from the same row as the B50xx columns, even though its number belongs to
        /// another range.
        /// </summary>
        public byte B3036 { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // All 25 calls share nLineNumber, so a row is read whole; adding a column means adding
            // both a property and a line here.
            this.B5001 = csvReader.GetByte("B5001", nLineNumber);
            this.B5002 = csvReader.GetByte("B5002", nLineNumber);
            this.B5003 = csvReader.GetByte("B5003", nLineNumber);
            this.B5004 = csvReader.GetByte("B5004", nLineNumber);
            this.B5005 = csvReader.GetByte("B5005", nLineNumber);
            this.B5006 = csvReader.GetByte("B5006", nLineNumber);
            this.B5007 = csvReader.GetByte("B5007", nLineNumber);
            this.B5008 = csvReader.GetByte("B5008", nLineNumber);
            this.B5009 = csvReader.GetByte("B5009", nLineNumber);
            this.B5010 = csvReader.GetByte("B5010", nLineNumber);
            this.B5011 = csvReader.GetByte("B5011", nLineNumber);
            this.B5012 = csvReader.GetByte("B5012", nLineNumber);
            this.B5013 = csvReader.GetByte("B5013", nLineNumber);
            this.B5014 = csvReader.GetByte("B5014", nLineNumber);
            this.B5015 = csvReader.GetByte("B5015", nLineNumber);
            this.B5016 = csvReader.GetByte("B5016", nLineNumber);
            this.B5017 = csvReader.GetByte("B5017", nLineNumber);
            this.B5018 = csvReader.GetByte("B5018", nLineNumber);
            this.B5019 = csvReader.GetByte("B5019", nLineNumber);
            this.B5020 = csvReader.GetByte("B5020", nLineNumber);
            this.B5021 = csvReader.GetByte("B5021", nLineNumber);
            this.B5022 = csvReader.GetByte("B5022", nLineNumber);
            this.B5023 = csvReader.GetByte("B5023", nLineNumber);
            this.B5024 = csvReader.GetByte("B5024", nLineNumber);
            this.B3036 = csvReader.GetByte("B3036", nLineNumber);
        }
    }
}
