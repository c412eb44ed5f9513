/*
 * Base for every report field. Load reads the common name, type and omit attributes and then calls
 * the LoadField hook for subclass properties. IsVisible decides from the omit setting and the page
 * flags whether the field is drawn, and Render hands the drawing to the subclass's RenderField.
 */
using System;
using System.Xml.Linq;
using LorleTec.Core.Math;

namespace LorleTec.Reports
{
  public abstract class Field : IPersistable, IDrawable
  {
    protected string name;
    protected FieldType type;
    protected Section parentSection;

    protected DrawableOmit omit;
    // se omit è una formula questa è la formula
    protected string omitFormula = "";


    public Field (Section parentSection)
    {
      this.parentSection = parentSection;
    }


    public string Name
    {
      get { return this.name; }
    }

    public FieldType Type
    {
      get { return this.type; }
    }

    public DrawableOmit Omit
    {
      get { return omit; }
      set { omit = value; }
    }

    public string OmitFormula
    {
      get { return omitFormula; }
      set { omitFormula = value; }
    }


    public Section ParentSection
    {
      get { return parentSection; }
      set { parentSection = value; }
    }

    protected abstract void RenderField (IRender engine, IStorage storage);


    protected virtual void LoadField (XElement node)
    { }

    #region IPersistable Members
    public void Load (XElement node)
    {
      // Name and type are required, because AttributeValue throws when either is absent and
      // Enum.Parse throws on an unknown type; the two-string constructor takes a parameter name
      // and then a message, so the inner exception's text becomes the message.
      try {
        this.name = Shared.AttributeValue(node, "name");
        this.type = (FieldType)Enum.Parse(typeof(FieldType), Shared.AttributeValue(node, "type").ToLower(), true);
        omit = Shared.DeSerializeDrawableOmit(Shared.AttributeValue(node, "omit", "Never"));
        // The omit attribute does double duty: a known keyword selects a page rule, and any other
        // text is kept as the formula. So omit="1" gives Formula with formula "1", while
        // omit="lastpage" leaves the formula empty.
        omitFormula = omit == DrawableOmit.Formula ? Shared.AttributeValue(node, "omit", "") : "";
      } catch (Exception ex) { throw new ArgumentOutOfRangeException("Proprietà Name o Type mancante", ex.ToString()); }

      LoadField(node);
    }

    #endregion

    /// <summary>
    /// tells whether the field has to be rendered,
    /// according to its omit setting (or omit formula) and the current page
    /// </summary>
    /// <param name="storage"></param>
    /// <returns></returns>
    public virtual bool IsVisible (IStorage storage)
    {
		bool cond = Shared.CalculateObjectVisibility(omit, omitFormula, storage.IsFirstPage, storage.IsLastPage);
		return cond;
    }

	public bool Render(IRender engine, IStorage storage)
	{
		if (parentSection == null)
			throw new Exception("Parent section non specificata");

		RenderField(engine, storage);
		// Returns false because a field is drawn in a single pass.
		return false;
	}
	}

}
