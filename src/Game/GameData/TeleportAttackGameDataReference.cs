/*
 * Resolves a serialized game-data ID to a TeleportAttackGameData on first use and caches it in
 * m_data. Data, both component properties and the implicit conversion share one lazy path. A null
 * m_data triggers AssignReference, which always leaves m_data set, falling back to
 * TeleportAttackGameData.Empty. SkipRaycast and Retreating read through TeleportAttackComponent,
 * so they resolve the reference too.
 */
namespace Game.GameData
{
   using System;
   using UnityEngine;

   [Serializable]
   public class TeleportAttackGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TeleportAttackGameData m_data;
      public TeleportAttackGameData Data
      {
         get
         {
            if (m_data != null)
               return m_data;

            AssignReference();
            return m_data;
         }
      }

      public static implicit operator TeleportAttackGameData(TeleportAttackGameDataReference reference)
      {
         return reference.Data;
      }

      public override void AssignReference()
      {
         base.AssignReference();
         m_data = ResourceManager.GetGameDataObject(ID) as TeleportAttackGameData;

         
         // The as cast gives null both for an unknown ID and for an object of another type. In
         // play mode the ID is then cleared to Guid.Empty; in the editor it is kept.
         if (m_data == null)
         {
            m_data = TeleportAttackGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public AttackBaseComponent AttackBaseComponent
      {
         get
         {
            if (m_data != null)
               return m_data.AttackBaseComponent;


            AssignReference();
            return m_data.AttackBaseComponent;
         }
      }

      public TeleportAttackComponent TeleportAttackComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TeleportAttackComponent;


            AssignReference();
            return m_data.TeleportAttackComponent;
         }
      }

      public bool SkipRaycast
      {
         get
         {
            return this.TeleportAttackComponent.SkipRaycast;
         }
      }

      public bool Retreating
      {
         get
         {
            return this.TeleportAttackComponent.Retreating;
         }
      }

      

      /// <summary>
      /// GetDataTypes hands this same array to every caller. Whatever its three type IDs admit,
      /// AssignReference keeps only objects that cast to TeleportAttackGameData.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("1d7bfda0-6a63-4659-b117-a3bdd2ee656a"), 
      new Guid("4bf636a3-9ee8-44f6-b1ae-5fc664419bef"), 
      new Guid("50f126b7-2fd5-41a9-a357-2bef574dada5"), 
};
   }
}
