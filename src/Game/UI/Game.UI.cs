/*
 * UI enums and contracts: ability bar buttons, access levels, atlas kinds, cast status and
 * character creation fields, plus interfaces for selection, subcontroller navigation, layout and
 * widgets. The component interfaces build on Onyx's IMonoBehaviour, so a Unity component can
 * implement them. Layout runs on dependency flags. A component declares the Position or Size
 * changes it listens for and repositions itself. Given the incoming flags, it then returns the
 * flags it passes on.
 */
using System;
using System.Collections.ObjectModel;
using Onyx;
using UnityEngine;
namespace Game.UI
{
	public enum AbilityBarButtonType
	{
		TalkTo,
		QuickItem,
		CastAbility,
		EditGrimoire,
		SubmenuSpells,
		WeaponSet,
		SubmenuWeaponSets,
		Empty,
		SubmenuHotkeys,
		SubmenuAIState,
		SubmenuItems,
		ReadOnlyAbility,
		SubmenuClassPoolAbilities,
		SubmenuChants,
		Empower,
		EditChants,
		Grimoire,
		RetargetAbility,
		SubmenuModalGroup,
		TalkToItem,
		Crafting,
		Enchanting,
		AIState
	}

	public enum AccessLevel
	{
		InCombat,
		InField,
		Rest,
		Nil
	}

	public enum AtlasType
	{
		None,
		FreeWorldMap,
		WorldMapStampOutlines,
		Ship,
		Common
	}

	public enum AttributeRecommendationLevel
	{
		None,
		Silver,
		Gold
	}

	public enum BiographyMode
	{
		Biography,
		Visions,
		None
	}

	public enum CanCastStatus
	{
		Valid,
		Invalid,
		SoftInvalidNoLineOfSight,
		SoftInvalidOutOfRange,
		HardInvalidOutOfRange
	}

	/// <summary>
	/// Each member is its own power of two, so values combine with bitwise OR; for example, Race |
	/// Class = 6.
	/// </summary>
	[Flags]
	public enum CharacterCreationValueType
	{
		Gender = 1,
		Class = 2,
		Race = 4,
		Subrace = 8,
		Culture = 16,
		Background = 32,
		BodyType = 64,
		Voice = 128,
		Ability = 256,
		Attribute = 512,
		Color = 1024,
		BodyPart = 2048,
		Portrait = 4096,
		Name = 8192,
		Skill = 16384,
		Subclass = 32768,
		CustomizationCategory = 65536,
		Personality = 131072,
		AnimalCompanionName = 262144,
		/// <summary>
		/// All is 2^19 - 1 = 524287, with every bit from Gender (1) through AnimalCompanionName
		/// (262144) set. A new member would take 524288, and All would need that bit too.
		/// </summary>
		All = 524287,
		None = 0
	}

	/// <summary>
	/// Count is 2, the number of members before it. DependencyTypeFlags encodes the same Position
	/// and Size as the bits 1 and 2.
	/// </summary>
	public enum DependencyType
	{
		Position,
		Size,
		Count
	}

	/// <summary>
	/// Position | Size is 3, meaning both kinds of dependency.
	/// </summary>
	[Flags]
	public enum DependencyTypeFlags
	{
		Position = 1,
		Size = 2,
		None = 0
	}

	public enum DynamicAtlasType
	{
		SpellAbilityIcons,
		ItemIcons
	}

	public interface IAdvancedModeCapable
	{
		bool IsAdvancedMode { get; }
	}

	public interface IAreaMapWindow
	{
		Vector3 WorldToUiPosition(Vector3 worldPosition);
	}

	public interface IBaseConversationWindow
	{
		bool AreResultsComplete { get; }

		FlowChartPlayer GetFlowChartPlayer();

		void Continue();

		void End();

		void AdvancePlayerResponse(int nodeId);

		bool HasProceduralNode();
	}

	public interface ICityMapLocation
	{
		Vector2 GetLocalPosition();

		ReadOnlyCollection<UICityMapLink> GetOutboundLinks();

		bool IsLocked { get; }
	}

	public interface IModel
	{
		int ID { get; }

		string ImageName { get; }

		Texture2D Image { get; set; }
	}

	public interface IMultiselectCharacters : ISelectAnObject<CharacterStats>, IMonoBehaviour
	{
		CharacterStats[] MultiselectedCharacters { get; }
	}

	public interface IParentDependentBehaviour
	{
		void FindParent();
	}

	/// <summary>
	/// Redeclares SelectedObject with new to add a setter. A single public get/set property in a
	/// class satisfies both interfaces. Because T is a setter input here, this interface cannot be
	/// covariant like ISelectAnObject.
	/// </summary>
	public interface ISelectAnObjectMutable<T> : ISelectAnObject<T>, IMonoBehaviour
	{
		new T SelectedObject { get; set; }
	}

	/// <summary>
	/// out T makes the interface covariant: an ISelectAnObject&lt;Derived&gt; can be used where an
	/// ISelectAnObject&lt;Base&gt; is expected.
	/// </summary>
	public interface ISelectAnObject<out T> : IMonoBehaviour
	{
		T SelectedObject { get; }

		OnyxEvent OnSelectedObjectChanged { get; }
	}

	public interface ISubcontroller
	{
		bool TryGetNext(out ISubcontroller nextSubController);

		void Show();

		void Hide();
	}

	internal interface ISubcontrollerManager
	{
		bool MoveNext();

		bool HasNext();

		bool MovePrevious();

		bool HasPrevious();

		ISubcontroller GetCurrentController();

		bool MoveTo(ISubcontroller newController);
	}

	public interface IUIContainer : IUILayoutComponent, IMonoBehaviour
	{
		Bounds GetBounds();
	}

	public interface IUILayoutComponent : IMonoBehaviour
	{
		bool IsLayout { get; }

		DependencyTypeFlags IListenFor { get; }

		void Reposition();

		DependencyTypeFlags GetOutgoingFlags(DependencyTypeFlags incomingTypes);

		UILayoutData GetUILayoutData();
	}

	public interface IUIText
	{
		string text { get; set; }

		Color color { get; set; }

		float alpha { get; set; }

		int lineWidth { get; set; }

		event Action<string> OnChanged;
	}

	public interface IUIWidget : IMonoBehaviour, IUILayoutComponent
	{
		UIBoundsParent ContainedBy { get; }

		Color color { get; set; }

		float alpha { get; set; }

		Vector2 GetRelativeSize();

		Vector2 GetOffset();

		Transform ToWorld();

		Vector4 GetPadding();

		IUIWidgetPivot UIPivot { get; set; }

		int depth { get; set; }
	}

	public enum PartyInventoryType
	{
		Party,
		Stash,
		Crafting
	}

	public enum PickpocketType
	{
		None,
		Pickpocket,
		ReversePickpocket
	}

	public enum ShipAccessLevel
	{
		InCombat,
		AtSea,
		Anchored,
		Docked,
		DockedAtShipyard
	}

	public enum ShipFlagSpriteType
	{
		Large,
		Small,
		Combat
	}

	public enum StatusEffectCategoryType
	{
		None,
		Friendly,
		Hostile,
		Injury
	}

	public enum TooltipType
	{
		Ability,
		ActionBar,
		CombatLogVerbose,
		LockedDoor,
		SkillAssist
	}

	public enum TreeNodeAlignment
	{
		CenteredSnapped,
		Centered
	}

	public enum UIConversationStyle
	{
		Conversation,
		ScriptedInteraction
	}

	public enum UICustomLayoutType
	{
		Center,
		Left,
		Right
	}

	public enum UIStorePageType
	{
		Inn,
		Recruit,
		Store,
		Respec,
		CrewRecruit,
		PetSacrifice,
		PetMelding
	}
}
