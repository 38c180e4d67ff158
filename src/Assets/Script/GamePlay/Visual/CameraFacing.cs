/*
 * Camera categories; with no access modifier the enum is internal to its assembly.
 */
namespace Assets.Script.GamePlay.Visual
{
    enum ECameraType
    {
        EARTH,
        SKY,
        UI,
        OVERLAY,
        EARTH_UI,
    }
}
