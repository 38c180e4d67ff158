// Formulas of the game's UI: the colour a selected ability icon flashes to, by the icon's state as its sprite shows it.
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.Utilities
{
	public static class FormularUtils
	{
		// WorldManager's colour lists run parallel to AbilityManager's icon sprite lists (learnt / affordable / not affordable), by icon index.
		public static Color GetFlashDstColorForAbilityUI(int abilityId)
		{
			AbilityManager abilities = AbilityManager.Instance;
			WorldManager world = WorldManager.Instance;
			int icon = abilities.AbilityDictionary[abilityId].icon;
			if (abilities.LearntAbilities.Contains(abilityId))
			{
				return world.color_icon_learned[icon];
			}
			if (abilities.CanGenerate(abilityId))
			{
				return world.color_icon_unlearned_hasMoney[icon];
			}
			return world.color_icon_flash[icon];
		}
	}
}
