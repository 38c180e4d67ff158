/*
 * Billboard kinds, holding only None at 0 and Max at 1.
 */
namespace Assets.Script.UI
{
    public enum UIBillboardType
    {
        None,
        Max,
    }
}
