/*
 * Holds one row of a world reaction table. The row has a type, a raw modifier string, flags and
 * counters, two region ids, two awareness thresholds, and title and content text keys for four
 * outcomes: start, complete, destroy and cancel. It also has short values for host expressions and
 * pictures for those outcomes. Read copies every property from one body row of a CsvReaderAdapter
 * by exact header name. Missing or unparseable cells give 0 or an empty string.
 */
namespace Assets.Script.Plugin.Models
{
    public class WorldReactionTableStatic : FEBaseStaticModel, IConfigItem
    {
        public WorldReactionTableStatic()
        {
        }

        public int WorldReactionType
        {
            get;
            set;
        }

        /// <summary>
        /// Modifier is kept as the raw cell text and is not parsed here.
        /// </summary>
        public string Modifier
        {
            get;
            set;
        }

        /// <summary>
        /// BanFlag is an int, not a bool. It is read with GetInt, so the cell must hold a number,
        /// and text such as "true" becomes 0.
        /// </summary>
        public int BanFlag
        {
            get;
            set;
        }

        public int CountdownTurn
        {
            get;
            set;
        }

        public int ModifyGroup
        {
            get;
            set;
        }

        public int ShelterRegionId
        {
            get;
            set;
        }

        public int ReduceCarbonRegionId
        {
            get;
            set;
        }

        /// <summary>
        /// Both awareness values are plain floats, and Read does not relate them to each other.
        /// </summary>
        public float CompleteAwareness
        {
            get;
            set;

        }

        public float TriggerAwareness
        {
            get;
            set;

        }

        public string LocTitleStart
        {
            get;
            set;
        }

        public string LocTitleComplete
        {
            get;
            set;
        }

        public string LocTitleDestroy
        {
            get;
            set;
        }

        public string LocTitleCancel
        {
            get;
            set;
        }

        public string LocContentStart
        {
            get;
            set;
        }

        public string LocContentComplete
        {
            get;
            set;
        }

        public string LocContentDestroy
        {
            get;
            set;
        }

        public string LocContentCancel
        {
            get;
            set;
        }

        /// <summary>
        /// The expression and picture values are shorts read through GetWord. GetWord casts the
        /// parsed int to short, which keeps only the low 16 bits in an unchecked context. For
        /// example, 70000 becomes 4464, so values should stay within -32768 to 32767.
        /// </summary>
        public short HostExpressionStart
        {
            get;
            set;
        }

        public short HostExpressionComplete
        {
            get;
            set;
        }

        public short HostExpressionDestroy
        {
            get;
            set;
        }

        public short HostExpressionCancel
        {
            get;
            set;
        }

        public short PictureStart
        {
            get;
            set;
        }

        public short PictureStartSmall
        {
            get;
            set;
        }

        public short PictureComplete
        {
            get;
            set;
        }

        public short PictureCompleteSmall
        {
            get;
            set;
        }

        public short PictureDestroy
        {
            get;
            set;
        }

        public short PictureCancel
        {
            get;
            set;
        }

        public short PictureCancelSmall
        {
            get;
            set;
        }

        /// <summary>
        /// nLineNumber is a zero-based body row index. An index past the last row throws when the
        /// adapter indexes its row list.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            this.WorldReactionType = csvReader.GetInt("World_Reaction_Type", nLineNumber );
            this.Modifier = csvReader.GetString("Modifier", nLineNumber );
            this.BanFlag = csvReader.GetInt("Ban_Flag", nLineNumber );
            this.CountdownTurn = csvReader.GetInt("Countdown_Turn", nLineNumber );
            this.ModifyGroup = csvReader.GetInt("Modify_Group", nLineNumber );
            this.ShelterRegionId = csvReader.GetInt("Shelter_Region_Id", nLineNumber );
            this.ReduceCarbonRegionId = csvReader.GetInt("Reduce_Carbon_Region_Id", nLineNumber );
            this.CompleteAwareness = csvReader.GetFloat("Complete_Awareness", nLineNumber );
            this.TriggerAwareness = csvReader.GetFloat("Trigger_Awareness", nLineNumber );
            this.LocTitleStart = csvReader.GetString("LOC_TITLE_START", nLineNumber );
            this.LocTitleComplete = csvReader.GetString("LOC_TITLE_COMPLETE", nLineNumber );
            this.LocTitleDestroy = csvReader.GetString("LOC_TITLE_DESTROY", nLineNumber );
            this.LocTitleCancel = csvReader.GetString("LOC_TITLE_CANCEL", nLineNumber );
            this.LocContentStart = csvReader.GetString("LOC_CONTENT_START", nLineNumber );
            this.LocContentComplete = csvReader.GetString("LOC_CONTENT_COMPLETE", nLineNumber );
            this.LocContentDestroy = csvReader.GetString("LOC_CONTENT_DESTROY", nLineNumber );
            this.LocContentCancel = csvReader.GetString("LOC_CONTENT_CANCEL", nLineNumber );
            this.HostExpressionStart = csvReader.GetWord("Host_Expression_Start", nLineNumber );
            this.HostExpressionComplete = csvReader.GetWord("Host_Expression_Complete", nLineNumber );
            this.HostExpressionDestroy = csvReader.GetWord("Host_Expression_Destroy", nLineNumber );
            this.HostExpressionCancel = csvReader.GetWord("Host_Expression_Cancel", nLineNumber );
            this.PictureStart = csvReader.GetWord("Picture_Start", nLineNumber );
            this.PictureStartSmall = csvReader.GetWord("Picture_Start_Small", nLineNumber );
            this.PictureComplete = csvReader.GetWord("Picture_Complete", nLineNumber );
            this.PictureCompleteSmall = csvReader.GetWord("Picture_Complete_Small", nLineNumber );
            this.PictureDestroy = csvReader.GetWord("Picture_Destroy", nLineNumber );
            this.PictureCancel = csvReader.GetWord("Picture_Cancel", nLineNumber );
            // There are seven picture columns in total. No small picture is read for the destroy
            // outcome.
            this.PictureCancelSmall = csvReader.GetWord("Picture_Cancel_Small", nLineNumber );
        }
    }
}
