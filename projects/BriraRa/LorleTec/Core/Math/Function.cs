/*
 * Evaluating an expression takes three calls in order: Parse, then Infix2Postfix, then
 * EvaluatePostfix. They pass data through shared fields: the symbol list, the postfix list, the
 * variable list and the parse error. An error in Parse or Infix2Postfix is kept in parseError and
 * makes the later steps return without work. The postfix list stays after evaluation, so the
 * caller can change values in Variables and call EvaluatePostfix again without parsing again. Each
 * evaluation reads variable values afresh.
 */
namespace LorleTec.Core.Math
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	/// <summary>
	/// Evaluates an infix expression: Parse splits it into symbols, Infix2Postfix orders them and
	/// EvaluatePostfix computes the result with the current values of Variables.
	/// <para>Values: numbers with '.' as decimal separator, TRUE and FALSE (1 and 0), strings in
	/// double or single quotes.</para>
	/// <para>Variables: names of letters, digits, '_' and '.', starting with a letter or '_'; their
	/// value is 0 until the caller sets it in Variables. A name followed by '(' is a function.</para>
	/// <para>Operators, from the lowest precedence: OR ||; AND &amp;&amp;; = == &lt;&gt; != &lt; &gt; &lt;= &gt;=;
	/// + -; * / %; unary - + ! NOT; ^ (right associative). Comparisons and logic give 1 or 0;
	/// + joins two values when one is a string.</para>
	/// <para>Functions: abs, sqrt, round(x[, digits]), min and max; any other name goes to
	/// DefaultFunctionEvaluation with its arguments as Symbols.</para>
	/// </summary>
	public class Function
	{
		/// <summary>
		/// Tokens in source order, filled by Parse and read by Infix2Postfix.
		/// </summary>
		private List<Symbol> symbols = new List<Symbol>();
		/// <summary>
		/// Rebuilt by each Infix2Postfix call and read by each EvaluatePostfix call.
		/// </summary>
		private List<Symbol> postfix = new List<Symbol>();
		private List<Symbol> variables = new List<Symbol>();
		private Symbol result;
		/// <summary>
		/// Set only by Parse and Infix2Postfix; while it is non-null, no later step does any work.
		/// </summary>
		private string parseError;
		/// <summary>
		/// The error reported to callers: the parse error, or the message of an exception caught
		/// during evaluation.
		/// </summary>
		private string error;

		/// <summary>
		/// Evaluates the functions that are not built in; without it they are an error.
		/// </summary>
		public EvaluateFunctionDelegate DefaultFunctionEvaluation;

		/// <summary>
		/// The variables of the expression, each name once, in order of appearance.
		/// </summary>
		public List<Symbol> Variables
		{
			get { return variables; }
			set { variables = value; }
		}

		public bool Error
		{
			// True after a failed Parse or Infix2Postfix, or after an evaluation that threw; Parse
			// and EvaluatePostfix both reset it first.
			get { return error != null; }
		}

		public string ErrorDescription
		{
			get { return error ?? ""; }
		}

		public bool ResultIsString
		{
			get { return result.isStringValue; }
		}

		public string ResultAsString
		{
			// Numbers are formatted with the invariant culture, so 2.5 gives "2.5" whatever the
			// thread culture is.
			get { return result.isStringValue ? result.m_name : result.m_value.ToString(CultureInfo.InvariantCulture); }
		}

		public double ResultAsDouble
		{
			get { return result.m_value; }
		}

		#region Parse
		/// <summary>
		/// A single left-to-right scan. expectOperand tracks whether a value or an operator may
		/// come next, so errors such as "1 2" or "* 3" are found here, not during evaluation.
		/// Scanning stops at the first error.
		/// </summary>
		public void Parse(string expression)
		{
			symbols = new List<Symbol>();
			postfix = new List<Symbol>();
			variables = new List<Symbol>();
			result = new Symbol();
			parseError = error = null;

			// An operand is expected at the start, after an operator, '(' or ','.
			bool expectOperand = true;
			int i = 0;
			while (i < expression.Length && parseError == null)
			{
				char c = expression[i];
				Symbol s = new Symbol();
				if (Char.IsWhiteSpace(c))
				{
					i++;
					continue;
				}
				// A leading '.' starts a number only when a digit follows it. The scan then takes
				// every digit and dot, so "1.2.3" is read as one token and fails TryParse.
				// AllowDecimalPoint accepts no sign or exponent, so "1e5" splits into 1 and a
				// name, which is an error.
				if (Char.IsDigit(c) || (c == '.' && i + 1 < expression.Length && Char.IsDigit(expression[i + 1])))
				{
					int start = i;
					while (i < expression.Length && (Char.IsDigit(expression[i]) || expression[i] == '.'))
						i++;
					s.m_name = expression.Substring(start, i - start);
					s.m_type = Type.Value;
					if (!expectOperand || !Double.TryParse(s.m_name, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out s.m_value))
						parseError = String.Format("Unexpected value '{0}' at {1}", s.m_name, start);
					expectOperand = false;
				}
				else if (Char.IsLetter(c) || c == '_')
				{
					int start = i;
					while (i < expression.Length && (Char.IsLetterOrDigit(expression[i]) || expression[i] == '_' || expression[i] == '.'))
						i++;
					s.m_name = expression.Substring(start, i - start);
					string upper = s.m_name.ToUpperInvariant();
					// Whitespace is skipped here only to look ahead, so "f (x)" is still read as a
					// call to f while i stays at the end of the name.
					int next = i;
					while (next < expression.Length && Char.IsWhiteSpace(expression[next]))
						next++;

					if (upper == "AND" || upper == "OR")
					{
						s.m_type = Type.Operator;
						s.m_name = upper == "AND" ? "&&" : "||";
						// AND and OR are turned into && and || so that Precedence and Operate see
						// one spelling.
						if (expectOperand)
							parseError = String.Format("Missing operand before '{0}' at {1}", upper, start);
						expectOperand = true;
					}
					else if (upper == "NOT")
					{
						s.m_type = Type.UnaryOperator;
						s.m_name = "!";
						if (!expectOperand)
							parseError = String.Format("Unexpected '{0}' at {1}", upper, start);
					}
					else
					{
						if (!expectOperand)
							parseError = String.Format("Unexpected name '{0}' at {1}", s.m_name, start);
						expectOperand = false;
						if (next < expression.Length && expression[next] == '(')
						{
							s.m_type = Type.Function;
							// The '(' that follows must be accepted, so an operand is expected
							// again.
							expectOperand = true;
						}
						else if (upper == "TRUE" || upper == "FALSE")
						{
							s.m_type = Type.Value;
							s.m_value = upper == "TRUE" ? 1 : 0;
						}
						else
						{
							s.m_type = Type.Variable;
							// Duplicates are found ignoring case, so "a + A" adds one variable and
							// keeps the first spelling.
							if (variables.FindIndex(v => String.Compare(v.m_name, s.m_name, true) == 0) < 0)
								variables.Add(s);
						}
					}
				}
				else if (c == '"' || c == '\'')
				{
					// Strings have no escapes: the string ends at the next quote of the same kind,
					// and the other kind of quote may appear inside it.
					int end = expression.IndexOf(c, i + 1);
					if (end < 0)
					{
						parseError = String.Format("Unterminated string at {0}", i);
						break;
					}
					s.m_name = expression.Substring(i + 1, end - i - 1);
					s.m_type = Type.Value;
					s.isStringValue = true;
					if (!expectOperand)
						parseError = String.Format("Unexpected string at {0}", i);
					expectOperand = false;
					i = end + 1;
				}
				else if (c == '(' || c == ')')
				{
					s.m_name = c.ToString();
					s.m_type = Type.Bracket;
					// "f()" is the only place where ')' may follow an operator position.
					bool emptyCall = c == ')' && symbols.Count > 1 && symbols[symbols.Count - 1].m_name == "(" && symbols[symbols.Count - 2].m_type == Type.Function;
					if (c == '(' ? !expectOperand : expectOperand && !emptyCall)
						parseError = String.Format("Unexpected '{0}' at {1}", c, i);
					expectOperand = c == '(';
					i++;
				}
				else if (c == ',')
				{
					s.m_name = ",";
					s.m_type = Type.Comma;
					if (expectOperand)
						parseError = String.Format("Missing operand before ',' at {0}", i);
					expectOperand = true;
					i++;
				}
				else
				{
					// Two-character operators are tried first, so "<=" is not read as '<' followed
					// by '='.
					string op = i + 1 < expression.Length ? expression.Substring(i, 2) : "";
					if (op != "<=" && op != ">=" && op != "<>" && op != "!=" && op != "==" && op != "&&" && op != "||")
						op = c.ToString();
					if (op.Length == 1 && "+-*/%^=<>!".IndexOf(c) < 0)
					{
						parseError = String.Format("Unexpected character '{0}' at {1}", c, i);
						break;
					}
					// "==" and "!=" are stored as "=" and "<>", so evaluation handles one form of
					// each.
					s.m_name = op == "==" ? "=" : op == "!=" ? "<>" : op;
					// The same '-' or '+' is unary where an operand is expected and binary
					// otherwise. '!' is accepted only as unary.
					if (expectOperand && (op == "-" || op == "+" || op == "!"))
						s.m_type = Type.UnaryOperator;
					else if (expectOperand || op == "!")
						parseError = String.Format("Unexpected '{0}' at {1}", op, i);
					else
						s.m_type = Type.Operator;
					expectOperand = true;
					i += op.Length;
				}
				symbols.Add(s);
			}

			// Input that is blank or ends with an operator is rejected here.
			if (parseError == null && symbols.Count == 0)
				parseError = "Empty expression";
			else if (parseError == null && expectOperand)
				parseError = "Missing operand at the end";
			error = parseError;
		}
		#endregion

		#region Infix2Postfix
		/// <summary>
		/// Orders the parsed symbols for evaluation; a function symbol takes its number of
		/// arguments in m_value.
		/// </summary>
		public void Infix2Postfix()
		{
			postfix = new List<Symbol>();
			if (parseError != null)
				return;

			// This is the shunting-yard method: values go straight to postfix, and operators wait
			// on this stack until one of lower precedence arrives.
			Stack<Symbol> operators = new Stack<Symbol>();
			// One entry for each open '(': the arguments counted so far of a call, -1 for a plain bracket.
			Stack<int> arguments = new Stack<int>();
			for (int i = 0; i < symbols.Count && parseError == null; i++)
			{
				Symbol s = symbols[i];
				switch (s.m_type)
				{
					case Type.Value:
					case Type.Variable:
						postfix.Add(s);
						break;

					case Type.Function:
						operators.Push(s);
						break;

					case Type.UnaryOperator:
						operators.Push(s);
						break;

					case Type.Operator:
						// The top operator is popped first when it binds tighter, or when it binds
						// equally and the new operator is not '^'. So 1-2-3 becomes 1 2 - 3 -,
						// while 2^3^2 stays right associative and gives 2^9 = 512.
						while (operators.Count > 0 && (operators.Peek().m_type == Type.Operator || operators.Peek().m_type == Type.UnaryOperator)
							&& (Precedence(operators.Peek()) > Precedence(s) || (Precedence(operators.Peek()) == Precedence(s) && s.m_name != "^")))
							postfix.Add(operators.Pop());
						operators.Push(s);
						break;

					case Type.Comma:
						while (operators.Count > 0 && operators.Peek().m_name != "(")
							postfix.Add(operators.Pop());
						// A comma counts an argument only inside a call; "(1,2)" finds -1 on top
						// of the stack and fails.
						if (arguments.Count == 0 || arguments.Peek() < 0)
							parseError = "',' outside a function";
						else
							arguments.Push(arguments.Pop() + 1);
						break;

					case Type.Bracket:
						if (s.m_name == "(")
						{
							operators.Push(s);
							if (i > 0 && symbols[i - 1].m_type == Type.Function)
								arguments.Push(symbols[i + 1].m_type == Type.Bracket && symbols[i + 1].m_name == ")" ? 0 : 1);
							else
								arguments.Push(-1);
							break;
						}
						while (operators.Count > 0 && operators.Peek().m_name != "(")
							postfix.Add(operators.Pop());
						if (operators.Count == 0)
						{
							parseError = "Missing '('";
							break;
						}
						operators.Pop();
						// A count of 0 or more means the '(' belonged to a call, so the function
						// symbol is just below it on the stack. It is moved to postfix carrying
						// that count.
						int count = arguments.Pop();
						if (count >= 0)
						{
							Symbol f = operators.Pop();
							f.m_value = count;
							postfix.Add(f);
						}
						break;
				}
			}

			while (parseError == null && operators.Count > 0)
			{
				// An unmatched '(' still on the stack means the input never closed it.
				if (operators.Peek().m_type == Type.Bracket)
					parseError = "Missing ')'";
				else
					postfix.Add(operators.Pop());
			}
			error = parseError;
		}

		private static int Precedence(Symbol s)
		{
			// Unary operators (6) bind tighter than * but looser than '^' (7). So -2^2 gives 2 2 ^
			// - = -4, and -a*b means (-a)*b. Comparisons get the default of 3.
			if (s.m_type == Type.UnaryOperator)
				return 6;
			switch (s.m_name)
			{
				case "||": return 1;
				case "&&": return 2;
				case "+":
				case "-": return 4;
				case "*":
				case "/":
				case "%": return 5;
				case "^": return 7;
				default: return 3;
			}
		}
		#endregion

		#region EvaluatePostfix
		public void EvaluatePostfix()
		{
			result = new Symbol();
			// Copying parseError clears any error left by an earlier evaluation.
			error = parseError;
			if (error != null)
				return;

			Stack<Symbol> stack = new Stack<Symbol>();
			try
			{
				foreach (Symbol s in postfix)
				{
					switch (s.m_type)
					{
						case Type.Value:
							stack.Push(s);
							break;

						case Type.Variable:
							Symbol v = s;
							int index = variables.FindIndex(item => String.Compare(item.m_name, s.m_name, true) == 0);
							// A name missing from the current Variables list, possibly because the
							// caller replaced the list, evaluates as 0.
							v.m_value = index < 0 ? 0 : variables[index].m_value;
							stack.Push(v);
							break;

						case Type.UnaryOperator:
							if (stack.Count < 1)
								throw new ArgumentException(String.Format("Missing operand for '{0}'", s.m_name));
							Symbol operand = stack.Pop();
							// Unary operators always give a number; '!' gives 1 for 0 and 0 for
							// any other value.
							stack.Push(Number(s.m_name == "-" ? -operand.m_value : s.m_name == "!" ? (operand.m_value == 0 ? 1 : 0) : operand.m_value));
							break;

						case Type.Operator:
							if (stack.Count < 2)
								throw new ArgumentException(String.Format("Missing operand for '{0}'", s.m_name));
							// The right operand is popped first because it was pushed last.
							Symbol right = stack.Pop();
							stack.Push(Operate(s.m_name, stack.Pop(), right));
							break;

						case Type.Function:
							object[] args = new object[(int)s.m_value];
							if (stack.Count < args.Length)
								throw new ArgumentException(String.Format("Missing arguments for '{0}'", s.m_name));
							for (int i = args.Length - 1; i >= 0; i--)
								args[i] = stack.Pop();
							stack.Push(Call(s.m_name, args));
							break;
					}
				}
				// More than one value left means operands had no operator to join them.
				if (stack.Count != 1)
					throw new ArgumentException("Missing operator");
				result = stack.Pop();
				result.m_type = Type.Result;
			}
			catch (Exception ex)
			{
				result = new Symbol();
				error = ex.Message;
			}
		}

		private static Symbol Number(double value)
		{
			Symbol s = new Symbol();
			s.m_type = Type.Result;
			s.m_value = value;
			s.m_name = value.ToString(CultureInfo.InvariantCulture);
			return s;
		}

		private static string Text(Symbol s)
		{
			return s.isStringValue ? s.m_name : s.m_value.ToString(CultureInfo.InvariantCulture);
		}

		private static Symbol Operate(string op, Symbol left, Symbol right)
		{
			bool strings = left.isStringValue || right.isStringValue;
			// One string operand is enough to join: "a" + 1 gives "a1".
			if (strings && op == "+")
			{
				Symbol s = new Symbol();
				s.m_type = Type.Result;
				s.m_name = Text(left) + Text(right);
				s.isStringValue = true;
				return s;
			}
			// Strings compare as text, ignoring case; numbers compare by value.
			int compare = strings ? String.Compare(Text(left), Text(right), true) : left.m_value.CompareTo(right.m_value);
			double a = left.m_value, b = right.m_value;
			switch (op)
			{
				case "+": return Number(a + b);
				case "-": return Number(a - b);
				case "*": return Number(a * b);
				case "/":
					if (b == 0)
						throw new DivideByZeroException("Division by zero");
					return Number(a / b);
				case "%":
					if (b == 0)
						throw new DivideByZeroException("Division by zero");
					return Number(a % b);
				case "^": return Number(System.Math.Pow(a, b));
				case "=": return Number(compare == 0 ? 1 : 0);
				case "<>": return Number(compare != 0 ? 1 : 0);
				case "<": return Number(compare < 0 ? 1 : 0);
				case ">": return Number(compare > 0 ? 1 : 0);
				case "<=": return Number(compare <= 0 ? 1 : 0);
				case ">=": return Number(compare >= 0 ? 1 : 0);
				// Logic treats any value other than zero as true. Other than +, arithmetic
				// operators use m_value even for strings.
				case "&&": return Number(a != 0 && b != 0 ? 1 : 0);
				default: return Number(a != 0 || b != 0 ? 1 : 0);
			}
		}

		private Symbol Call(string name, object[] args)
		{
			int count = args.Length;
			switch (name.ToLowerInvariant())
			{
				case "abs":
					if (count == 1)
						return Number(System.Math.Abs(((Symbol)args[0]).m_value));
					break;
				case "sqrt":
					if (count == 1)
						return Number(System.Math.Sqrt(((Symbol)args[0]).m_value));
					break;
				case "round":
					if (count == 1 || count == 2)
						return Number(System.Math.Round(((Symbol)args[0]).m_value, count == 2 ? (int)((Symbol)args[1]).m_value : 0, MidpointRounding.AwayFromZero));
					break;
				case "min":
				case "max":
					if (count > 0)
					{
						// The fold starts from the first argument, so min(4, 1, 7) gives 1.
						double value = ((Symbol)args[0]).m_value;
						foreach (Symbol arg in args)
							value = name.ToLowerInvariant() == "min" ? System.Math.Min(value, arg.m_value) : System.Math.Max(value, arg.m_value);
						return Number(value);
					}
					break;
				default:
					if (DefaultFunctionEvaluation == null)
						throw new ArgumentException(String.Format("Unknown function '{0}'", name));
					Symbol s = DefaultFunctionEvaluation(name, args);
					// The symbol from the delegate is marked as a result before it goes back on
					// the stack.
					s.m_type = Type.Result;
					return s;
			}
			// Reached when a built-in name gets the wrong number of arguments, such as abs() or
			// sqrt(1, 2).
			throw new ArgumentException(String.Format("Wrong number of arguments for '{0}'", name));
		}
		#endregion
	}
}
