/*
 * Turns its object on or off by a conditional expression: checked when the scene loads, and
 * again whenever asked. Whether the object ended on or off is saved with the game, so a load
 * restores it before the check runs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game
{
	public class ConditionalToggle : MonoBehaviour, IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID = new Guid("8d1f3a6c-2b59-4e74-b0c8-5e7a9d2f1c43");

		public ConditionalExpression Conditionals = new ConditionalExpression();

		bool m_active = true;

		/// <summary>True when every conditional passes for the given owner (and when there are none).</summary>
		public static bool Evaluate(List<ConditionalCall> conditions, MonoBehaviour owner)
		{
			if (conditions == null) return true;
			foreach (ConditionalCall call in conditions)
				if (!ScriptManager.EvaluateConditional(call, owner != null ? owner.gameObject : null, ExceptionMode.Catch)) return false;
			return true;
		}

		public void RunEnabledCheck()
		{
			m_active = Conditionals == null || Conditionals.Components.Count == 0 || ScriptManager.EvaluateExpression(Conditionals, gameObject);
			gameObject.SetActive(m_active);
		}

		public Guid GetTypeID() { return TypeID; }
		public int GetSaveVersion() { return 1; }
		public void PreSave() { }
		public bool ShouldSave() { return true; }
		public void PostLoad() { gameObject.SetActive(m_active); }
		public void Save(BinaryWriter writer) { writer.WriteBool(m_active); }
		public void Load(BinaryReader reader, int version) { m_active = reader.ReadBool(); }
		public void SaveJson(StringBuilder writer) { writer.WriteJsonBool("Active", m_active); }

		public void LoadJson(JsonTextReader reader)
		{
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Active") m_active = reader.ReadAsBoolean() ?? true;
		}
	}
}
