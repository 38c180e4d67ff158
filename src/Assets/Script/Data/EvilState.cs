// Active state of the player's character (BaseCharacter.ActiveState); HIDE = not on the map.
namespace Assets.Script.Data
{
	public enum EvilState
	{
		HIDE = 0
	}
}
