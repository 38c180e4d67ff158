/*
 * Holds one CSV row describing a news item or hint. The row has localization keys for topic, title
 * and content, display flags, priority, tutorial type, five trigger strings, timing, and panel and
 * host styling. Read copies each column of row nLineNumber into its property by header name.
 * Unlike the event models, it adds the object to no manager. The Is* flags stay ints exactly as
 * read, so callers decide which values count as on.
 */
using Assets.Script.Plugin.Models;

namespace Assets.Script.Plugin.Models
{
    public class NewsHintStatic : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// The constructor sets nothing, so every property stays at its default until Read assigns
        /// it.
        /// </summary>
        public NewsHintStatic()
        {

        }

        #region 静态生成数据控制变量

        public int Type { get; set; }

        public string LocTopic { get; set; }

        public string LocTitle { get; set; }

        public string LocContent { get; set; }

        /// <summary>
        /// Every Is* flag is an int rather than a bool and is read with GetInt, so any integer
        /// value in the table reaches callers unchanged.
        /// </summary>
        public int IsPopup { get; set; }

        public int IsScroll { get; set; }

        public int IsSmallNews { get; set; }

        public int IsRepeat { get; set; }

        public int IsHint { get; set; }

        public int Priority { get; set; }

        public int TutorialType { get; set; }

        public string WorldReaction { get; set; }

        /// <summary>
        /// Five trigger slots are read from Trigger_1 to Trigger_5 as raw strings. Their content is
        /// not parsed here.
        /// </summary>
        public string Trigger1 { get; set; }

        public string Trigger2 { get; set; }

        public string Trigger3 { get; set; }

        public string Trigger4 { get; set; }

        public string Trigger5 { get; set; }

        public int Picture { get; set; }

        /// <summary>
        /// NewsDelay and NewsLifeTime are ints read from News_Delay and News_Life_Time.
        /// </summary>
        public int NewsDelay { get; set; }

        public int NewsLifeTime { get; set; }

        public int NeedRecord { get; set; }

        public int PanelStyle { get; set; }

        public int HostExpression { get; set; }

        public string NewsAgainst { get; set; }

        #endregion


        /// <summary>
        /// The text keys are read from upper-case columns starting with LOC_, and the rest from
        /// underscored Title_Case columns. Each key must match its header as written.
        /// </summary>
        public void Read(CsvReaderAdapter csvReader, int nLineNumber)
        {
            LocTopic = csvReader.GetString("LOC_TOPIC", nLineNumber);

            LocTitle = csvReader.GetString("LOC_TITLE", nLineNumber);

            LocContent = csvReader.GetString("LOC_CONTENT", nLineNumber);

            IsPopup = csvReader.GetInt("Is_Popup", nLineNumber);

            IsScroll = csvReader.GetInt("Is_Scroll", nLineNumber);

            IsSmallNews = csvReader.GetInt("Is_Small_News", nLineNumber);

            IsRepeat = csvReader.GetInt("Is_Repeat", nLineNumber);

            IsHint = csvReader.GetInt("Is_Hint", nLineNumber);

            Priority = csvReader.GetInt("Priority", nLineNumber);

            TutorialType = csvReader.GetInt("Tutorial_Type", nLineNumber);

            WorldReaction = csvReader.GetString("World_Reaction", nLineNumber);

            Trigger1 = csvReader.GetString("Trigger_1", nLineNumber);

            Trigger2 = csvReader.GetString("Trigger_2", nLineNumber);

            Trigger3 = csvReader.GetString("Trigger_3", nLineNumber);

            Trigger4 = csvReader.GetString("Trigger_4", nLineNumber);

            Trigger5 = csvReader.GetString("Trigger_5", nLineNumber);

            Picture = csvReader.GetInt("Picture", nLineNumber);

            NewsDelay = csvReader.GetInt("News_Delay", nLineNumber);

            NewsLifeTime = csvReader.GetInt("News_Life_Time", nLineNumber);

            NeedRecord = csvReader.GetInt("Need_Record", nLineNumber);

            PanelStyle = csvReader.GetInt("Panel_Style", nLineNumber);

            HostExpression = csvReader.GetInt("Host_Expression", nLineNumber);

            NewsAgainst = csvReader.GetString("News_Against", nLineNumber);
        }
    }
}
