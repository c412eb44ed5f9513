/*
 * Static helpers used by the report classes for XML attribute lookup, omit-mode conversion, page
 * visibility and formula evaluation. A formula is parsed by ParseFormula, gets fresh variable
 * values from UpdateCustomVariables and is computed by EvaluateFunction. Custom variables and
 * functions read the storage on top of a static stack, so PushStorage must come before any formula
 * is evaluated and PopStorage after it. Numeric text is converted from current-culture separators
 * to invariant ones before it is parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using LorleTec.Core.Math;

namespace LorleTec.Reports
{
	#region SharedRoutines

	internal class Shared
	{

		private Shared()
		{

		}

		/// <summary>
		/// The stack is static and shared by all callers. Formulas see the most recently pushed
		/// storage until it is popped, and Peek on an empty stack throws InvalidOperationException.
		/// </summary>
		private static Stack<IStorage> storageStack = new Stack<IStorage>();
		public static void PushStorage(IStorage storage)
		{
			storageStack.Push(storage);
		}

		public static void PopStorage()
		{
			storageStack.Pop();
		}

		/// <summary>
		/// FirstPage hides the object on the first page and NotOnFirstPage shows it only there;
		/// LastPage and NotOnLastPage do the same for the last page. In a one-page report both
		/// flags are true, so FirstPage and LastPage hide the object and the Not variants show it.
		/// Formula hides the object when its formula is true; Never and unlisted values show it.
		/// </summary>
		internal static bool CalculateObjectVisibility(DrawableOmit omit, string omitFormula, bool isFirst, bool isLast)
		{
			switch (omit)
			{
				case DrawableOmit.FirstPage:
					if (isFirst && isLast) return false;
					if (isFirst && !isLast) return false;
					if (!isFirst && isLast) return true;
					if (!isFirst && !isLast) return true;

					throw new ArgumentOutOfRangeException("assioma violato 2 flag 2 valori 4 stati!");

				case DrawableOmit.NotOnFirstPage:
					if (isFirst && isLast) return true;
					if (isFirst && !isLast) return true;
					if (!isFirst && isLast) return false;
					if (!isFirst && !isLast) return false;

					throw new ArgumentOutOfRangeException("assioma violato 2 flag 2 valori 4 stati!");

				case DrawableOmit.LastPage:
					if (isFirst && isLast) return false;
					if (isFirst && !isLast) return true;
					if (!isFirst && isLast) return false;
					if (!isFirst && !isLast) return true;

					throw new ArgumentOutOfRangeException("assioma violato 2 flag 2 valori 4 stati!");

				case DrawableOmit.NotOnLastPage:
					if (isFirst && isLast) return true;
					if (isFirst && !isLast) return false;
					if (!isFirst && isLast) return true;
					if (!isFirst && !isLast) return false;

					throw new ArgumentOutOfRangeException("assioma violato 2 flag 2 valori 4 stati!");

				case DrawableOmit.Formula:
					return !Shared.EvaluateFormulaAsBool(omitFormula);

				case DrawableOmit.Never:
				default:
					return true;
			}
		}

		/// <summary>
		/// convert a function string to the correct value as bool 
		/// used much by Formula drawers
		/// </summary>
		/// <param name="formula">the function</param>
		/// <returns>a value</returns>
		internal static bool EvaluateFormulaAsBool(string formula)
		{
			// "true" and "false" are matched ignoring case. Any other text counts as true only
			// when it converts to a non-zero number, so "2.5" is true, while unparsable text
			// converts to 0 and is false.
			string s = EvaluateFormulaAsString(formula);

			bool result = false;

			if (String.Compare(s, "true", true) == 0)
			{
				result = true;
			}
			else if (String.Compare(s, "false", true) == 0)
			{
				result = false;
			}
			else
				result = ConvertFunctionResultToDouble(s) != 0.0;

			return result;
		}

		/// <summary>
		/// convert a function string to the correct value as double 
		/// used much by Formula drawers
		/// </summary>
		/// <param name="formula">the function</param>
		/// <returns>a value</returns>
		internal static double EvaluateFormulaAsDouble(string formula)
		{
			return ConvertFunctionResultToDouble(EvaluateFormula(formula).ToString());
		}

		/// <summary>
		/// convert a string (result of a formula) to a double number
		/// using the app currentCulture and converting to invariant Culture
		/// returns 0 if the string is not a valid double string
		/// </summary>
		/// <param name="data">the string (must not be an error result)</param>
		/// <returns>the double</returns>
		internal static double ConvertFunctionResultToDouble(string data)
		{
			try
			{
				// The current culture's group separator is removed and its decimal separator is
				// replaced by the invariant one. Under an Italian culture, "1.234,5" becomes
				// "1234.5" and parses as 1234.5. Format and cast errors give 0; other exceptions
				// pass through.
				data = data.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
				return Double.Parse(data, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return 0;
			}
			catch (InvalidCastException)
			{
				return 0;
			}
		}

		/// <summary>
		/// convert a string (result of a formula) to a decimal number
		/// using the app currentCulture and converting to invariant Culture
		/// returns 0 if the string is not a valid decimal string
		/// </summary>
		/// <param name="data">the string (must not be an error result)</param>
		/// <returns>the decimal</returns>
		internal static decimal ConvertFunctionResultToDecimal(string data)
		{
			try
			{
				// Uses the same separator handling as ConvertFunctionResultToDouble, so decimal
				// totals parse text written under the current culture.
				data = data.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, "").Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
				return decimal.Parse(data, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return new decimal(0);
			}
			catch (InvalidCastException)
			{
				return new decimal(0);
			}

		}

		/// <summary>
		/// convert a function string to the correct value as string 
		/// used much by Formula drawers
		/// </summary>
		/// <param name="formula">the function</param>
		/// <returns>a value</returns>
		internal static string EvaluateFormulaAsString(string formula)
		{
			return EvaluateFormula(formula).ToString();
		}


		/// <summary>
		/// convert a function string to the correct value
		/// </summary>
		/// <param name="formula">the function</param>
		/// <returns>a value</returns>
		internal static object EvaluateFormula(string formula)
		{
			// An empty formula returns the boxed integer 0 at once, without parsing or touching
			// the storage stack.
			if (formula == "")
				return 0;

			Function f = ParseFormula(formula);
			UpdateCustomVariables(f);
			return EvaluateFunction(f, formula);
		}

		/// <summary>
		/// errorDes appears only in the exception message when evaluation reports an error. A
		/// string result comes back as a string; any other result comes back as the double value.
		/// </summary>
		internal static object EvaluateFunction(Function function, string errorDes)
		{
			function.EvaluatePostfix();

			if (function.Error)
			{
				throw new Exception(String.Format("EvaluatePostfix for formula '{0}' has returned: {1}", errorDes, function.ErrorDescription));
			}


			if (function.ResultIsString)
				return function.ResultAsString;
			else
				return function.ResultAsDouble;

		}

		internal static Function ParseFormula(string formula)
		{

			Function func = new Function();
			// Installs EvaluateCustomFormula as the Function's default evaluation handler before
			// Parse and Infix2Postfix run.
			func.DefaultFunctionEvaluation = EvaluateCustomFormula;

			func.Parse(formula);
			func.Infix2Postfix();
			return func;
		}

		internal static void UpdateCustomVariables(Function function)
		{
			if (function.Variables == null || function.Variables.Count == 0)
				return;

			// Symbol is a struct, so the loop variable can't be changed in place. Instead, a new
			// list of copies with refreshed values replaces Variables, and names that
			// EvaluateCustomVariabile doesn't know keep their parsed value.
			List<Symbol> value = new List<Symbol>();
			Symbol s;

			foreach (Symbol var in function.Variables)
			{
				s = new Symbol();
				s.m_type = var.m_type;
				s.m_name = var.m_name;
				s.m_value = EvaluateCustomVariabile(var.m_name, var.m_value);
				value.Add(s);
			}

			function.Variables = value;


		}

		internal static double EvaluateCustomVariabile(string name, double defaultValue)
		{
			// The stack is peeked before the name is checked, so even an unknown name needs a
			// pushed storage.
			IStorage storage = storageStack.Peek();

			// Names are matched ignoring case. nrcopie and nrcopia read the NrCopie and NrCopia
			// entries of the storage's variables, which are cast to ReportVariabile and their
			// Value to int.
			switch (name.ToLower())
			{
				case "currentrecordindex":
					{
						return storage.CurrentRecordIndex;
					}
				case "currentpage":
					{
						return storage.PageNumber;
					}
				case "recordcount":
					{
						return storage.RecordCount;
					}
				case "nrcopie":
					{
						return (int)( (ReportVariabile)storage.Variabiles["NrCopie"] ).Value;
					}
				case "nrcopia":
					{
						return (int)( (ReportVariabile)storage.Variabiles["NrCopia"] ).Value;
					}
			}

			return defaultValue;
		}

		#region custom functions

		internal static Symbol EvaluateCustomFormula(string name, params object[] args)
		{
			// The result starts as numeric 0, and that is what unknown function names and
			// unsupported argument counts return.
			IStorage storage = storageStack.Peek();

			Symbol result;
			result.m_name = "";
			result.m_type = LorleTec.Core.Math.Type.Result;
			result.m_value = 0;
			result.isStringValue = false;


			switch (name.ToLower())
			{
				case "field":
					{
						string field = "";
						// One argument names a field directly; two arguments are joined with a
						// dot, so field(a, b) looks up "a.b". Any other count leaves the name
						// empty and the result at 0.
						if (args.Length == 1)
						{
							field = ( (Symbol)args[0] ).m_name;
						}
						else if (args.Length == 2)
						{
							field = ( (Symbol)args[0] ).m_name + "." + ( (Symbol)args[1] ).m_name;
						}

						if (field != "")
						{
							object val = storage.RetrieveField(field, true);

							// Strings, chars and DateTime values become string results, and bool
							// becomes 1 or 0. Any other value is written with invariant formatting
							// and parsed back as a double, so decimal 12.5 gives 12.5.
							if (val.GetType() == typeof(string) || val.GetType() == typeof(char) || val.GetType() == typeof(DateTime))
							{
								result.isStringValue = true;
								result.m_name = val.ToString();
							}
							else
								if (val.GetType() == typeof(bool))
									result.m_value = (bool)val ? 1 : 0;
								else
									result.m_value = double.Parse(String.Format(NumberFormatInfo.InvariantInfo, "{0}", val), NumberFormatInfo.InvariantInfo);
						}
						break;
					}
				case "iif":
					{
						// questa funzione accetta 3 valori
						// se la condizione è vera viene restituito il secondo valore
						// altrimenti il terzo
						if (args.Length == 3)
						{
							Symbol val;
							// Any non-zero first argument selects the second argument. The chosen
							// symbol's text, string flag and number are all copied, so both string
							// and numeric branches work.
							if (((Symbol)args[0]).m_value != 0)
							{
								val = (Symbol)args[1];
							}
							else
							{
								val = ((Symbol)args[2]);
							}
							result.m_name = val.m_name;
							result.isStringValue = val.isStringValue;
							result.m_value = val.m_value;
						}
						break;
					}
				case "now":
					{
						// questa funzione accetta 0 o 1 parametri
						// se vi sono 0 restituisce la data corrente
						// se vi è 1 restituisce la data corrente formattata
						// con il formato indicato
						if (args.Length == 1)
						{
							Symbol param = (Symbol)args[0];
							// A single argument must be a string and is used as the DateTime
							// format; with no argument the current culture's default format
							// applies.
							if (!param.isStringValue)
								throw new Exception("Invalid format arg in function: 'now' expected string");							

							result.m_name = DateTime.Now.ToString(param.m_name);
							result.isStringValue = true;
						}
						else
						{
							result.m_name = DateTime.Now.ToString();
							result.isStringValue = true;
						}

						break;
					}
				case "year":
					{
						if (args.Length == 1)
						{
							// The argument's text is parsed with DateTime.Parse under the current
							// culture, so the string result of now() or of a DateTime field can be
							// passed in; month and day work the same way.
							DateTime date = DateTime.Parse(((Symbol)args[0]).m_name);
							result.m_value = date.Year;
							result.isStringValue = false;
						}
						
						break;
					}
				case "month":
					{
						if (args.Length == 1)
						{
							DateTime date = DateTime.Parse(((Symbol)args[0]).m_name);
							result.m_value = date.Month;
							result.isStringValue = false;
						}
						break;
					}
				case "day":
					{
						if (args.Length == 1)
						{
							result.m_value = DateTime.Parse(((Symbol)args[0]).m_name).Day;
							result.isStringValue = false;
						}
						break;
					}
			}
			return result;
		}
		#endregion
		#region Serialization

		internal static string SerializeDrawableOmit(DrawableOmit omit, string omitFormula)
		{
			// Formula is written out as its own text, which DeSerializeDrawableOmit reads back as
			// Formula because it matches no keyword.
			switch (omit)
			{
				case DrawableOmit.FirstPage:
					return "FirstPage";

				case DrawableOmit.LastPage:
					return "LastPage";

				case DrawableOmit.NotOnFirstPage:
					return "NotOnFirstPage";

				case DrawableOmit.NotOnLastPage:
					return "NotOnLastPage";

				case DrawableOmit.Formula:
					return omitFormula;

				case DrawableOmit.Never:
				default:
					return "Never";
			}
		}

		internal static DrawableOmit DeSerializeDrawableOmit(string omit)
		{

			// Matching ignores case and an empty string means Never. Any unrecognised text is
			// taken as a formula, so formula text spelled "never" loads as Never.
			switch (omit.ToLower())
			{

				case "firstpage":
					return DrawableOmit.FirstPage;

				case "lastpage":
					return DrawableOmit.LastPage;

				case "notonfirstpage":
					return DrawableOmit.NotOnFirstPage;

				case "notonlastpage":
					return DrawableOmit.NotOnLastPage;

				case "never":
				case "":
					return DrawableOmit.Never;

				default:
					return DrawableOmit.Formula;
			}

		}

		#endregion
		#region Xml Utility Routines

		internal static string AttributeValue(XElement node, string name)
		{
			// First throws InvalidOperationException when no attribute matches, which is why
			// callers wrap required attributes in try blocks. Names are compared ignoring case, so
			// "Name" and "name" both match.
			string result = Enumerable.First(node.Attributes(), delegate( XAttribute item )
			{
				return String.Compare(item.Name.LocalName, name, true) == 0;
			}).Value;

			return result;
		}

		internal static string AttributeValue(XElement node, string name, string defaultValue)
		{
			// Same case-insensitive lookup, but a missing attribute gives defaultValue instead of
			// throwing.
			XAttribute attribute = Enumerable.FirstOrDefault(node.Attributes(), delegate( XAttribute item )
			{
				return String.Compare(item.Name.LocalName, name, true) == 0;
			});

			if (attribute == null)
				return defaultValue;

			return attribute.Value;
		}



		#endregion
	}

	#endregion



}
