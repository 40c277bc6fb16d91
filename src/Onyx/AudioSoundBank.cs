/*
 * Loads Wwise sound banks for a game object just before its components wake. It unloads them on
 * request, after a delay counted down each update, or all together on destroy. The banks come from
 * bankName and from LoadAudioBank calls found in the object's ScriptEvent scripts. m_soundBanks
 * records the banks this component loaded so destroy can unload them, and m_banksToUnload holds
 * the timed unloads. Every public load and unload method does nothing when called off the main
 * thread.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

namespace Onyx
{
	[AddComponentMenu("OnyxAudio/SoundBank")]
	
	// Handles sound banks for a game object
	public class AudioSoundBank : OnyxBehavior
	{
		// ===============================================================================
		// Public Data Members
		// ===============================================================================
		public byte[] bankGuid = new byte[16];
		public string bankName = string.Empty;
		public bool loadAsynchronous = true;
		
		// ===============================================================================
		// Private Data Members
		// ===============================================================================
		List<string> m_soundBanks = new List<string>();
		List<DelayedBankUnload> m_banksToUnload = new List<DelayedBankUnload>();
		
		// ===============================================================================
		// Initialize Methods
		// ===============================================================================
		protected override void Preactivate()
		{
			// Schedule the banks to be loaded immediately prior to when actual component Awake calls are made
			base.Preactivate();
			LoadBank(bankName);
			LoadScriptEventBanks();
		}
		
		// ===============================================================================
		// Unity Events
		// ===============================================================================
		protected override void OnyxUpdate()
		{
			// This early return also skips base.OnyxUpdate when nothing is pending.
			if (m_banksToUnload.Count == 0)
			{
				return;
			}
			// Walks backwards so RemoveAt never shifts an unchecked entry into an index the loop
			// has already passed.
			for (int i = m_banksToUnload.Count - 1; i >= 0; --i)
			{
				m_banksToUnload[i].Update();
				// A bank unloads on the first update where its remaining delay reaches zero or
				// less; a 1.5 s delay at 60 frames per second takes about 90 updates.
				if (m_banksToUnload[i].IsComplete)
				{
					UnloadBank(m_banksToUnload[i].BankName);
					m_banksToUnload.RemoveAt(i);
				}
			}
			
			// Trigger update of all Wwise events
			base.OnyxUpdate();
		}
		
		protected override void OnyxDestroy()
		{
			// Unload the banks when this object is destroyed
			UnloadBanks();
			
			// Trigger destroy of all Wwise events
			base.OnyxDestroy();
		}
		
		// ===============================================================================
		// Exposed Methods
		// ===============================================================================
		public void LoadBank(string bank)
		{
			// Calls from any other thread return silently, with nothing loaded or recorded.
			if (!GameState.IsMainThread)
			{
				return;
			}
			
			if (!string.IsNullOrEmpty(bank))
			{
				m_soundBanks.Add(bank);
				loadAsynchronous = true;
				if (!loadAsynchronous)
				{
					AkBankManager.LoadBank(bank, false, false);
				}
				else
				{
					AkBankManager.LoadBankAsync(bank, null);
				}
			}
		}

		public void LoadBankSync(string bank)
		{
			if (!GameState.IsMainThread)
			{
				return;
			}
			
			if (!string.IsNullOrEmpty(bank))
			{
				m_soundBanks.Add(bank);
				AkBankManager.LoadBank(bank, false, false);
			}
		}
		
		public void UnloadBank(string bank)
		{
			if (!GameState.IsMainThread)
			{
				return;
			}
			
			if (!string.IsNullOrEmpty(bank))
			{
				// Removes only the first matching record; the engine unload is called even when
				// this component never recorded the name.
				m_soundBanks.Remove(bank);
				AkBankManager.UnloadBank(bank);
			}
		}
		
		public void UnloadBank(string bank, float delay)
		{
			if (!GameState.IsMainThread)
			{
				return;
			}
			
			if (!string.IsNullOrEmpty(bank))
			{
				// Exactly zero unloads now. Any other value, negative included, is queued, and a
				// negative delay completes on the next update.
				if (delay == 0)
				{
					UnloadBank(bank);
				}
				else
				{
					m_banksToUnload.Add(new DelayedBankUnload(bank, delay));
				}
			}
		}
		
		public void UnloadBanks()
		{
			if (!GameState.IsMainThread)
			{
				return;
			}
			
			// Ensure all banks are unloaded
			for (int i = m_soundBanks.Count - 1; i >= 0; --i)
			{
				UnloadBank(m_soundBanks[i]);
			}
			m_soundBanks.Clear();
			// Queued delayed unloads are discarded here, not run later.
			m_banksToUnload.Clear();
		}
		
		// ===============================================================================
		// Helper Methods
		// ===============================================================================
		void LoadScriptEventBanks()
		{
			ScriptEvent se = GetComponent<ScriptEvent>();
			// An object without a ScriptEvent or without scripts loads only bankName.
			if (se == null || se.Scripts == null)
			{
				return;
			}
			
			// Check each script for an EventCall to the LoadAudioBank event; its first parameter will be the bank name to load
			for (int i = 0; i < se.Scripts.Count; ++i)
			{
				List<OEIScriptCallData> scriptCalls = se.Scripts[i].ScriptCalls;
				if (scriptCalls == null)
				{
					continue;
				}
				
				for (int j = 0; j < scriptCalls.Count; ++j)
				{
					OEIScriptCallData scriptCall = scriptCalls[j];
					if (scriptCall == null)
					{
						continue;
					}
					// Matches on the start of the call's full name, so any call whose name begins
					// with this text also counts.
					if (scriptCall.FullName.StartsWith("Void LoadAudioBank"))
					{
						int parameterIndex = 1;	// For some reason the index starts at 1: 0 is probably the object that called it
						if (parameterIndex >= scriptCall.ParameterData.Count)
						{
							parameterIndex = 0;	// If the scipt was set before they made the index start at 1, 0 will be its index
						}
						
						string bankName = scriptCall.ParameterData[parameterIndex];
						// An empty parameter is ignored by LoadBank.
						LoadBank(bankName);
					}
				}
			}
		}
		
		// ===============================================================================
		// Internal Classes
		// ===============================================================================
		class DelayedBankUnload
		{
			string m_bankName = string.Empty;
			float m_delay;
			
			public DelayedBankUnload(string bankName, float delay)
			{
				m_bankName = bankName;
				m_delay = delay;
			}
			
			public string BankName			{ get { return m_bankName; } }
			/// <summary>
			/// Complete once the remaining delay is zero or below.
			/// </summary>
			public bool IsComplete			{ get { return m_delay <= 0; } }
			
			public void Update()
			{
				m_delay -= Time.deltaTime;
			}
		}
    }
}
