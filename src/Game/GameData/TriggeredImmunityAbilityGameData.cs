/*
 * Generic ability data extended with one float, EnduranceTrigger, forwarded from a
 * TriggeredImmunityAbilityComponent. AssignComponentLinks links the generic ability components
 * first and then this one, and it must run before EnduranceTrigger is read.
 */
namespace Game.GameData
{
   using Onyx;
   
   public class TriggeredImmunityAbilityGameData : GenericAbilityGameData
   {
      public const string DataTypeID = "e6dae364-fd25-4b11-a6bd-15110a458c02";
      public const string BundleName = "abilities";

      #region GameDataObject Members

      private static TriggeredImmunityAbilityGameData s_empty;
      /// <summary>
      /// Single placeholder instance, built on first access via InitEmptyGameDataObject.
      /// </summary>
      public static TriggeredImmunityAbilityGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TriggeredImmunityAbilityGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TriggeredImmunityAbilityComponent TriggeredImmunityAbilityComponent
      {
         get;
         private set; 
      }

      
      public float EnduranceTrigger
      {
         get
         {
            return this.TriggeredImmunityAbilityComponent.EnduranceTrigger;
         }
      }

      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         this.TriggeredImmunityAbilityComponent = GetComponent(typeof(TriggeredImmunityAbilityComponent)) as TriggeredImmunityAbilityComponent;
         // With no matching component attached, TriggeredImmunityAbilityComponent.Empty is used,
         // so EnduranceTrigger still has a component to read.
         if (this.TriggeredImmunityAbilityComponent == null)
            this.TriggeredImmunityAbilityComponent = Game.GameData.TriggeredImmunityAbilityComponent.Empty;
      }

      #endregion
   }
}
