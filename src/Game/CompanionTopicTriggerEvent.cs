/*
 * Read-only event value naming the companion, axis, topic and change strength of a topic trigger;
 * the constructor sets all four fields once.
 */
using Game.GameData;

namespace Game {
	public struct CompanionTopicTriggerEvent {
		public readonly CompanionGameData Companion;
		public readonly Axis Axis;
		public readonly TopicGameData Topic;
		public readonly ChangeStrengthGameData ChangeStrength;

		public CompanionTopicTriggerEvent(CompanionGameData companion, Axis axis, TopicGameData topic, ChangeStrengthGameData changeStrength) {
			Companion = companion;
			Axis = axis;
			Topic = topic;
			ChangeStrength = changeStrength;
		}
	}
}
