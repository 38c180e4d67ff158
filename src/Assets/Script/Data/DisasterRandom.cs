/*
 * A BaseDisaster kind whose Initialize override does nothing.
 */
namespace Assets.Script.Data
{
    public class DisasterRandom : BaseDisaster
    {
        public override void Initialize()
        {
        }
    }
}
