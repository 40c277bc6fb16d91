using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[AttributeUsage( AttributeTargets.Field )]
public sealed class QuestPathAttribute : PropertyAttribute {
	#region Methods

	public QuestPathAttribute() {
	}

	#endregion
}
