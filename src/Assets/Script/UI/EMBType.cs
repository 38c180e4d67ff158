/*
 * Message-box kinds as single bits 1, 2 and 4; DEFAULT is another name for MESSAGE.
 */
namespace Assets.Script.UI
{
    public enum EMBType
    {
        NONE = 0x00,
        MESSAGE = 0x01,
        WARNING = 0x02,
        ERROR = 0x04,

        DEFAULT = MESSAGE
    }
}
