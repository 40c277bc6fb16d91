/*
 * Audio event list for traps that adds triggered, disarmed and disarm-fail event names on top of
 * the usable-object audio list it derives from. The names come from a TrapAudioEventListComponent
 * that AssignComponentLinks sets, so linking must run before they are read.
 */
namespace Game.GameData
{
   using Onyx;
   
   public class TrapAudioEventListGameData : UsableAudioEventListGameData
   {
      public const string DataTypeID = "902c1ef3-2ecf-4d7a-aee8-1dbba96ae027";
      public const string BundleName = "audio";

      #region GameDataObject Members

      private static TrapAudioEventListGameData s_empty;
      /// <summary>
      /// Created once on first access and prepared with InitEmptyGameDataObject.
      /// </summary>
      public static TrapAudioEventListGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TrapAudioEventListGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TrapAudioEventListComponent TrapAudioEventListComponent
      {
         get;
         private set; 
      }

      
      public string TriggeredAudioEvent
      {
         get
         {
             return this.TrapAudioEventListComponent.TriggeredAudioEvent;
         }
      }

      public string DisarmedAudioEvent
      {
         get
         {
             return this.TrapAudioEventListComponent.DisarmedAudioEvent;
         }
      }

      public string DisarmFailAudioEvent
      {
         get
         {
             return this.TrapAudioEventListComponent.DisarmFailAudioEvent;
         }
      }

      public override void AssignComponentLinks()
      {
         // Runs UsableAudioEventListGameData.AssignComponentLinks first, which links its own
         // component after its own base linking. Only then does this class add its component or
         // fall back to TrapAudioEventListComponent.Empty.
         base.AssignComponentLinks();

         this.TrapAudioEventListComponent = GetComponent(typeof(TrapAudioEventListComponent)) as TrapAudioEventListComponent;
         if (this.TrapAudioEventListComponent == null)
            this.TrapAudioEventListComponent = Game.GameData.TrapAudioEventListComponent.Empty;
      }

      #endregion
   }
}
