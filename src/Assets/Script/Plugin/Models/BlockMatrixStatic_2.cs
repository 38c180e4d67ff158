/*
 * Holds one row of a static CSV table as 18 byte properties: B2001 to B2017, plus B3027. Read
 * copies each value from the column whose header equals the property name. Like the other
 * BlockMatrixStatic classes, it ends with a single column taken from another numbered range.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_2 : FEBaseStaticModel, IConfigItem
    {
        public byte B2001 { get; set; }
        public byte B2002 { get; set; }
        public byte B2003 { get; set; }
        public byte B2004 { get; set; }
        public byte B2005 { get; set; }
        public byte B2006 { get; set; }
        public byte B2007 { get; set; }
        public byte B2008 { get; set; }
        public byte B2009 { get; set; }
        public byte B2010 { get; set; }
        public byte B2011 { get; set; }
        public byte B2012 { get; set; }
        public byte B2013 { get; set; }
        public byte B2014 { get; set; }
        public byte B2015 { get; set; }
        public byte B2016 { get; set; }
        public byte B2017 { get; set; }
        /// <summary>
        /// B3027 is the one column here outside the B20xx run, and its header string in Read must
        /// match the CSV column exactly.
        /// </summary>
        public byte B3027 { get; set; }
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // Every call reads from the row given by nLineNumber, and each byte value stays within
            // 0 to 255.
            this.B2001 = csvReader.GetByte("B2001", nLineNumber);
            this.B2002 = csvReader.GetByte("B2002", nLineNumber);
            this.B2003 = csvReader.GetByte("B2003", nLineNumber);
            this.B2004 = csvReader.GetByte("B2004", nLineNumber);
            this.B2005 = csvReader.GetByte("B2005", nLineNumber);
            this.B2006 = csvReader.GetByte("B2006", nLineNumber);
            this.B2007 = csvReader.GetByte("B2007", nLineNumber);
            this.B2008 = csvReader.GetByte("B2008", nLineNumber);
            this.B2009 = csvReader.GetByte("B2009", nLineNumber);
            this.B2010 = csvReader.GetByte("B2010", nLineNumber);
            this.B2011 = csvReader.GetByte("B2011", nLineNumber);
            this.B2012 = csvReader.GetByte("B2012", nLineNumber);
            this.B2013 = csvReader.GetByte("B2013", nLineNumber);
            this.B2014 = csvReader.GetByte("B2014", nLineNumber);
            this.B2015 = csvReader.GetByte("B2015", nLineNumber);
            this.B2016 = csvReader.GetByte("B2016", nLineNumber);
            this.B2017 = csvReader.GetByte("B2017", nLineNumber);
            this.B3027 = csvReader.GetByte("B3027", nLineNumber);
        }
    }
}
