/*
 * Status-effect game data whose extra values, the state name object and its ID, come from a
 * TransitionOVSEffectComponent. AssignComponentLinks runs the status-effect linking first and then
 * sets that component, so linking must happen before StateName or StateNameID is read.
 */
namespace Game.GameData
{
   using System;
   using Onyx;
   
   public class TransitionOVSEffectGameData : StatusEffectGameData
   {
      public const string DataTypeID = "08fa4a9c-7238-466e-bd5d-b7af55a73927";
      public const string BundleName = "statuseffects";

      #region GameDataObject Members

      private static TransitionOVSEffectGameData s_empty;
      /// <summary>
      /// Lazily created single placeholder, initialized through InitEmptyGameDataObject.
      /// </summary>
      public static TransitionOVSEffectGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TransitionOVSEffectGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TransitionOVSEffectComponent TransitionOVSEffectComponent
      {
         get;
         private set; 
      }

      
      public VisualStateNameGameData StateName
      {
         get
         {
            return this.TransitionOVSEffectComponent.StateName;
         }
      }

      public Guid StateNameID
      {
         get
         {
            return this.TransitionOVSEffectComponent.StateNameID;
         }
      }

      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         this.TransitionOVSEffectComponent = GetComponent(typeof(TransitionOVSEffectComponent)) as TransitionOVSEffectComponent;
         // Falls back to TransitionOVSEffectComponent.Empty when the object has no such component,
         // which keeps the forwarding getters off null.
         if (this.TransitionOVSEffectComponent == null)
            this.TransitionOVSEffectComponent = Game.GameData.TransitionOVSEffectComponent.Empty;
      }

      #endregion
   }
}
