/*
 * Wraps a ship-duel event data object so callers can read its display, location, capacity, effect
 * and audio values directly; each one is forwarded to the single ShipDuelEventComponent bound by
 * AssignComponentLinks. AssignComponentLinks must run before any forwarding property is read,
 * because until then the component property is null. The class also builds UI text from the
 * event's effect lists for a given event instance, tests the per-round effects for an event type,
 * and maps the icon path to a sprite key in the ship atlas.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using Onyx;
using UnityEngine;
using Game.UI;

namespace Game.GameData
{
	public class ShipDuelEventGameData : GameDataObject, IDisplayName, IIcon
	{		
		public const string DataTypeID = "63240aac-523a-488e-8934-6d4988de9b9a";
		public const string BundleName = "ships";
		static ShipDuelEventGameData s_empty = null;

		/// <summary>
		/// Shared placeholder that is built once on first access and reused after that;
		/// InitEmptyGameDataObject prepares it to stand in when no real event data exists.
		/// </summary>
		public static ShipDuelEventGameData Empty
		{
			get
			{ 
				if (s_empty == null) 
				{
					s_empty = new ShipDuelEventGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public ShipDuelEventComponent ShipDuelEventComponent { get; private set; }
		
						public int DisplayName
		{
			get { return ShipDuelEventComponent.DisplayName; }
		}
		public string GetDisplayName() { return ShipDuelEventComponent.GetDisplayName(); } 
		public string GetDisplayName(Gender gender) { return ShipDuelEventComponent.GetDisplayName(gender); } 
		
				
								public int ApplicationNotification
		{
			get { return ShipDuelEventComponent.ApplicationNotification; }
		}
		public string GetApplicationNotification() { return ShipDuelEventComponent.GetApplicationNotification(); } 
		public string GetApplicationNotification(Gender gender) { return ShipDuelEventComponent.GetApplicationNotification(gender); }
		
				
								public ShipLocation Location
		{
			get { return ShipDuelEventComponent.Location; }
		}
		
				
								public List<ShipDuelEventGameData> Supersedes
		{
			get { return ShipDuelEventComponent.Supersedes; }
		}
		
				
								public string Icon
		{
			get { return ShipDuelEventComponent.Icon; }
		}
		
				
								public int CrewCapacity
		{
			get { return ShipDuelEventComponent.CrewCapacity; }
		}
		
				
								public int TurnsToResolve
		{
			get { return ShipDuelEventComponent.TurnsToResolve; }
		}
		
				
								public ShipDuelEventEffect[] Effects
		{
			get { return ShipDuelEventComponent.Effects; }
		}
		
				
								public ShipDuelEventEffect[] OnResolveEffects
		{
			get { return ShipDuelEventComponent.OnResolveEffects; }
		}

		public string AudioEventStart
		{
			get { return ShipDuelEventComponent.AudioEventStart; }
		}

		public string AudioEventResolved
		{
			get { return ShipDuelEventComponent.AudioEventResolved; }
		}

		public string AudioEventApplied
		{
			get { return ShipDuelEventComponent.AudioEventApplied; }
		}

		public string AudioEventProgress
		{
			get { return ShipDuelEventComponent.AudioEventProgress; }
		}

		public string AudioEventLoop
		{
			get { return ShipDuelEventComponent.AudioEventLoop; }
		}

		public float AudioEventLoopFadeOut
		{
			get { return ShipDuelEventComponent.AudioEventLoopFadeOut; }
		}		
				

		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
					// If the object carries no component of this type,
					// ShipDuelEventComponent.Empty is assigned instead of leaving the property
					// null.
					this.ShipDuelEventComponent = GetComponent(typeof(ShipDuelEventComponent)) as ShipDuelEventComponent;
			if (this.ShipDuelEventComponent == null)
			{
				this.ShipDuelEventComponent = ShipDuelEventComponent.Empty;
			}
		}

		/// <summary>
		/// Appends each per-round effect's text for the given instance in array order, using
		/// TextUtils.Join with a newline separator. With no effects, the starting string.Empty is
		/// returned.
		/// </summary>
		public string GetPerRoundEffectsString(ShipDuelEventInstance instance)
		{
			string str = string.Empty;

			foreach (ShipDuelEventEffect effect in this.Effects)
				str = TextUtils.Join("\n", str, effect.GetString(instance));

			return str;
		}

		/// <summary>
		/// Uses the same joining as GetPerRoundEffectsString, but over the effects applied when the
		/// event resolves.
		/// </summary>
		public string GetOnResolveEffectsString(ShipDuelEventInstance instance)
		{
			string str = string.Empty;

			foreach (ShipDuelEventEffect effect in this.OnResolveEffects)
				str = TextUtils.Join("\n", str, effect.GetString(instance));

			return str;
		}

		/// <summary>
		/// Checks only the per-round Effects, not OnResolveEffects, and returns at the first match.
		/// </summary>
		public bool HasEffectOfType(ShipDuelEventType eventType)
		{
			foreach (ShipDuelEventEffect effect in this.Effects)
				if (effect.EventType == eventType)
					return true;

			return false;
		}

		/// <summary>
		/// Returns the gendered display name as the name.
		/// </summary>
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// The atlas key is the icon path's bare file name: an Icon of "Events/fire.png" gives
			// the key "fire".
			return new SpriteKey(UIAtlasManager.Instance.ShipTinted, Path.GetFileNameWithoutExtension(Icon));
		}
	}
}
