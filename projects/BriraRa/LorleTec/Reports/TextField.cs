/*
 * Field that always draws its own fixed text, read from a text child element, whatever the storage
 * holds.
 */
using System.Xml.Linq;

namespace LorleTec.Reports
{
  internal class TextField : ValueField
  {
    #region Variabili

    private string text;

    #endregion

    #region COSTRUTTORI E DISTRUTTORI

    public TextField (Section parentsection) : base(parentsection)
    {
      // Set before Load, so Near remains the alignment when no alignment element is present.
      Alignment = StringAlignment.Near;
    }

    #endregion

    #region PROPRIETA
    public string Text
    {
      get
      {
        return text;
      }
      internal set
      {
        text = value;
      }
    }
    #endregion

    #region IMPLEMENTAZIONE METODI DI ValueField
    protected override bool LoadProperty (XElement property)
    {
      bool result = true;
      // Element names are compared ignoring case here. Unknown names go to
      // ValueField.LoadProperty, which returns false and makes LoadField throw.
      switch ( property.Name.LocalName.ToLower() )
      {
        case "text":
          text = Shared.AttributeValue(property, "value");
          break;

        default:
          result = base.LoadProperty(property);
          break;
      }
      return result;
    }


    protected override object GetValue (IStorage storage, bool convertNullToDefault)
    {
      return text;
    }
    #endregion
  }
}
