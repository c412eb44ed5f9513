/*
 * Defines the detail band and its sub-band. A Detail keeps a row height copied from its loaded
 * height. A SubDetail also reads its table, filter and sort attributes, and takes its height from
 * the section that owns it.
 */
using System;
using System.Xml.Linq;

namespace LorleTec.Reports
{

  internal class Detail : Section
  {
    private int rowheight;
    protected Group group;

    public Detail(Report report) : this(report, null)
    { }

    public Detail(Report report, Group group) : base(report)
    {
      this.group = group;
    }

    public int RowHeight
    {
      get { return this.rowheight; }
    }

    public int AbsY
    {
      get { return location.Y; }
    }

    protected override void LoadSection(XElement node)
    {
      rowheight = height;
    }
  }

  internal class SubDetail : Detail
  {
    private Section parent;

    public string RowTableName { get; protected set; }

    public string RowFilter { get; protected set; }

    public string RowSort { get; protected set; }

    public SubDetail(Report report, Section parent) : base(report)
    {
      this.parent = parent;
    }

    protected override void LoadSection(XElement node)
    {

      // This runs after Section.Load has parsed the height attribute, so the parent's height
      // replaces that value; base.LoadSection then copies it into the row height.
      Height = parent.Height;
      try
      {
        RowTableName = Shared.AttributeValue(node, "tablename");
        RowFilter = Shared.AttributeValue(node, "filter");
        RowSort = Shared.AttributeValue(node, "sort");
      }
      catch (Exception ex) { throw new ArgumentException("Proprietà Name o Type mancante", ex); }

      base.LoadSection(node);
    }
  }
}
