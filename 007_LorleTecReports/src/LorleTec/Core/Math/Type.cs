/*
 * Enumerates the categories used to classify parts of a math expression.
 */
namespace LorleTec.Core.Math {
    internal enum Type {
        Empty,
        Variable,
        Value,
        UnaryOperator,
        Operator,
        Function,
        Result,
        Bracket,
        Comma,
        Error
    }
}
