/// <summary>
/// Achievement identifiers valued from 0 in declaration order, so WARM_UP is 0, ENGINEER is 19, and
/// a default value is WARM_UP.
/// </summary>
public enum AchievementId
{
    WARM_UP,
    GOODBYE_TARZAN,
    SANDS_OF_TIME_AGO,
    FOOL,
    LIKE_A_BOSS,
    DUST,
    PARKOUR_PARKOUR,
    BED_AND_BREAKFAST,
    STARRY_NIGHT,
    FOLLOW_THE_FLOW,
    MY_NEW_BOOTS,
    HIGHLANDER,
    UNBREAKABLE,
    FRESHNESS,
    SO_SWEET,
    SO_LONG_BAD_GUYS,
    HAVING_FUN,
    C_C_C_COMBO,
    THANKS_FOR_ALL_THE_FISH,
    ENGINEER
};
