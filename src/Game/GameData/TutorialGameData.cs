/*
 * Game-data object for a tutorial entry. Its title, Display and Triggers arrays, conditions,
 * category, flags and following tutorial are all forwarded from one TutorialComponent.
 * AssignComponentLinks sets that component and must run before any forwarding member is used.
 * Through ITreeListContent, a tutorial appears in a UI tree under its title.
 */
namespace Game.GameData
{
   using System;
   using Game.UI;
   using OEIFormats.FlowCharts;
   using Onyx;

   public class TutorialGameData : GameDataObject, ITreeListContent
   {
      public const string DataTypeID = "74c21e35-cb1c-47da-8f3f-4baf0062d745";
      public const string BundleName = "gui";

      #region GameDataObject Members

      private static TutorialGameData s_empty;
      /// <summary>
      /// Built on first use and initialized with InitEmptyGameDataObject; every later call gets the
      /// same instance.
      /// </summary>
      public static TutorialGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TutorialGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TutorialComponent TutorialComponent
      {
         get;
         private set; 
      }

      
      /// <summary>
      /// Title is an int; the text comes from the GetTitle overloads.
      /// </summary>
      public int Title
      {
         get
         {
            return this.TutorialComponent.Title;
         }
      }

      public string GetTitle()
      {
         return this.TutorialComponent.GetTitle();
      }

      public string GetTitle(Gender gender)
      {
         return this.TutorialComponent.GetTitle(gender);
      }


      public TutorialDisplay[] Display
      {
         get
         {
             return this.TutorialComponent.Display;
         }
      }

      public TutorialTrigger[] Triggers
      {
         get
         {
            return this.TutorialComponent.Triggers;
         }
      }

      public ConditionalExpression Conditionals
      {
         get
         {
             return this.TutorialComponent.Conditionals;
         }
      }

      /// <summary>
      /// Both this object and FollowedByID come from the component; this class does not derive one
      /// from the other.
      /// </summary>
      public TutorialGameData FollowedBy
      {
         get
         {
             return this.TutorialComponent.FollowedBy;
         }
      }

      public Guid FollowedByID
      {
         get
         {
            return this.TutorialComponent.FollowedByID;
         }
      }

      public bool Soft
      {
         get
         {
             return this.TutorialComponent.Soft;
         }
      }

      public bool ShowEvenIfDisabled
      {
         get
         {
             return this.TutorialComponent.ShowEvenIfDisabled;
         }
      }

      public TutorialCategoryEnum Category
      {
         get
         {
             return this.TutorialComponent.Category;
         }
      }

      public bool IgnoreAntiSpamTimer
      {
         get
         {
             return this.TutorialComponent.IgnoreAntiSpamTimer;
         }
      }

      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         // When no TutorialComponent is attached, TutorialComponent.Empty is used, so the getters
         // never read null.
         this.TutorialComponent = GetComponent(typeof(TutorialComponent)) as TutorialComponent;
         if (this.TutorialComponent == null)
            this.TutorialComponent = Game.GameData.TutorialComponent.Empty;
      }

      #endregion

      #region ITreeListContent Members

      /// <summary>
      /// Uses the ungendered title as the tree label.
      /// </summary>
      public string GetTreeListDisplayName()
      {
         return this.GetTitle();
      }

      public void LoadTreeListChildren(UITreeListItem intoItem)
      {
         
      }

      #endregion
   }
}
