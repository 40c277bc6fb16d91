/*
 * Serializable reference that turns a stored ID into a TextRollSettingsGameData the first time it
 * is read and keeps it in m_data. The component property repeats the null check from Data, and
 * every value property goes through that component, so reading any of them resolves the reference.
 * AssignReference always leaves m_data non-null, substituting TextRollSettingsGameData.Empty when
 * the lookup fails.
 */
namespace Game.GameData
{
   using System;
   using System.Collections.Generic;
   using UnityEngine;

   [Serializable]
   public class TextRollSettingsGameDataReference : Onyx.GameDataReference
   {
      public override Guid[] GetDataTypes()
      {
         return s_dataTypeIDs;
      }

      /// <summary>
      /// Lets base-class code get the resolved object through the same lazy path as Data.
      /// </summary>
      protected override Onyx.GameDataObject GetGameDataObject()
      {
         return this.Data;
      }


      private TextRollSettingsGameData m_data;
      public TextRollSettingsGameData Data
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
         m_data = ResourceManager.GetGameDataObject(ID) as TextRollSettingsGameData;

         
         // Lookup failure covers both an unknown ID and an object that is not
         // TextRollSettingsGameData. Only in play mode is the ID reset to Guid.Empty, so editor
         // data keeps its stored ID.
         if (m_data == null)
         {
            m_data = TextRollSettingsGameData.Empty;

            if (Application.isPlaying)
               ID = Guid.Empty;
         }
      }

      public TextRollSettingsComponent TextRollSettingsComponent
      {
         get
         {
            if (m_data != null)
               return m_data.TextRollSettingsComponent;


            AssignReference();
            return m_data.TextRollSettingsComponent;
         }
      }

      public int TextRollString
      {
         get
         {
            return this.TextRollSettingsComponent.TextRollString;
         }
      }

      public string GetTextRollString()
      {
         return this.TextRollSettingsComponent.GetTextRollString();
      }

      public string GetTextRollString(Gender gender)
      {
         return this.TextRollSettingsComponent.GetTextRollString(gender);
      }


      public List<float> ParagraphTimings
      {
         get
         {
            return this.TextRollSettingsComponent.ParagraphTimings;
         }
      }        

      public List<string> ParagraphAudioNames
      {
         get
         {
            return this.TextRollSettingsComponent.ParagraphAudioNames;
         }
      }

      public string StartAudioEvent
      {
         get
         {
             return this.TextRollSettingsComponent.StartAudioEvent;
         }
      }

      public string CompleteAudioEvent
      {
         get
         {
            return this.TextRollSettingsComponent.CompleteAudioEvent;
         }
      }

      

      /// <summary>
      /// Holds one ID, the same value as TextRollSettingsGameData.DataTypeID.
      /// </summary>
      private static Guid[]  s_dataTypeIDs = new Guid[]   {
      new Guid("69b5a402-c404-41d7-8704-2c412384d7e1"), 
};
   }
}
