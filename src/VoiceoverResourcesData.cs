/// <summary>
/// Defines a fixed set of string keys as compile-time constants and nothing else: there are no
/// methods, no state and no required order of calls. Every value matches its own identifier
/// exactly, except FTUX_NEW_AREA, so all values are distinct because identifiers in one class must
/// differ. The fields are sorted by identifier in ordinal character-code order, and the groups
/// sharing a prefix sit together. Because these are const fields, C# copies each value into every
/// assembly that reads it at build time, so a changed value only reaches callers once they are
/// rebuilt.
/// </summary>
public static class VoiceoverResourcesData
{
    /// <summary>
    /// The three BOOST_INFO keys differ only in their last word, HEALTH, POWER or PROJECTILE;
    /// matching on the shared prefix alone would match all three.
    /// </summary>
    public const string BOOST_INFO_HEALTH = "BOOST_INFO_HEALTH";

    public const string BOOST_INFO_POWER = "BOOST_INFO_POWER";

    public const string BOOST_INFO_PROJECTILE = "BOOST_INFO_PROJECTILE";

    /// <summary>
    /// The six characters each have a BIO key and a NAME key that share the middle word. BIO sorts
    /// before NAME, so a character added in the same pattern keeps its pair together in sorted
    /// order.
    /// </summary>
    public const string CHARACTER_GALLUS_BIO = "CHARACTER_GALLUS_BIO";

    public const string CHARACTER_GALLUS_NAME = "CHARACTER_GALLUS_NAME";

    public const string CHARACTER_OCELLUS_BIO = "CHARACTER_OCELLUS_BIO";

    public const string CHARACTER_OCELLUS_NAME = "CHARACTER_OCELLUS_NAME";

    public const string CHARACTER_SANDBAR_BIO = "CHARACTER_SANDBAR_BIO";

    public const string CHARACTER_SANDBAR_NAME = "CHARACTER_SANDBAR_NAME";

    public const string CHARACTER_SILVERSTREAM_BIO = "CHARACTER_SILVERSTREAM_BIO";

    public const string CHARACTER_SILVERSTREAM_NAME = "CHARACTER_SILVERSTREAM_NAME";

    public const string CHARACTER_SMOLDER_BIO = "CHARACTER_SMOLDER_BIO";

    public const string CHARACTER_SMOLDER_NAME = "CHARACTER_SMOLDER_NAME";

    public const string CHARACTER_YONA_BIO = "CHARACTER_YONA_BIO";

    public const string CHARACTER_YONA_NAME = "CHARACTER_YONA_NAME";

    /// <summary>
    /// These two values differ only in the trailing digit, so a prefix test for DUPLICATE_PONY
    /// matches both and only an exact comparison tells them apart.
    /// </summary>
    public const string DUPLICATE_PONY1 = "DUPLICATE_PONY1";

    public const string DUPLICATE_PONY2 = "DUPLICATE_PONY2";

    public const string ENDGAME_POCKET_PONY_CHAMP = "ENDGAME_POCKET_PONY_CHAMP";

    public const string ENDGAME_YOU_DID_IT = "ENDGAME_YOU_DID_IT";

    /// <summary>
    /// Numbered FTUX keys come first because in ordinal order the digits '0' to '9' come before the
    /// letters. For example, FTUX_00 precedes FTUX_03, and FTUX_31_SUPER_BLOCKERS precedes
    /// FTUX_BOMB. The number is part of the value, and one number can carry several keys, as
    /// FTUX_11 and FTUX_22 show.
    /// </summary>
    public const string FTUX_00_CHOOSE_CHARACTER = "FTUX_00_CHOOSE_CHARACTER";

    public const string FTUX_03_HIDDEN_ITEMS = "FTUX_03_HIDDEN_ITEMS";

    public const string FTUX_11_PONY_POSTION = "FTUX_11_PONY_POSTION";

    public const string FTUX_11_TARGETS = "FTUX_11_TARGETS";

    public const string FTUX_12_AIM_FIRE = "FTUX_12_AIM_FIRE";

    public const string FTUX_15_CHEST = "FTUX_15_CHEST";

    public const string FTUX_22_ENEMY_COLORS1 = "FTUX_22_ENEMY_COLORS1";

    public const string FTUX_22_ENEMY_COLORS2 = "FTUX_22_ENEMY_COLORS2";

    public const string FTUX_24_ENEMY_ATTACK = "FTUX_24_ENEMY_ATTACK";

    public const string FTUX_26_SELECT_OTHER_PONY = "FTUX_26_SELECT_OTHER_PONY";

    public const string FTUX_30_BLOCKERS = "FTUX_30_BLOCKERS";

    public const string FTUX_31_SUPER_BLOCKERS = "FTUX_31_SUPER_BLOCKERS";

    /// <summary>
    /// From here the FTUX keys have no number and keep alphabetical order. Member order has no
    /// effect at run time, since each constant is referenced only by name.
    /// </summary>
    public const string FTUX_BOMB = "FTUX_BOMB";

    public const string FTUX_BONUS_CHEST = "FTUX_BONUS_CHEST";

    public const string FTUX_BONUS_CHEST_UNLOCKED = "FTUX_BONUS_CHEST_UNLOCKED";

    public const string FTUX_BOOST_EQUIP = "FTUX_BOOST_EQUIP";

    public const string FTUX_BOOST_INFO_BUTTON = "FTUX_BOOST_INFO_BUTTON";

    public const string FTUX_CLOCK_TIMER = "FTUX_CLOCK_TIMER";

    public const string FTUX_COLLECTION_STATS_POWER_LEVELING = "FTUX_COLLECTION_STATS_POWER_LEVELING";

    public const string FTUX_COLLECTION_STATS_SCREEN = "FTUX_COLLECTION_STATS_SCREEN";

    public const string FTUX_DAILY_QUESTS1 = "FTUX_DAILY_QUESTS1";

    public const string FTUX_DAILY_QUESTS2 = "FTUX_DAILY_QUESTS2";

    public const string FTUX_FAINTED_FREE_GEMS = "FTUX_FAINTED_FREE_GEMS";

    public const string FTUX_FAINTED_SINGLE_PONY = "FTUX_FAINTED_SINGLE_PONY";

    public const string FTUX_FREEZER_ALT = "FTUX_FREEZER_ALT";

    public const string FTUX_GOLD_STAR = "FTUX_GOLD_STAR";

    public const string FTUX_GOLD_STAR_MYSTERY_BOX = "FTUX_GOLD_STAR_MYSTERY_BOX";

    public const string FTUX_GREAT_JOB_ENOUGH_STARS = "FTUX_GREAT_JOB_ENOUGH_STARS";

    public const string FTUX_GRINDING_INGAME = "FTUX_GRINDING_INGAME";

    public const string FTUX_GRINDING_NAV_ICON = "FTUX_GRINDING_NAV_ICON";

    public const string FTUX_GRINDING_REMINDER = "FTUX_GRINDING_REMINDER";

    public const string FTUX_GRINDING_REWARDS = "FTUX_GRINDING_REWARDS";

    public const string FTUX_HEALER_ALT = "FTUX_HEALER_ALT";

    /// <summary>
    /// In ordinal order, FTUX_LEVELING_LOWER_PONIES sorts ahead of FTUX_LEVEL_UP because 'I' has a
    /// lower character code than '_'. A culture-aware sort may order these two differently.
    /// </summary>
    public const string FTUX_LEVELING_LOWER_PONIES = "FTUX_LEVELING_LOWER_PONIES";

    public const string FTUX_LEVEL_UP = "FTUX_LEVEL_UP";

    public const string FTUX_LEVEL_UP_QUICKLY = "FTUX_LEVEL_UP_QUICKLY";

    public const string FTUX_MAP_ICONS = "FTUX_MAP_ICONS";

    /// <summary>
    /// This is the one field whose value is not its identifier: the value has a space where the
    /// identifier has the second underscore. The field FTUX_NEW_AREA therefore yields the text
    /// FTUX_NEW AREA, and any lookup by text has to use that spaced form.
    /// </summary>
    public const string FTUX_NEW_AREA = "FTUX_NEW AREA";

    public const string FTUX_POCKET_PONY_MASTERS = "FTUX_POCKET_PONY_MASTERS";

    public const string FTUX_PONIES_SCREEN_DIORAMAS = "FTUX_PONIES_SCREEN_DIORAMAS";

    public const string FTUX_PONY_TALLY_BUTTON = "FTUX_PONY_TALLY_BUTTON";

    public const string FTUX_RANK_UP_MASTER = "FTUX_RANK_UP_MASTER";

    /// <summary>
    /// The SHOOTER, FREEZER and HEALER keys each appear in a plain form and in a form with SUPER,
    /// and all of them end in _ALT. The SUPER forms sort later under FTUX_SUPER_, so the two forms
    /// of one key are not adjacent.
    /// </summary>
    public const string FTUX_SHOOTER_ALT = "FTUX_SHOOTER_ALT";

    public const string FTUX_SLOT_COLOR1 = "FTUX_SLOT_COLOR1";

    public const string FTUX_SLOT_COLOR2 = "FTUX_SLOT_COLOR2";

    public const string FTUX_SPECIAL_FILL = "FTUX_SPECIAL_FILL";

    public const string FTUX_SPECIAL_INFO_BUTTON = "FTUX_SPECIAL_INFO_BUTTON";

    public const string FTUX_SPECIAL_INFO_POPUP = "FTUX_SPECIAL_INFO_POPUP";

    public const string FTUX_SPECIAL_USE = "FTUX_SPECIAL_USE";

    public const string FTUX_SUPER_FREEZER_ALT = "FTUX_SUPER_FREEZER_ALT";

    public const string FTUX_SUPER_HEALTER_ALT = "FTUX_SUPER_HEALTER_ALT";

    public const string FTUX_SUPER_SHOOTER_ALT = "FTUX_SUPER_SHOOTER_ALT";

    public const string FTUX_TAP_FOR_DETAILS = "FTUX_TAP_FOR_DETAILS";

    public const string FTUX_TAP_FOR_STATS = "FTUX_TAP_FOR_STATS";

    public const string FTUX_TWILIGHT_DIALOG_COME_ON_IN = "FTUX_TWILIGHT_DIALOG_COME_ON_IN";

    public const string FTUX_TWILIGHT_DIALOG_HERE = "FTUX_TWILIGHT_DIALOG_HERE";

    public const string FTUX_TWILIGHT_DIALOG_SO_WHAT = "FTUX_TWILIGHT_DIALOG_SO_WHAT";

    public const string FTUX_TWILIGHT_DIALOG_WELCOME = "FTUX_TWILIGHT_DIALOG_WELCOME";

    public const string FTUX_TWILIGHT_DIALOG_WELL_CATCH_UP = "FTUX_TWILIGHT_DIALOG_WELL_CATCH_UP";

    public const string FTUX_TWILIGHT_REMEMBER_WHAT = "FTUX_TWILIGHT_REMEMBER_WHAT";

    public const string FTUX_WALL_BROWN = "FTUX_WALL_BROWN";

    public const string FTUX_WALL_SILVER = "FTUX_WALL_SILVER";

    public const string FTUX_XP = "FTUX_XP";

    /// <summary>
    /// Each of the following prefix groups, INCENTIVIZED_ADS, INSUFFICIENT, LEVEL_UP and
    /// PONIES_SCREEN_TAP, holds two or three keys that differ only in their final segment.
    /// </summary>
    public const string INCENTIVIZED_ADS_BITS_XP = "INCENTIVIZED_ADS_BITS_XP";

    public const string INCENTIVIZED_ADS_FREE_BOOST = "INCENTIVIZED_ADS_FREE_BOOST";

    public const string INSUFFICIENT_BITS = "INSUFFICIENT_BITS";

    public const string INSUFFICIENT_GEMS = "INSUFFICIENT_GEMS";

    /// <summary>
    /// The three LEVEL_UP keys end in HP, POW and PROJ. Their order follows ordinal comparison:
    /// "PO" comes before "PR".
    /// </summary>
    public const string LEVEL_UP_HP_INCREASE = "LEVEL_UP_HP_INCREASE";

    public const string LEVEL_UP_POW_INCREASE = "LEVEL_UP_POW_INCREASE";

    public const string LEVEL_UP_PROJ_INCREASE = "LEVEL_UP_PROJ_INCREASE";

    public const string PONIES_SCREEN_TAP_BOOSTER = "PONIES_SCREEN_TAP_BOOSTER";

    public const string PONIES_SCREEN_TAP_MASTER = "PONIES_SCREEN_TAP_MASTER";

    public const string PONIES_SCREEN_TAP_STARTER = "PONIES_SCREEN_TAP_STARTER";

    public const string QUEST_TAP_NOTIFICATION = "QUEST_TAP_NOTIFICATION";

    /// <summary>
    /// The five STAGE_SELECT keys share one prefix and differ in a single final word.
    /// </summary>
    public const string STAGE_SELECT_COMPLETE_PREVIOUS = "STAGE_SELECT_COMPLETE_PREVIOUS";

    public const string STAGE_SELECT_LEVEL = "STAGE_SELECT_LEVEL";

    public const string STAGE_SELECT_PONY = "STAGE_SELECT_PONY";

    public const string STAGE_SELECT_QUEST_ITEM = "STAGE_SELECT_QUEST_ITEM";

    public const string STAGE_SELECT_RANK = "STAGE_SELECT_RANK";

    /// <summary>
    /// Each TWILIGHT_FTUX value names a segment, then START or END where present, then a line
    /// number. The line number is part of the value, so STAGE3_START_LINE1 and STAGE3_START_LINE2
    /// are two separate keys. END sorts before START within a stage.
    /// </summary>
    public const string TWILIGHT_FTUX_FAREWELL_END_LINE2 = "TWILIGHT_FTUX_FAREWELL_END_LINE2";

    public const string TWILIGHT_FTUX_FAREWELL_END_LINE3 = "TWILIGHT_FTUX_FAREWELL_END_LINE3";

    public const string TWILIGHT_FTUX_STAGE1_END_LINE1 = "TWILIGHT_FTUX_STAGE1_END_LINE1";

    public const string TWILIGHT_FTUX_STAGE1_START_LINE2 = "TWILIGHT_FTUX_STAGE1_START_LINE2";

    public const string TWILIGHT_FTUX_STAGE2_END_LINE1 = "TWILIGHT_FTUX_STAGE2_END_LINE1";

    public const string TWILIGHT_FTUX_STAGE2_START_LINE1 = "TWILIGHT_FTUX_STAGE2_START_LINE1";

    public const string TWILIGHT_FTUX_STAGE3_END_LINE2 = "TWILIGHT_FTUX_STAGE3_END_LINE2";

    public const string TWILIGHT_FTUX_STAGE3_START_LINE1 = "TWILIGHT_FTUX_STAGE3_START_LINE1";

    public const string TWILIGHT_FTUX_STAGE3_START_LINE2 = "TWILIGHT_FTUX_STAGE3_START_LINE2";

    public const string TWILIGHT_FTUX_WELCOME_LINE2 = "TWILIGHT_FTUX_WELCOME_LINE2";

    public const string TWILIGHT_FTUX_WELCOME_LINE3 = "TWILIGHT_FTUX_WELCOME_LINE3";

    public const string TWILIGHT_FTUX_WELCOME_LINE4 = "TWILIGHT_FTUX_WELCOME_LINE4";

    /// <summary>
    /// The UPSELL_COLLECTION suffixes sort ordinally as 1, 2, 25OFF, 50OFF, 75OFF. "2" comes before
    /// "25OFF" because it is a prefix of it, and '2' comes before '5' and '7'.
    /// </summary>
    public const string UPSELL_COLLECTION_1 = "UPSELL_COLLECTION_1";

    public const string UPSELL_COLLECTION_2 = "UPSELL_COLLECTION_2";

    public const string UPSELL_COLLECTION_25OFF = "UPSELL_COLLECTION_25OFF";

    public const string UPSELL_COLLECTION_50OFF = "UPSELL_COLLECTION_50OFF";

    public const string UPSELL_COLLECTION_75OFF = "UPSELL_COLLECTION_75OFF";

    /// <summary>
    /// The three PONYPACK keys differ only in the trailing digit, 1 to 3, so one exact value
    /// selects each of them.
    /// </summary>
    public const string UPSELL_PAYOFF_SUCCESS_PONYPACK1 = "UPSELL_PAYOFF_SUCCESS_PONYPACK1";

    public const string UPSELL_PAYOFF_SUCCESS_PONYPACK2 = "UPSELL_PAYOFF_SUCCESS_PONYPACK2";

    public const string UPSELL_PAYOFF_SUCCESS_PONYPACK3 = "UPSELL_PAYOFF_SUCCESS_PONYPACK3";
}
