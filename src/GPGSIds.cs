/// <summary>
/// Holds thirty-five string constants naming achievements and leaderboards, with the two kinds
/// interleaved rather than grouped. Because each is a const, its value is copied into any calling
/// assembly at compile time, so changing a value means rebuilding those callers as well. Callers
/// pass these names instead of writing the strings inline, keeping every identifier in one place.
/// </summary>
public static class GPGSIds
{
	/// <summary>
	/// Twenty of the constants are achievements, each prefixed achievement_, spread between the
	/// leaderboard entries.
	/// </summary>
	public const string achievement_ice_and_fire = "ACHIEVEMENT_ICE_AND_FIRE_ID";

	/// <summary>
	/// The fifteen leaderboard constants form five families, orlandos_power, good_government,
	/// lobbyist_paradise, natures_fury and the_real_world, and each family has exactly an easy, a
	/// normal and a hard variant.
	/// </summary>
	public const string leaderboard_orlandos_power_easy = "LEADERBOARD_ORLANDOS_POWER_EASY_ID";

	public const string achievement_i_am_god = "ACHIEVEMENT_I_AM_GOD_ID";

	public const string leaderboard_good_government_normal = "LEADERBOARD_GOOD_GOVERNMENT_NORMAL_ID";

	public const string achievement_money_is_everything = "ACHIEVEMENT_MONEY_IS_EVERYTHING_ID";

	public const string achievement_no_lives = "ACHIEVEMENT_NO_LIVES_ID";

	public const string achievement_orlando_killer = "ACHIEVEMENT_ORLANDO_KILLER_ID";

	public const string achievement_useless_government = "ACHIEVEMENT_USELESS_GOVERNMENT_ID";

	public const string achievement_no_more_hero = "ACHIEVEMENT_NO_MORE_HERO_ID";

	public const string achievement_monopoly = "ACHIEVEMENT_MONOPOLY_ID";

	public const string leaderboard_lobbyist_paradise_easy = "LEADERBOARD_LOBBYIST_PARADISE_EASY_ID";

	public const string leaderboard_good_government_hard = "LEADERBOARD_GOOD_GOVERNMENT_HARD_ID";

	public const string achievement_i_beat_you_in_dream = "ACHIEVEMENT_I_BEAT_YOU_IN_DREAM_ID";

	/// <summary>
	/// Family members are not kept together or in difficulty order; natures_fury's hard variant
	/// appears here, well before its normal and easy ones.
	/// </summary>
	public const string leaderboard_natures_fury_hard = "LEADERBOARD_NATURES_FURY_HARD_ID";

	public const string achievement_speculator = "ACHIEVEMENT_SPECULATOR_ID";

	public const string achievement_too_soon = "ACHIEVEMENT_TOO_SOON_ID";

	public const string achievement_africas_diamond = "ACHIEVEMENT_AFRICAS_DIAMOND_ID";

	public const string leaderboard_the_real_world_easy = "LEADERBOARD_THE_REAL_WORLD_EASY_ID";

	public const string achievement_warfare = "ACHIEVEMENT_WARFARE_ID";

	public const string achievement_aware_of_nothing = "ACHIEVEMENT_AWARE_OF_NOTHING_ID";

	public const string achievement_shippers = "ACHIEVEMENT_SHIPPERS_ID";

	public const string achievement_dead_before_6 = "ACHIEVEMENT_DEAD_BEFORE_6_ID";

	public const string leaderboard_orlandos_power_normal = "LEADERBOARD_ORLANDOS_POWER_NORMAL_ID";

	public const string achievement_no_cop = "ACHIEVEMENT_NO_COP_ID";

	public const string achievement_shelter_builder = "ACHIEVEMENT_SHELTER_BUILDER_ID";

	public const string achievement_big_brother_is_watching_africa = "ACHIEVEMENT_BIG_BROTHER_IS_WATCHING_AFRICA_ID";

	public const string leaderboard_natures_fury_normal = "LEADERBOARD_NATURES_FURY_NORMAL_ID";

	public const string leaderboard_natures_fury_easy = "LEADERBOARD_NATURES_FURY_EASY_ID";

	public const string leaderboard_lobbyist_paradise_normal = "LEADERBOARD_LOBBYIST_PARADISE_NORMAL_ID";

	public const string leaderboard_lobbyist_paradise_hard = "LEADERBOARD_LOBBYIST_PARADISE_HARD_ID";

	public const string achievement_no_lab = "ACHIEVEMENT_NO_LAB_ID";

	public const string leaderboard_orlandos_power_hard = "LEADERBOARD_ORLANDOS_POWER_HARD_ID";

	public const string leaderboard_good_government_easy = "LEADERBOARD_GOOD_GOVERNMENT_EASY_ID";

	public const string leaderboard_the_real_world_normal = "LEADERBOARD_THE_REAL_WORLD_NORMAL_ID";

	public const string leaderboard_the_real_world_hard = "LEADERBOARD_THE_REAL_WORLD_HARD_ID";
}
