/*
 * The crafting window: recipes of the place where the party crafts (ForLocation), the selected
 * recipe's requirements for RecipeAmount copies, and crafting it (the craft button). NeedsRecache is set when the
 * party's inventory changed, so the recipe list refreshes the next frame. A crafted recipe is
 * raised through OnRecipeCrafted. GetRecipeFailReasonDescription explains why a recipe can't be
 * made.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICraftingManager : UISingletonHudWindow<UICraftingManager>, ISelectAnObjectMutable<RecipeData>, ICraftingWindow
	{
		public UICraftingManager()
		{
			WindowType = Game.GameData.WindowType.Crafting;
		}

		public UICraftingRecipeList RecipeList;
		public UIMultiSpriteImageButton CraftButton;
		public Color ColorInvalid = new Color(0.7f, 0.15f, 0.1f, 1f);

		private readonly OnyxEvent m_onRecipeCrafted = new OnyxEvent();
		private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
		private RecipeData m_selected;

		public OnyxEvent OnRecipeCrafted { get { return m_onRecipeCrafted; } }
		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		public CraftingLocation ForLocation { get; private set; }
		public int RecipeAmount { get; set; } = 1;
		public bool NeedsRecache { get; set; }

		public RecipeData SelectedObject
		{
			get { return m_selected; }
			set
			{
				m_selected = value;
				RecipeAmount = 1;
				m_onSelectedObjectChanged.Trigger();
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			CraftButton.onClick += OnCraft;
		}

		/// Crafts RecipeAmount copies of the selected recipe, each paying its cost and ingredients; stops at the first that
		/// can't be made.
		private void OnCraft(GameObject sender)
		{
			if (SelectedObject == null)
				return;
			RecipeData.WhyCannotCreate reason;
			for (int i = 0; i < RecipeAmount; i++)
				if (!SelectedObject.Create(ForLocation, out reason))
				{
					Console.AddMessage(GetRecipeFailReasonDescription(reason, SelectedObject, RecipeAmount, null));
					break;
				}
			OnRecipeCrafted.Trigger();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			if (NeedsRecache && WindowActive())
			{
				NeedsRecache = false;
				if (RecipeList)
				{
					RecipeList.TreeList.Load(new CraftingTreeListRecipes());
					RecipeList.TreeList.RootItem.ContractChildren();
				}
				m_onSelectedObjectChanged.Trigger();
			}
		}

		protected override bool Hide(bool forced)
		{
			ForLocation = CraftingLocation.None;
			return base.Hide(forced);
		}

		public static string GetRecipeFailReasonDescription(RecipeData.WhyCannotCreate why, RecipeData recipe, int quantity, Item target)
		{
			if (!string.IsNullOrEmpty(why.Details))
				return why.Details;
			return why.Reason == RecipeData.WhyCannotCreateReason.None ? string.Empty : why.Reason.ToString();
		}
	}
}
