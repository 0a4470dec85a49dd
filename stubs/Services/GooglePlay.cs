// Stand-in for the Android native plugin's Google Play sign-in, leaderboards and achievements;
// a plain stand-in: connect() succeeds locally, scores and achievements are kept in memory.
using System;
using System.Collections.Generic;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class GooglePlayConnection
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	// Test hook: a new scene starts signed out, with no listeners and no scores or achievements.
	public static void Reset()
	{
		ActionConnectionResultReceived = null;
		state = GPConnectionState.STATE_DISCONNECTED;
		SA_Singleton<GooglePlayManager>.instance = new GooglePlayManager();
	}

	public void connect()
	{
		state = GPConnectionState.STATE_CONNECTED;
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { IsSuccess = true });
	}
}

public class GooglePlayManager
{
	// Readable by tests: best (highest) score per board, boards shown ("" = the list of all
	// boards), unlocked achievements, steps added per incremental achievement.
	public Dictionary<string, long> Scores = new Dictionary<string, long>();
	public List<string> ShownLeaderBoards = new List<string>();
	public HashSet<string> Unlocked = new HashSet<string>();
	public Dictionary<string, int> Steps = new Dictionary<string, int>();

	public void SubmitScore(string board, long score)
	{
		long best;
		if (!Scores.TryGetValue(board, out best) || score > best) Scores[board] = score;
	}

	public void ShowLeaderBoardsUI() { ShownLeaderBoards.Add(""); }
	public void ShowLeaderBoard(string board) { ShownLeaderBoards.Add(board); }
	public void UnlockAchievement(string id) { Unlocked.Add(id); }

	public void IncrementAchievement(string id, int steps)
	{
		int done;
		Steps.TryGetValue(id, out done);
		Steps[id] = done + steps;
	}
}
