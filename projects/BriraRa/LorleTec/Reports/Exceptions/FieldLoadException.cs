/*
 * Raised while a field's properties load. Message reads as the field name, its section's name and
 * the given text, while the base exception keeps the inner exception's message.
 */
using System;

namespace LorleTec.Reports.Exceptions
{
  internal class FieldLoadException : Exception
  {
    private string message = "";

    public FieldLoadException (string message, Field field, Exception innerException) : base(innerException.Message, innerException)
    {
      this.message = String.Format("Errore nel caricamento di '{0}' in '{1}': {2}", field.Name, field.ParentSection.Name, message);
    }

    public override string Message
    {
      get { return message; }
    }
  }
}
