/*
 * Draws a value read from the current storage, using the field's own name as the key for
 * RetrieveField and passing the caller's null-handling flag.
 */
using LorleTec.Core;

namespace LorleTec.Reports
{
  internal class DataField : ValueField
  {
    #region COSTRUTTORI E DISTRUTTORI

    public DataField (Section parentsection) : base(parentsection)
    { }
    #endregion

    #region IMPLEMENTAZIONE METODI DI Field
    protected override object GetValue (IStorage storage, bool convertNullToDefault)
    {
      return storage.RetrieveField(name, convertNullToDefault);
    }
    #endregion
  }
}
