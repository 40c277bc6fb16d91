/*
 * Wraps an AssetBundle asset load as a yieldable coroutine step and holds back the actual async
 * load while an async scene load is active. The constructor either starts the load at once or only
 * records whether the bundle contains the asset. Each poll of isDone, made through keepWaiting,
 * starts a deferred load once the scene load has ended. A start that yields no Unity request marks
 * the request failed, and a failed request also counts as done, so a waiting coroutine resumes
 * instead of waiting on a load that never began.
 */
using System;
using System.IO;
using UnityEngine;

namespace Onyx
{
    public class AssetBundleRequest : CustomYieldInstruction
    {
        public AssetBundleRequest(string assetName, AssetBundle suggestedBundle) : this(assetName, suggestedBundle, null) { }

        public AssetBundleRequest(string assetName, AssetBundle assetBundle, Type assetType)
        {
            // The name is cut down to a lowercase file name with no directory or extension before
            // loading, so "Assets/Props/Chair.prefab" becomes "chair".
            AssetName = Path.GetFileNameWithoutExtension(assetName).ToLowerInvariant();
            AssetType = assetType;
            Bundle = assetBundle;

            if (!Game.SceneLoadManager.IsAsyncSceneLoadActive)
            {
                Debug.Log("AssetBundleRequest: requested '" + assetName + "' from '" + assetBundle.name + "' and loading now.");
                StartUnityRequest();

                // This only reflects whether a load object was obtained here, not whether the load
                // later succeeds.
                AssetExists = UnityRequest != null;
            }
            else
            {
                Debug.Log("AssetBundleRequest: requested '" + assetName + "' from '" + assetBundle.name + "' but an ASYNC SCENE LOAD was active.");

                // Do not start a request right now, the game will crash on the PS4 if an async scene load is in progress and an async asset load is started.
                // Cant't finish the request now either, since that will cause hitches. Simply check if the asset exists.
                AssetExists = assetBundle.Contains(assetName);
            }
        }

        public UnityEngine.AssetBundleRequest UnityRequest
        {
            get;
            private set;
        }

        public bool AssetExists
        {
            get;
            private set;
        }

        public bool RequestStarted
        {
            get { return UnityRequest != null; }
        }

        public bool RequestFailed
        {
            get;
            private set;
        }

        public bool isDone
        {
            get {
                // This is the deferred start: the first poll after the scene load ends begins the
                // load, and a failed start sets RequestFailed so it is not tried again.
                if (UnityRequest == null && !RequestFailed && !Game.SceneLoadManager.IsAsyncSceneLoadActive)
                {
                    StartUnityRequest();
                }

                if (UnityRequest != null && !UnityRequest.isDone && Game.SceneLoadManager.IsAsyncSceneLoadActive)
                {
                    Debug.LogWarning("Started an async scene load while asynchronously loading '" + AssetName + "' from AssetBundle '" + Bundle.name + "'. The game might crash!");
                }

                // While the load is still deferred, both conditions are false, so callers keep
                // waiting.
                return RequestFailed || (UnityRequest != null && UnityRequest.isDone);
            }
        }

        public UnityEngine.Object[] allAssets
        {
            // This stays null until the request has started.
            get { return UnityRequest != null ? UnityRequest.allAssets : null; }
        }

        public UnityEngine.Object asset
        {
            get { return UnityRequest != null ? UnityRequest.asset : null; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        private void StartUnityRequest()
        {
            // This guard stops a second load being started when the constructor and later polls
            // both call this method.
            if (UnityRequest == null)
            {
                Debug.Log("AssetBundleRequest: StartUnityRequest.");

                if (AssetType == null)
                {
                    UnityRequest = Bundle.LoadAssetAsync(AssetName);
                }
                else
                {
                    UnityRequest = Bundle.LoadAssetAsync(AssetName, AssetType);
                }

                if (UnityRequest == null)
                {
                    // Contains is checked only to log a failure for an asset the bundle lists; the
                    // request is marked failed either way.
                    if (Bundle.Contains(AssetName))
                    {
                        Debug.LogError("LoadAssetAsync(): Failed to async load asset '" + AssetName + "' despite AssetBundle.Contains() telling us it exists.");
                    }

                    Debug.Log("AssetBundleRequest: Request Failed.");
                    RequestFailed = true;
                }
            }
        }

        public readonly string AssetName;
        public readonly Type AssetType;
        public readonly AssetBundle Bundle;
    }
}
