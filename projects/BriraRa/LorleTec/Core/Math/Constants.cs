namespace LorleTec.Core.Math
{
	/// <summary>
	/// Called to evaluate a named function with its arguments, returning the result as a Symbol.
	/// </summary>
	public delegate Symbol EvaluateFunctionDelegate( string name, params object[] args  );
	
	/// <summary>
	/// Specifies the type of a symbol.
	/// One of the following:
	/// <para>Empty</para>
	/// <para>Variable</para>
	/// <para>Value</para>
	/// <para>UnaryOperator</para>
	/// <para>Operator</para>
	/// <para>Function</para>
	/// <para>Result</para>
	/// <para>Bracket</para>
	/// <para>Comma</para>
	/// <para>Error</para>
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Symbol is an empty expression like '-'
		/// </summary>
		Empty,
		/// <summary>
		/// Symbol is a variable
		/// </summary>
		Variable,
		/// <summary>
		/// Symbol is a value like '4', '3.51', 'FALSE'
		/// </summary>
		Value,
		/// <summary>
		/// Symbol is a unary operator
		/// </summary>
		UnaryOperator,
		/// <summary>
		/// Symbol is an operator
		/// </summary>
		Operator,
		
		/// <summary>
		/// Symbol is a function
		/// </summary>
		Function,
		/// <summary>
		/// Symbol contains a value from a evaluation
		/// </summary>
		Result,
		/// <summary>
		/// Symbol is a bracket
		/// </summary>
		Bracket,
		/// <summary>
		/// Symbol is a comma
		/// </summary>
		Comma,
		/// <summary>
		/// Symbol contains a error message
		/// </summary>
		Error
	}
}
