/*
 * Plays inventory sounds for items and loads or unloads the sound bank behind each item's own
 * audio event list. PreloadDefaultData loads the bank shared by all items into the global bank.
 * LoadData and UnloadData load and unload an item's bank on the main thread. Play picks the item's
 * own list, or the default list when the item has none, and plays the entry for the given action.
 */
using UnityEngine;
using Onyx;
using Game;
using Game.GameData;

public class ItemAudioManager
{
    #region Member Variables

    //-------------------------
	private static ItemAudioComponent s_defaultData
	{
		get { return GameAudioManager.Instance.settingsData.ItemAudioComponent; }
	}
	
	public static ItemAudioManager Instance
    {
        get; private set;
    }
    #endregion

	#region Constructor

	//-------------------------
	public ItemAudioManager()
	{
		Instance = this;
	}
	
	
    //-------------------------
	public void PreloadDefaultData( AudioSoundBank globalSoundBank )
	{
		// With no global bank or no settings the shared item bank is not loaded.
		if ( globalSoundBank == null || s_defaultData == null )
			return;
		globalSoundBank.LoadBank( s_defaultData.SharedItemSoundBank );
	}

	//-------------------------
	public void LoadData( Item item )
	{
		// Off the main thread the call returns without loading anything.
		if ( !GameState.IsMainThread )
			return;
		// Items with no audio event list of their own use the default list, whose bank comes from
		// PreloadDefaultData, so there is nothing to load here.
		if ( item == null || DataObject.IsNullOrEmpty( item.ItemData.InventoryAudioEventList ) )
			return;
		
		// Loading is skipped outside play mode and when no global audio manager exists.
		if( SingletonBehavior<GlobalAudioManager>.Instance && UnityEngine.Application.isPlaying )
			SingletonBehavior<GlobalAudioManager>.Instance.LoadBank( item.ItemData.InventoryAudioEventList.SoundBank, true );
	}
		
	
    //-------------------------
	public void UnloadData( Item item )
	{
		if ( !GameState.IsMainThread )
			return;
		// Unlike LoadData, this also checks ItemData for null and returns when no global audio
		// manager exists.
		if ( item == null || item.ItemData == null || DataObject.IsNullOrEmpty( item.ItemData.InventoryAudioEventList ) || SingletonBehavior<GlobalAudioManager>.Instance == null  )
			return;
		
		SingletonBehavior<GlobalAudioManager>.Instance.UnloadBank( item.ItemData.InventoryAudioEventList.SoundBank );
	}
    #endregion
    #region Play Sound Functions

    //-------------------------
    public void Play( Item item, InventoryActionType action )
    {
    	if ( item == null || s_defaultData == null )
    		return;
    	
    	InventoryItemAudioEventListGameData audioEventListGameData;
    	
    	//If we can't find the item's specific audio event list, then that mean this item doesn't have
    	//any events overridden, and it should use the generic, default list used for all inventory items.
    	if ( DataObject.IsNullOrEmpty( item.ItemData.InventoryAudioEventList ) )
    		audioEventListGameData = s_defaultData.InventoryAudioEventList;
    	else
    		audioEventListGameData = item.ItemData.InventoryAudioEventList;
    	
    	// The action enum's integer value indexes the list, so ItemAudioEventList needs an entry
    	// at every action's position.
    	InventoryAudioItem inventoryAudioItem = audioEventListGameData.ItemAudioEventList[(int)action];
    	SingletonBehavior<GlobalAudioManager>.Instance.PlayEvent( inventoryAudioItem.AudioEvent );
    }
    #endregion
}
