/*
 * Holds the audio states for menus, loading, pause, the world map, combat, stealth, conversations,
 * weather, fades and similar situations, plus two parameter names as strings. Each state is a
 * nested object of one of three types: toggle, enum or window state data. For each state name it
 * meets, Parse builds a fresh instance and hands it, with the reader, to GameDataStructure.Parse
 * to fill. The two parameters are read directly as strings. This class has no UpdateReferences or
 * InitEmptyComponent override, so each state property holds whatever Parse assigned, or null for
 * any the JSON omitted.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class GameStateAudioComponent : GameDataComponent
	{
	    private static GameStateAudioComponent s_empty;
	    
	    public GameStateAudioComponent()
		{
		}
		
        
        public static GameStateAudioComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new GameStateAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                /// <summary>
                /// Every state property has a public setter, while the two string parameters keep
                /// private setters. After parsing, only the states can be replaced from outside.
                /// </summary>
                public AudioToggleStateData MainMenuState { get; set; }
                public AudioToggleStateData LoadingState { get; set; }
                public AudioToggleStateData PauseState { get; set; }
                public AudioToggleStateData WorldMapState { get; set; }
                public AudioToggleStateData CombatState { get; set; }
                /// <summary>
                /// StealthState uses AudioEnumStateData rather than the toggle type of its
                /// neighbours; the weather and fade states below do the same.
                /// </summary>
                public AudioEnumStateData StealthState { get; set; }
                public AudioToggleStateData SoulVisionState { get; set; }
                    public AudioToggleStateData DeathState { get; set; }
                public AudioToggleStateData ScriptedInteractionState { get; set; }
                public AudioToggleStateData ConversationState { get; set; }
                public AudioToggleStateData BarkStringState { get; set; }
                public AudioToggleStateData DayNightState { get; set; }
                public AudioToggleStateData FatigueWhispersState { get; set; }
                public AudioToggleStateData InteriorSceneState { get; set; }
                /// <summary>
                /// The only property of type AudioWindowStateData.
                /// </summary>
                public AudioWindowStateData WindowState { get; set; }
                public AudioEnumStateData WeatherPrecipitationState { get; set; }
                public AudioEnumStateData WeatherAirConditionState { get; set; }
                public AudioEnumStateData FadeMusicState { get; set; }
                public AudioEnumStateData FadeGeneralAudioState { get; set; }
                /// <summary>
                /// Both parameters are plain strings taken straight from ReadAsString, so a JSON
                /// null leaves them null instead of throwing.
                /// </summary>
                public string TimeOfDayParam { get; private set; }
                public string CombatParam { get; private set; }
                    
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Each pass examines one token. Nested state objects are read inside
            // GameDataStructure.Parse, and this loop relies on that call leaving the reader at the
            // end of the nested object, so that the next EndObject seen belongs to this component.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // Names are compared ordinally and case-sensitively. An unknown name
                             // is not consumed here, and a scalar value after it is read past on
                             // the next pass.
                             if (tokenValue.Equals(@"MainMenuState"))
                {
                    // A new object is created before each nested parse. A name repeated in the
                    // JSON therefore yields a replacement object holding only the second
                    // occurrence's values, not a merge of both.
                    this.MainMenuState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.MainMenuState);
                }                
                        else if (tokenValue.Equals(@"LoadingState"))
                {
                    this.LoadingState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.LoadingState);
                }                
                        else if (tokenValue.Equals(@"PauseState"))
                {
                    this.PauseState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.PauseState);
                }                
                        else if (tokenValue.Equals(@"WorldMapState"))
                {
                    this.WorldMapState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.WorldMapState);
                }                
                        else if (tokenValue.Equals(@"CombatState"))
                {
                    this.CombatState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.CombatState);
                }                
                        else if (tokenValue.Equals(@"StealthState"))
                {
                    // Builds the enum-state type rather than a toggle, matching StealthState's
                    // declared type.
                    this.StealthState = new AudioEnumStateData();
                    GameDataStructure.Parse(jsonReader, this.StealthState);
                }                
                        else if (tokenValue.Equals(@"SoulVisionState"))
                {
                    this.SoulVisionState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.SoulVisionState);
                }                
                        else if (tokenValue.Equals(@"DeathState"))
                {
                    this.DeathState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.DeathState);
                }                
                        else if (tokenValue.Equals(@"ScriptedInteractionState"))
                {
                    this.ScriptedInteractionState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.ScriptedInteractionState);
                }                
                        else if (tokenValue.Equals(@"ConversationState"))
                {
                    this.ConversationState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.ConversationState);
                }                
                        else if (tokenValue.Equals(@"BarkStringState"))
                {
                    this.BarkStringState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.BarkStringState);
                }                
                        else if (tokenValue.Equals(@"DayNightState"))
                {
                    this.DayNightState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.DayNightState);
                }                
                        else if (tokenValue.Equals(@"FatigueWhispersState"))
                {
                    this.FatigueWhispersState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.FatigueWhispersState);
                }                
                        else if (tokenValue.Equals(@"InteriorSceneState"))
                {
                    this.InteriorSceneState = new AudioToggleStateData();
                    GameDataStructure.Parse(jsonReader, this.InteriorSceneState);
                }                
                        else if (tokenValue.Equals(@"WindowState"))
                {
                    this.WindowState = new AudioWindowStateData();
                    GameDataStructure.Parse(jsonReader, this.WindowState);
                }                
                        else if (tokenValue.Equals(@"WeatherPrecipitationState"))
                {
                    this.WeatherPrecipitationState = new AudioEnumStateData();
                    GameDataStructure.Parse(jsonReader, this.WeatherPrecipitationState);
                }                
                        else if (tokenValue.Equals(@"WeatherAirConditionState"))
                {
                    this.WeatherAirConditionState = new AudioEnumStateData();
                    GameDataStructure.Parse(jsonReader, this.WeatherAirConditionState);
                }                
                        else if (tokenValue.Equals(@"FadeMusicState"))
                {
                    this.FadeMusicState = new AudioEnumStateData();
                    GameDataStructure.Parse(jsonReader, this.FadeMusicState);
                }                
                        else if (tokenValue.Equals(@"FadeGeneralAudioState"))
                {
                    this.FadeGeneralAudioState = new AudioEnumStateData();
                    GameDataStructure.Parse(jsonReader, this.FadeGeneralAudioState);
                }                
                        else if (tokenValue.Equals(@"TimeOfDayParam"))
                    this.TimeOfDayParam = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"CombatParam"))
                    this.CombatParam = jsonReader.ReadAsString();                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stops at the closing brace of this component's own object and leaves the
                    // reader on that EndObject for the caller.
                    break;
                }
            }
        }
    }
}
