/*
 * Base for fields that draw a value as text or as an image inside a rectangle. LoadField reads
 * format, alignment, font, color and location from child elements and passes any other element to
 * the LoadProperty hook. Subclasses supply the value through GetValue, and RenderField places the
 * rectangle within its section, formats the value with FormatValue and draws it.
 */
using System;
using System.Xml.Linq;
using LorleTec.Reports.Exceptions;
using System.Resources;

namespace LorleTec.Reports
{
  public abstract class ValueField : Field
  {
    private string format;

    private Font font;
    private Color color;
    private Rectangle location;
    private StringAlignment alignment;

    private static readonly char[] DateSeparators = new char[] { '/', '-' };

    protected abstract object GetValue (IStorage storage, bool convertNullToDefault);

    public ValueField (Section parentSection) : base(parentSection)
    { }


    /// <summary>
    /// Convenience overload that asks GetValue to convert nulls to defaults.
    /// </summary>
    protected object GetValue (IStorage storage)
    {
      return GetValue(storage, true);
    }


    protected virtual String FormatValue (object value)
    {
      if ( String.IsNullOrEmpty(format) )
        return value == null ? String.Empty : value.ToString();
      if ( value is string )
      { 
      	Boolean ok;
      	DateTime time;
        string ss = (string)value;
        // A string that splits into three parts on '/' or '-' is tried as a date, so date formats
        // also apply to dates stored as text. If parsing fails, the string is formatted unchanged,
        // and "a-b", with two parts, is never tried.
        if ( ss.Split(DateSeparators).Length == 3 )
        { 
	        try
	        { 
	        	time = DateTime.Parse(ss);
	        	ok = true;
	        }
	        catch
	        { 
	        	time = DateTime.MinValue;
	        	ok = false;
	        }
	        if (ok)
	          value = time;
        }
      }
      // A format that contains '{' is used as a complete composite string, such as "Total {0:N2}".
      // Otherwise it becomes the item format, so "N2" turns into "{0:N2}" and 1234.5 prints as
      // 1,234.50 under an English culture.
      if ( format.IndexOf('{') > -1 )
        return String.Format(format, value);
      return String.Format("{0:" + format + "}", value);
    }



    #region Proprietà


    public String Format
    {
      get { return format; }
      set { format = value; }
    }

    public Font Font
    {
      get { return font; }
      set { font = value; }
    }

    public Color Color
    {
      get { return color; }
      set { color = value; }
    }

    public Rectangle Location
    {
      get { return location; }
      set { location = value; }
    }

    public StringAlignment Alignment
    {
      get { return alignment; }
      set { alignment = value; }
    }
    #endregion
    #region IMPLEMENTAZIONE METODI DI IPersistente e IDrawable
    protected override void LoadField (XElement node)
    {
      try {
        foreach ( XElement child in node.Descendants() )
        {
          switch ( child.Name.LocalName )
          {
            case "format":
              format = Shared.AttributeValue(child, "value");
              break;

            case "alignment":
              // The alignment comes from the type attribute and is matched ignoring case.
              alignment = (StringAlignment)Enum.Parse(typeof(StringAlignment), Shared.AttributeValue(child, "type").ToLower(), true);
              break;

            case "font":
              string fName = Shared.AttributeValue(child, "name");
              float fSize = float.Parse(Shared.AttributeValue(child, "size"));
              FontStyle fStyle = FontStyle.Regular;
              // Style flags combine, so bold="true" with italic="true" gives Bold | Italic. A flag
              // set to false adds nothing, and a value that bool.Parse can't read stops the
              // loading.
              foreach ( XAttribute val in child.Attributes() )
              {
                switch ( val.Name.LocalName.ToLower() )
                {
                  case "bold":
                    if ( bool.Parse(Shared.AttributeValue(child, "bold")) )
                      fStyle |= FontStyle.Bold;
                    break;
                  case "italic":
                    if ( bool.Parse(Shared.AttributeValue(child, "italic")) )
                      fStyle |= FontStyle.Italic;
                    break;
                  case "strikeout":
                    if ( bool.Parse(Shared.AttributeValue(child, "strikeout")) )
                      fStyle |= FontStyle.Strikeout;
                    break;
                  case "underline":
                    if ( bool.Parse(Shared.AttributeValue(child, "underline")) )
                      fStyle |= FontStyle.Underline;
                    break;
                  default:
                    break;
                }
              }
              font = new Font(fName, fSize, fStyle);
              break;

            case "color":
              // The value is read as hexadecimal text, so "FF0000FF" becomes 0xFF0000FF before it
              // is passed to Color.FromArgb.
              this.color = Color.FromArgb(
                uint.Parse(Shared.AttributeValue(child, "value"), System.Globalization.NumberStyles.HexNumber)
              );
              break;

            case "location":
              // x and y are required, while width and height default to 0 when absent.
              location = new Rectangle(
                int.Parse(Shared.AttributeValue(child, "x")),
                int.Parse(Shared.AttributeValue(child, "y")),
                int.Parse(Shared.AttributeValue(child, "width", "0")),
                int.Parse(Shared.AttributeValue(child, "height", "0"))
              );
              break;

            default:
              // Subclasses claim extra elements by returning true from LoadProperty; any unclaimed
              // element is an invalid property.
              if ( !LoadProperty(child) )
                throw new InvalidPropertyException(child.Name.LocalName.ToLower());
              break;
          }
        }
      } catch ( Exception ex ) {
        // Every load failure is wrapped once more, so the message names the field and its section.
        throw new FieldLoadException(String.Format("errore nel caricamento delle proprietà del campo {0}", this.name), this, ex);
      }
    }




    protected virtual bool LoadProperty (XElement property)
    {
      return false;
    }


    protected override void RenderField (IRender engine, IStorage storage)
    {
        try
        {
          // Location is relative to the section, so its Y is moved down by the section's current
          // Y.
          Rectangle orect = new Rectangle( Location.X, Location.Y + parentSection.Location.Y, Location.Width, Location.Height);
          // Nulls are not converted here, so a null value draws nothing. A byte array is drawn as
          // an image, and any other value is formatted to text and drawn as a string.
          object val = GetValue(storage, false);
			if (val != null)
			{ 
		          if ( val is byte[] )
		          {
		              engine.DrawImage((byte[])val, orect);
		          }
		          else
		          { 
		          	val = FormatValue(val);
		            engine.DrawString((string)val, this.Font, this.Color, orect, this.Alignment);
		          }
			}
        }
	  catch (Exception ex)
	  {
		  throw new Exception(String.Format("{0} - {1}: {2}", name, Type, ex.Message), ex);
	  }
    }// <- RenderField
  #endregion
  }
}
