/*
 * Two spread kinds; Culture is 0 and so is the default value.
 */
namespace Assets.Script.Data
{
    public enum HabbitSpreadType
    {
        Culture,  // 地產擴散
        Economy,  // 經濟擴散
    }
}
