/*
 * Runs a conversation when the party uses an interaction point. It also decides which party
 * members count as present, keeps track of the one running interaction, and draws its reach in the
 * editor. Use records who started the interaction. When every user is present,
 * NotifyAllUsersPresent runs the attached script events and starts the conversation.
 * ActiveInteraction is set when a conversation starts and cleared once the conversation is no
 * longer active or the component is disabled. Range checks are measured from the last user, so
 * that user has to be set before any member is tested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Onyx;
using MsgPack;
using Newtonsoft.Json;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class ScriptedInteraction : UsableWithPartyMarkers
	{
		/// <summary>
		/// Shared by all instances and holds at most one interaction at a time. Each new
		/// conversation overwrites it.
		/// </summary>
		public static ScriptedInteraction ActiveInteraction { get; private set; }

		[Tooltip("The conversation to play in the interaction.")]
		public ConversationReference Conversation = new ConversationReference();

		[Tooltip("If true, fade to black when the interaction ends and then fade to the game. If false, the game will remain at a black screen waiting for a cutscene script.")]
		public bool FadeFromBlackOnExit = true;

		/// <summary>
		/// Reach in world units around the interaction point within which party members count as
		/// available. Zero or less also hides the editor circle.
		/// </summary>
		public float AvailabilityRadius = 6.0f;

		#region IPersistentData

		public static readonly Guid TypeID = new Guid("db6c6695-6f79-4bbe-a8fa-0545f238f929");
		public const int SaveVersion = 1;

		public ScriptedInteraction()
		{
		}

		public override Guid GetTypeID()
		{
			return ScriptedInteraction.TypeID;
		}

		public override int GetSaveVersion()
		{
			return SaveVersion;
		}

		#region PersistentData
		[Serializable]
		private class PersistentData
		{
		}
		#endregion PersistentData

		/// <summary>
		/// Writes the base class's version first so that LoadVersion1 can pass the right version to
		/// base.Load.
		/// </summary>
		public override void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			base.Save(writer);
		}

		public override void SaveJson(StringBuilder writer)
		{
			base.SaveJson(writer);
		}

		[NonSerialized]
		private int m_loadVersion;
		/// <summary>
		/// Only outer version 1 is accepted. It means an int holding the base version followed by
		/// the base data.
		/// </summary>
		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version + " passed into ScriptedInteraction.");
			}
		}

		public override void LoadJson(JsonTextReader jsonReader)
		{
		}

		/// <summary>
		/// Reads the base version written by Save and passes it on, so the base class can read its
		/// own layout.
		/// </summary>
		private void LoadVersion1(BinaryReader reader)
		{
			int version = PersistentUtils.ReadInt(reader);
			base.Load(reader, version);
		}

		#endregion IPersistentData

		public override float DesiredPartyMemberRadius
		{
			get { return AvailabilityRadius; }
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			if (ScriptedInteraction.ActiveInteraction == this)
				ScriptedInteraction.ActiveInteraction = null;
		}

		/// <summary>
		/// Checks every frame whether the conversation has ended, then clears both the conversation
		/// and the static slot. The slot is cleared only if it still points to this interaction.
		/// </summary>
		protected override void OnyxUpdate()
		{
			if (m_activeConversation != null)
			{
				if (ConversationManager.Instance.IsConversationActive(m_activeConversation) == false)
				{
					m_activeConversation = null;
					if (ScriptedInteraction.ActiveInteraction == this)
						ScriptedInteraction.ActiveInteraction = null;
				}
			}
			base.OnyxUpdate();
		}

		public int StartingNode;

		private FlowChartPlayer m_activeConversation;

		/// <summary>
		/// Does nothing when no conversation is set. The static slot is claimed before the start
		/// call, and the exit fade is copied only when a player came back.
		/// </summary>
		public void StartConversation()
		{
			if (Conversation.IsEmpty() == false)
			{
				ActiveInteraction = this;
				m_activeConversation = ConversationManager.Instance.StartConversation(Conversation.ID, StartingNode, this.gameObject);
				if (m_activeConversation != null)
					m_activeConversation.FadeFromBlackOnExit = FadeFromBlackOnExit;
			}
		}

		public override bool IsUsable
		{
			get { return (base.IsUsable && !GameState.InCombat && GameState.CutsceneAllowed); }
		}

		/// <summary>
		/// Defaults the user to the player character if Use set no one. OnTriggered runs before the
		/// user is registered as the special User instance, and OnUsed runs after, so only OnUsed
		/// scripts can refer to that user.
		/// </summary>
		protected override bool NotifyAllUsersPresent()
		{
			if (GameState.LastPersonToUseScriptedInteraction == null)
			{
				GameState.LastPersonToUseScriptedInteraction = GameState.PlayerCharacter.gameObject;
			}
			FireUseAudio();

			ScriptEvent scriptEvent	= GetComponent<ScriptEvent>();
			if (scriptEvent)
			{
				scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnTriggered);
				Game.SpecialCharacterInstanceID.Add(GameState.LastPersonToUseScriptedInteraction, SpecialCharacterInstanceID.SpecialCharacterInstance.User);
				scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnUsed);
			}

			StartConversation();
			return true;
		}
		/// <summary>
		/// Records the user before the base logic runs, because the range checks measure distance
		/// from that person.
		/// </summary>
		public override bool Use(GameObject user)
		{
			if (user != null)
			{
				GameState.LastPersonToUseScriptedInteraction = user;
			}
			return base.Use(user);
		}

		/// <summary>
		/// Filters only by range, keeping party order. Busy, dead or unconscious members are not
		/// excluded here, unlike in IsPartyMemberAvailable.
		/// </summary>
		public List<PartyMember> GetAvailableParty()
		{
			List<PartyMember> members = new List<PartyMember>();
			List<PartyMember> activePartyMembers = PartyManager.Instance.GetActivePartyMembers();
			for (int i = 0; i < activePartyMembers.Count; ++i)
			{
				if (IsPartyMemberInRange(activePartyMembers[i]))
				{
					members.Add(activePartyMembers[i]);
				}
			}

			return members;
		}

		/// <summary>
		/// A null interaction skips the range test, so only the busy and health checks apply. A
		/// member without a Health component is treated as alive.
		/// </summary>
		public static bool IsPartyMemberAvailable(ScriptedInteraction interaction, PartyMember member)
		{
			if (member.IsBusyInScriptedInteraction)
				return false;

			if (interaction != null && interaction.IsPartyMemberInRange(member) == false)
				return false;

			// if party member is dead or unconscious they are unavailable
			Health memberHealth = member.GetComponent<Health>();
			if (memberHealth)
			{
				if (memberHealth.IsDead || memberHealth.IsUnconscious)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Expects LastPersonToUseScriptedInteraction to be set. Squared distances avoid a square
		/// root. For example, a radius of 6 gives 36, so a member 5 units from the closest
		/// interaction point (25) is in range.
		/// </summary>
		public bool IsPartyMemberInRange(PartyMember member)
		{
			if (member == null)
				return false;

			float radiusSqu = AvailabilityRadius * AvailabilityRadius;

			// distance from player?
			Vector3 closestInteractionPoint	= GetClosestInteractionPoint(GameState.LastPersonToUseScriptedInteraction.transform.position, ArrivalRadius, member.gameObject);
			Vector3 distToPlayer			= member.transform.position - closestInteractionPoint;
			if (distToPlayer.sqrMagnitude <= radiusSqu)
			{
				return true;
			}

			// is member close to marker on the interaction object?
			Vector3 markerPos = GetMarkerPosition(member);
			// A member standing within 0.1 units of their marker (0.01 squared) counts as present
			// even if they are outside the radius.
			if ((member.transform.position - markerPos).sqrMagnitude <= (0.1f * 0.1f))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Draws around this object when there is no interaction object, otherwise around the
		/// interaction object if it is assigned. Each non-null additional interaction object gets a
		/// circle as well.
		/// </summary>
		protected override void OnDrawGizmosSelected()
		{
			if (HasInteractionObject == false)
			{
				DrawAvailabilityRadius(transform);
			}
			else if (InteractionObject != null)
			{
				DrawAvailabilityRadius(InteractionObject.transform);
			}
			if (AdditionalInteractionObjects != null)
			{
				for (int i = 0; i < AdditionalInteractionObjects.Length; ++i)
				{
					if (AdditionalInteractionObjects[i] != null)
					{
						DrawAvailabilityRadius(AdditionalInteractionObjects[i].transform);
					}
				}
			}
			base.OnDrawGizmosSelected();
		}
		void DrawAvailabilityRadius(Transform fromObj)
		{
			if (AvailabilityRadius > 0 )
			{
				Gizmos.color				= Color.green;
				// The circle is drawn 0.05 inside the true radius and projected onto the nav mesh.
				// The label sits at the radius distance along +Z.
				GUIHelper.GizmoDrawCircleOnNavMesh(fromObj.position, AvailabilityRadius - 0.05f);

				Gizmos.color				= Color.green;
				GUIHelper.GizmoDrawTextShadowed(GUIHelper.ProjectDownToNav(fromObj.position + new Vector3(0, 0, AvailabilityRadius)), "Availability Radius", Color.black);
			}
		}
	}
}
