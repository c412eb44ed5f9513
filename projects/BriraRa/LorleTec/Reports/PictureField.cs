/*
 * Draws an image file in a fixed rectangle within its section. LoadField reads the rectangle and
 * the file name from the field's child elements and resolves relative paths against the template's
 * folder. RenderField then shifts the rectangle down by the section's current Y before drawing.
 */
using System;
using System.Xml.Linq;
using LorleTec.Reports.Exceptions;

namespace LorleTec.Reports
{
  internal class PictureField : Field
  {
    private Rectangle rect;
    private string filename;

    #region COSTRUTTORI E DISTRUTTORI

    public PictureField (Section parentsection) : base(parentsection)
    { }

    #endregion

    #region PROPRIETA
    public Rectangle Location
    {
      get { return rect; }
      set { rect = value; }
    }

    public string FileName
    {
      get { return filename; }
      set { filename = value; }
    }
    #endregion

    protected override void LoadField (XElement node)
    {
      try {
        // Only location and filename elements are accepted. Any other element name, or a missing
        // or non-integer coordinate, ends in a FieldLoadException that names the field and its
        // section.
        foreach ( XElement child in node.Descendants() )
        {
          switch ( child.Name.LocalName )
          {
            case "location":
              rect = new Rectangle(
                int.Parse(Shared.AttributeValue(child, "x")),
                int.Parse(Shared.AttributeValue(child, "y")),
                int.Parse(Shared.AttributeValue(child, "width")),
                int.Parse(Shared.AttributeValue(child, "height"))
              );
              break;
            case "filename":
              filename = Shared.AttributeValue(child, "value");
              // se il path è relativo lo si aggiunge a quello del template.
              // quelli assoluti non sono toccati
              if ( !System.IO.Path.IsPathRooted(filename) )
                  filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ParentSection.Report.TemplateFile), filename);
              break;
            default:
              throw new InvalidPropertyException(child.Name.LocalName.ToLower());
          }
        }
      } catch ( Exception ex ) {
        throw new FieldLoadException("errore nel caricamento delle proprietà del campo", this, ex);
      }
    }

    protected override void RenderField (IRender engine, IStorage storage)
    {
      // Coordinates are relative to the section: a rectangle at Y 10 in a section placed at Y 200
      // is drawn at Y 210.
      Rectangle orect = new Rectangle(rect.X, rect.Y + parentSection.Location.Y, rect.Width, rect.Height);
      engine.DrawImage(filename, orect);
    }
  }
}
