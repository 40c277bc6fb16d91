/*
 * Audio event list for usable objects that adds a used-event name and an unload-bank delay, taken
 * from a UsableAudioEventListComponent, to the base AudioEventListGameData.
 * TrapAudioEventListGameData builds on it, and its linking runs this class's AssignComponentLinks
 * first.
 */
namespace Game.GameData
{
   using Onyx;
   
   public class UsableAudioEventListGameData : AudioEventListGameData
   {
      public const string DataTypeID = "4bce6685-5826-4801-9555-c8cfd34ba257";
      public const string BundleName = "audio";

      #region GameDataObject Members

      private static UsableAudioEventListGameData s_empty;
      /// <summary>
      /// Lazily created single placeholder, prepared by InitEmptyGameDataObject.
      /// </summary>
      public static UsableAudioEventListGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new UsableAudioEventListGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public UsableAudioEventListComponent UsableAudioEventListComponent
      {
         get;
         private set; 
      }

      
      public string UsedAudioEvent
      {
         get
         {
             return this.UsableAudioEventListComponent.UsedAudioEvent;
         }
      }

      public float UnloadBankDelay
      {
         get
         {
             return this.UsableAudioEventListComponent.UnloadBankDelay;
         }
      }

      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         // Base list links are set first. If no usable component is attached,
         // UsableAudioEventListComponent.Empty is used, so both getters always have a component
         // once linking has run.
         this.UsableAudioEventListComponent = GetComponent(typeof(UsableAudioEventListComponent)) as UsableAudioEventListComponent;
         if (this.UsableAudioEventListComponent == null)
            this.UsableAudioEventListComponent = Game.GameData.UsableAudioEventListComponent.Empty;
      }

      #endregion
   }
}
