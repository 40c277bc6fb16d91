/*
 * Runs the screen shown during a map change as two coroutines. FadeOnLoadScreen stores the target
 * map, picks the simple or full content, calls Show to choose a tip, icon and background, then
 * fades a black foreground away to reveal it. FadeOffLoadScreen fades the black back in,
 * deactivates the content and clears the black. The m_Shown flag is set only by Show and cleared
 * by Hide and FadeOffLoadScreen, so a fade-off with nothing shown returns at once. The cursor is
 * hidden while the screen is shown and shown again when it goes away.
 */
using UnityEngine;
using Onyx;
using System.Collections;
using Game.UI;
using System.Collections.Generic;
using System.IO;
using Game.GameData;

namespace Game.UI
{
    public class UILoadingScreen : SingletonBehavior<UILoadingScreen>
    {
        /// <summary>
        /// Only one of the two content roots is used at a time, chosen by m_usingSimpleLoadScreen.
        /// </summary>
        public GameObject FullContent;
        public GameObject SimpleContent;
        /// <summary>
        /// Alpha 1 is full black over the content, and alpha 0 lets it show through.
        /// </summary>
        public UIPanel BlackForeground;
        public UIDynamicLoadTexture LoadingScreen;
        public UISprite LoadingIcon;
        public TMPro.TextMeshPro TitleLabel;
        public TMPro.TextMeshPro TipLabel;
        public LoadScreenGameDataReference DefaultLoadScreen;
        /// <summary>
        /// Set by FadeOnLoadScreen and read by ListApproved.
        /// </summary>
        MapGameData m_NextMap;
        bool m_Shown;
        private bool m_usingSimpleLoadScreen;

        /// <summary>
        /// Resolves to the content root in use, and NotUsedContent to the other one.
        /// </summary>
        private GameObject Content => m_usingSimpleLoadScreen ? SimpleContent : FullContent;
        private GameObject NotUsedContent => m_usingSimpleLoadScreen ? FullContent : SimpleContent;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Starts with both roots inactive, no black and no shown flag.
            Hide();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            // The instance check uses Unity's object test, so a destroyed FadeManager is skipped
            // as well as a missing one.
            if (SingletonBehavior<FadeManager>.Instance && SingletonBehavior<FadeManager>.Instance.FadeTarget != null)
            {
                SingletonBehavior<FadeManager>.Instance.FadeTarget.enabled = true;
            }
        }

        public IEnumerator FadeOnLoadScreen(MapGameData nextMap)
        {
            m_NextMap = nextMap;

            // With no target map nothing is shown, but the map is still stored as null.
            if(m_NextMap == null)
            {
                yield break;
            }
            // If the scene is loaded do not show the loading screen.
            if (!GameState.LoadedGame && SceneLoadManager.Instance.IsSceneLoaded(m_NextMap))
            {
                yield break;
            }

            // The checks run in this order: a loaded game uses full content and a new game uses
            // simple content. A map whose scene is already loading, whose zone is loaded, or which
            // is the world map also uses simple content, and anything else uses full content.
            // Backer beta mode then forces simple content over all of these.
            if (GameState.LoadedGame)
            {
                m_usingSimpleLoadScreen = false;
            }
            else if (GameState.NewGame)
            {
                m_usingSimpleLoadScreen = true;
            }
            else if (SceneLoadManager.Instance.IsSceneLoading(m_NextMap) || SceneLoadManager.Instance.IsZoneForMapLoaded(m_NextMap) || m_NextMap.IsWorldMap())
            {
                m_usingSimpleLoadScreen = true;
            }
            else
            {
                m_usingSimpleLoadScreen = false;
            }

            if (GameState.BackerBetaMode)
            {
                m_usingSimpleLoadScreen = true;
            }

            // Turns off the other root first so that only the chosen content can be visible.
            if(NotUsedContent)
            {
                NotUsedContent.SetActive(false);
            }
            Show();

            if (Content)
            {
                // Black goes fully opaque before the content is activated, so the content never
                // appears uncovered.
                BlackForeground.alpha = 1;
                if (Content)
                {
                    Content.SetActive(true);
                }
                yield return null;
                while (BlackForeground.alpha > 0)
                {
                    // Each frame removes at most 1/30 of alpha, using unscaled time so a paused
                    // time scale cannot stall it. At 60 fps about 0.0167 is removed per frame,
                    // which takes about 1 s. At 20 fps the 0.05 step is capped to 0.0333, so the
                    // fade takes 30 frames or 1.5 s.
                    BlackForeground.alpha = Mathf.Max(0, BlackForeground.alpha - Mathf.Min(1f / 30f, Time.unscaledDeltaTime));
                    yield return null;
                }
            }
        }

        public IEnumerator FadeOffLoadScreen()
        {
            if (!m_Shown)
            {
                yield break;
            }
            if (SingletonBehavior<GameCursor>.Instance)
            {
                SingletonBehavior<GameCursor>.Instance.SetShowCursor(this, true);
            }
            // The flag is cleared before the fade, so a second call made during the fade returns
            // early.
            m_Shown = false;
            yield return null;

            if (Content)
            {
                BlackForeground.alpha = 0;
                while (BlackForeground.alpha < 1)
                {
                    // The fade-in runs at twice the unscaled rate with the same cap per frame. At
                    // 60 fps each step is 0.0333, so the screen is black after 30 frames, about
                    // 0.5 s.
                    BlackForeground.alpha = Mathf.Min(1, BlackForeground.alpha + Mathf.Min(1f / 30f, Time.unscaledDeltaTime * 2f));
                    yield return null;
                }
            }

            if (Content)
            {
                Content.SetActive(false);
            }
            // After the content is off, the black is cleared as well, so the screen underneath is
            // uncovered.
            BlackForeground.alpha = 0;
        }

        /// <summary>
        /// Resets the screen at once with no fade.
        /// </summary>
        public void Hide()
        {
            if (FullContent)
            {
                FullContent.SetActive(false);
            }
            if (SimpleContent)
            {
                SimpleContent.SetActive(false);
            }
            BlackForeground.alpha = 0;
            if (SingletonBehavior<GameCursor>.Instance)
            {
                SingletonBehavior<GameCursor>.Instance.SetShowCursor(this, true);
            }
            m_Shown = false;
        }

        /// <summary>
        /// Gathers tips group by group in list order. A group's visibility conditional must pass,
        /// and a missing or empty conditional counts as a pass. Each tip in an image-text subgroup
        /// is paired with all of that subgroup's image file names, and subgroups with no images add
        /// nothing. If a group's force conditional passes, its tips replace everything gathered so
        /// far and the loop stops. For example, with visible groups A and B where B is forced, only
        /// B's tips remain.
        /// </summary>
        public void Show()
        {
            //Setup Text
            var tipTexts = new List<KeyValuePair<LoadingScreenTipText, List<string>>>();

            // Find all text leading screen text groups that pass the conditional for displaying the group.
            // Break after we find the correct one to use.

            for (int i = 0; i < LoadingScreenListGameData.Instance.LoadingScreenGroups.Length; i++)
            {
                var group = LoadingScreenListGameData.Instance.LoadingScreenGroups[i];

                if (group.VisibilityConditionals != null && group.VisibilityConditionals.Components.Count > 0)
                {
                    if (!ScriptManager.EvaluateExpression(group.VisibilityConditionals))
                        continue;
                }

                // Load everything into a temp list so we can check the force use conditionals.
                var tempList = new List<KeyValuePair<LoadingScreenTipText, List<string>>>();

                for (int j = 0; group.LoadingScreenImageTextGroups != null && j < group.LoadingScreenImageTextGroups.Length; j++)
                {
                    var tipImageGroup = group.LoadingScreenImageTextGroups[j];

                    if (tipImageGroup.Images.Length == 0)
                        continue;

                    for (int k = 0; k < tipImageGroup.TipTexts.Length; k++)
                    {
                        var tempTip = new KeyValuePair<LoadingScreenTipText, List<string>>(tipImageGroup.TipTexts[k], new List<string>());

                        for (int l = 0; l < tipImageGroup.Images.Length; l++)
                        {
                            tempTip.Value.Add(tipImageGroup.Images[l].FilenameReference);
                        }

                        tempList.Add(tempTip);
                    }
                }

                if (group.ForceUseConditionals != null && group.ForceUseConditionals.Components.Count > 0)
                {
                    if (ScriptManager.EvaluateExpression(group.ForceUseConditionals))
                    {
                        tipTexts.Clear();
                        tipTexts.AddRange(tempList);
                        break;
                    }
                }

                tipTexts.AddRange(tempList);
            }

            // Images follow the same rules, but a forced image becomes the only entry.
            var validImages = new List<LoadingScreenImage>();

            // Find all the loading screen images that pass the visibility conditionals.
            for (int i = 0; i < LoadingScreenListGameData.Instance.LoadingScreenImages.Length; i++)
            {
                var image = LoadingScreenListGameData.Instance.LoadingScreenImages[i];

                if (image.VisibilityConditionals != null && image.VisibilityConditionals.Components.Count > 0)
                {
                    if (!ScriptManager.EvaluateExpression(image.VisibilityConditionals))
                        continue;
                }

                if (image.ForceUseConditionals != null && image.ForceUseConditionals.Components.Count > 0)
                {
                    if (ScriptManager.EvaluateExpression(image.ForceUseConditionals))
                    {
                        validImages.Clear();
                        validImages.Add(image);
                        break;
                    }
                }

                validImages.Add(image);
            }

            // If any images are available then pick a random one from the list.

            if (validImages.Count > 0)
            {
                // With no valid image, LoadingScreen keeps whatever path it had before.
                var index = OEIRandom.Index(validImages.Count);
                LoadingScreen.SetPath(validImages[index].Image);
            }

            // Pick a random tip from the tip list.
            var tipIndex = OEIRandom.Index(tipTexts.Count);
            // Picks a random tip, then a random image name from that tip's own list for the icon.
            var tipImageIndex = OEIRandom.Index(tipTexts[tipIndex].Value.Count);
            var tipImage = tipTexts[tipIndex].Value[tipImageIndex];


            TipLabel.text = tipTexts[tipIndex].Key.GetDescriptionText();
            TitleLabel.text = tipTexts[tipIndex].Key.GetTitle();
           
            if (SingletonBehavior<GameCursor>.Instance)
            {
                // Registers this object as the owner of the hidden cursor. Hide and
                // FadeOffLoadScreen show it again under the same owner.
                SingletonBehavior<GameCursor>.Instance.SetShowCursor(this, false);
            }
            // Load the selected image.
            if (LoadingIcon && tipImage != null)
            {
                // The sprite name is the file name with no folder and no extension, so
                // "Tips/lock.png" becomes "lock".
                LoadingIcon.spriteName = Path.GetFileNameWithoutExtension(tipImage);                

            }

            m_Shown = true;
        }

        /// <summary>
        /// Without a target map, only lists with no area, act or map restriction pass. With a map,
        /// a list passes when it has no area restriction and either no map restriction or a MapName
        /// equal to the scene name. RestrictByAct is not checked in that case.
        /// </summary>
        bool ListApproved(LoadingTipList list)
        {
            if (m_NextMap == null)
            {
                Debug.LogError("NextMap is null in LoadingScreen.");
                return (!list.RestrictByArea) && (!list.RestrictByAct) && (!list.RestrictByMapName);
            }

            
            if (list != null && !list.RestrictByArea && (!list.RestrictByMapName || (m_NextMap.SceneName != null && m_NextMap.SceneName.Equals(list.MapName))))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // Loads the loading screen image of this map, or the default image if the map has none.
        Texture LoadMapImage(MapGameData map)
        {
            // A null map or an empty image path falls back to DefaultLoadScreen's image.
            if (map == null || string.IsNullOrEmpty(map.LoadScreen.LoadScreenImage))
            {
                return LoadMapImage(DefaultLoadScreen.LoadScreenImage);
            }
            return LoadMapImage(map.LoadScreen.LoadScreenImage);
        }

        // Loads the loading screen image from the path specified.
        Texture LoadMapImage(string loadScreenImage)
        {
            return ResourceManager.LoadTexture(loadScreenImage, AssetBundleHint.GUI);
        }
    }
}
