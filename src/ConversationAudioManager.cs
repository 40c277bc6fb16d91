#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using Onyx;
using Game;
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.Conversations;
using UnityEngine;

#endregion

/// <summary>
/// Manages voice-over playback and audio bank loading for conversations and chatter
/// </summary>
public class ConversationAudioManager
{
    #region Fields (10) 

    // Conversations
    private const string ConversationPositional = "conversation_positional";
    private const string ConversationNonPositional = "conversation_non_positional";
    private const string BarkPositionWithRadius = "barkstring_positional_with_radius";
    private const string BarkNonPositional = "barkstring_non_positional";
    private const string BarkPositionalNoRadius = "barkstring_positional_no_radius";
    private const string BarkBanter = "barkstring_companion_banter";
    private const string CutsceneNonPositional = "cutscene_non_positional";
    private const string CutscenePositionalWithRadius = "cutscene_positional_with_radius";
    private const string CutscenePositionalNoRadius = "cutscene_positional_no_radius";
    private const string OverlayNonPositional = "overlay";

    #endregion Fields 

    #region Constructors (1) 

    public ConversationAudioManager()
    {
        if (Instance != null)
        { 
        }
        Instance = this;
    }

    #endregion Constructors 

    #region Properties (1) 

    public static ConversationAudioManager Instance
    {
        get;
        private set;
    }

    #endregion Properties 

    #region Methods (12) 

    // Public Methods (6) 

    /// <summary>
    /// Sets hooks used to load and unload data banks when conversations init and deinit
    /// </summary>
    public void OnFirstLevelLoaded()
    {
        ConversationManager.Instance.FlowChartPlayerAdded -= LoadData;
        ConversationManager.Instance.FlowChartPlayerAdded += LoadData;

        ConversationManager.Instance.FlowChartPlayerRemoved -= UnloadData;
        ConversationManager.Instance.FlowChartPlayerRemoved += UnloadData;
    }

    /// <summary>
    /// Loads audio assets for a conversation
    /// </summary>
    /// <param name="chartPlayer"></param>
    public void LoadData(FlowChartPlayer chartPlayer)
    {
        LoadFlowChartAudioBanks(chartPlayer, true);
    }

    /// <summary>
    /// Unloads audio assets for a conversation
    /// </summary>
    /// <param name="chartPlayer"></param>
    public void UnloadData(FlowChartPlayer chartPlayer)
    {
        LoadFlowChartAudioBanks(chartPlayer, false);
    }

    /// <summary>
    /// Loads or unloads the audio banks referenced by the scripts of every node in the current flow chart
    /// </summary>
    /// <param name="chartPlayer"></param>
    /// <param name="load"></param>
    private void LoadFlowChartAudioBanks(FlowChartPlayer chartPlayer, bool load)
    {
        var flowChart = chartPlayer.CurrentFlowChart;
        if (flowChart == null)
        {
            return;
        }

        List<FlowChartNode> nodes = flowChart.GetAllNodes();
        if (nodes == null)
        {
            return;
        }

        for (int i = 0; i < nodes.Count; ++i)
        {
            FlowChartNode node = nodes[i];
            if (node == null)
            {
                continue;
            }

            LoadScriptAudioBanks(node.OnEnterScripts, load);
            LoadScriptAudioBanks(node.OnExitScripts, load);
        }
    }

    /// <summary>
    /// Loads or unloads the banks named by LoadAudioBank script calls
    /// </summary>
    /// <param name="scripts"></param>
    /// <param name="load"></param>
    private void LoadScriptAudioBanks(List<ScriptCall> scripts, bool load)
    {
        if (scripts == null || scripts.Count == 0)
        {
            return;
        }

        for (int i = 0; i < scripts.Count; ++i)
        {
            if (scripts[i].Data.FullName.StartsWith("Void LoadAudioBank", StringComparison.Ordinal))
            {
                //the bank name is the second parameter when there is one
                int paramIndex = 1;
                if (paramIndex >= scripts[i].Data.Parameters.Count)
                {
                    paramIndex = 0;
                }

                string bankName = scripts[i].Data.Parameters[paramIndex];
                if (load)
                {
                    GlobalAudioManager.Instance.LoadBank(bankName, true);
                }
                else
                {
                    GlobalAudioManager.Instance.DelayedUnloadBank(bankName, 5000);
                }
            }
        }
    }
    
    /// <summary>
    /// Play vo from speaker using the appropriate operating system
    /// </summary>
    /// <param name="player"></param>
    /// <param name="speakerGameObject"></param>
    /// <param name="speakerName"></param>
    /// <param name="conversationFileName"></param>
    /// <param name="conversationNode"></param>
    /// <param name="externalVO"></param>
    /// <param name="useFemaleVersion"></param>
    /// <param name="playAs3D"></param>
    /// <param name="voCallback"></param>
	public void PlayConversationVO(FlowChartPlayer player, GameObject speakerGameObject, string speakerName, string conversationFileName, int conversationNode, string externalVO, bool useFemaleVersion, bool playAs3D, AkCallbackManager.EventCallback voCallback)
    {
        //get vo path first, as some nodes may not have audio
        string voPath = GetConversationVOPath(speakerName, conversationFileName, conversationNode, externalVO, useFemaleVersion, false);
        if (string.IsNullOrEmpty(voPath))
        {
            return;
        }

        GameObject voSourceObject;
        SpeakerGameData speakerGameData = null;
        if (playAs3D)
        {
            voSourceObject = speakerGameObject;
        }
        else
        {
            voSourceObject = null;
        }

        //get speaker for gender
        if(speakerGameObject != null)
        {
            CharacterStats characterStats = speakerGameObject.GetComponent<CharacterStats>();
            if(characterStats != null)
            {
                speakerGameData = characterStats.Speaker;
                useFemaleVersion = Game.Conditionals.GetGender(speakerGameData) == Gender.Female;
            }
        }

        PlayExternalSource (player, conversationNode, voSourceObject, speakerGameData, voPath, voCallback);
    }    
    /// <summary>
    /// Play a chatter vo from speaker using the appropriate operating system
    /// </summary>
    /// <param name="player"></param>
    /// <param name="speakerGameObject"></param>
    /// <param name="voFileName"></param>
    /// <param name="playAs3D"></param>
    /// <param name="wwiseEvent"></param>
    /// <param name="wwiseVoice"></param>
    /// <param name="voCallback"></param>
    public void PlayChatterVO(FlowChartPlayer player, GameObject speakerGameObject, string voFileName, bool playAs3D, string wwiseEvent, string wwiseVoice, AkCallbackManager.EventCallback voCallback)
    {
        GameObject voSourceObject;
        SpeakerGameData speakerGameData = null;
        bool useFemaleVersion = false;
        if(playAs3D)
        {
            voSourceObject = speakerGameObject;
        }
        else
        {
            voSourceObject = null;
        }

        //get speaker for gender
        if(speakerGameObject != null)
        {
            CharacterStats characterStats = speakerGameObject.GetComponent<CharacterStats>();
            if(characterStats != null)
            {
                speakerGameData = characterStats.Speaker;
                useFemaleVersion = Game.Conditionals.GetGender(speakerGameData) == Gender.Female;
            }
        }
        string voPath = GetChatterVOPath(voFileName, useFemaleVersion, false);
        PlayExternalSource(player, voSourceObject, speakerGameData, voPath, wwiseEvent, wwiseVoice, voCallback);
    }

	/// <summary>
	/// converstion specific event/voice defs
	/// </summary>
	/// <param name="player"></param>
	/// <param name="conversationNodeID"></param>
	/// <param name="voSourceObject"></param>
	/// <param name="speaker"></param>
	/// <param name="voPath"></param>
	/// <param name="voCallback"></param>
	private void PlayExternalSource(FlowChartPlayer player, int conversationNodeID, GameObject voSourceObject, SpeakerGameData speaker, string voPath, AkCallbackManager.EventCallback voCallback)
	{
		//played via Response Node
		string wwiseEvent = GetConversationVOEvent (player, conversationNodeID);
		
		PlayExternalSource (player, voSourceObject, speaker, voPath, wwiseEvent, wwiseEvent, voCallback);
	}
	
	/// <summary>
	/// Chatter specific event/voice defs
	/// </summary>
	/// <param name="player"></param>
	/// <param name="voSourceObject"></param>
	/// <param name="speaker"></param>
	/// <param name="voPath"></param>
	/// <param name="wwiseEvent"></param>
	/// <param name="wwiseVoice"></param>
	/// <param name="voCallback"></param>
	private void PlayExternalSource(FlowChartPlayer player, GameObject voSourceObject, SpeakerGameData speaker, string voPath, string wwiseEvent, string wwiseVoice, AkCallbackManager.EventCallback voCallback)
	{
        if(string.IsNullOrEmpty(voPath))
        {
            return;
        }

        if (GlobalAudioManager.FileExists(voPath))
        {
            //Allow the speaker to override the mind gear conversation or chatter events
            if(speaker != null)
            {
                if(!string.IsNullOrEmpty(speaker.WwiseChatterEventOverride))
                {
                    wwiseEvent = speaker.WwiseChatterEventOverride;
                }
                if(!string.IsNullOrEmpty(speaker.WwiseChatterVoiceOverride))
                {
					wwiseVoice = speaker.WwiseChatterVoiceOverride;
                }
            }

            //we need to store the event so we can stop it when ending conversation or when the player stops it
            if(player != null)
            {
                player.PreviousVOEvent = wwiseEvent;
                player.PreviousVOObject = voSourceObject;
            }

            GlobalAudioManager.Instance.PlayExternalSource(wwiseEvent, voSourceObject, wwiseVoice, voPath, voCallback);
        }
	}

	/// <summary>
    /// Path to the vo audio file based on passed params
    /// </summary>
    /// <param name="speakerName"></param>
    /// <param name="conversationFileName"></param>
    /// <param name="conversationNode"></param>
    /// <param name="externalVO"></param>
    /// <param name="useFemaleVersion"></param>
    /// <param name="tempVO"></param>
	/// <returns></returns>
	private string GetConversationVOPath(string speakerName, string conversationFileName, int conversationNode, string externalVO, bool useFemaleVersion, bool tempVO)
	{
        string convFileName = Path.GetFileNameWithoutExtension(conversationFileName);
        string vo = string.Empty;

        if(string.IsNullOrEmpty(externalVO))
        {
            vo = @"Voices" + Path.DirectorySeparatorChar + @"English(US)" + Path.DirectorySeparatorChar + speakerName.ToLowerInvariant() + Path.DirectorySeparatorChar + convFileName.ToLowerInvariant() + "_" + conversationNode.ToStringInvariant("0000");
        }
        else
        {
            vo = @"Voices" + Path.DirectorySeparatorChar + @"English(US)" + Path.DirectorySeparatorChar + externalVO;
        }

        if (useFemaleVersion)
        {
            string femVo = vo + "_fem.wem";
            if(GlobalAudioManager.FileExists(femVo))
            {
                return femVo;
            }
        }

        vo += ".wem";
        return vo;
    }
    /// <summary>
    /// Path to the chatter vo audio file based on passed params
    /// </summary>
    /// <param name="audioFileName"></param>
    /// <param name="useFemaleVersion"></param>
    /// <param name="tempVO"></param>
    /// <returns></returns>
    private string GetChatterVOPath(string audioFileName, bool useFemaleVersion, bool tempVO)
    {
        string vo = @"Voices" + Path.DirectorySeparatorChar + @"English(US)" + Path.DirectorySeparatorChar + audioFileName.ToLowerInvariant();

        if (useFemaleVersion)
        {
            string femVo = vo + "_fem.wem";
            if(GlobalAudioManager.FileExists(femVo))
            {
                return femVo;
            }
        }

        vo += ".wem";
        return vo;
    }
    /// <summary>
    /// Returns voice wwise event for rn displaytype or chatter event
    /// </summary>
    /// <param name="player"></param>
    /// <param name="conversationNodeID"></param>
    /// <returns></returns>
    public string GetConversationVOEvent(FlowChartPlayer player, int conversationNodeID)
    {
        string wwiseVOEvent = ConversationNonPositional;

        if(player == null)
        {
            return wwiseVOEvent;
        }

        var node = player.GetNode(conversationNodeID);

        if(node == null)
        {
            return wwiseVOEvent;
        }

        string voEventOverride = node.ClassExtender == null ? string.Empty : node.ClassExtender.GetExtendedPropertyValue("VOEventOverride");
        if (!string.IsNullOrEmpty(voEventOverride) && voEventOverride != "None")
        {
            switch (voEventOverride)
            {
                case "Conversation_Non_Positional":
                    wwiseVOEvent = ConversationNonPositional;
                    break;
                case "Conversation_Positional":
                    wwiseVOEvent = ConversationPositional;
                    break;
                case "Bark_Positional_With_Radius":
                    wwiseVOEvent = BarkPositionWithRadius;
                    break;
                case "Bark_Non_Positional":
                    wwiseVOEvent = BarkNonPositional;
                    break;
                case "Bark_Positional_No_Radius":
                    wwiseVOEvent = BarkPositionalNoRadius;
                    break;
                case "Bark_Banter":
                    wwiseVOEvent = BarkBanter;
                    break;
                case "Chatter":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent();
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "Cutscene_Non_Positional":
                    wwiseVOEvent = CutsceneNonPositional;
                    break;
                case "Cutscene_Positional_No_Radius":
                    wwiseVOEvent = CutscenePositionalNoRadius;
                    break;
                case "Cutscene_Positional_With_Radius":
                    wwiseVOEvent = CutscenePositionalWithRadius;
                    break;
                case "Overlay":
                    wwiseVOEvent = OverlayNonPositional;
                    break;

                // NPC chatter tests
                case "test_chatter_npc_a":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_npc_a");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "test_chatter_npc_b":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_npc_b");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "test_chatter_npc_c":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_npc_c");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "test_chatter_npc_d":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_npc_d");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;      

                // PC chatter tests
                case "test_chatter_pc_a":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_pc_a");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "test_chatter_pc_b":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_pc_b");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;
                case "test_chatter_pc_c":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_pc_c");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;                                 
                case "test_chatter_pc_d":
                    player.UsedChatterEvent = ChatterManager.Instance.AllocateWwiseEvent("test_chatter_pc_d");
                    wwiseVOEvent = player.UsedChatterEvent.Event;
                    break;                                                                        
            }
        }
        else
        {
            DialogueNode dNode = (node as DialogueNode);

            if (dNode != null)
            {
                switch (dNode.DisplayType)
                {
                    case DisplayType.Overheard:
                        wwiseVOEvent = BarkPositionWithRadius;
                        break;
                    case DisplayType.Understood:
                        wwiseVOEvent = OverlayNonPositional;
                        break;
                }
            }
        }

        return wwiseVOEvent;
    }

    #endregion Methods 
}
