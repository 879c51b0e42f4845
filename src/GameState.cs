/*
 * Static store of the player's progress, persisted through PlayerPrefs: a per-stage bitmask of
 * collected coins, per-stage lock states, the current world and stage, and social-lock flags.
 * Stages are addressed by 1-based world and stage and flattened to (world - 1) * StagesPerWorld +
 * (stage - 1). The coin and lock arrays stay null until Load or Clear runs. Until then, reads
 * return zero, false or Locked, and writes are ignored. Cheat flags in Flags override several
 * answers.
 */
using UnityEngine;

public class GameState
{
	/// <summary>
	/// Holds one int per stage, with bit coin-1 set once that coin is taken, so coins 1 and 3 give
	/// 5.
	/// </summary>
	private static int[] coins;
	/// <summary>
	/// Coins a stage needs before it opens, indexed by flattened stage.
	/// </summary>
	private static Enums.CoinsLock[] coinsLock = new Enums.CoinsLock[] {
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.Needs1,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.Needs2,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.None,
		Enums.CoinsLock.Needs3
	};
	/// <summary>
	/// Whether a stage can be held behind the social lock, indexed by flattened stage.
	/// </summary>
	private static bool[] hasFacebookLock = new bool[] {
		false,
		true,
		true,
		true,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false,
		false
	};
	private static int currentWorld = 1;
	private static int currentStage = 1;
	private static Enums.StageLock[] levelLocks;
	
	public static int GetTotalCoinsCollected(int world, int stage)
	{
		if (GameState.coins == null)
		{
			return 0;
		}
		
		int levelIndex = (world - 1) * Constants.StagesPerWorld + (stage - 1);
		int coins = GameState.coins[levelIndex];
		int sum = 0;
		for (int i = 1; i <= Constants.CoinsPerStage; i++) {
			// Shift binds more loosely than subtraction, so this tests bit i - 1.
			if ((coins & (1 << i - 1)) != 0)
			{
				sum++;
			}
		}
		
		return sum;
	}
	
	public static void CoinCollected(int world, int stage, int coin)
	{
		if (GameState.coins == null)
		{
			return;
		}
		
		int levelIndex = (world - 1) * Constants.StagesPerWorld + (stage - 1);
		int coins = GameState.coins[levelIndex];
		// Coin 3 sets bit 2 (value 4), and the modulo keeps the shift within an int's 32 bits.
		coins |= 1 << (coin - 1) % 32;
		GameState.coins[levelIndex] = coins;
	}
	
	public static bool IsCoinCollected(int world, int stage, int coin)
	{
		if (GameState.coins == null)
		{
			return false;
		}
		
		int levelIndex = (world - 1) * Constants.StagesPerWorld + (stage - 1);
		int coins = GameState.coins[levelIndex];
		return (coins & (1 << coin-1)) != 0;
	}
	
	public static void ClearCoins()
	{
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		coins = new int[levels];
		for (int i = 0; i < levels; i++) {
			// Keys are padded to two digits: index 7 gives coins07 and index 12 gives coins12.
			string id = "coins" + (i < 10 ? "0" : "") + i;
			PlayerPrefs.SetInt(id, 0);
		}
	}
	
	public static void LoadCoins()
	{
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		coins = new int[levels];
		for (int i = 0; i < levels; i++) {
			string id = "coins" + (i < 10 ? "0" : "") + i;
			coins[i] = PlayerPrefs.GetInt(id, 0);
		}
	}
	
	public static void SaveCoins()
	{
		if (GameState.coins == null)
		{
			return;
		}
		
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		for (int i = 0; i < levels; i++) {
			string id = "coins" + (i < 10 ? "0" : "") + i;
			PlayerPrefs.SetInt(id, GameState.coins[i]);
		}
	}
	
	public static int CollectedCoinsInStage(int world, int stage)
	{
		if (Flags.enableCheats && Flags.hasAllCoins)
		{
			return Constants.CoinsPerStage;
		}
		
		int count = 0;
		for (int i = 1; i <= Constants.CoinsPerStage; i++)
		{
			count += GameState.IsCoinCollected(world, stage, i) ? 1 : 0;
		}
		return count;
	}
	
	public static int CollectedCoinsTotal()
	{
		// Cheat totals are checked in order, so the 100 flag wins when several are set.
		if (Flags.enableCheats)
		{
			if (Flags.has100Coins)
			{
				return 100;
			}
			if (Flags.has200Coins)
			{
				return 200;
			}
			if (Flags.has300Coins)
			{
				return 300;
			}
		}
		
		int count = 0;
		for (int world = 1; world <= Constants.Worlds; world++)
		{
			for (int stage = 1; stage <= Constants.StagesPerWorld; stage++)
			{
				count += GameState.CollectedCoinsInStage(world, stage);
			}
		}
		return count;
	}
	
	public static Enums.CoinsLock GetCoinsLock(int world, int stage)
	{
		if (Flags.enableCheats && Flags.noCoinLocks)
		{
			return Enums.CoinsLock.None;
		} else
		{
			return coinsLock[(Constants.StagesPerWorld * (world - 1) + (stage - 1))];
		}
	}
	
	public static Enums.StageLock GetStageLock(int world, int stage)
	{
		if (Flags.enableCheats && Flags.allLevelsUnlocked)
		{
			return Enums.StageLock.Unlocked;
		}
	
		if (levelLocks == null)
		{
			return Enums.StageLock.Locked;
		}
	
		return levelLocks[(Constants.StagesPerWorld * (world - 1) + (stage - 1))];
	}
	
	public static void SetStageLock(int world, int stage, Enums.StageLock stageLock)
	{
		if (levelLocks == null)
		{
			return;
		}
		
		levelLocks[(Constants.StagesPerWorld * (world - 1) + (stage - 1))] = stageLock;
	}
	
	public static void SetFacebookLock(int world, int stage, bool locked)
	{
		// This index is 1-based, unlike the coin and lock arrays, so the first stage uses the key
		// facebookLock01.
		int index = (world - 1) * Constants.StagesPerWorld + stage;
		string key = "facebookLock" + string.Format("{0:00}", index);
		PlayerPrefs.SetInt(key, locked ? 1 : 0);
	}
	
	public static bool GetFacebookLock(int world, int stage)
	{
		if (Flags.enableCheats && Flags.allLevelsUnlocked)
		{
			return false;
		}
		
		if (!Flags.hasFacebookLocks)
		{
			return false;
		}
		
		int index = (world - 1) * Constants.StagesPerWorld + stage;
		// The table is 0-based, hence index - 1.
		if (!GameState.hasFacebookLock[index - 1])
		{
			return false;
		}
		
		string key = "facebookLock" + string.Format("{0:00}", index);
		// A stage with no stored key counts as locked.
		return PlayerPrefs.GetInt(key, 1) != 0;
	}
	
	public static void ClearLocks()
	{
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		// ClearLocks only resets memory, and the cleared state reaches PlayerPrefs on the next
		// Save.
		levelLocks = new Enums.StageLock[levels];
		for (int i = 0; i < levels; i++) {
			levelLocks[i] = Enums.StageLock.Locked;
		}
	}
	
	public static void LoadLocks()
	{
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		levelLocks = new Enums.StageLock[levels];
		for (int i = 0; i < levels; i++) {
			// Lock keys are 1-based (lock01 for index 0), and a missing key reads as 0 cast to
			// StageLock.
			string id = "lock" + string.Format("{0:00}", i + 1);
			levelLocks[i] = (Enums.StageLock)PlayerPrefs.GetInt(id, 0);
		}
	}
	
	public static void SaveLocks()
	{
		if (levelLocks == null)
		{
			return;
		}
	
		int levels = Constants.Worlds * Constants.StagesPerWorld;
		for (int i = 0; i < levels; i++) {
			string id = "lock" + string.Format("{0:00}", i + 1);
			PlayerPrefs.SetInt(id, (int)(GameState.levelLocks[i]));
		}
	}
	
	public static void SetCurrentStage(int _world, int _stage)
	{
		currentWorld = _world;
		currentStage = _stage;
	}
	
	public static int GetCurrentStage()
	{
		return currentStage;
	}
	
	public static int GetCurrentWorld()
	{
		return currentWorld;
	}
	
	public static bool GetGameSaved()
	{
		return PlayerPrefs.GetInt("gameSaved", 0) != 0;
	}
	
	public static void Load()
	{
		GameState.LoadCoins();
		GameState.LoadLocks();
		currentWorld = PlayerPrefs.GetInt("currentWorld", 1);
		currentStage = PlayerPrefs.GetInt("currentStage", 1);
	}
	
	public static void Save()
	{
		// In the lite build nothing is written, so progress lasts only for the session.
		if (Flags.isLiteVersion)
		{
			return;
		}
		
		GameState.SaveCoins();
		GameState.SaveLocks();
		PlayerPrefs.SetInt("currentWorld", currentWorld);
		PlayerPrefs.SetInt("currentStage", currentStage);
		// Marks that a save exists, which GetGameSaved reads.
		PlayerPrefs.SetInt("gameSaved", 1);
	}
	
	public static void Clear()
	{
		// Clear resets coins in both memory and PlayerPrefs, but resets locks and the current
		// position only in memory until the next Save; gameSaved is written as 0.
		GameState.ClearCoins();
		GameState.ClearLocks();
		currentWorld = 1;
		currentStage = 1;
		PlayerPrefs.SetInt("gameSaved", 0);
	}
}
