/*
 * Signature for evaluating a named function over arguments into a Symbol.
 */
namespace LorleTec.Core.Math {
    internal delegate Symbol EvaluateFunctionDelegate(string name, params object[] args);
}
