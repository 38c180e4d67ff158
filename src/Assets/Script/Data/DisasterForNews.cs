/*
 * A plain record holding a disaster's id, name and type.
 */
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class DisasterForNews
    {
        public int uId;
        public string uName = string.Empty;
        public EDisasterType type;
    }
}
