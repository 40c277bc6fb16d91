/*
 * Holds the running state of one batch script: its command lines, the index of the line being
 * executed, when it started, and its variables, which live in the arithmetic parser.
 * EvaluateExpression rewrites two-character comparisons into symbols that the constructor
 * registers as parser operators. Goto moves the line index to a label or a numbered line, and
 * GetDebugString summarises position and variables. CheatAttribute is an empty marker for methods.
 */
using Mathos.Parser;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using StringBuilder = System.Text.StringBuilder;
namespace Game
{
	/// <summary>
	/// State of a Batch program.
	/// </summary>
	public class BatchProgramState
	{
		/// <summary>
		/// A reference to the file which we are executing.
		/// </summary>
		public readonly string Filename;

		/// <summary>
		/// Real time when we started running this batch.
		/// </summary>
		public readonly float RealStartTime;

		/// <summary>
		/// List of command lines to run for our program.
		/// </summary>
		public readonly IList<string> Commands;

		/// <summary>
		/// The pending asynchronous instruction. When this is null, we can start the next line.
		/// </summary>
		public object PendingYieldInstruction;


		/// <summary>
		/// The actual coroutine.
		/// </summary>
		public Coroutine Coroutine;

		/// <summary>
		/// Parser for handling arithmetic.
		/// </summary>
		private MathParser m_mathParser;

		/// <summary>
		/// String builder for use in evaluating strings.
		/// </summary>
		private static StringBuilder s_stringBuilder = new StringBuilder();


		/// <summary>
		/// 1-index line number where we encountered an error.
		/// </summary>
		public int ErrorLine = -1;

		/// <summary>
		/// Creates the state for running the given batch commands.
		/// </summary>
		/// <param name="filename">The file the commands came from.</param>
		/// <param name="commands">The command lines to run.</param>
		public BatchProgramState( string filename, IList<string> commands )
		{
			Filename = filename;
			Commands = commands;
			ExecutionLineNumber = 0;
			RealStartTime = Time.realtimeSinceStartup;
			// The three added operators each return 1 when the comparison holds and 0 otherwise,
			// so comparisons can be used inside larger arithmetic.
			m_mathParser = new MathParser( true, true, false, null );
			m_mathParser.OperatorList.Add( "≥" );
			m_mathParser.OperatorAction[ "≥" ] = ( double a, double b ) => a >= b ? 1 : 0;
			m_mathParser.OperatorList.Add( "≤" );
			m_mathParser.OperatorAction[ "≤" ] = ( double a, double b ) => a <= b ? 1 : 0;
			m_mathParser.OperatorList.Add( "≠" );
			m_mathParser.OperatorAction[ "≠" ] = ( double a, double b ) => a != b ? 1 : 0;
		}

		/// <summary>
		/// Returns whether this program is stopped.
		/// </summary>
		public bool IsTerminated
		{
			get
			{
				// An empty command list counts as terminated from the start, since index 0 is not
				// below a count of 0.
				return ExecutionLineNumber >= Commands.Count;
			}
			set
			{
				ExecutionLineNumber = Commands.Count;
			}
		}

		/// <summary>
		/// The line number at which we are currently executing this program.
		/// </summary>
		public int ExecutionLineNumber
		{
			get;
			set;
		}

		/// <summary>
		/// The local variables for this batch program.
		/// </summary>
		public Dictionary<string, double> LocalVariables
		{
			get
			{
				return m_mathParser.LocalVariables;
			}
		}

		/// <summary>
		/// Returns the time that this batch program has been alive for.
		/// </summary>
		public float AliveTime
		{
			get
			{
				return Time.realtimeSinceStartup - RealStartTime;
			}
		}


		/// <summary>
		/// Gets the debug string for this batch program.
		/// </summary>
		/// <returns>The string.</returns>
		public string GetDebugString()
		{
			// The builder is static and shared by every program state, so it is cleared first and
			// only the copy from ToString leaves the method.
			s_stringBuilder.Clear();
			s_stringBuilder.AppendLine( Filename + " (line " + ( ExecutionLineNumber + 1 ) + ", " + AliveTime.ToString( "#.00" ) + " sec)" );
			if ( m_mathParser.LocalVariables.Count > 0 )
			{
				s_stringBuilder.Append( "    " );
				bool isFirst = true;
				foreach ( KeyValuePair<string, double> pair in m_mathParser.LocalVariables )
				{
					if ( !isFirst )
					{
						s_stringBuilder.Append( "; " );
					}

					s_stringBuilder.Append( pair.Key );
					s_stringBuilder.Append( " = " );
					// Values print with up to three decimals: 3 shows as 3 and 1.23456 as 1.235.
					s_stringBuilder.Append( pair.Value.ToString( "#0.###" ) );

					isFirst = false;
				}
			}
			return s_stringBuilder.ToString();
		}

		/// <summary>
		/// Gets the value of a local batch variable.
		/// Throws an exception if the variable has not been assigned.
		/// </summary>
		/// <param name="variable">The name of the variable.</param>
		/// <returns>The value.</returns>
		public double GetLocalValue( string variable )
		{
			double value;
			// A missing name raises UnassignedBatchVariableException rather than yielding a
			// default value.
			if ( LocalVariables.TryGetValue( variable, out value ) )
			{
				return value;
			}
			throw new UnassignedBatchVariableException( variable );
		}

		/// <summary>
		/// Evaluates an arithmetic expression to a number, with support for the >=, <= and != comparisons.
		/// </summary>
		/// <param name="expression">The expression being evaluated</param>
		/// <returns>The number the input evaluated out to</returns>
		public double EvaluateExpression( string expression )
		{
			// For x = 5, 'x >= 3' becomes 'x ≥ 3' and evaluates to 1; the replacement applies
			// anywhere in the string.
			expression = expression.Replace( ">=", "≥" ).Replace( "<=", "≤" ).Replace( "!=", "≠" );
			return m_mathParser.Parse( expression );
		}

		/// <summary>
		/// Jumps to a particular label in this batch script.
		/// If there is no such label, the label is read as a line number.
		/// </summary>
		/// <param name="label">The label or line number to jump to.</param>
		public void Goto( string label )
		{
			string expectedLabel = "BatchLabel " + label;
			for ( int i = 0; i < Commands.Count; i++ )
			{
				if ( Commands[i].Trim().Equals( expectedLabel, StringComparison.OrdinalIgnoreCase ) )
				{
					// -1 is due to the fact that we're going to increment by 1 next frame.
					ExecutionLineNumber = i - 1;
					return;
				}
			}

			// If we got here, the label wasn't defined anywhere.
			ExecutionLineNumber = Int32.Parse( label, CultureInfo.InvariantCulture ) - 2;
		}
	}

	/// <summary>
	/// An attribute to tag methods for use in cheats in the BatchRunner.
	/// </summary>
	[AttributeUsageAttribute( AttributeTargets.Method )]
	public sealed class CheatAttribute : Attribute
	{
	}
}
