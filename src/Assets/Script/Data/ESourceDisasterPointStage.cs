/*
 * Disaster point stages stored as their number plus one: Stage0 is 1 and Stage2 is 3, so 0 names
 * no stage.
 */
namespace Assets.Script.Data
{
    public enum ESourceDisasterPointStage
    {
        Stage0 = 1,
        Stage1 = 2,
        Stage2 = 3
    }
}
