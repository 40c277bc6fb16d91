using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class GraphicsQualityGameData : GameDataObject, IComparable<GraphicsQualityGameData>, IDisplayName
    {
        public const string DataTypeID = "39999385-ea9f-4b60-b542-689082f08258";
        public const string BundleName = "global";

        private static GraphicsQualityGameData s_empty;

        public GraphicsQualityGameData()
            : base() { }

        public static GraphicsQualityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new GraphicsQualityGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public GraphicsQualityComponent GraphicsQualityComponent { get; private set; }

        /// <summary>
        /// Controls the graphics quality selection page ordering
        /// </summary>
        public int SortOrder { get { return GraphicsQualityComponent.SortOrder; } }
        /// <summary>
        /// Display name database ID
        /// </summary>
        public int DisplayName { get { return GraphicsQualityComponent.DisplayName; } }
        /// <summary>
        /// Get display name
        /// </summary>
        public string GetDisplayName() { return GraphicsQualityComponent.GetDisplayName(); }
        /// <summary>
        /// Get display name with gender
        /// </summary>
        public string GetDisplayName(Gender gender) { return GraphicsQualityComponent.GetDisplayName(gender); }
        /// <summary>
        /// Level of MSAA
        /// </summary>
        public int MSAA { get { return GraphicsQualityComponent.MSAA; } }
        /// <summary>
        /// On/Off glow
        /// </summary>
        public bool Glow { get { return GraphicsQualityComponent.Glow; } }
        /// <summary>
        /// On/Off ambient occlusion
        /// </summary>
        public bool AO { get { return GraphicsQualityComponent.AO; } }
        /// <summary>
        /// On/Off HQ shadows
        /// </summary>
        public bool HQShadows { get { return GraphicsQualityComponent.HQShadows; } }
        /// <summary>
        /// On/Off for buoyancy
        /// </summary>
        public bool Buoyancy { get { return GraphicsQualityComponent.Buoyancy; } }
        /// <summary>
        /// On/Off for wildlife
        /// </summary>
        public bool Wildlife { get { return GraphicsQualityComponent.Wildlife; } }
        /// <summary>
        /// On/Off for weather effects
        /// </summary>
        public bool WeatherEffects { get { return GraphicsQualityComponent.WeatherEffects; } }
        /// <summary>
        /// On/Off for lighting
        /// </summary>
        public bool Lighting { get { return GraphicsQualityComponent.Lighting; } }
        /// <summary>
        /// On/Off for hair transparency
        /// </summary>
        public bool HairTransparency { get { return GraphicsQualityComponent.HairTransparency; } }
        /// <summary>
        /// FXAA on/off
        /// </summary>
        public bool FXAA { get { return GraphicsQualityComponent.FXAA; } }
        /// <summary>
        /// On/Off for footstep effect
        /// </summary>
        public bool FootstepEffects { get { return GraphicsQualityComponent.FootstepEffects; } }
        public bool Vegetation { get { return GraphicsQualityComponent.Vegetation; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            GraphicsQualityComponent = GetComponent(typeof(GraphicsQualityComponent)) as GraphicsQualityComponent;
            if (GraphicsQualityComponent == null)
            {
                GraphicsQualityComponent = GraphicsQualityComponent.Empty;
            }
        }

        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }

        public int CompareTo(GraphicsQualityGameData other)
        {
            return SortOrder.CompareTo(other.SortOrder);
        }

        public override string ToString()
        {
            return GetDisplayName();
        }
    }

    /// <summary>
    /// This class is used to reference GraphicsQualityGameData objects.
    /// </summary>
    [Serializable]
    public class GraphicsQualityGameDataReference : GameDataReference
    {
        public GraphicsQualityGameDataReference()
            : base() { }

        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("39999385-ea9f-4b60-b542-689082f08258") };

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        private GraphicsQualityGameData m_data;

        public GraphicsQualityGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as GraphicsQualityGameData;

            if (m_data == null)
            {
                m_data = GraphicsQualityGameData.Empty;

                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public GraphicsQualityComponent GraphicsQualityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.GraphicsQualityComponent;
                }

                AssignReference();

                return m_data.GraphicsQualityComponent;
            }
        }

        /// <summary>
        /// Controls the graphics quality selection page ordering
        /// </summary>
        public int SortOrder { get { return GraphicsQualityComponent.SortOrder; } }
        /// <summary>
        /// Display name database ID
        /// </summary>
        public int DisplayName { get { return GraphicsQualityComponent.DisplayName; } }
        /// <summary>
        /// Get display name
        /// </summary>
        public string GetDisplayName() { return GraphicsQualityComponent.GetDisplayName(); }
        /// <summary>
        /// Get display name with gender
        /// </summary>
        public string GetDisplayName(Gender gender) { return GraphicsQualityComponent.GetDisplayName(gender); }
        /// <summary>
        /// Level of MSAA
        /// </summary>
        public int MSAA { get { return GraphicsQualityComponent.MSAA; } }
        /// <summary>
        /// On/Off glow
        /// </summary>
        public bool Glow { get { return GraphicsQualityComponent.Glow; } }
        /// <summary>
        /// On/Off ambient occlusion
        /// </summary>
        public bool AO { get { return GraphicsQualityComponent.AO; } }
        /// <summary>
        /// On/Off HQ shadows
        /// </summary>
        public bool HQShadows { get { return GraphicsQualityComponent.HQShadows; } }
        /// <summary>
        /// On/Off for buoyancy
        /// </summary>
        public bool Buoyancy { get { return GraphicsQualityComponent.Buoyancy; } }
        /// <summary>
        /// On/Off for wildlife
        /// </summary>
        public bool Wildlife { get { return GraphicsQualityComponent.Wildlife; } }
        /// <summary>
        /// On/Off for weather effects
        /// </summary>
        public bool WeatherEffects { get { return GraphicsQualityComponent.WeatherEffects; } }
        /// <summary>
        /// On/Off for lighting
        /// </summary>
        public bool Lighting { get { return GraphicsQualityComponent.Lighting; } }
        /// <summary>
        /// On/Off for hair transparency
        /// </summary>
        public bool HairTransparency { get { return GraphicsQualityComponent.HairTransparency; } }
        /// <summary>
        /// FXAA on/off
        /// </summary>
        public bool FXAA { get { return GraphicsQualityComponent.FXAA; } }
        /// <summary>
        /// On/Off for footstep effect
        /// </summary>
        public bool FootstepEffects { get { return GraphicsQualityComponent.FootstepEffects; } }
        public bool Vegetation { get { return GraphicsQualityComponent.Vegetation; } }
    }
}
