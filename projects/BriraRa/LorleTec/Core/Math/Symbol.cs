/*
 * A mutable value type holding a symbol's name, numeric value, type and string flag; ToString
 * returns only the name.
 */
namespace LorleTec.Core.Math
{
    using System;

    public struct Symbol
    {
        public string m_name;
        public double m_value;
        public Type m_type;
        public bool isStringValue;

        #region Symbol.ToString()
        public override string ToString()
        {
            return m_name;
        }
        #endregion
    }
}
