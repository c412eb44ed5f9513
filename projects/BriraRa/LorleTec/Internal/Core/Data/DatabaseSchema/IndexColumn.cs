/*
 * Wraps a Column for use in an index, taking its name from that column and adding a sort order
 * that starts ascending and can be changed.
 */
namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    public class IndexColumn : IColumn
    {
        public Column Column { get; private set; }
        public Order Order { get; set; }

        public string Name { get { return Column.Name; } }

        public IndexColumn(Column column)
        {
            Column = column;
            Order = Order.Asc;
        }
    }
}
