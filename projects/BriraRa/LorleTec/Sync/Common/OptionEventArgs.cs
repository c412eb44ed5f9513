using System;

namespace LorleTec.Sync.Common
{
    /// <summary>
    /// Richiesta del valore di un'opzione: chi gestisce l'evento può cambiare Value, che parte dal
    /// valore di default.
    /// </summary>
    public class OptionEventArgs : EventArgs
    {
        public OptionEventArgs(string optionName, string defaultValue)
        {
            OptionName = optionName;
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

        public string OptionName { get; private set; }

        public string DefaultValue { get; private set; }

        public string Value { get; set; }
    }
}
