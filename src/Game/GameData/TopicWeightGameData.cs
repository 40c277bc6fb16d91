/*
 * Game-data object holding one integer Value, forwarded from its TopicWeightComponent.
 * AssignComponentLinks sets that component, falling back to TopicWeightComponent.Empty when none
 * is attached, and must run before Value is read.
 */
namespace Game.GameData
{
   using Game.UI;
   using Onyx;
   using UnityEngine;
   
   public class TopicWeightGameData : GameDataObject
   {
      public const string DataTypeID = "570b2b3c-c44a-427c-832f-4ee47551ec0f";
      public const string BundleName = "characters";

      #region GameDataObject Members

      private static TopicWeightGameData s_empty;
      /// <summary>
      /// Shared placeholder built once on first access and prepared by InitEmptyGameDataObject.
      /// </summary>
      public static TopicWeightGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TopicWeightGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TopicWeightComponent TopicWeightComponent
      {
         get;
         private set; 
      }

      
      public int Value
      {
         get
         {
            return this.TopicWeightComponent.Value;
         }
      }


      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         // Base links are assigned first. The component is looked up by type, and the cast yields
         // null if the match is not a TopicWeightComponent.
         this.TopicWeightComponent = GetComponent(typeof(TopicWeightComponent)) as TopicWeightComponent;
         if (this.TopicWeightComponent == null)
            this.TopicWeightComponent = Game.GameData.TopicWeightComponent.Empty;
      }

      #endregion
   }
}
