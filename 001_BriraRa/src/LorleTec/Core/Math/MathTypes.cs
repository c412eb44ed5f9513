/*
 * Token kinds for an expression parser, plus the callback it uses to evaluate named functions to a
 * Symbol.
 */
using System;

namespace LorleTec.Core.Math
{
	public delegate Symbol EvaluateFunctionDelegate(string name, params object[] args);

	public enum Type
	{
		Empty = 0,
		Variable = 1,
		Value = 2,
		UnaryOperator = 3,
		Operator = 4,
		Function = 5,
		Result = 6,
		Bracket = 7,
		Comma = 8,
		Error = 9,
	}
}
