/*
 * News list categories with explicit values 0 to 5, starting with COP.
 */
namespace Assets.Script.UI
{
    public enum NewsListType
    {
        COP = 0,
        GA = 1,
        RR = 2,
        LEO = 3,
        SHELTER = 4,
        BUILD_SHELTER = 5  //增加災難避難
    }
}
