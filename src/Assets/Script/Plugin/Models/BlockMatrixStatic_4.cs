/*
 * Maps one CSV row onto 22 byte properties. Read passes each column header name and the row index
 * to CsvReaderAdapter.GetByte and stores the result in the property of the same name. The columns
 * are B4001 to B4021 plus B1018, which comes from outside that run.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_4 : FEBaseStaticModel, IConfigItem
    {
        public byte B4001 { get; set; }
        public byte B4002 { get; set; }
        public byte B4003 { get; set; }
        public byte B4004 { get; set; }
        public byte B4005 { get; set; }
        public byte B4006 { get; set; }
        public byte B4007 { get; set; }
        public byte B4008 { get; set; }
        public byte B4009 { get; set; }
        public byte B4010 { get; set; }
        public byte B4011 { get; set; }
        public byte B4012 { get; set; }
        public byte B4013 { get; set; }
        public byte B4014 { get; set; }
        public byte B4015 { get; set; }
        public byte B4016 { get; set; }
        public byte B4017 { get; set; }
        public byte B4018 { get; set; }
        public byte B4019 { get; set; }
        public byte B4020 { get; set; }
        public byte B4021 { get; set; }
        /// <summary>
        /// B1018 is read from its own column just like the others. Its prefix differs from the
        /// B40xx run, but the code treats it no differently.
        /// </summary>
        public byte B1018 { get; set; }
        /// <summary>
        /// Every property is assigned here, so each call replaces the instance's whole state with
        /// the values from the row given by nLineNumber.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.B4001 = csvReader.GetByte("B4001", nLineNumber);
            this.B4002 = csvReader.GetByte("B4002", nLineNumber);
            this.B4003 = csvReader.GetByte("B4003", nLineNumber);
            this.B4004 = csvReader.GetByte("B4004", nLineNumber);
            this.B4005 = csvReader.GetByte("B4005", nLineNumber);
            this.B4006 = csvReader.GetByte("B4006", nLineNumber);
            this.B4007 = csvReader.GetByte("B4007", nLineNumber);
            this.B4008 = csvReader.GetByte("B4008", nLineNumber);
            this.B4009 = csvReader.GetByte("B4009", nLineNumber);
            this.B4010 = csvReader.GetByte("B4010", nLineNumber);
            this.B4011 = csvReader.GetByte("B4011", nLineNumber);
            this.B4012 = csvReader.GetByte("B4012", nLineNumber);
            this.B4013 = csvReader.GetByte("B4013", nLineNumber);
            this.B4014 = csvReader.GetByte("B4014", nLineNumber);
            this.B4015 = csvReader.GetByte("B4015", nLineNumber);
            this.B4016 = csvReader.GetByte("B4016", nLineNumber);
            this.B4017 = csvReader.GetByte("B4017", nLineNumber);
            this.B4018 = csvReader.GetByte("B4018", nLineNumber);
            this.B4019 = csvReader.GetByte("B4019", nLineNumber);
            this.B4020 = csvReader.GetByte("B4020", nLineNumber);
            this.B4021 = csvReader.GetByte("B4021", nLineNumber);
            // The literal "B1018" must match the header text. The property name plays no part in
            // choosing which column is read.
            this.B1018 = csvReader.GetByte("B1018", nLineNumber);
        }
    }
}
