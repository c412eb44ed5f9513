/*
 * Kinds of option value; Unknown is 0, so it is the default.
 */
using System;

namespace LorleTec.Core.Config
{
    public enum ValueTypes
    {
    	Unknown,
        String,
        Number,
        Decimal,
        DateTime,
        Boolean,
        Color,
        Custom
    }
}
