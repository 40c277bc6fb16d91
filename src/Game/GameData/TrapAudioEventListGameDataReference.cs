/*
 * Serializable reference that lazily resolves its ID to a TrapAudioEventListGameData and caches it
 * in m_data. It exposes the component from each level of that class chain (trap, usable and base
 * audio list), and each getter resolves first when m_data is null. The three event names read
 * through the trap component. A failed lookup leaves TrapAudioEventListGameData.Empty, so the
 * getters never see null data.
 */
namespace Game.GameData
{
   using System;
   using UnityEngine;

   [Serializable]
   public class TrapAudioEventListGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TrapAudioEventListGameData m_data;
      public TrapAudioEventListGameData Data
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
         m_data = ResourceManager.GetGameDataObject(ID) as TrapAudioEventListGameData;

         
         // Covers both an unknown ID and an object that is not trap audio data. The ID is reset to
         // Guid.Empty only while playing.
         if (m_data == null)
         {
            m_data = TrapAudioEventListGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public TrapAudioEventListComponent TrapAudioEventListComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TrapAudioEventListComponent;


            AssignReference();
            return m_data.TrapAudioEventListComponent;
         }
      }

      /// <summary>
      /// Comes from UsableAudioEventListGameData, the direct base of the resolved object.
      /// </summary>
      public UsableAudioEventListComponent UsableAudioEventListComponent
      {
         get
         {
            if (m_data != null)
               return m_data.UsableAudioEventListComponent;


            AssignReference();
            return m_data.UsableAudioEventListComponent;
         }
      }

      /// <summary>
      /// A member of the audio list base class, reached through the resolved object.
      /// </summary>
      public AudioEventListComponent AudioEventListComponent
      {
         get
         {
            if (m_data != null)
               return m_data.AudioEventListComponent;


            AssignReference();
            return m_data.AudioEventListComponent;
         }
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

      

      /// <summary>
      /// Holds a single ID, the same as TrapAudioEventListGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("902c1ef3-2ecf-4d7a-aee8-1dbba96ae027"), 
};
   }
}
