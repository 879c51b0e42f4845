using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on an empty engine and a new game's progress.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		GameState.Clear();
		GameState.SetStageLock(1, 1, Enums.StageLock.Unlocked);
	}

	public virtual void Dispose() { Engine.Reset(); }

	protected static void Run(float seconds, float frame = 0.02f)
	{
		for (float t = 0; t < seconds - 1e-4f; t += frame) Engine.Step(frame);
	}

	protected static bool Logged(string text) { return Engine.log.Any(l => l.Contains(text)); }
}
