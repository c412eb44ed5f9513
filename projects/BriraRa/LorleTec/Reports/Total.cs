/*
 * Aggregates a formula across records. Load parses the data formula once and must run before
 * Evaluate. Each Evaluate call refreshes the formula's variables from the storage on top of
 * Shared's stack, evaluates it and folds the decimal result into Value according to the chosen
 * operation. Reset starts a new aggregation, and RunningTotal adds only the group it belongs to.
 */
using System;
using System.Xml.Linq;
using LorleTec.Core.Math;

namespace LorleTec.Reports
{
  public class Total
  {
    public string Name { get; set; }
    public decimal Value { get; set; }
    public TotalOperations Operation { get; set; }
    public string FieldValue { get; set; }

    private Function parsedDataFunction;
    private string errorDes = "";
    private bool noValueYet = true;

    public Total(Report report)
    {
      this.Operation = TotalOperations.Sum;
    }
    #region PUBLIC ROUTINES
    public virtual void Reset()
    {
      Value = 0;
      noValueYet = true;
    }
    //Routine di calcolo in base all'operazione
    public virtual void Evaluate(IStorage storage)
    {
      Shared.UpdateCustomVariables(parsedDataFunction);
      // The formula is evaluated even for Count, so a formula error still throws there.
      decimal newValue = Shared.ConvertFunctionResultToDecimal(Shared.EvaluateFunction(parsedDataFunction, errorDes).ToString());

      switch (this.Operation)
      {
        case TotalOperations.Sum:
          this.Value += newValue;
          break;
        case TotalOperations.Count:
          this.Value++;
          break;
        // For Max, the values 5, 3 and 8 after a Reset leave Value at 5, then 5, then 8.
        case TotalOperations.Max:
          // Max and Min take the first value after Reset, then compare with the current Value.
          if (noValueYet || newValue > this.Value)
            this.Value = newValue;
          break;
        case TotalOperations.Min:
          {
            if (noValueYet || newValue < this.Value)
              this.Value = newValue;
          }
          break;
      }
      noValueYet = false;

    }
    #endregion

    #region METODI PROTECTED DI Section
    internal void Load(XElement node)
    {
      try
      {
        Name = Shared.AttributeValue(node, "name");
        // The operation name is matched ignoring case. A missing attribute or a formula that fails
        // to parse becomes an ArgumentOutOfRangeException whose text includes the total's name.
        Operation = (TotalOperations)Enum.Parse(typeof(TotalOperations), Shared.AttributeValue(node, "operation").ToLower(), true);
        FieldValue = Shared.AttributeValue(node, "data");
        parsedDataFunction = Shared.ParseFormula(FieldValue);
        errorDes = String.Format("Totale: {0}: {1}", Name, FieldValue);
      }
      catch (Exception ex) { throw new ArgumentOutOfRangeException(String.Format("Proprietà Name o Type mancante {0}", Name), ex.ToString()); }
    }
    #endregion

  }

  public class RunningTotal : Total
  {
    public Group Group { get; private set; }

    public RunningTotal (Report report, Group group) : base(report)
    {
	this.Group = group;
    }
  }
}
