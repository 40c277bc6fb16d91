// Stands in for the GOG Galaxy SDK (Galaxy.Api): the Galaxy client is not running, so sign-in fails with "service not available" and no user is signed in.
using System;
using System.Collections.Generic;

namespace Galaxy.Api
{
	public class GalaxyID
	{
		readonly ulong m_id;
		public GalaxyID(ulong id) { m_id = id; }
		public override string ToString() { return m_id.ToString(); }
	}

	public interface IError
	{
		string GetName();
		string GetMsg();
	}

	public abstract class IGalaxyListener : IDisposable
	{
		public virtual void Dispose() { }
	}

	public abstract class IAuthListener : IGalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED, FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE, FAILURE_REASON_GALAXY_SERVICE_NOT_SIGNED_IN,
			FAILURE_REASON_CONNECTION_FAILURE, FAILURE_REASON_NO_LICENSE, FAILURE_REASON_INVALID_CREDENTIALS, FAILURE_REASON_GALAXY_NOT_INITIALIZED,
		}
		public abstract void OnAuthSuccess();
		public abstract void OnAuthFailure(FailureReason reason);
		public abstract void OnAuthLost();
	}

	public abstract class IUserStatsAndAchievementsRetrieveListener : IGalaxyListener
	{
		public enum FailureReason { FAILURE_REASON_UNDEFINED, FAILURE_REASON_CONNECTION_FAILURE }
		public abstract void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID);
		public abstract void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, FailureReason failureReason);
	}

	// Global listeners are registered while they live and hear every result of their kind.
	public abstract class GlobalAuthListener : IAuthListener
	{
		protected GlobalAuthListener() { GalaxyInstance.Listeners.Add(this); }
		public override void Dispose() { GalaxyInstance.Listeners.Remove(this); }
	}

	public abstract class GlobalUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
	{
		protected GlobalUserStatsAndAchievementsRetrieveListener() { GalaxyInstance.Listeners.Add(this); }
		public override void Dispose() { GalaxyInstance.Listeners.Remove(this); }
	}

	public class IUser
	{
		// Sign-in is answered on the next ProcessData: with no client running it fails.
		public void SignIn() { GalaxyInstance.Pending.Enqueue(() => GalaxyInstance.Notify<IAuthListener>(l => l.OnAuthFailure(IAuthListener.FailureReason.FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE))); }
		/// <summary>
		/// Always false here, since no user ever signs in; the Galaxy SDK reports the real sign-in
		/// state.
		/// </summary>
		public bool IsLoggedOn() { return false; }
		public GalaxyID GetGalaxyID() { return new GalaxyID(0); }
	}

	// Reached only after a successful sign-in, which never happens here.
	public class IStats
	{
		public void RequestUserStatsAndAchievements() { GalaxyInstance.Pending.Enqueue(() => GalaxyInstance.Notify<IUserStatsAndAchievementsRetrieveListener>(l => l.OnUserStatsAndAchievementsRetrieveFailure(new GalaxyID(0), IUserStatsAndAchievementsRetrieveListener.FailureReason.FAILURE_REASON_CONNECTION_FAILURE))); }
		/// <summary>
		/// These three do nothing in this stub; in the Galaxy SDK they change and store the user's
		/// achievements.
		/// </summary>
		public void SetAchievement(string name) { }
		public void ClearAchievement(string name) { }
		public void StoreStatsAndAchievements() { }
	}

	public class IUtils
	{
		/// <summary>
		/// Opens no overlay here, unlike the Galaxy SDK.
		/// </summary>
		public void ShowOverlayWithWebPage(string url) { }
	}

	public static class GalaxyInstance
	{
		internal static readonly List<IGalaxyListener> Listeners = new List<IGalaxyListener>();
		internal static readonly Queue<Action> Pending = new Queue<Action>();
		static readonly IUser s_user = new IUser();
		static readonly IStats s_stats = new IStats();
		static readonly IUtils s_utils = new IUtils();

		/// <summary>
		/// Ignores the client ID and secret and starts nothing, whereas the Galaxy SDK initialises
		/// itself with them.
		/// </summary>
		public static void Init(string clientID, string clientSecret) { }
		public static IUser User() { return s_user; }
		public static IStats Stats() { return s_stats; }
		public static IUtils Utils() { return s_utils; }
		public static IError GetError() { return null; }

		public static void ProcessData()
		{
			for (int n = Pending.Count; n > 0; n--)
				Pending.Dequeue()();
		}

		public static void Shutdown() { Pending.Clear(); }

		internal static void Notify<T>(Action<T> call) where T : class
		{
			foreach (IGalaxyListener listener in Listeners.ToArray())
				if (listener is T typed)
					call(typed);
		}
	}
}
