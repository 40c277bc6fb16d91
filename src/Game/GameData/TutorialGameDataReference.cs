/*
 * Serializable reference that resolves its ID to a TutorialGameData the first time it is read and
 * caches it in m_data. TutorialComponent performs the same null check as Data, and every tutorial
 * value below reads through it, so reading any value resolves the reference. The result is never
 * null, because a failed lookup stores TutorialGameData.Empty.
 */
namespace Game.GameData
{
   using System;
   using OEIFormats.FlowCharts;
   using UnityEngine;

   [Serializable]
   public class TutorialGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      /// <summary>
      /// Lets the base class obtain the object through the lazy Data path.
      /// </summary>
      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TutorialGameData m_data;
      public TutorialGameData Data
      {
         get
         {
            if (m_data != null)
               return m_data;

            AssignReference();
            return m_data;
         }
      }

      public override void AssignReference()
      {
         base.AssignReference();
         m_data = ResourceManager.GetGameDataObject(ID) as TutorialGameData;

         
         // Reached for an unknown ID or an object of another type, since the as cast gives null
         // for both. Only in play mode is the ID then reset to Guid.Empty, so editor data keeps
         // the stored ID.
         if (m_data == null)
         {
            m_data = TutorialGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public TutorialComponent TutorialComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TutorialComponent;


            AssignReference();
            return m_data.TutorialComponent;
         }
      }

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

      /// <summary>
      /// Written fully qualified although the namespace is imported; it is the same
      /// ConditionalExpression type that TutorialGameData exposes.
      /// </summary>
      public OEIFormats.FlowCharts.ConditionalExpression Conditionals
      {
         get
         {
             return this.TutorialComponent.Conditionals;
         }
      }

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

      

      /// <summary>
      /// Holds one entry, matching TutorialGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("74c21e35-cb1c-47da-8f3f-4baf0062d745"), 
};
   }
}
