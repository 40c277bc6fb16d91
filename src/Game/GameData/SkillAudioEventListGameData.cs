/*
 * Audio event list data for skills that adds a ScriptedInteractionCheckAudioEventList, read from a
 * SkillAudioEventListComponent, on top of what AudioEventListGameData provides.
 * AssignComponentLinks runs the base linking first, then sets the skill component, falling back to
 * its Empty.
 */
using Onyx;

namespace Game.GameData
{
	public class SkillAudioEventListGameData : AudioEventListGameData
	{
		public const string DataTypeID = "a94c47e1-8412-4618-8a84-04021a677fdb";
		public const string BundleName = "audio";

		private static SkillAudioEventListGameData s_empty = null;
		public static SkillAudioEventListGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new SkillAudioEventListGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Null until AssignComponentLinks runs, so the list property throws if read earlier.
		/// </summary>
		public SkillAudioEventListComponent SkillAudioEventListComponent { get; private set; }
		public ScriptedInteractionCheckAudioEventListStructure ScriptedInteractionCheckAudioEventList
		{
			get
			{
				return this.SkillAudioEventListComponent.ScriptedInteractionCheckAudioEventList;
			}
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.SkillAudioEventListComponent = this.GetComponent(typeof(SkillAudioEventListComponent)) as SkillAudioEventListComponent;
			if (null == this.SkillAudioEventListComponent)
			{
				this.SkillAudioEventListComponent = GameData.SkillAudioEventListComponent.Empty;
			}
		}
	}
}
