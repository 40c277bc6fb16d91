/*
 * The party: every character that has joined, with its type (primary, animal companion, summon,
 * ...) and status (active, waiting on the bench, ...), in party order. It keeps which members
 * are selected, raises events when the active members, the order, the selection or the party's
 * items change, shares experience out, reads and changes the items that the party carries
 * (members' packs and the stash), and keeps the relationships between companions and with the
 * player. It is saved with the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Keeps the party as an ordered list of PartyMemberData records, each tying a member's guid to
	/// its type, status and PartyMember component; party order is that list's order, and most
	/// queries filter it by status and resolve members through MemberOf. Selection is a separate
	/// list that only controllable members enter, with static events raised on changes. Item
	/// queries walk active members' inventories and, when asked, the player character's
	/// StashInventory. Companion attitudes are created on joining and keyed by companion data. Save
	/// writes members, all-time guids, attitudes and pending conversations, and Load must read them
	/// back in that order.
	/// </summary>
	public class PartyManager : SingletonBehavior<PartyManager>, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("3b6f0d2c-8e51-4a97-b2c4-5d1e7a9f0c36");

		/// <summary>
		/// Values are distinct bits, so they combine with |; AddToParty tests AllowRedirectToBench
		/// to choose between refusing a primary member and benching it when active primaries are
		/// full.
		/// </summary>
		[Flags]
		public enum AddToPartyFlags
		{
			None = 0,
			ShowManager = 1,
			AllowRedirectToBench = 2,
			IsImportingCharacter = 4,
		}

		/// <summary>Primary members that can be active at once.</summary>
		public const int MaxEffectivePrimaryPartyMembers = 5;

		public static readonly OnyxEvent OnAnySelectionChanged = new OnyxEvent();
		/// <summary>
		/// Carries the member and true when it became active or false when it stopped;
		/// PopCurrentParty raises it with a null member and true, so handlers must accept a null
		/// object.
		/// </summary>
		public static readonly OnyxEvent<GameObject, bool> OnActivePartyMembersChanged = new OnyxEvent<GameObject, bool>();
		public static readonly OnyxEvent<GameObject> OnPartyMemberPermanentDeath = new OnyxEvent<GameObject>();
		public static readonly OnyxEvent OnPartyMemberRevived = new OnyxEvent();
		public static readonly OnyxEvent OnPartyOrderChanged = new OnyxEvent();
		/// <summary>
		/// Raised only from NotifyPartyAcquiredItem; the item methods here that add or destroy
		/// items do not raise it.
		/// </summary>
		public static readonly OnyxEvent<Item> OnPartyAcquiredItem = new OnyxEvent<Item>();

		public static bool LevelScalingDebugEnabled;
		/// <summary>Enemies the party has spotted since combat last ended.</summary>
		public static readonly HashSet<GameObject> s_enemiesSpotted = new HashSet<GameObject>();

		public bool PartyDebugEnabled;
		public bool RelationshipDebugEnabled;
		public bool DispositionDebugEnabled;
		public int MaxRelationshipHistoryNodes;
		/// <summary>
		/// SpyglassRange, SeaFogRangeBonus and BestSpyglassItem change only in
		/// RecalculateSpyglassRange, so they hold zero and null until it first runs.
		/// </summary>
		public float SpyglassRange { get; private set; }
		public float SeaFogRangeBonus { get; private set; }
		public Item BestSpyglassItem { get; private set; }
		/// <summary>Everyone who has ever been in the party.</summary>
		public readonly HashSet<Guid> AllTimePartyMembers = new HashSet<Guid>();

		/// <summary>
		/// Party order is this list's order: every member or token query filters it in place, and
		/// SwapPartyMembersAtTokens reorders it.
		/// </summary>
		readonly List<PartyMemberData> m_members = new List<PartyMemberData>();
		/// <summary>
		/// Holds PartyMember components, which Unity reports as null once destroyed;
		/// GetSelectedPartyMembers and ProcessSelection prune those.
		/// </summary>
		readonly List<PartyMember> m_selected = new List<PartyMember>();
		/// <summary>
		/// Each snapshot copies the list of references, so PopCurrentParty restores membership and
		/// order but not the status or type a record had at push time.
		/// </summary>
		readonly Stack<List<PartyMemberData>> m_pushedParties = new Stack<List<PartyMemberData>>();
		/// <summary>
		/// Entries are made when a companion joins and are not removed when it leaves, so its
		/// relationships survive a later rejoin.
		/// </summary>
		readonly Dictionary<CompanionGameData, CompanionAttitude> m_attitudes = new Dictionary<CompanionGameData, CompanionAttitude>();
		readonly List<CompanionTopicTriggerEvent> m_topicTriggers = new List<CompanionTopicTriggerEvent>();
		readonly List<CompanionConversation> m_pendingConversations = new List<CompanionConversation>();
		/// <summary>
		/// Guids waiting to join as active primaries until their objects exist in the scene and
		/// AddToParty accepts them.
		/// </summary>
		readonly List<Guid> m_pendingAdds = new List<Guid>();
		/// <summary>
		/// Seconds left before another enemy-spotted auto pause may fire.
		/// </summary>
		float m_enemySpottedTimer;

		#region Status
		public static bool IsActiveStatus(Game.GameData.PartyMemberStatus status)
		{
			// The two statuses that count as active; every active-member query depends on this
			// test.
			return status == Game.GameData.PartyMemberStatus.Active || status == Game.GameData.PartyMemberStatus.ActiveNotControllable;
		}

		public static bool IsInactiveStatus(Game.GameData.PartyMemberStatus status)
		{
			return status != Game.GameData.PartyMemberStatus.NotInParty && !IsActiveStatus(status);
		}

		public static bool IsControllablePartyMember(PartyMember member) { return member != null && member.IsControllable; }
		public static bool IsControllablePartyMember(Component member) { return IsControllablePartyMember(ComponentUtils.GetComponent<PartyMember>(member)); }
		#endregion

		#region Members
		static Guid IdOf(GameObject member)
		{
			InstanceID id = ComponentUtils.GetComponent<InstanceID>(member);
			// An object without an InstanceID maps to Guid.Empty, so it matches no record unless
			// one was stored with an empty guid.
			return id != null ? id.Guid : Guid.Empty;
		}

		/// <summary>
		/// Linear search in party order; if two records share a guid the first wins.
		/// </summary>
		public PartyMemberData GetPartyMemberData(Guid guid) { return m_members.FirstOrDefault(d => d.PartyMemberReferenceGuid == guid); }
		public PartyMemberData GetPartyMemberData(GameObject member) { return member == null ? null : GetPartyMemberData(IdOf(member)); }
		public PartyMemberData GetPartyMemberData(PartyMember member) { return member == null ? null : GetPartyMemberData(member.gameObject); }

		/// <summary>
		/// A copy: adding to or removing from it leaves the party unchanged, though the records
		/// themselves are shared.
		/// </summary>
		public List<PartyMemberData> GetAllPartyMembers() { return new List<PartyMemberData>(m_members); }

		public PartyMemberData[] GetPartyMembersOfStatus(Game.GameData.PartyMemberStatus status) { return m_members.Where(d => d.MemberStatus == status).ToArray(); }

		public Game.GameData.PartyMemberStatus GetPartyMemberStatus(Guid guid)
		{
			PartyMemberData data = GetPartyMemberData(guid);
			// A guid with no record reads as NotInParty.
			return data != null ? data.MemberStatus : Game.GameData.PartyMemberStatus.NotInParty;
		}

		public Game.GameData.PartyMemberStatus GetPartyMemberStatus(GameObject member) { return member == null ? Game.GameData.PartyMemberStatus.NotInParty : GetPartyMemberStatus(IdOf(member)); }

		public void SetPartyMemberStatus(GameObject member, Game.GameData.PartyMemberStatus status)
		{
			PartyMemberData data = GetPartyMemberData(member);
			// Non-members and an unchanged status are ignored, so no event fires for them.
			if (data == null || data.MemberStatus == status) return;
			bool wasActive = IsActiveStatus(data.MemberStatus);
			data.MemberStatus = status;
			// The event fires only when the status crosses between active and inactive: Active to
			// ActiveNotControllable raises nothing, Active to InactiveAvailable raises it with
			// false.
			if (wasActive != IsActiveStatus(status)) ActiveMembersChanged(member, !wasActive);
		}

		public PartyMemberType GetPartyMemberType(GameObject member)
		{
			PartyMemberData data = GetPartyMemberData(member);
			return data != null ? data.MemberType : PartyMemberType.Undefined;
		}

		public PartyMemberType GetPartyMemberType(Component member) { return GetPartyMemberType(ComponentUtils.GetGameObject(member)); }

		public bool IsActivePartyMember(Guid member) { return IsActiveStatus(GetPartyMemberStatus(member)); }
		public bool IsActivePartyMember(GameObject member) { return IsActiveStatus(GetPartyMemberStatus(member)); }
		public bool IsActivePartyMember(Component member) { return IsActivePartyMember(ComponentUtils.GetGameObject(member)); }

		public bool IsCompanionActiveInPartyOrPresent(Guid guid)
		{
			// Also true for a companion merely present in the scene, whatever its party status.
			return IsActiveStatus(GetPartyMemberStatus(guid)) || InstanceID.GetObjectByID(guid) != null;
		}

		static PartyMember MemberOf(PartyMemberData data)
		{
			// Prefers the cached component, else resolves the guid through InstanceID; the result
			// is null when the object is not loaded, which is why callers filter nulls.
			return data.PartyMemberReference != null ? data.PartyMemberReference : ComponentUtils.GetComponent<PartyMember>(InstanceID.GetObjectByID(data.PartyMemberReferenceGuid));
		}

		public List<PartyMember> GetActivePartyMembers()
		{
			// Order follows m_members; records whose objects are not loaded are left out.
			return m_members.Where(d => IsActiveStatus(d.MemberStatus)).Select(MemberOf).Where(m => m != null).ToList();
		}

		public List<PartyMember> GetActivePrimaryPartyMembers()
		{
			return m_members.Where(d => IsActiveStatus(d.MemberStatus) && d.MemberType == PartyMemberType.Primary).Select(MemberOf).Where(m => m != null).ToList();
		}

		public int GetNumActivePartyMembers() { return GetActivePartyMembers().Count; }
		/// <summary>
		/// Counts only active primary members, whereas GetNumActivePartyMembers counts every active
		/// type.
		/// </summary>
		public int GetNumPartyMembers() { return GetActivePrimaryPartyMembers().Count; }

		/// <summary>The member itself, loaded back into the scene from its saved state when it is not there.</summary>
		public GameObject LoadPartyMemberData(Guid guid)
		{
			GameObject member = InstanceID.GetObjectByID(guid);
			// Saved state is loaded only when no live object has that guid.
			return member != null ? member : SaveLoadManager.LoadPersistentDataForObject(guid);
		}

		public PartyMember GetPartyMemberByToken(PartyMemberToken token)
		{
			// Candidates are active members of the token's type in party order; an index out of
			// range gives null, as index 3 with three such members does.
			List<PartyMember> members = m_members.Where(d => d.MemberType == token.MemberType && IsActiveStatus(d.MemberStatus)).Select(MemberOf).Where(m => m != null).ToList();
			int index = token.PrimaryIndex;
			return index >= 0 && index < members.Count ? members[index] : null;
		}

		public PartyMemberToken GetTokenMatchingPartyMember(PartyMember member)
		{
			PartyMemberType type = GetPartyMemberType(member);
			// Unlike GetPartyMemberByToken, records whose objects are not loaded stay in this
			// list, so the two agree on an index only when every active member of that type is
			// loaded; a member not found gives index -1.
			List<PartyMember> members = m_members.Where(d => d.MemberType == type && IsActiveStatus(d.MemberStatus)).Select(MemberOf).ToList();
			return new PartyMemberToken(type, members.IndexOf(member));
		}

		public PartyMemberToken GetTokenMatchingPartyMember(GameObject member) { return GetTokenMatchingPartyMember(ComponentUtils.GetComponent<PartyMember>(member)); }

		public void SwapPartyMembersAtTokens(PartyMemberToken a, PartyMemberToken b)
		{
			// The records are swapped in m_members, moving the members in every ordered query; if
			// either token resolves to no member, nothing changes and no event fires.
			int ia = m_members.IndexOf(GetPartyMemberData(GetPartyMemberByToken(a))), ib = m_members.IndexOf(GetPartyMemberData(GetPartyMemberByToken(b)));
			if (ia < 0 || ib < 0) return;
			PartyMemberData t = m_members[ia];
			m_members[ia] = m_members[ib];
			m_members[ib] = t;
			OnPartyOrderChanged.Trigger();
		}

		PartyMember Step(PartyMember from, int direction)
		{
			List<PartyMember> members = GetActivePrimaryPartyMembers();
			if (members.Count == 0) return null;
			int index = members.IndexOf(from);
			// Wraps at both ends; the double modulo keeps a negative index in range: with four
			// members, stepping back from index 0 gives (-1 % 4 + 4) % 4 = 3, the last. A member
			// not in the list yields the first member in either direction.
			return members[((index < 0 ? 0 : index + direction) % members.Count + members.Count) % members.Count];
		}

		public PartyMember GetNextPrimaryPartyMember(PartyMember from) { return Step(from, 1); }
		public PartyMember GetPreviousPrimaryPartyMember(PartyMember from) { return Step(from, -1); }

		public PartyMember GetClosestPrimaryMember(Vector3 position)
		{
			return GetActivePrimaryPartyMembers().OrderBy(m => (m.transform.position - position).sqrMagnitude).FirstOrDefault();
		}

		public bool AddToParty(GameObject member, PartyMemberType type, Game.GameData.PartyMemberStatus status, AddToPartyFlags flags)
		{
			// A character without a PartyMember component gets one added; only a null object fails
			// here.
			PartyMember partyMember = ComponentUtils.GetComponent<PartyMember>(member) ?? (member != null ? member.AddComponent<PartyMember>() : null);
			if (partyMember == null) return false;
			// A member added to an object not yet woken (an imported character) finds its components now.
			partyMember.CacheComponents();
			// The count includes this member when it is already an active primary, so re-adding it
			// to a party of five is treated like a new arrival.
			if (type == PartyMemberType.Primary && IsActiveStatus(status) && GetActivePrimaryPartyMembers().Count >= MaxEffectivePrimaryPartyMembers)
			{
				if ((flags & AddToPartyFlags.AllowRedirectToBench) == 0) return false;
				// With the redirect flag the member joins benched as InactiveAvailable instead of
				// being refused.
				status = Game.GameData.PartyMemberStatus.InactiveAvailable;
			}
			PartyMemberData data = GetPartyMemberData(member);
			// An existing record is reused, so adding again updates type and status without a
			// duplicate; a new record goes to the end of the party order.
			if (data == null)
			{
				data = new PartyMemberData(partyMember, type);
				m_members.Add(data);
			}
			data.MemberType = type;
			data.PartyMemberReference = partyMember;
			partyMember.PartyMemberData = data;
			AllTimePartyMembers.Add(IdOf(member));
			CompanionGameData companion = CompanionManager.GetCompanionData(member);
			if (!DataObject.IsNullOrEmpty(companion) && !m_attitudes.ContainsKey(companion)) m_attitudes[companion] = new CompanionAttitude(companion);
			// The status is stored before the event fires, so listeners that query the party
			// already see the member as active.
			data.MemberStatus = status;
			if (IsActiveStatus(status))
			{
				partyMember.HandleAddToActiveParty();
				ActiveMembersChanged(member, true);
			}
			else partyMember.PrepareAddToPartyRoster();
			return true;
		}

		/// <summary>Adds the character with that ID as an active primary member.</summary>
		public bool AddToParty(Guid guid, AddToPartyFlags flags)
		{
			GameObject member = InstanceID.GetObjectByID(guid);
			// Fails when no object with that guid is in the scene; the member always joins as an
			// active primary.
			return member != null && AddToParty(member, PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, flags);
		}

		public void RemoveFromParty(Guid guid)
		{
			PartyMemberData data = GetPartyMemberData(guid);
			if (data == null) return;
			PartyMember member = MemberOf(data);
			// The record goes first, so PrepareRemovePartyMember and the event already see the
			// member outside the party.
			m_members.Remove(data);
			if (member != null)
			{
				// The member leaves the selection without OnAnySelectionChanged being raised.
				m_selected.Remove(member);
				member.PrepareRemovePartyMember();
				// Only an active member raises the event; removing a benched one raises nothing.
				if (IsActiveStatus(data.MemberStatus)) ActiveMembersChanged(member.gameObject, false);
			}
		}

		public void RemoveFromParty(GameObject member) { if (member != null) RemoveFromParty(IdOf(member)); }

		/// <summary>Adds the characters waiting to join, and the given one; true when any joined.</summary>
		public bool AddAndProcessPendingPartyAdds(Guid guid, AddToPartyFlags flags)
		{
			// An empty guid queues nothing but the queue is still processed; a queued guid is not
			// added twice.
			if (guid != Guid.Empty && !m_pendingAdds.Contains(guid)) m_pendingAdds.Add(guid);
			bool added = false;
			// Iterates a copy so entries can be removed inside the loop; ids whose objects are
			// missing, or that AddToParty refuses as with a full party and no redirect flag, stay
			// queued for the next call.
			foreach (Guid id in m_pendingAdds.ToArray())
			{
				GameObject member = InstanceID.GetObjectByID(id);
				if (member != null && AddToParty(member, PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, flags))
				{
					m_pendingAdds.Remove(id);
					added = true;
				}
			}
			return added;
		}

		/// <summary>Puts a new member beside the player.</summary>
		public void PlaceNewPartyMember(GameObject member)
		{
			if (member == null || GameState.PlayerCharacter == null) return;
			member.transform.position = GameState.PlayerCharacter.transform.position + GameState.PlayerCharacter.transform.right;
		}

		public void PushCurrentParty() { m_pushedParties.Push(new List<PartyMemberData>(m_members)); }

		public void PopCurrentParty()
		{
			// An empty stack leaves the party as it is.
			if (m_pushedParties.Count == 0) return;
			m_members.Clear();
			m_members.AddRange(m_pushedParties.Pop());
			// One event with a null member stands for the whole restored party; the selection is
			// not touched.
			OnActivePartyMembersChanged.Trigger(null, true);
		}

		void ActiveMembersChanged(GameObject member, bool added)
		{
			OnActivePartyMembersChanged.Trigger(member, added);
		}

		public void NotifyPartyMemberPermanentDeath(GameObject member)
		{
			// Removal comes first, so handlers of the death event find the member already out of
			// the party.
			RemoveFromParty(member);
			OnPartyMemberPermanentDeath.Trigger(member);
		}

		/// <summary>
		/// Clears party state without raising any event; pushed snapshots, topic triggers and the
		/// spotted timer are left as they are.
		/// </summary>
		public void ResetGameState()
		{
			m_members.Clear();
			m_selected.Clear();
			AllTimePartyMembers.Clear();
			m_attitudes.Clear();
			m_pendingConversations.Clear();
			m_pendingAdds.Clear();
			s_enemiesSpotted.Clear();
		}
		#endregion

		#region Selection
		public List<PartyMember> GetSelectedPartyMembers()
		{
			// Prunes destroyed members, then returns the live list itself: a caller that changes
			// it changes the selection without any event.
			m_selected.RemoveAll(m => m == null);
			return m_selected;
		}

		public List<GameObject> GetSelectedPartyMemberGameObjects() { return GetSelectedPartyMembers().Select(m => m.gameObject).ToList(); }

		/// <summary>The selected members keyed by their party order.</summary>
		public SortedList GetSelectedPartyMembersInPriorityOrder()
		{
			// Keys are each member's index in active party order; a selected member that is not
			// active gets key -1 and sorts first, and two such members overwrite each other at
			// that key.
			var list = new SortedList();
			List<PartyMember> order = GetActivePartyMembers().ToList();
			foreach (PartyMember member in GetSelectedPartyMembers()) list[order.IndexOf(member)] = member;
			return list;
		}

		public PartyMember GetHighestPrioritySelectedPartyMember()
		{
			SortedList list = GetSelectedPartyMembersInPriorityOrder();
			// The lowest key, so the earliest in party order.
			return list.Count > 0 ? (PartyMember)list.GetByIndex(0) : null;
		}

		public PartyMember GetClosestSelectedPrimaryMember(Vector3 position) { return GetClosestSelectedPrimaryMember(position, true); }

		/// <summary>Where someone is in stealth, its callers let the others (not primary) be chosen too.</summary>
		public PartyMember GetClosestSelectedPrimaryMember(Vector3 position, bool primaryOnly)
		{
			// With primaryOnly false any selected member may be chosen; null when none qualify.
			return GetSelectedPartyMembers().Where(m => !primaryOnly || m.IsPrimaryPartyMember())
				.OrderBy(m => (m.transform.position - position).sqrMagnitude).FirstOrDefault();
		}

		public Vector3 GetSelectedPartyCenter()
		{
			List<PartyMember> selected = GetSelectedPartyMembers();
			if (selected.Count == 0) return Vector3.zero;
			Vector3 sum = Vector3.zero;
			foreach (PartyMember member in selected) sum += member.transform.position;
			// A plain average: members at (0,0,0) and (2,0,4) give (1,0,2); with nothing selected
			// the zero vector is returned above.
			return sum / selected.Count;
		}

		public bool IsSelectedPartyMember(PartyMember member) { return member != null && m_selected.Contains(member); }
		public bool IsSelectedPartyMember(GameObject member) { return IsSelectedPartyMember(ComponentUtils.GetComponent<PartyMember>(member)); }
		public bool IsPartyMemberSelected() { return GetSelectedPartyMembers().Count > 0; }
		public bool IsPrimaryPartyMemberSelected() { return GetSelectedPartyMembers().Any(m => m.IsPrimaryPartyMember()); }

		public void SelectPartyMember(PartyMember member)
		{
			// Null, already selected and uncontrollable members are skipped, so the event fires
			// only on a real addition.
			if (member == null || m_selected.Contains(member) || !member.IsControllable) return;
			m_selected.Add(member);
			OnAnySelectionChanged.Trigger();
		}

		public void ExclusiveSelectPartyMember(PartyMember member) { ExclusiveSelectPartyMember(member, false); }

		public void ExclusiveSelectPartyMember(PartyMember member, bool focusCamera)
		{
			// The clear raises no event of its own; the event comes from SelectPartyMember, so
			// passing null or an uncontrollable member empties the selection silently.
			m_selected.Clear();
			SelectPartyMember(member);
			if (focusCamera && member != null && CameraControl.Instance != null) CameraControl.Instance.FocusOnObject(member.gameObject, 0.5f);
		}

		public void DeselectPartyMember(PartyMember member)
		{
			if (m_selected.Remove(member)) OnAnySelectionChanged.Trigger();
		}

		public void SelectAllPartyMembers()
		{
			m_selected.Clear();
			// Active controllable members in party order; the event fires even if nothing changed.
			m_selected.AddRange(GetActivePartyMembers().Where(m => m.IsControllable));
			OnAnySelectionChanged.Trigger();
		}

		public void DeselectAllPartyMembers()
		{
			m_selected.Clear();
			OnAnySelectionChanged.Trigger();
		}

		/// <summary>Drops selected members that can no longer be controlled.</summary>
		public void ProcessSelection()
		{
			// One event covers however many members were dropped.
			if (m_selected.RemoveAll(m => m == null || !m.IsControllable) > 0) OnAnySelectionChanged.Trigger();
		}
		#endregion

		#region Formation, stealth and spotting
		/// <summary>Where a member stands in formation around the pivot: primary members in a row behind it, in party order.</summary>
		public Vector3 CalculateFormationPosition(PartyMember member, Vector3 pivot, bool snapToGround)
		{
			return CalculateFormationPositionFromRotation(member, pivot, Quaternion.identity, snapToGround);
		}

		/// <summary>The same turned by the rotation; snapToGround puts the spot on the walkable ground below or above it.</summary>
		public Vector3 CalculateFormationPositionFromRotation(PartyMember member, Vector3 pivot, Quaternion rotation, bool snapToGround = false)
		{
			// The index counts all active members in party order, not only primary ones; a
			// character not in the active party gets 0 and shares the first member's spot.
			int index = Mathf.Max(0, GetActivePartyMembers().ToList().IndexOf(member));
			const float spacing = 1.5f;
			// Rows of three across x, centred on the pivot, each further row 1.5 back along z:
			// index 0 sits at (-1.5,0,0), index 4 at (0,0,-1.5). The rotation turns only the
			// offset, not the pivot.
			Vector3 offset = new Vector3((index % 3 - 1) * spacing, 0f, -(index / 3) * spacing);
			return snapToGround ? GUIHelper.ProjectDownToNav(pivot + rotation * offset) : pivot + rotation * offset;
		}

		static bool IsInStealth(PartyMember member)
		{
			return Stealth.IsInStealthMode(member.gameObject);
		}

		public bool IsAnyPartyMemberInStealth(bool primaryOnly)
		{
			return GetActivePartyMembers().Any(m => (!primaryOnly || m.IsPrimaryPartyMember()) && IsInStealth(m));
		}

		public bool CanPartySeeEnemy() { return s_enemiesSpotted.Any(e => e != null); }

		/// <summary>Pauses when the party first spots an enemy, if that pause is turned on.</summary>
		public void UpdateEnemySpottedAutoPause(GameObject enemy)
		{
			// Fires at most once per three seconds of countdown; the timer runs down only in
			// UpdateEnemySpottedTimer, by Time.deltaTime per call.
			if (m_enemySpottedTimer > 0f) return;
			m_enemySpottedTimer = 3f;
			GameState.AutoPause(AutoPauseOptions.PauseEvent.EnemySpotted, enemy, null);
		}

		public void UpdateEnemySpottedTimer()
		{
			m_enemySpottedTimer = Mathf.Max(0f, m_enemySpottedTimer - Time.deltaTime);
			s_enemiesSpotted.RemoveWhere(e => e == null);
		}

		/// <summary>
		/// A spyglass is an item the party carries whose mods raise the fog reveal radius on equip: the best
		/// one gives the spyglass range. The sea fog bonus is the highest fog reveal bonus of an active
		/// member. No data names spyglasses otherwise, so this reading is chosen here.
		/// </summary>
		public void RecalculateSpyglassRange()
		{
			BestSpyglassItem = null;
			SpyglassRange = 0f;
			foreach (Item item in GetAllPartyItems(true))
			{
				EquippableGameData equippable = item.ItemData as EquippableGameData;
				if (equippable == null || equippable.ItemMods == null) continue;
				// An item's range is the sum of every FogRevealRadiusBonus base value across all
				// its mods, so mods giving 2 and 3 make 5.
				float range = equippable.ItemMods.Where(m => m.StatusEffectsOnEquip != null).SelectMany(m => m.StatusEffectsOnEquip)
					.Where(e => e.StatusEffectType == StatusEffectType.FogRevealRadiusBonus).Sum(e => e.BaseValue);
				// Only a strictly larger sum replaces the best, so on a tie the first item found
				// keeps it, and sums of zero or less are never chosen.
				if (range > SpyglassRange)
				{
					SpyglassRange = range;
					BestSpyglassItem = item;
				}
			}
			SeaFogRangeBonus = 0f;
			foreach (PartyMember member in GetActivePartyMembers())
			{
				CharacterStats stats = member.GetComponent<CharacterStats>();
				// The largest member value, floored at zero.
				if (stats != null) SeaFogRangeBonus = Mathf.Max(SeaFogRangeBonus, stats.FogRevealRadiusBonus);
			}
		}
		#endregion

		#region Items
		IEnumerable<BaseInventory> PartyInventories(bool includeStash)
		{
			// Lazy: active members' inventories in party order, then the player character's stash
			// last when asked for.
			foreach (PartyMember member in GetActivePartyMembers())
				if (member.Inventory != null) yield return member.Inventory;
			if (includeStash && GameState.PlayerCharacter != null)
			{
				StashInventory stash = GameState.PlayerCharacter.GetComponent<StashInventory>();
				if (stash != null) yield return stash;
			}
		}

		/// <summary>
		/// ToList takes a snapshot, so later inventory changes do not alter the returned sequence.
		/// </summary>
		public IEnumerable<Item> GetAllPartyItems(bool includeStash) { return PartyInventories(includeStash).SelectMany(i => i).ToList(); }

		public OnyxInt GetPartyItemCount(ItemGameData item)
		{
			OnyxInt count = 0;
			// The player's inventory counts its stash too.
			foreach (BaseInventory inventory in PartyInventories(false)) count += inventory.GetItemCount(item);
			return count;
		}

		public bool PartyHasItem(ItemGameData item) { return GetPartyItemCount(item) > 0; }
		public bool PartyItemCountAtLeast(ItemGameData item, int count) { return GetPartyItemCount(item) >= count; }

		public Item PartyGetItem(ItemGameData item)
		{
			// Searches the stash too; the first match in member order wins, with the stash last.
			return GetAllPartyItems(true).FirstOrDefault(i => i.ItemData == item);
		}

		/// <summary>Puts the items in the stash (else the first member's pack); what does not fit is lost.</summary>
		public void PartyAddItemsAndDiscard(ItemGameData item, OnyxInt count)
		{
			// The stash is yielded last, so LastOrDefault picks it when present; without one it
			// picks the last active member's inventory, and with neither nothing is added.
			BaseInventory inventory = PartyInventories(true).LastOrDefault();
			if (inventory != null) inventory.AddItemsDiscardLeftovers(item, count, false);
		}

		public void PartyDestroyItems(ItemGameData item, int count, bool includeEquipped)
		{
			OnyxInt remaining = count;
			foreach (BaseInventory inventory in PartyInventories(true))
			{
				if (remaining <= 0) break;
				// Each inventory returns how many are still to destroy: asking for 3 when the
				// first member holds 1 passes 2 on. Members go before the stash, and the loop
				// stops once none remain.
				remaining = inventory.DestroyItems(item, remaining);
			}
		}

		public void NotifyPartyAcquiredItem(Item item) { OnPartyAcquiredItem.Trigger(item); }
		public void NotifyPartyLostItem(Item item) { }

		/// <summary>Whether an active member has the ability, or the talent.</summary>
		public bool PartyHasAbility(ProgressionUnlockableGameData ability)
		{
			return GetActivePartyMembers().Any(m =>
			{
				CharacterStats stats = m.GetComponent<CharacterStats>();
				if (stats == null) return false;
				// Talents are checked as talents; other data is cast to GenericAbilityGameData,
				// which gives null for a type that is neither.
				GenericTalentGameData talent = ability as GenericTalentGameData;
				return talent != null ? stats.HasTalent(talent) : stats.HasAbility(ability as GenericAbilityGameData);
			});
		}
		#endregion

		#region Experience, health and behaviour
		/// <summary>The experience the whole party receives for an award of xp: each active primary member gets it.</summary>
		public int GetSumTotalXPAssignedToParty(int xp) { return xp * GetActivePrimaryPartyMembers().Count; }

		/// <summary>The form that names its flag for an award taken as the designer wrote it (as evenly).</summary>
		public void AssignXPToParty(int xp, ExperienceBreakdown summary, bool believeDirectorsNotes) { AssignXPToParty(xp, believeDirectorsNotes, summary); }

		/// <summary>
		/// Every active primary member receives the full xp rather than a share, so four members
		/// given 100 make the 400 GetSumTotalXPAssignedToParty reports; members without
		/// CharacterStats get nothing.
		/// </summary>
		public void AssignXPToParty(int xp, bool evenly = true, ExperienceBreakdown breakdown = null)
		{
			foreach (PartyMember member in GetActivePrimaryPartyMembers())
			{
				CharacterStats stats = member.GetComponent<CharacterStats>();
				if (stats != null) stats.AddExperience(xp);
			}
		}

		public void HealParty()
		{
			// Only active members are healed, each to its own MaxHealth.
			foreach (PartyMember member in GetActivePartyMembers())
				if (member.Health != null) member.Health.SetCurrentHealth(member.Health.MaxHealth);
		}

		public void PartyResetPerEncounter()
		{
			foreach (PartyMember member in GetActivePartyMembers())
			{
				CharacterStats stats = member.GetComponent<CharacterStats>();
				if (stats == null) continue;
				stats.ResetSpellCastCounts();
				stats.ResetEmpower();
			}
		}

		public void PartyPopAllBehaviors(bool immediate)
		{
			foreach (PartyMember member in GetActivePartyMembers())
				if (member.AIController != null) member.AIController.SafePopAllBehaviors(immediate);
		}
		#endregion

		#region Relationships
		/// <summary>Each companion's attitude (to the player and to the other companions), made when it joins the party.</summary>
		public CompanionAttitude Attitude(CompanionGameData companion)
		{
			CompanionAttitude attitude;
			return companion != null && m_attitudes.TryGetValue(companion, out attitude) ? attitude : null;
		}

		public int GetRelationshipValue(CompanionGameData from, CompanionGameData to)
		{
			CompanionAttitude a = Attitude(from);
			// Zero when either side is missing or the source companion has no attitude.
			return a != null && to != null ? a.GetRelationshipValue(to) : 0;
		}

		public int GetPlayerRelationshipValue(CompanionGameData companion)
		{
			CompanionAttitude a = Attitude(companion);
			return a != null ? a.GetPlayerRelationshipValue() : 0;
		}

		public RelationshipThreshold GetRelationship(CompanionGameData from, CompanionGameData to) { return CompanionManager.GetRelationshipFromValue(GetRelationshipValue(from, to)); }
		public RelationshipThreshold GetPlayerRelationship(CompanionGameData companion) { return CompanionManager.GetRelationshipFromValue(GetPlayerRelationshipValue(companion)); }

		public List<RelationshipHistoryNode> GetRelationshipHistory(CompanionGameData from, CompanionGameData to)
		{
			CompanionAttitude a = Attitude(from);
			// Never null, so callers can iterate the result directly.
			return (a != null && to != null ? a.GetRelationshipHistory(to) : null) ?? new List<RelationshipHistoryNode>();
		}

		public List<RelationshipHistoryNode> GetPlayerRelationshipHistory(CompanionGameData companion)
		{
			CompanionAttitude a = Attitude(companion);
			return a != null ? a.GetPlayerRelationshipHistory() : new List<RelationshipHistoryNode>();
		}

		/// <summary>Companions' reactions to the topics of the conversation line shown. No file of the game raises a topic yet, so it stays empty.</summary>
		public List<CompanionTopicTriggerEvent> GetTopicTriggers() { return m_topicTriggers; }

		/// <summary>The speaker's conversation for reaching the threshold towards the other companion waits its turn.</summary>
		public void AddPendingCompanionConversation(Guid speaker, CompanionGameData companion, RelationshipThreshold threshold)
		{
			// Queued in call order with no duplicate check; TriggerPendingConversations takes them
			// from the front.
			m_pendingConversations.Add(new CompanionConversation { CompanionID = speaker, OtherCompanion = companion, Relationship = threshold });
		}

		public void AddPendingPlayerCompanionConversation(Guid speaker, RelationshipThreshold threshold)
		{
			m_pendingConversations.Add(new CompanionConversation { CompanionID = speaker, IsPlayer = true, Relationship = threshold });
		}

		/// <summary>When no conversation runs, starts the first waiting relationship conversation; the next starts when that one closes.</summary>
		public void TriggerPendingConversations()
		{
			// Nothing starts while IsConversationOrSIRunning is true, leaving the queue for a
			// later call.
			if (ConversationManager.Instance == null || ConversationManager.Instance.IsConversationOrSIRunning()) return;
			while (m_pendingConversations.Count > 0)
			{
				CompanionConversation pending = m_pendingConversations[0];
				// Each entry leaves the queue before it is tried, so one that cannot start is
				// discarded, not retried.
				m_pendingConversations.RemoveAt(0);
				CompanionGameData speaker = CompanionManager.GetCompanionData(pending.CompanionID);
				if (DataObject.IsNullOrEmpty(speaker)) continue;
				ThresholdInfo info = null;
				// The threshold value is used as an index into the speaker's threshold arrays.
				if (pending.IsPlayer) info = speaker.PlayerRelationship[(int)pending.Relationship];
				else
					foreach (CompanionThresholdInfo other in speaker.CompanionRelationships)
						if (other.Companion == pending.OtherCompanion) info = other.RelationshipThresholds[(int)pending.Relationship];
				if (info == null || info.Conversation.IsEmpty()) continue;
				ConversationManager.Instance.StartConversation(info.Conversation.ID, info.Node, InstanceID.GetObjectByID(pending.CompanionID), false);
				// At most one conversation starts per call.
				return;
			}
		}
		#endregion

		#region Persistence
		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		/// <summary>Each loaded member's data, linked to its member by its own PostLoad, is handed to that member, as AddToParty does.</summary>
		public void PostLoad()
		{
			// Relinks each member's component to its record, since Load builds new record objects.
			foreach (PartyMemberData data in m_members)
				if (data.PartyMemberReference != null) data.PartyMemberReference.PartyMemberData = data;
		}

		public void Save(BinaryWriter writer)
		{
			// Written in the order Load reads: members, all-time guids, attitudes, pending
			// conversations.
			writer.WriteInt(m_members.Count);
			foreach (PartyMemberData data in m_members) data.Save(writer);
			writer.WriteInt(AllTimePartyMembers.Count);
			foreach (Guid id in AllTimePartyMembers) writer.WriteGuid(id);
			// Attitudes go in dictionary order; Load rekeys them by each attitude's Companion, so
			// that order does not matter.
			SaveList(writer, m_attitudes.Values.ToList());
			SaveList(writer, m_pendingConversations);
		}

		/// <summary>The count, then each object's save version, type and data, as CompanionAttitude saves its relationships.</summary>
		static void SaveList<T>(BinaryWriter writer, List<T> list) where T : IPersistentData
		{
			writer.WriteInt(list.Count);
			foreach (T item in list)
			{
				writer.WriteInt(item.GetSaveVersion());
				// The type guid lets LoadList create the concrete type; the version precedes it,
				// matching LoadList's read order.
				writer.WriteGuid(item.GetTypeID());
				item.PreSave();
				item.Save(writer);
			}
		}

		static List<T> LoadList<T>(BinaryReader reader) where T : IPersistentData
		{
			var list = new List<T>();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i)
			{
				int version = reader.ReadInt();
				// Creates each object from its saved type guid through Activator, so every saved
				// type needs a public parameterless constructor.
				T item = (T)Activator.CreateInstance(SaveLoadManager.GetObjectTypeForIPersistentGuid(reader.ReadGuid()));
				item.Load(reader, version);
				list.Add(item);
			}
			return list;
		}

		public void Load(BinaryReader reader, int version)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			m_members.Clear();
			int count = reader.ReadInt();
			for (int i = 0; i < count; ++i)
			{
				var data = new PartyMemberData();
				// Records carry no version of their own in the save, so each loads with the
				// current PartyMemberData.SaveVersion.
				data.Load(reader, PartyMemberData.SaveVersion);
				m_members.Add(data);
			}
			AllTimePartyMembers.Clear();
			count = reader.ReadInt();
			for (int i = 0; i < count; ++i) AllTimePartyMembers.Add(reader.ReadGuid());
			m_attitudes.Clear();
			// If two attitudes share a Companion, the later replaces the earlier.
			foreach (CompanionAttitude attitude in LoadList<CompanionAttitude>(reader)) m_attitudes[attitude.Companion] = attitude;
			m_pendingConversations.Clear();
			m_pendingConversations.AddRange(LoadList<CompanionConversation>(reader));
		}

		public void SaveJson(StringBuilder writer)
		{
			// Only the members go into JSON; attitudes, all-time members and pending conversations
			// do not.
			writer.WriteJsonArrayBegin("Members");
			for (int i = 0; i < m_members.Count; ++i)
			{
				if (i > 0) writer.WriteJsonComma();
				writer.WriteJsonObjectBegin();
				m_members[i].SaveJson(writer);
				writer.WriteJsonObjectEnd();
			}
			writer.WriteJsonArrayEnd();
		}

		public void LoadJson(JsonTextReader reader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
			m_members.Clear();
			// Tokens before the first member object are skipped, each StartObject is handed to
			// PartyMemberData.LoadJson, and the first EndArray met ends the read.
			while (reader.Read())
			{
				if (reader.TokenType == JsonToken.StartObject)
				{
					var data = new PartyMemberData();
					data.LoadJson(reader);
					m_members.Add(data);
				}
				else if (reader.TokenType == JsonToken.EndArray) break;
			}
		}
		#endregion
	}
}
