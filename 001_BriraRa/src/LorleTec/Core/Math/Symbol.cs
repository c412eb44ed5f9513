/*
 * Mutable named symbol with numeric value, type and string flag; prints as its name.
 */
using System;

namespace LorleTec.Core.Math
{
    public struct Symbol
    {
        public string m_name;
        public double m_value;
        public Type m_type;
        public bool isStringValue;

        public override string ToString()
        {
            return m_name;
        }
    }
}
