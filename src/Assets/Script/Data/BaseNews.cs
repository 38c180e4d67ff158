/*
 * Holds the shared state of a news item and turns it to and from a flat dictionary for saving.
 * Subclasses supply Initialize, while the fields here hold the title, content, timing, priority
 * and display options. Serialize writes every field under a key that T builds from the field's
 * SaveLoadItem position, and Deserialize reads the same keys back, so both depend on that enum's
 * order staying fixed. GetObjNameContents localizes the stored object names for display.
 */
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Data
{
    public abstract class BaseNews
    {
        public int ID = -1;

        public bool NeedShowPanel;

        /// <summary>
        /// 新闻持续时间
        /// </summary>
        public int lastTime = 5;

        public int delayTime;

        public TutorialType tutorialType;

        public List<string> objNames = new List<string>();

        public string affectWorldType = "0";

        public SequencePriorityType priorityType = SequencePriorityType.LOW;

        //新闻标题
        public string title = string.Empty;

        //新闻内容
        public string content = string.Empty;

        /// <summary>
        /// 新闻图片索引, -1表示无图片
        /// </summary>
        public int imgIndex = -1;

        public int hostExpression = 0;
        public int panelStyle = 0;
        public bool isBroadcasted = false;

        /// <summary>
        /// Each member's position becomes its save key, so inserting or reordering members changes
        /// the keys and older saved data would then be read into the wrong fields.
        /// </summary>
        private enum SaveLoadItem
        {
            ID,
            NEEDSHOWPANEL,
            LASTTIME,
            DELAYTIME,
            OBJNAMES,
            TUTORIALTYPE,
            AFFECTWORLDTYPE,
            PRIORITYTYPE,
            TITLE,
            CONTENT,
            IMGINDEX,
            HOSTEXPRESSION,
            PANELSTYLE,
            ISBROADCASTED
        }

        public abstract void Initialize();

        /// <summary>
        /// True only for MUST_SHOW priority; every other priority gives false.
        /// </summary>
        public bool mustHave =>
            priorityType == SequencePriorityType.MUST_SHOW ? true : false;

        /// <summary>
        /// Builds a new list of localized texts in objNames order and drops empty names, so the
        /// result can be shorter than objNames.
        /// </summary>
        public List<string> GetObjNameContents()
        {
            List<string> contents = new List<string>();

            for (int i = 0; i < objNames.Count; i++)
            {
                if (!objNames[i].Equals(string.Empty))
                {
                    contents.Add(
                        LocalizationManager.Instance.GetText(objNames[i])
                    );
                }
            }

            return contents;
        }

        /// <summary>
        /// Turns an enum member into its ordinal as text: for example, TITLE becomes "8" and ID
        /// becomes "0".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        public virtual Dictionary<string, object> Serialize(
            SerializationContext context
        )
        {
            var contents = new Dictionary<string, object>();
            contents[T(SaveLoadItem.ID)] = ID;
            contents[T(SaveLoadItem.NEEDSHOWPANEL)] = NeedShowPanel;
            contents[T(SaveLoadItem.LASTTIME)] = lastTime;
            contents[T(SaveLoadItem.DELAYTIME)] = delayTime;
            contents[T(SaveLoadItem.OBJNAMES)] = objNames;
            // Enums are stored as their int values and restored with casts in Deserialize.
            contents[T(SaveLoadItem.TUTORIALTYPE)] = (int)tutorialType;
            contents[T(SaveLoadItem.AFFECTWORLDTYPE)] = affectWorldType;
            contents[T(SaveLoadItem.PRIORITYTYPE)] = (int)priorityType;
            contents[T(SaveLoadItem.TITLE)] = title;
            contents[T(SaveLoadItem.CONTENT)] = content;
            contents[T(SaveLoadItem.IMGINDEX)] = imgIndex;
            contents[T(SaveLoadItem.HOSTEXPRESSION)] = hostExpression;
            contents[T(SaveLoadItem.PANELSTYLE)] = panelStyle;
            contents[T(SaveLoadItem.ISBROADCASTED)] = isBroadcasted;
            
            return contents;
        }

        public virtual void Deserialize(
            SerializationContext context,
            CWDictionary<string, object> data
        )
        {
            ID = System.Convert.ToInt32(data[T(SaveLoadItem.ID)]);
            NeedShowPanel = System.Convert.ToBoolean(data[T(SaveLoadItem.NEEDSHOWPANEL)]);
            lastTime = System.Convert.ToInt32(data[T(SaveLoadItem.LASTTIME)]);
            delayTime = System.Convert.ToInt32(data[T(SaveLoadItem.DELAYTIME)]);

            // The stored names are expected as a List<object>. Any other value makes the cast give
            // null and the loop adds nothing, and loaded names are appended to the field's current
            // contents.
            var objNames = data[T(SaveLoadItem.OBJNAMES)] as System.Collections.Generic.List<object>;
            for (int i = 0; objNames != null && i < objNames.Count; ++i)
            {
                this.objNames.Add(objNames[i].ToString());
            }

            tutorialType = (TutorialType)System.Convert.ToInt32(data[T(SaveLoadItem.TUTORIALTYPE)]);
            // Text fields keep their defaults when the stored value is null, while numeric and
            // boolean fields go through Convert, which turns null into 0 or false.
            if (data[T(SaveLoadItem.AFFECTWORLDTYPE)] != null)
            {
                affectWorldType = data[T(SaveLoadItem.AFFECTWORLDTYPE)].ToString();
            }
            priorityType = (SequencePriorityType)System.Convert.ToInt32(data[T(SaveLoadItem.PRIORITYTYPE)]);
            if (data[T(SaveLoadItem.TITLE)] != null)
            {
                title = data[T(SaveLoadItem.TITLE)].ToString();
            }

            if (data[T(SaveLoadItem.CONTENT)] != null)
            {
                content = data[T(SaveLoadItem.CONTENT)].ToString();
            }
            imgIndex = System.Convert.ToInt32(data[T(SaveLoadItem.IMGINDEX)]);
            hostExpression = System.Convert.ToInt32(data[T(SaveLoadItem.HOSTEXPRESSION)]);
            panelStyle = System.Convert.ToInt32(data[T(SaveLoadItem.PANELSTYLE)]);
            isBroadcasted = System.Convert.ToBoolean(data[T(SaveLoadItem.ISBROADCASTED)]);
        }
    }
}
