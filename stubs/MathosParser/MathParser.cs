// Stands in for the Mathos Parser library (Mathos.Parser.MathParser): evaluates arithmetic with variables, functions and operators that callers can add.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mathos.Parser
{
	public class MathParser
	{
		// Binary operators in the order they are tried; callers add their own with an action.
		public List<string> OperatorList { get; } = new List<string>();
		public Dictionary<string, Func<double, double, double>> OperatorAction { get; } = new Dictionary<string, Func<double, double, double>>();
		/// <summary>
		/// Functions are private here, so callers cannot add any; the Mathos Parser lets them do so
		/// through its public LocalFunctions dictionary.
		/// </summary>
		readonly Dictionary<string, Func<double[], double>> m_functions = new Dictionary<string, Func<double[], double>>();
		public Dictionary<string, double> LocalVariables { get; } = new Dictionary<string, double>();
		readonly CultureInfo m_culture;

		public MathParser(bool loadPreDefinedFunctions = true, bool loadPreDefinedOperators = true, bool loadPreDefinedVariables = true, CultureInfo cultureInfo = null)
		{
			m_culture = cultureInfo ?? CultureInfo.InvariantCulture;
			if (loadPreDefinedOperators)
			{
				OperatorList.AddRange(new[] { "^", "%", "/", "*", "-", "+", ">", "<", "=" });
				OperatorAction["^"] = Math.Pow;
				OperatorAction["%"] = (a, b) => a % b;
				OperatorAction["/"] = (a, b) => a / b;
				OperatorAction["*"] = (a, b) => a * b;
				OperatorAction["-"] = (a, b) => a - b;
				OperatorAction["+"] = (a, b) => a + b;
				OperatorAction[">"] = (a, b) => a > b ? 1 : 0;
				OperatorAction["<"] = (a, b) => a < b ? 1 : 0;
				OperatorAction["="] = (a, b) => a == b ? 1 : 0;
			}
			if (loadPreDefinedFunctions)
			{
				m_functions["abs"] = x => Math.Abs(x[0]);
				m_functions["sqrt"] = x => Math.Sqrt(x[0]);
				m_functions["floor"] = x => Math.Floor(x[0]);
				m_functions["ceil"] = x => Math.Ceiling(x[0]);
				m_functions["round"] = x => Math.Round(x[0]);
				m_functions["min"] = x => Math.Min(x[0], x[1]);
				m_functions["max"] = x => Math.Max(x[0], x[1]);
				m_functions["sin"] = x => Math.Sin(x[0]);
				m_functions["cos"] = x => Math.Cos(x[0]);
				m_functions["tan"] = x => Math.Tan(x[0]);
				m_functions["log"] = x => x.Length > 1 ? Math.Log(x[0], x[1]) : Math.Log(x[0]);
				m_functions["exp"] = x => Math.Exp(x[0]);
			}
			if (loadPreDefinedVariables)
			{
				LocalVariables["pi"] = Math.PI;
				LocalVariables["e"] = Math.E;
			}
		}

		public double Parse(string expression)
		{
			string s = expression;
			int pos = 0;
			double result = ParseBinary(s, ref pos, 0);
			SkipSpaces(s, ref pos);
			if (pos < s.Length)
				throw new ArgumentException("Unexpected '" + s[pos] + "' at " + pos + " in '" + expression + "'.");
			return result;
		}

		// Power binds tightest and to the right; then * / %; then + -; every other operator (comparisons and
		// those that callers add) binds loosest. All others group to the left.
		static int Precedence(string op)
		{
			switch (op)
			{
				case "^": return 4;
				case "*": case "/": case "%": return 3;
				case "+": case "-": return 2;
				default: return 1;
			}
		}

		double ParseBinary(string s, ref int pos, int minPrecedence)
		{
			double left = ParseUnary(s, ref pos);
			while (true)
			{
				int save = pos;
				string op = ReadOperator(s, ref pos);
				if (op == null || Precedence(op) < minPrecedence)
				{
					pos = save;
					return left;
				}
				int prec = Precedence(op);
				double right = ParseBinary(s, ref pos, op == "^" ? prec : prec + 1);
				left = OperatorAction[op](left, right);
			}
		}

		double ParseUnary(string s, ref int pos)
		{
			SkipSpaces(s, ref pos);
			if (pos < s.Length && (s[pos] == '-' || s[pos] == '+'))
			{
				bool negate = s[pos++] == '-';
				// A sign applies to the power that follows it: -2^2 is -4.
				double value = ParseBinary(s, ref pos, Precedence("^"));
				return negate ? -value : value;
			}
			return ParsePrimary(s, ref pos);
		}

		double ParsePrimary(string s, ref int pos)
		{
			SkipSpaces(s, ref pos);
			if (pos >= s.Length)
				throw new ArgumentException("Expression ends early: '" + s + "'.");
			char c = s[pos];
			if (c == '(')
			{
				pos++;
				double inner = ParseBinary(s, ref pos, 0);
				Expect(s, ref pos, ')');
				return inner;
			}
			if (char.IsDigit(c) || c == '.')
			{
				int start = pos;
				while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.'))
					pos++;
				if (pos < s.Length && (s[pos] == 'e' || s[pos] == 'E') && pos + 1 < s.Length && (char.IsDigit(s[pos + 1]) || ((s[pos + 1] == '-' || s[pos + 1] == '+') && pos + 2 < s.Length && char.IsDigit(s[pos + 2]))))
				{
					pos += 2;
					while (pos < s.Length && char.IsDigit(s[pos]))
						pos++;
				}
				return double.Parse(s.Substring(start, pos - start), NumberStyles.Float, m_culture);
			}
			if (char.IsLetter(c) || c == '_')
			{
				int start = pos;
				while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '_'))
					pos++;
				string name = s.Substring(start, pos - start);
				SkipSpaces(s, ref pos);
				if (pos < s.Length && s[pos] == '(' && m_functions.TryGetValue(name, out Func<double[], double> function))
				{
					pos++;
					List<double> args = new List<double>();
					SkipSpaces(s, ref pos);
					if (pos < s.Length && s[pos] == ')')
						pos++;
					else
					{
						while (true)
						{
							args.Add(ParseBinary(s, ref pos, 0));
							SkipSpaces(s, ref pos);
							if (pos < s.Length && s[pos] == ',') { pos++; continue; }
							Expect(s, ref pos, ')');
							break;
						}
					}
					return function(args.ToArray());
				}
				if (LocalVariables.TryGetValue(name, out double value))
					return value;
				throw new ArgumentException("The variable '" + name + "' is not defined.");
			}
			throw new ArgumentException("Unexpected '" + c + "' at " + pos + " in '" + s + "'.");
		}

		// The longest operator in OperatorList that starts at pos.
		string ReadOperator(string s, ref int pos)
		{
			SkipSpaces(s, ref pos);
			string found = null;
			foreach (string op in OperatorList)
				if ((found == null || op.Length > found.Length) && pos + op.Length <= s.Length && string.CompareOrdinal(s, pos, op, 0, op.Length) == 0)
					found = op;
			if (found != null)
				pos += found.Length;
			return found;
		}

		static void SkipSpaces(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		static void Expect(string s, ref int pos, char c)
		{
			SkipSpaces(s, ref pos);
			if (pos >= s.Length || s[pos] != c)
				throw new ArgumentException("Expected '" + c + "' in '" + s + "'.");
			pos++;
		}
	}
}
