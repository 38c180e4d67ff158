/*
 * Message-box buttons as bit flags, one bit each from 0x01 to 0x10, so a set of buttons combines
 * with bitwise OR.
 */
namespace Assets.Script.UI
{
    public enum EMBButton
    {
        OK = 0x01,
        CANCEL = 0x02,
        CLOSE = 0x04,
        NOTNOW = 0x08,
        NOW = 0x10,

        /// <summary>
        /// DEFAULT is 3, the OK and CANCEL bits together; YES_NO is 0x18.
        /// </summary>
        DEFAULT = 3,
        YES_NO = NOW | NOTNOW
    }
}
