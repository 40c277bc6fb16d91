/*
 * Runs the world map overview window. On Show it loads the texture for the current area-map stage
 * and applies a fog mask sized and offset to the stage bounds. It then places the camera frame
 * marker, points of interest and title, and updates the stage's conditional content. Backer beta
 * mode selects the second world map reference. Each stage lookup clamps the stage from
 * WorldMapGlobal to a valid index. While visible, Update repositions the camera frame whenever the
 * main camera has moved and a WorldMapController exists; the area map control hides the window.
 */
namespace Game.UI
{
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    public class UIWorldMapOverviewManager : UISingletonHudWindow<UIWorldMapOverviewManager>, IAreaMapWindow
    {
        [SerializeField]
        private UIDynamicLoadTexture m_mapTexture;
        [SerializeField]
        private UITexture m_fogTexture;
        [SerializeField]
        private UISprite m_CameraBoundsSprite;
        [SerializeField]
        private Game.GameData.WorldMapGameDataReference m_worldMap = new Game.GameData.WorldMapGameDataReference();
        [SerializeField]
        private Game.GameData.WorldMapGameDataReference m_bbWorldMap = new Game.GameData.WorldMapGameDataReference();
        [SerializeField]
        private DatabaseStringLabel m_title;
        /// <summary>
        /// Height of the camera frame marker in UI units; its width is scaled by the screen aspect
        /// ratio.
        /// </summary>
        [SerializeField]
        private float CameraFrameScale = 40f;
        public UIWorldMapOverviewLegend Legend;
        /// <summary>
        /// Fallback fog mask, used when there is neither a live fog instance nor saved fog.
        /// </summary>
        private Texture2D m_blackTexture;
        /// <summary>
        /// Camera position when the marker was last placed, compared each frame to skip needless
        /// updates.
        /// </summary>
        private Vector3 m_PreviousCameraPosition;
        private UIWorldMapOverview m_overview;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            this.m_blackTexture = DrawUtility.CreateSolidTexture(Color.black);
            this.m_overview = this.m_mapTexture.GetComponent<UIWorldMapOverview>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (!this.IsVisible)
            {
                return;
            }

            Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;
            if (this.m_PreviousCameraPosition != mainCamera.transform.localPosition && Onyx.SingletonBehavior<WorldMapController>.Instance != null)
            {
                this.SetCameraBounds();
            }
        }

        public override void HandleInput()
        {
            base.HandleInput();

            if (GameInput.GetControlDown(MappedControl.AREAMAP, true))
            {
                this.HideWindow(false);
            }
        }

        protected override void Show()
        {
            base.Show();

            this.m_mapTexture.SetPath(this.GetAreaMapTexturePath());
            GameData.WorldMapGameData worldMapGameData = !GameState.BackerBetaMode ? this.m_worldMap.Data : this.m_bbWorldMap.Data;
            int currentStage = Onyx.SingletonBehavior<WorldMapGlobal>.Instance.GetAreaMapStage(worldMapGameData);
            
            UIClippedTexture currentFog = this.m_fogTexture.GetComponent<UIClippedTexture>();
            // A live fog-of-war instance supplies its current texture. Otherwise saved fog for the
            // map's scene is loaded, and the black texture is used if none is found.
            if ((bool)Onyx.SingletonBehavior<WorldMapFogOfWar>.Instance)
            {
                currentFog.ClipMask = Onyx.SingletonBehavior<WorldMapFogOfWar>.Instance.FogTexture;
            }
            else
            {
                Texture2D persistedFog = WorldMapFogOfWar.LoadFogHelper(worldMapGameData.SceneName);
                currentFog.ClipMask = (!persistedFog) ? this.m_blackTexture : persistedFog;
            }

            Rect bounds = this.GetAreaMapBounds();
            UIStretch currentFogStretch = this.m_fogTexture.GetComponent<UIStretch>();
            Vector2 totalBoundsSize = this.GetWorldMapGameData().TotalBounds.Size;
            // Fog size relative to its parent is the total map size over the stage bounds,
            // negated; a total width of 2000 over a stage width of 1000 gives -2.
            float xDimension = -totalBoundsSize.x / bounds.width;
            totalBoundsSize = this.GetWorldMapGameData().TotalBounds.Size;
            currentFogStretch.relativeSize = new Vector3(xDimension, -totalBoundsSize.y / bounds.height, 1f);
            // Anchors the fog at the UI position of the world origin, keeping its own depth.
            Vector2 worldOrigin = this.WorldToUiPosition(Vector3.zero);
            this.m_fogTexture.GetComponent<UIAnchor>().PixelOffset = new Vector3(worldOrigin.x, worldOrigin.y, this.m_fogTexture.transform.localPosition.z);

            this.SetCameraBounds();

            if (Onyx.SingletonBehavior<WorldMapController>.Instance != null)
            {
                UIPointOfInterestManager componentInChildren = base.GetComponentInChildren<UIPointOfInterestManager>();
                if ((bool)componentInChildren)
                {
                    componentInChildren.PlacePointsOfInterest();
                }
            }

            this.m_title.SetString(this.GetAreaMapTitle(), GameData.Gender.Neuter);
            // Includes inactive children so content hidden at one stage can be enabled at another.
            UIWorldMapOverviewConditionalContent[] componentsInChildren = base.GetComponentsInChildren<UIWorldMapOverviewConditionalContent>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].UpdateEnabled(worldMapGameData, currentStage);
            }
        }

        /// <summary>
        /// Fixed size of the map area in UI units, used to place the camera frame marker.
        /// </summary>
        private static float s_MapMaxWidth = 916f;
        private static float s_MapMaxHeight = 916f;

        public UIWorldMapOverview Overview
        {
            get
            {
                return this.m_overview;
            }
        }

        /// <summary>
        /// Maps world x and z to UI x and y by subtracting the stage bounds center, dividing by the
        /// bounds size and scaling by the map texture's local scale; y is ignored. With bounds 1000
        /// wide centered at 0 and scale 916, world x 250 gives 229.
        /// </summary>
        public Vector3 WorldToUiPosition(Vector3 worldPosition)
        {
            Rect bounds = this.GetAreaMapBounds();
            worldPosition.x = worldPosition.x - bounds.center.x;
            worldPosition.z = worldPosition.z - bounds.center.y;
            worldPosition.x = worldPosition.x / bounds.width;
            worldPosition.z = worldPosition.z / bounds.height;
            return new Vector3(worldPosition.x * this.m_mapTexture.transform.localScale.x, worldPosition.z * this.m_mapTexture.transform.localScale.y, 0f);
        }

        private DatabaseString GetAreaMapTitle()
        {
            GameData.WorldMapGameData worldMapGameData = this.GetWorldMapGameData();
            // The clamp keeps any stage number reported by WorldMapGlobal inside the stage array.
            GameData.WorldMapSizeStep worldMapSizeStep = worldMapGameData.AreaMapStages[Mathf.Clamp(Onyx.SingletonBehavior<WorldMapGlobal>.Instance.GetAreaMapStage(worldMapGameData), 0, worldMapGameData.AreaMapStages.Length - 1)];
            return new DatabaseString(worldMapSizeStep.DisplayNameStringTable, worldMapSizeStep.DisplayName);
        }

        public Rect GetAreaMapBounds()
        {
            GameData.WorldMapGameData worldMapGameData = this.GetWorldMapGameData();
            return worldMapGameData.AreaMapStages[Mathf.Clamp(Onyx.SingletonBehavior<WorldMapGlobal>.Instance.GetAreaMapStage(worldMapGameData), 0, worldMapGameData.AreaMapStages.Length - 1)].Bounds;
        }

        public float GetAreaMapBoundsYOffset()
        {
            GameData.WorldMapGameData worldMapGameData = this.GetWorldMapGameData();
            return worldMapGameData.AreaMapStages[Mathf.Clamp(Onyx.SingletonBehavior<WorldMapGlobal>.Instance.GetAreaMapStage(worldMapGameData), 0, worldMapGameData.AreaMapStages.Length - 1)].OffsetY;
        }

        /// <summary>
        /// Center of the rect as a ground-plane point, with rect y becoming z; bounds (-500, -500,
        /// 1000, 1000) give (0, 0, 0).
        /// </summary>
        public Vector3 GetAreaMapOrigin(Rect bounds)
        {
            return new Vector3(bounds.width / 2f + bounds.x, 0f, bounds.height / 2f + bounds.y);
        }

        private string GetAreaMapTexturePath()
        {
            GameData.WorldMapGameData worldMapGameData = this.GetWorldMapGameData();
            return worldMapGameData.AreaMapStages[Mathf.Clamp(Onyx.SingletonBehavior<WorldMapGlobal>.Instance.GetAreaMapStage(worldMapGameData), 0, worldMapGameData.AreaMapStages.Length - 1)].AreaMapTexture;
        }

        private GameData.WorldMapGameData GetWorldMapGameData()
        {
            return GameState.BackerBetaMode ? this.m_bbWorldMap.Data : this.m_worldMap.Data;
        }

        private void SetCameraBounds()
        {
            // Without a controller the marker is hidden and the stored camera position is left as
            // it was.
            if (Onyx.SingletonBehavior<WorldMapController>.Instance == null)
            {
                this.m_CameraBoundsSprite.gameObject.SetActive(false);
                return;
            }
            this.m_CameraBoundsSprite.gameObject.SetActive(true);

            Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;
            CameraControl component = Onyx.SingletonBehavior<CameraControl>.Instance;
            
            if ((bool)component)
            {
                Rect areaMapBounds = this.GetAreaMapBounds();
				
                // Screen corners are projected at the near plane; their midpoint on x and z is
                // taken as the view center.
                Vector3 bottomLeft = mainCamera.ScreenToWorldPoint(new Vector3(0f, 0f, mainCamera.nearClipPlane));
                Vector3 topRight = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, mainCamera.pixelHeight, mainCamera.nearClipPlane));
                Vector2 cameraCenter = new Vector2((topRight.x + bottomLeft.x) / 2f, (topRight.z + bottomLeft.z) / 2f);
                // Shifting the center by |bounds.x| and dividing by the width gives a clamped 0 to
                // 1 fraction. With bounds x -500, width 1000 and center x 250, the fraction is
                // 0.75.
                Vector2 normalized = new Vector3(Mathf.Clamp((cameraCenter.x + Mathf.Abs(areaMapBounds.x)) / areaMapBounds.width, 0f, 1f), Mathf.Clamp((cameraCenter.y + Mathf.Abs(areaMapBounds.y)) / areaMapBounds.height, 0f, 1f));
                // Both branches equal 2n - 1, remapping 0 to 1 into -1 to 1, so 0.75 becomes 0.5.
                if (normalized.x < 0.5f)
                {
                    normalized.x = -2f * (0.5f - normalized.x);
                }
                else
                {
                    normalized.x = 2f * (normalized.x - 0.5f);
                }
                if (normalized.y < 0.5f)
                {
                    normalized.y = -2f * (0.5f - normalized.y);
                }
                else
                {
                    normalized.y = 2f * (normalized.y - 0.5f);
                }
                // Scales -1 to 1 to half the map size and adds the stage's y offset; 0.5 gives 229
                // on x.
                Vector2 spritePosition = new Vector3(normalized.x * (s_MapMaxWidth / 2f), normalized.y * (s_MapMaxHeight / 2f) + this.GetAreaMapBoundsYOffset());
                // At 1920 by 1080 with scale 40 the frame is about 71 by 40.
                Vector2 spriteSize = new Vector3(this.CameraFrameScale * (mainCamera.pixelWidth * 1f / mainCamera.pixelHeight), this.CameraFrameScale);
                this.m_CameraBoundsSprite.transform.localPosition = new Vector3(spritePosition.x, spritePosition.y, this.m_CameraBoundsSprite.transform.localPosition.z);
                this.m_CameraBoundsSprite.transform.localScale = new Vector3(spriteSize.x, spriteSize.y, this.m_CameraBoundsSprite.transform.localScale.z);
            }
            // Recorded even when no CameraControl exists, so Update waits for the camera to move
            // before trying again.
            this.m_PreviousCameraPosition = mainCamera.transform.localPosition;
        }
    }
}
