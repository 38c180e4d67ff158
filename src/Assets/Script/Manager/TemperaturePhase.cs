/*
 * Temperature phases numbered 1 to 3; the value is not the degrees, since Phase3 stands for 4
 * degrees.
 */
namespace Assets.Script.Manager
{
    public enum TemperaturePhase
    {
        NONE = 0,
        Phase1,   //1度
        Phase2,    //2度
        Phase3    //4度
    }
}
