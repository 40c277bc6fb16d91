/*
 * Base for method attributes that say how a conditional script call is shown to the player.
 * Subclasses supply the tag text and may override whether it is displayed, the response style, and
 * whether it still shows when the player is unqualified. The protected helpers look a parameter up
 * by name through ScriptManager and convert it, logging errors instead of throwing.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game
{
	public abstract class ConditionalDisplayAttribute : Attribute
	{
		public abstract string GetTag(ConditionalCall call, ConditionalExpressionTagFormat tagFormat);

		public string GetTag(ConditionalCall call)
		{
			// The one-argument form passes a default format, so Passing and both owner fields are
			// null.
			return this.GetTag(call, default(ConditionalExpressionTagFormat));
		}

		public virtual bool GetShouldDisplay(ConditionalCall call)
		{
			return GameState.Option.DisplayInteractionQualifier;
		}

		public virtual Conversation.PlayerResponseDisplayStyle GetResponseTextDisplayStyle()
		{
			return Conversation.PlayerResponseDisplayStyle.Standard;
		}

		public virtual bool GetShowIfUnqualified(ConditionalCall call)
		{
			return true;
		}

		/// <summary>
		/// Returns the value as is when it already is a T; otherwise it tries Convert.ChangeType,
		/// and on failure logs the script and parameter name and yields default(T), for example 0
		/// for int.
		/// </summary>
		protected T GetParameterValue<T>(ConditionalCall call, string paramName)
		{
			object parameterValue = this.GetParameterValue(call, paramName);
			if (parameterValue is T)
			{
				return (T)parameterValue;
			}
			try
			{
				return (T)Convert.ChangeType(parameterValue, typeof(T));
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("Script '" + call.Data.FullName + "' parameter '" + paramName + "' couldn't be converted to type '" + typeof(T).Name + "'.");
			}
			return default(T);
		}

		protected object GetParameterValue(ConditionalCall call, string paramName)
		{
			int indexOfParameter = ScriptManager.GetIndexOfParameter(call, paramName);
			// A missing parameter is logged and becomes an empty string, which the generic
			// overload then tries to convert.
			if (indexOfParameter < 0)
			{
				UnityEngine.Debug.LogError("Script '" + call.Data.FullName + "' doesn't have a parameter named '" + paramName + "'.");
				return string.Empty;
			}
			return ScriptManager.GetParameterValue(call, indexOfParameter);
		}
	}
}
