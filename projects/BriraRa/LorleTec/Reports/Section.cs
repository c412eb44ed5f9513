/*
 * Base for report bands. Load reads the band's own attributes, lets a subclass read more through
 * LoadSection, and then creates and loads one field object per nested field element according to
 * its type attribute. Render draws the visible fields in the order they were loaded, and
 * enumerating a section yields those same fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace LorleTec.Reports
{

	public abstract class Section : IDrawable, IEnumerable, IPersistable
	{
		protected Report report;
		protected List<IPersistable> fields;
		protected String name;
		protected SectionType type;
		protected int height;
		protected int printedHeight;
		protected Point location;

		protected DrawableOmit omit;

		protected bool newPageAfter;
		protected string omitFormula = "";

		public Section(Report report)
		{
			this.fields = new List<IPersistable>();
			this.report = report;
		}

		#region Proprietà
		public string Name
		{
			get { return this.name; }
		}

		public SectionType Type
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

		public Report Report
		{
			get { return this.report; }
			set { this.report = value; }
		}

		public int Height
		{
			get { return this.height; }
			set { this.height = value; }
		}

		/// <summary>
		/// Zero means no printed height has been set, so the loaded height is reported instead.
		/// With height 40, a printedHeight of 0 reads 40 and a printedHeight of 55 reads 55.
		/// </summary>
		public int PrintedHeight
		{
			get
			{
				if (this.printedHeight != 0)
					return this.printedHeight;
				return this.height;
			}
			set
			{
				this.printedHeight = value;
			}
		}

		public virtual Point Location
		{
			get { return location; }
			set { location = value; }
		}

		public bool NewPageAfter
		{
			get { return this.newPageAfter; }
			set { this.newPageAfter = value; }
		}		
		#endregion

		protected virtual void LoadSection(XElement node)
		{
		}

		#region IPersistable - IDrawable


		public virtual bool IsVisible(IStorage storage)
		{
			return Shared.CalculateObjectVisibility(omit, omitFormula, storage.IsFirstPage, storage.IsLastPage);
		}

		// ritorna TRUE se ad un rendering successivo ci sono altri oggetti da stampare
		// FALSE altrimenti, ad esempio la Details ritorna TRUE finchè non stampa tutti i
		// i record a cui è bindata
		public virtual bool Render(IRender engine, IStorage storage)
		{
			bool result = false;

			try
			{
				foreach (IDrawable f in this.fields)
					if (f.IsVisible(storage))
						f.Render(engine, storage);
			}
			catch (Exception)
			{
				throw;
			}

			// Nothing in this base method sets result, so it returns false; returning true is left
			// to overrides.
			return result;
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return fields.GetEnumerator();
		}

		#endregion

		#region IPersistable Members



		public void Load(XElement node)
		{
			// Name, type and height are required: AttributeValue throws when any of them is
			// missing, the parse calls throw on bad text, and every such failure is rethrown as
			// one ArgumentException. Omit falls back to Never and new-page-after falls back to
			// false.
			try
			{
				this.name = Shared.AttributeValue(node, "name");
				this.type = (SectionType)Enum.Parse(typeof(SectionType), Shared.AttributeValue(node, "type").ToLower(), true);
				this.height = Int32.Parse(Shared.AttributeValue(node, "height"));
				omit = Shared.DeSerializeDrawableOmit(Shared.AttributeValue(node, "omit", "Never"));
				omitFormula = omit == DrawableOmit.Formula ? Shared.AttributeValue(node, "omit", "") : "";
				newPageAfter = Boolean.Parse(Shared.AttributeValue(node, "new-page-after", "false"));
			}
			catch (Exception ex) { throw new ArgumentException("Proprietà Name o Type mancante", ex); }

			// Called after height is set, so an override such as SubDetail can read or replace it,
			// and before any field is loaded.
			LoadSection(node);

			try
			{
				// Descendants finds field elements nested at any depth below the section node, not
				// only its direct children.
				IEnumerable<XElement> desc = node.Descendants("field");

				foreach (XElement child in desc)
				{
					IPersistable p = null;

					FieldType ft = FieldType.Undefined;
					try
					{
						// The type name is matched ignoring case; an unknown name becomes an
						// exception that carries the rejected type text.
						ft = (FieldType)Enum.Parse(typeof(FieldType), Shared.AttributeValue(child, "type").ToLower(), true);
					}
					catch (Exception) { throw new Exception(String.Format("Tipo campo non valido {0}", Shared.AttributeValue(child, "type").ToLower())); }
					switch (ft)
					{
						case FieldType.Text: p = new TextField(this); break;
						case FieldType.Data: p = new DataField(this); break;
						case FieldType.Line: p = new LineField(this); break;
						case FieldType.Rectangle: p = new RectangleField(this); break;
						case FieldType.Picture: p = new PictureField(this); break;
						case FieldType.PageNumber: p = new PageNumberField(this); break;
						case FieldType.PrintingDateTime: p = new PrintingDateTimeField(this); break;
						case FieldType.Formula: p = new FormulaField(this); break;
						case FieldType.Total: p = new TotalField(this); break;
						case FieldType.SubReport: p = new SubReportField(this); break;
					}
					p.Load(child);
					fields.Add(p);
				}

			}
			catch (Exception ex)
			{
				// Any failure while creating or loading a field is wrapped with the section's
				// name, so the message tells which band failed.
				throw new Exception(String.Format("Errore durante il caricamento dei campi della sezione: {0}", name), ex);
			}
		}


		#endregion
	}
}
