/*
 * Game-data object for text-roll settings that forwards every value to a single
 * TextRollSettingsComponent. AssignComponentLinks is what fills TextRollSettingsComponent, so it
 * must run before any forwarding member is read; until then the property is null. Empty supplies
 * one shared placeholder instance.
 */
namespace Game.GameData
{
   using System.Collections.Generic;
   using Onyx;

   public class TextRollSettingsGameData : GameDataObject
   {
      public const string DataTypeID = "69b5a402-c404-41d7-8704-2c412384d7e1";
      public const string BundleName = "gui";


      #region GameDataObject Members

      private static TextRollSettingsGameData s_empty;
      /// <summary>
      /// Built on first request and passed through InitEmptyGameDataObject; the same instance is
      /// returned on every later call.
      /// </summary>
      public static TextRollSettingsGameData Empty
      {
         get
         {
            if (s_empty == null)
            {
               s_empty = new TextRollSettingsGameData();
               s_empty.InitEmptyGameDataObject();
            }

            return s_empty;
         }
      }

      public TextRollSettingsComponent TextRollSettingsComponent
      {
         get;
         private set; 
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
      /// Runs the base linking first, then looks up the component by type. If none is attached,
      /// TextRollSettingsComponent.Empty is used, so the forwarding members never see a null
      /// component after this call.
      /// </summary>
      public override void AssignComponentLinks()
      {
         base.AssignComponentLinks();

         this.TextRollSettingsComponent = GetComponent(typeof(TextRollSettingsComponent)) as TextRollSettingsComponent;
         if (this.TextRollSettingsComponent == null)
            this.TextRollSettingsComponent = TextRollSettingsComponent.Empty;
      }

      #endregion
   }
}
