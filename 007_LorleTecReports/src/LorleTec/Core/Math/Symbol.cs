/*
 * Holds a named symbol with a numeric value, a type and a string-value flag, shown by name.
 */
using System;

namespace LorleTec.Core.Math
{
    #region Symbol
    struct Symbol
    {
        public String m_name;
        public Double m_value;
        public Type m_type;
        public bool isStringValue;

        public override string ToString()
        {
            return m_name;
        }
    }
    #endregion
}
