/// <summary>
/// String constants that identify the game's Play Games achievements and leaderboards: thirteen
/// achievement ids and two leaderboard ids, which matches the member counts of AchievementToken and
/// LeaderboardToken. The field names do not follow the enum names exactly (NotSoFastRascal against
/// achievement_not_so_fast_you_little), so any lookup between the two is written by hand. Because
/// they are const fields, their values are compiled into each caller, so code that uses them must
/// be rebuilt after a value here changes.
/// </summary>
public static class GPGSIds
{
    public const string achievement_well_that_was_messy = "ACHIEVEMENT_ID_WELL_THAT_WAS_MESSY"; // <GPGSID>
    public const string achievement_double_switch_level = "ACHIEVEMENT_ID_DOUBLE_SWITCH_LEVEL"; // <GPGSID>
    public const string achievement_spawn_swan = "ACHIEVEMENT_ID_SPAWN_SWAN"; // <GPGSID>
    public const string achievement_do_you_even_jump_bro = "ACHIEVEMENT_ID_DO_YOU_EVEN_JUMP_BRO"; // <GPGSID>
    public const string achievement_end_it_with_a_bang = "ACHIEVEMENT_ID_END_IT_WITH_A_BANG"; // <GPGSID>
    public const string achievement_staircase_level = "ACHIEVEMENT_ID_STAIRCASE_LEVEL"; // <GPGSID>
    public const string achievement_cube_certified = "ACHIEVEMENT_ID_CUBE_CERTIFIED"; // <GPGSID>
    public const string achievement_four_corners_level = "ACHIEVEMENT_ID_FOUR_CORNERS_LEVEL"; // <GPGSID>
    public const string leaderboard_standard_game_highest_scores = "LEADERBOARD_ID_STANDARD_GAME_HIGHEST_SCORES"; // <GPGSID>
    public const string achievement_mile_high_club = "ACHIEVEMENT_ID_MILE_HIGH_CLUB"; // <GPGSID>
    public const string leaderboard_neverending_level_highest_scores = "LEADERBOARD_ID_NEVERENDING_LEVEL_HIGHEST_SCORES"; // <GPGSID>
    public const string achievement_elevator_level = "ACHIEVEMENT_ID_ELEVATOR_LEVEL"; // <GPGSID>
    public const string achievement_flip_like_a_boss = "ACHIEVEMENT_ID_FLIP_LIKE_A_BOSS"; // <GPGSID>
    public const string achievement_not_so_fast_you_little = "ACHIEVEMENT_ID_NOT_SO_FAST_YOU_LITTLE"; // <GPGSID>
    public const string achievement_cog_level = "ACHIEVEMENT_ID_COG_LEVEL"; // <GPGSID>
}
