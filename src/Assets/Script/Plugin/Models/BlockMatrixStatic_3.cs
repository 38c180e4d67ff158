/*
 * Holds one row of a CSV-backed table as byte properties and fills them in Read, which takes a
 * CsvReaderAdapter and a row index. Each property is set from the column whose header text equals
 * the string literal in its GetByte call. Every call uses the same nLineNumber, so one instance
 * reflects exactly one row. Read is the only member with logic; the properties are plain
 * auto-properties with no validation of their own.
 */
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    public class BlockMatrixStatic_3 : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// B3001 to B3037 form one run of 37 columns. Each is a byte, so a stored value lies in 0
        /// to 255. Changing a property's type means changing the getter call for it in Read as
        /// well.
        /// </summary>
        public byte B3001 { get; set; }
        public byte B3002 { get; set; }
        public byte B3003 { get; set; }
        public byte B3004 { get; set; }
        public byte B3005 { get; set; }
        public byte B3006 { get; set; }
        public byte B3007 { get; set; }
        public byte B3008 { get; set; }
        public byte B3009 { get; set; }
        public byte B3010 { get; set; }
        public byte B3011 { get; set; }
        public byte B3012 { get; set; }
        public byte B3013 { get; set; }
        public byte B3014 { get; set; }
        public byte B3015 { get; set; }
        public byte B3016 { get; set; }
        public byte B3017 { get; set; }
        public byte B3018 { get; set; }
        public byte B3019 { get; set; }
        public byte B3020 { get; set; }
        public byte B3021 { get; set; }
        public byte B3022 { get; set; }
        public byte B3023 { get; set; }
        public byte B3024 { get; set; }
        public byte B3025 { get; set; }
        public byte B3026 { get; set; }
        public byte B3027 { get; set; }
        public byte B3028 { get; set; }
        public byte B3029 { get; set; }
        public byte B3030 { get; set; }
        public byte B3031 { get; set; }
        public byte B3032 { get; set; }
        public byte B3033 { get; set; }
        public byte B3034 { get; set; }
        public byte B3035 { get; set; }
        public byte B3036 { get; set; }
        public byte B3037 { get; set; }

        /// <summary>
        /// These three properties come from columns outside the B30xx run. Read maps every column
        /// with an explicit string, so adding a column takes both a new property here and a
        /// matching GetByte line in Read.
        /// </summary>
        public byte B2014 { get; set; }
        public byte B6004 { get; set; }
        public byte B5002 { get; set; }
        /// <summary>
        /// Read assigns all 40 properties. Calling it again on the same instance overwrites every
        /// earlier value with the new row's values. nLineNumber is only passed on to the adapter
        /// and is not stored.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            // The header literal selects the column, not the property name. Renaming B3001 still
            // leaves this call reading column "B3001", while a typo in the literal would point it
            // at a different column name.
            this.B3001 = csvReader.GetByte("B3001", nLineNumber);
            this.B3002 = csvReader.GetByte("B3002", nLineNumber);
            this.B3003 = csvReader.GetByte("B3003", nLineNumber);
            this.B3004 = csvReader.GetByte("B3004", nLineNumber);
            this.B3005 = csvReader.GetByte("B3005", nLineNumber);
            this.B3006 = csvReader.GetByte("B3006", nLineNumber);
            this.B3007 = csvReader.GetByte("B3007", nLineNumber);
            this.B3008 = csvReader.GetByte("B3008", nLineNumber);
            this.B3009 = csvReader.GetByte("B3009", nLineNumber);
            this.B3010 = csvReader.GetByte("B3010", nLineNumber);
            this.B3011 = csvReader.GetByte("B3011", nLineNumber);
            this.B3012 = csvReader.GetByte("B3012", nLineNumber);
            this.B3013 = csvReader.GetByte("B3013", nLineNumber);
            this.B3014 = csvReader.GetByte("B3014", nLineNumber);
            this.B3015 = csvReader.GetByte("B3015", nLineNumber);
            this.B3016 = csvReader.GetByte("B3016", nLineNumber);
            this.B3017 = csvReader.GetByte("B3017", nLineNumber);
            this.B3018 = csvReader.GetByte("B3018", nLineNumber);
            this.B3019 = csvReader.GetByte("B3019", nLineNumber);
            this.B3020 = csvReader.GetByte("B3020", nLineNumber);
            this.B3021 = csvReader.GetByte("B3021", nLineNumber);
            this.B3022 = csvReader.GetByte("B3022", nLineNumber);
            this.B3023 = csvReader.GetByte("B3023", nLineNumber);
            this.B3024 = csvReader.GetByte("B3024", nLineNumber);
            this.B3025 = csvReader.GetByte("B3025", nLineNumber);
            this.B3026 = csvReader.GetByte("B3026", nLineNumber);
            this.B3027 = csvReader.GetByte("B3027", nLineNumber);
            this.B3028 = csvReader.GetByte("B3028", nLineNumber);
            this.B3029 = csvReader.GetByte("B3029", nLineNumber);
            this.B3030 = csvReader.GetByte("B3030", nLineNumber);
            this.B3031 = csvReader.GetByte("B3031", nLineNumber);
            this.B3032 = csvReader.GetByte("B3032", nLineNumber);
            this.B3033 = csvReader.GetByte("B3033", nLineNumber);
            this.B3034 = csvReader.GetByte("B3034", nLineNumber);
            this.B3035 = csvReader.GetByte("B3035", nLineNumber);
            this.B3036 = csvReader.GetByte("B3036", nLineNumber);
            this.B3037 = csvReader.GetByte("B3037", nLineNumber);
            // These reads come after the B30xx run, in declaration order. The order does not
            // change the result, because each call is keyed by its own column name and uses the
            // same row index.
            this.B2014 = csvReader.GetByte("B2014", nLineNumber);
            this.B6004 = csvReader.GetByte("B6004", nLineNumber);
            this.B5002 = csvReader.GetByte("B5002", nLineNumber);
        }
    }
}
