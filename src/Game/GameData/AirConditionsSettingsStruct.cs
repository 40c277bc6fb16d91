using System;

using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class AirConditionsSettingsStruct : Onyx.GameDataStructure
    {
        public AirConditionsSettingsStruct() :
            base()
        {
        }

        /// <summary>
        /// Determines how distance from the player effects the rendering of distant objects.
        /// </summary>
        public AirConditionTypeSettingsStruct DepthFogSettings
        {
            get;
            set;
        }

        /// <summary>
        /// One possible way of rendering volumetric fog.
        /// </summary>
        public AirConditionTypeSettingsStruct VolumeFogSettings
        {
            get;
            set;
        }

        /// <summary>
        /// A system of reaction VFX specorated by designers to be a bottom up means of defining
        /// areas of fog.
        /// </summary>
        public FogVFXSettingsStruct FogVFXSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Affects how bright with alpha rendered dust reaction VFX appear. 
        /// The renderers are standard particle renderers.
        /// </summary>
        public AirConditionTypeSettingsStruct DustSettings
        {
            get;
            set;
        }

        /// <summary>
        /// A system of reaction VFX specorated by designers to be a bottom up means of defining
        /// dust in the air that is typically blown into the air by game events.
        /// </summary>
        public DustVFXSettingsStruct DustVFXSettings
        {
            get;
            set;
        }

        /// <summary>
        /// Affects the hue and volume of several ash particle effects.
        /// </summary>
        public AirConditionTypeSettingsStruct AshSettings
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("DepthFogSettings"))
                    {
                        this.DepthFogSettings = new AirConditionTypeSettingsStruct();
                        Parse(jsonReader, this.DepthFogSettings);
                    }
                    else if (name.Equals("VolumeFogSettings"))
                    {
                        this.VolumeFogSettings = new AirConditionTypeSettingsStruct();
                        Parse(jsonReader, this.VolumeFogSettings);
                    }
                    else if (name.Equals("FogVFXSettings"))
                    {
                        this.FogVFXSettings = new FogVFXSettingsStruct();
                        Parse(jsonReader, this.FogVFXSettings);
                    }
                    else if (name.Equals("DustSettings"))
                    {
                        this.DustSettings = new AirConditionTypeSettingsStruct();
                        Parse(jsonReader, this.DustSettings);
                    }
                    else if (name.Equals("DustVFXSettings"))
                    {
                        this.DustVFXSettings = new DustVFXSettingsStruct();
                        Parse(jsonReader, this.DustVFXSettings);
                    }
                    else if (name.Equals("AshSettings"))
                    {
                        this.AshSettings = new AirConditionTypeSettingsStruct();
                        Parse(jsonReader, this.AshSettings);
                    }

                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
