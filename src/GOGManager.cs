/*
 * Links the game to GOG Galaxy whenever it was not started with Steam's command-line argument.
 * Awake initializes the SDK, creates the auth and stats listeners and starts sign-in. Update pumps
 * ProcessData every frame, which is where the listener callbacks run. A successful sign-in
 * requests stats and achievements, and a successful retrieve sets m_areAchievementsEnabled, which
 * SetAchievement and ClearAchievement require. Most static helpers check AppUsesGOG and
 * Initialized first and log exceptions instead of throwing, so callers never need their own
 * guards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Galaxy.Api;

public class GOGManager : MonoBehaviour
{
    /// <summary>
    /// Final step of the startup chain: only a successful retrieve turns achievements on. A failure
    /// just logs, so achievement calls stay silently ignored for the session.
    /// </summary>
    private class UserStatsAndAchievementsRetrieveListener : GlobalUserStatsAndAchievementsRetrieveListener
    {
        public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
        {
            GOGManager.EnableAchievements();
        }

        public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
        {
            Debug.LogError("[GOGManager] OnUserStatsAndAchievementsRetrieveFailure() failed. " + failureReason.ToString());
        }
    }

    private class AuthListener : GlobalAuthListener
    {
        /// <summary>
        /// Runs from GalaxyInstance.ProcessData during Update after SignIn succeeds; its request is
        /// what later leads to the retrieve listener's callback.
        /// </summary>
        public override void OnAuthSuccess()
        {
            try
            {
                GalaxyInstance.Stats().RequestUserStatsAndAchievements();
            }
            catch (Exception ex)
            {
                Debug.LogError("[GOGManager] RequestUserStatsAndAchievements() failed. " + ex.Message);
            }
        }

        public override void OnAuthFailure(IAuthListener.FailureReason reasonEnum)
        {
            // Reasons not matched by a case keep this default text.
            string aReason = "Undefined error";
            switch (reasonEnum)
            {
                case IAuthListener.FailureReason.FAILURE_REASON_GALAXY_SERVICE_NOT_AVAILABLE:
                    aReason = "Galaxy service is not installed properly or failed to start on user computer";
                    break;

                case IAuthListener.FailureReason.FAILURE_REASON_GALAXY_SERVICE_NOT_SIGNED_IN:
                    aReason = "Not signed into Galaxy service properly";
                    break;

                case IAuthListener.FailureReason.FAILURE_REASON_CONNECTION_FAILURE:
                    aReason = "Unable to communicate with Galaxy backend service";
                    break;

                case IAuthListener.FailureReason.FAILURE_REASON_NO_LICENSE:
                    aReason = "User attempting to sign in does not have valid license for game";
                    break;

                case IAuthListener.FailureReason.FAILURE_REASON_INVALID_CREDENTIALS:
                    aReason = "Unable to match game-unique Galaxy credentials/user login information";
                    break;

                case IAuthListener.FailureReason.FAILURE_REASON_GALAXY_NOT_INITIALIZED:
                    aReason = "Galaxy service not yet initialized";
                    break;
            }

            Debug.LogWarning("[GOGManager] OnAuthFailure() failed: " + aReason);
        }

        public override void OnAuthLost()
        {
            Debug.LogWarning("[GOGManager] OnAuthLost().");
            // Reads the SDK's last error while m_isInitialized is still true, so this gives the
            // SDK message and not the "not yet initialized" text.
            Debug.LogWarning("[GOGManager] LastError: " + GOGManager.GetLastErrorString());
        }
    }

    private static GOGManager s_instance;
    /// <summary>
    /// Static so it can be read before any instance exists; it is set once per Awake from the Steam
    /// argument check.
    /// </summary>
    private static bool m_appUsesGOG;
    private bool m_isInitialized;
    /// <summary>
    /// Set only by EnableAchievements once stats have loaded; gates SetAchievement and
    /// ClearAchievement.
    /// </summary>
    private bool m_areAchievementsEnabled;
    /// <summary>
    /// Stops Update from calling GetUserID again once a non-empty ID has been seen.
    /// </summary>
    private bool m_deliveredUserIDTelemetry;
    private const string CLIENT_ID = "YOUR_CLIENT_ID";
    private const string CLIENT_SECRET = "YOUR_CLIENT_SECRET";
    /// <summary>
    /// Holds the listeners so CloseGOG can dispose them before shutting down the SDK.
    /// </summary>
    private List<IGalaxyListener> m_listeners = new List<IGalaxyListener>();

    public static bool AppUsesGOG
    {
        get { return m_appUsesGOG; }
        set { m_appUsesGOG = value; }
    }

    public static GOGManager Instance
    {
        get
        {
            GOGManager instance = s_instance;
            // Create the GOGManager instance if it doesn't yet exist.
            if (instance == null)
            {
                // AddComponent runs Awake at once, and on a GOG build that Awake stores the new
                // component in s_instance.
                instance = ResourceManager.CreateEmptyGameObject("GOGManager").AddComponent<GOGManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Goes through Instance, so reading this can create the GOGManager object if none exists yet.
    /// </summary>
    public static bool Initialized { get { return GOGManager.Instance.m_isInitialized; } }

    private static bool IsGOGFilePresent()
    {
        // Any launch without the Steam argument counts as a GOG launch; no file is checked.
        if (SteamManager.HasSteamCommandLineArg())
        {
            // Game launched through Steam.
            return false;
        }

        return true;
    }

    private void Awake()
    {
        // Evaluated before the duplicate check, so a duplicate also re-evaluates the static flag.
        GOGManager.AppUsesGOG = IsGOGFilePresent();

        if (!GOGManager.AppUsesGOG)
        {
            // This is a non-GOG or unsupported build.
            return;
        }

        // Only a single instance of the component can exist.
        if (GOGManager.s_instance != null)
        {
            Destroy(base.gameObject);
            return;
        }

        GOGManager.s_instance = this;

        // Ensure that the game object persists throughout scene loads.
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.GameGlobal).ParentGameObjectToRootContainer(base.gameObject);

        try
        {
            // A failed Init returns before any listener is created and leaves m_isInitialized
            // false, so Update and the static helpers stay inactive.
            GalaxyInstance.Init(CLIENT_ID, CLIENT_SECRET);
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] Init() failed. " + ex.Message, this);
            Debug.LogError("[GOGManager] Init() inner exception = " + ex.InnerException, this);
            return;
        }

        // Created only after Init succeeds, so that sign-in results have listeners to reach.
        m_listeners.Add(new AuthListener());
        m_listeners.Add(new UserStatsAndAchievementsRetrieveListener());

        try
        {
            GalaxyInstance.User().SignIn();
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] SignIn() failed. " + ex.Message, this);
            // m_isInitialized is still false here, so OnDestroy will not call CloseGOG a second
            // time.
            CloseGOG();
            return;
        }

        Debug.Log("[GOGManager] SignIn() succeeded. IsLoggedOn = " + GalaxyInstance.User().IsLoggedOn() + ", UserID = " + GOGManager.GetUserID());
        // Set last, so the Update pump and the static helpers start working only after both Init
        // and SignIn calls went through.
        m_isInitialized = true;
    }

    private void OnDestroy()
    {
        if (!GOGManager.AppUsesGOG)
        {
            return;
        }

        // Guard against MonoBehaviour OnDestroy firing multiple times
        if (GOGManager.s_instance != this)
        {
            return;
        }

        GOGManager.s_instance = null;

        if (!m_isInitialized)
        {
            return;
        }

        CloseGOG();
    }

    private void CloseGOG()
    {
        // Cleared first so helpers stop calling the SDK while it is shutting down.
        m_isInitialized = false;

        foreach (IGalaxyListener listener in m_listeners)
        {
            listener.Dispose();
        }

        m_listeners.Clear();

        try
        {
            GalaxyInstance.Shutdown();
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] Shutdown() failed. " + ex.Message, this);
        }
    }

    private void Update()
    {
        if (!GOGManager.IsGOGInstanceValid())
        {
            return;
        }

        // Delivers queued SDK events, including the auth and stats callbacks above, on the main
        // thread.
        GalaxyInstance.ProcessData();

        if (!m_deliveredUserIDTelemetry)
        {
            string gogId = GetUserID();
            // GetUserID returns empty until sign-in yields a real ID, so this repeats each frame
            // until one appears.
            if (gogId != string.Empty)
            {
                m_deliveredUserIDTelemetry = true;
            }
        }
    }

    public static IError GetLastError()
    {
        if (!GOGManager.IsGOGInstanceValid())
        {
            return null;
        }

        try
        {
            // Returns null when the SDK has no recorded error, which GetLastErrorString reports as
            // no previous errors.
            return GalaxyInstance.GetError();
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] GetLastError() failed. " + ex.Message);
        }
        return null;
    }

    public static string GetLastErrorString()
    {
        if (!GOGManager.IsGOGInstanceValid())
        {
            return "Galaxy service not yet initialized";
        }

        IError lastError = GOGManager.GetLastError();
        if (lastError == null)
        {
            return "No previous errors encountered";
        }

        // For an error named X with message Y this gives "[X - Y]".
        return String.Format("[{0} - {1}]", lastError.GetName(), lastError.GetMsg());
    }

    public static bool IsGOGInstanceValid()
    {
        if (!GOGManager.AppUsesGOG || !GOGManager.Initialized)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns an empty string whenever no usable ID exists: not a GOG launch, not initialized, a
    /// null ID, an ID of "0", or an exception.
    /// </summary>
    public static string GetUserID()
    {
        string userID;

        try
        {
            GalaxyID galaxyID = null;
            if (GOGManager.AppUsesGOG && GOGManager.Initialized)
            {
                galaxyID = GalaxyInstance.User().GetGalaxyID();
            }

            if (galaxyID == null)
            {
                userID = string.Empty;
            }
            else
            {
                // NOTE: Zero means unknown or N/A.
                string gogId = galaxyID.ToString();
                // A Galaxy ID printing as "0" becomes "", the same as having no ID, so callers
                // test only for empty.
                userID = (gogId == "0") ? string.Empty : gogId;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] Unable to obtain Galaxy ID. " + ex.Message);
            userID = string.Empty;
        }

        return userID;
    }

    /// <summary>
    /// Called from the stats retrieve callback; ignored if the manager has since been shut down or
    /// destroyed.
    /// </summary>
    public static void EnableAchievements()
    {
        if (!GOGManager.AppUsesGOG || !GOGManager.Initialized || GOGManager.s_instance == null)
        {
            return;
        }

        GOGManager.s_instance.m_areAchievementsEnabled = true;
    }

    public static void SetAchievement(string achievementTag)
    {
        try
        {
            if (!GOGManager.AppUsesGOG || !GOGManager.Initialized || GOGManager.s_instance == null || !GOGManager.s_instance.m_areAchievementsEnabled)
            {
                return;
            }

            // Both calls share one try block; if SetAchievement throws, the store call is skipped.
            GalaxyInstance.Stats().SetAchievement(achievementTag);
            // Called after every single change, so each unlock is stored without waiting for a
            // batch.
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] SetAchievement() failed. " + ex.Message);
        }
    }

    public static void ClearAchievement(string achievementTag)
    {
        try
        {
            if (!GOGManager.AppUsesGOG || !GOGManager.Initialized || GOGManager.s_instance == null || !GOGManager.s_instance.m_areAchievementsEnabled)
            {
                return;
            }

            GalaxyInstance.Stats().ClearAchievement(achievementTag);
            // Same store-after-change pattern as SetAchievement, so a cleared achievement is
            // stored at once.
            GalaxyInstance.Stats().StoreStatsAndAchievements();
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] ClearAchievement() failed. " + ex.Message);
        }
    }

    public static void OpenWebUrl(string url)
    {
        try
        {
            // A null or empty URL is ignored and never reaches the overlay call.
            if (!GOGManager.AppUsesGOG || !GOGManager.Initialized || GOGManager.s_instance == null || string.IsNullOrEmpty(url))
            {
                return;
            }

            GalaxyInstance.Utils().ShowOverlayWithWebPage(url);
        }
        catch (Exception ex)
        {
            Debug.LogError("[GOGManager] OpenWebUrl() failed. " + ex.Message);
        }
    }
}
