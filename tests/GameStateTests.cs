/*
 * Checks GameState's progress against its saved copy: a save and load round trip, Clear, a lite
 * build that keeps nothing, and the Flags switches that override stored locks and coins. Each test
 * starts from GameTest's cleared state with only stage 1-1 unlocked, and any static Flags it turns
 * on are set back in a finally block, so the tests that follow, which run one at a time, see them
 * off.
 */
using UnityEngine;
using Xunit;

public class GameStateTests : GameTest
{
	[Fact]
	public void ProgressIsSavedLoadedAndCleared()
	{
		// Two coins in stage 1-2 and one in 2-1, which is why the loaded counts below are 2 and 1,
		// with a total of 3.
		GameState.CoinCollected(1, 2, 3);
		GameState.CoinCollected(1, 2, 20);
		GameState.CoinCollected(2, 1, 1);
		GameState.SetStageLock(1, 2, Enums.StageLock.Unlocked);
		GameState.SetCurrentStage(1, 2);
		GameState.Save();
		Assert.True(GameState.GetGameSaved());

		// What the game holds in memory changes, then the saved progress comes back.
		GameState.CoinCollected(1, 3, 1);
		GameState.SetStageLock(1, 3, Enums.StageLock.Unlocked);
		GameState.SetCurrentStage(1, 3);
		GameState.Load();
		Assert.Equal(2, GameState.CollectedCoinsInStage(1, 2));
		Assert.True(GameState.IsCoinCollected(1, 2, 20));
		Assert.Equal(1, GameState.CollectedCoinsInStage(2, 1));
		Assert.Equal(0, GameState.CollectedCoinsInStage(1, 3));
		Assert.Equal(3, GameState.CollectedCoinsTotal());
		Assert.Equal(Enums.StageLock.Unlocked, GameState.GetStageLock(1, 2));
		Assert.Equal(Enums.StageLock.Locked, GameState.GetStageLock(1, 3));
		Assert.Equal(2, GameState.GetCurrentStage());

		GameState.Clear();
		Assert.False(GameState.GetGameSaved());
		Assert.Equal(0, GameState.CollectedCoinsTotal());
		Assert.Equal(Enums.StageLock.Locked, GameState.GetStageLock(1, 2));
		// A Load after Clear brings none of the saved coins back.
		GameState.Load();
		Assert.Equal(0, GameState.CollectedCoinsTotal());
	}

	[Fact]
	public void TheLiteBuildSavesNothing()
	{
		Flags.isLiteVersion = true;
		try
		{
			GameState.CoinCollected(1, 1, 1);
			GameState.Save();
			Assert.False(GameState.GetGameSaved());
			GameState.Load();
			Assert.Equal(0, GameState.CollectedCoinsTotal());
		}
		finally { Flags.isLiteVersion = false; }
	}

	[Fact]
	public void ShareLocksAndCheatsOverrideWhatIsSaved()
	{
		Assert.False(GameState.GetFacebookLock(1, 2));
		Flags.hasFacebookLocks = true;
		try
		{
			Assert.True(GameState.GetFacebookLock(1, 2));
			Assert.False(GameState.GetFacebookLock(1, 1));
			GameState.SetFacebookLock(1, 2, false);
			Assert.False(GameState.GetFacebookLock(1, 2));
			Assert.True(GameState.GetFacebookLock(1, 3));

			Flags.enableCheats = Flags.allLevelsUnlocked = Flags.noCoinLocks = Flags.hasAllCoins = true;
			Assert.Equal(Enums.StageLock.Unlocked, GameState.GetStageLock(3, 5));
			Assert.False(GameState.GetFacebookLock(1, 3));
			Assert.Equal(Enums.CoinsLock.None, GameState.GetCoinsLock(1, 5));
			// With hasAllCoins on, a stage where nothing was collected still reports the full
			// per-stage count.
			Assert.Equal(Constants.CoinsPerStage, GameState.CollectedCoinsInStage(2, 2));
			Flags.hasAllCoins = false;
			Flags.has200Coins = true;
			Assert.Equal(200, GameState.CollectedCoinsTotal());
		}
		finally
		{
			Flags.hasFacebookLocks = Flags.enableCheats = Flags.allLevelsUnlocked = Flags.noCoinLocks = Flags.hasAllCoins = Flags.has200Coins = false;
		}
		// Once the flags are off again, stage 1-5 is back behind a coin lock in this fresh game.
		Assert.Equal(Enums.CoinsLock.Needs1, GameState.GetCoinsLock(1, 5));
	}
}
