/*
 * A BaseDisaster subtype with an empty Initialize, adding no setup.
 */
namespace Assets.Script.Data
{
    public class DisasterSuper : BaseDisaster
    {
        public override void Initialize()
        {
        }
    }
}
