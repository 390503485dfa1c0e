/*
 * Static bridge from saved progress to Unity's Social API. The two open methods show the
 * achievements or leaderboard UI, authenticating the local user first when needed. synchronize
 * pushes unlocked achievements and best scores before either UI opens. Both id arrays are matched
 * to game data purely by position.
 */
using UnityEngine;

public class GameCenter : MonoBehaviour {


	/// <summary>
	/// Set just before an authentication request and cleared when its callback runs; the UI is
	/// shown only if it is still set.
	/// </summary>
	private static bool buttonPressed;

	
	private static string[] leaderboardId = new string[] {
			"aloha.10001321",
			"aloha.10001322",
			"aloha.10001323",
			"aloha.10001324",
			"aloha.10001325",
			"aloha.10001326",
			"aloha.10001327",
			"aloha.10001328",
			"aloha.10001329",
			"aloha.10001330",
			"aloha.10001331",
			"aloha.10001332",
			"aloha.10001333",
			"aloha.10001334",
			"aloha.10001335",
			"aloha.10001336",
			"aloha.10001337",
			"aloha.10001338",
			"aloha.10001339",
			"aloha.10001340",
			"aloha.10001341",
			"aloha.10001320"
	};
	
	private static string[] achievementsId = new string[] {
			"aloha.achievement.WarmUp",                 // WARM_UP,
			"aloha.achievement.GoodbyeCrocs",           // GOODBYE_CROCS, 
			"aloha.achievement.SandsOfTimeAgo",         // SANDS_OF_TIME_AGO, 
			"aloha.achievement.Fool",                   // FOOL, 
			"aloha.achievement.LikeABoss",              // LIKE_A_BOSS, 
			"aloha.achievement.Dust",                   // DUST, 
			"aloha.achievement.ParkourParkour",         // PARKOUR_PARKOUR, 
			"aloha.achievement.BedAndBreakfast",        // BED_AND_BREAKFAST, 
			"aloha.achievement.StarryNight",            // STARRY_NIGHT, 
			"aloha.achievement.FollowTheFlow",          // FOLLOW_THE_FLOW, 
			"aloha.achievement.MyNewBoots",             // MY_NEW_BOOTS, 
			"aloha.achievement.Highlander",             // HIGHLANDER, 
			"aloha.achievement.Unbreakable",            // UNBREAKABLE,
			"aloha.achievement.Freshness",              // FRESHNESS, 
			"aloha.achievement.SoSweet",                // SO_SWEET, 
			"aloha.achievement.SoLongBadGuys",          // SO_LONG_BAD_GUYS, 
			"aloha.achievement.HavingFun",              // HAVING_FUN, 
			"aloha.achievement.CCCCombo",               // CCC_COMBO
			"aloha.achievement.ThanksForAllTheFish",    // THANKS_FOR_ALL_THE_FISH
			"aloha.achievement.Engineer"                // ENGINEER
	};
	
	
	/// <summary>
	/// Clears any pending request flag when the component starts.
	/// </summary>
	void Start () {
		buttonPressed = false;
	}
	
	public static void openAchievementsUI ()
	{
		if(Social.localUser.authenticated)
		{
			synchronize();
			Social.ShowAchievementsUI();
		}
		else
		{
			buttonPressed = true;

			// On success, synchronizes and then shows the UI; any failure only logs.
			Social.localUser.Authenticate((bool success) => {
				if(success && buttonPressed)
				{
					synchronize();
					Social.ShowAchievementsUI();
				}
				else
				{
					Utils.Log("Authentication failed");
				}

				buttonPressed = false;
			});
		}
	}

	public static void openLeaderboardsUI ()
	{
		if(Social.localUser.authenticated)
		{
			synchronize();
			Social.ShowLeaderboardUI();
		}
		else
		{
			buttonPressed = true;
			
			// Same flow as openAchievementsUI, ending in the leaderboard UI.
			Social.localUser.Authenticate((bool success) => {
				if(success && buttonPressed)
				{
					synchronize();
					Social.ShowLeaderboardUI();
				}
				else
				{
					Utils.Log("Authentication failed");
				}
				
				buttonPressed = false;
			});
		}
	}

	/// <summary>
	/// Reads AlohaFSM.gameState and reports without waiting; every callback ignores its result.
	/// </summary>
	public static void synchronize()
	{
		AchievementState[] achievements = AlohaFSM.gameState.GetAchievements();
		for(int i = 0; i < achievements.Length; i++)
		{
			// Achievement i maps to achievementsId[i], so GetAchievements must keep the same
			// order. Only unlocked ones are reported, at 100 percent.
			if(achievements[i].Unlocked)
			{
				Social.ReportProgress(achievementsId[i], 100.0, (bool success) => { });
			}
		}


		
		// Leaderboard ids are consumed in order: for each world, one per level, then the endless
		// best score and the endless best distance; the next id takes the total. With 22 ids, the
		// level count plus two per world must come to at most 21 across all worlds.
		int leaderboardCount = 0;
		long totalScore = 0L;
		for(int i = 0; i < AlohaFSM.gameState.worlds.Length; i++)
		{
			// Synchronize levels best scores
			WorldState world = AlohaFSM.gameState.worlds[i];
			for(int j = 0; j < world.levels.Length; j++)
			{
				LevelState level = world.levels[j];
				totalScore += level.BestScore;
				Social.ReportScore(level.BestScore, leaderboardId[leaderboardCount], (bool success) => { });
				leaderboardCount++;
			}

			// Bonus scores count toward the total but have no leaderboard of their own.
			for(int j = 0; j < world.bonuses.Length; j++)
			{
				BonusLevelState bonus = world.bonuses[j];
				totalScore += bonus.BestScore;
			}

			// Synchronize endless best scores
			EndlessLevelState endless = world.endless;
			totalScore += endless.BestScore;
			Social.ReportScore(endless.BestScore, leaderboardId[leaderboardCount], (bool success) => { });
			leaderboardCount++;
			
			Social.ReportScore(endless.BestDistance, leaderboardId[leaderboardCount], (bool success) => { });
			leaderboardCount++;
		}

		// Synchronize accumulated score
		Social.ReportScore(totalScore, leaderboardId[leaderboardCount], (bool success) => { });
	}
}
