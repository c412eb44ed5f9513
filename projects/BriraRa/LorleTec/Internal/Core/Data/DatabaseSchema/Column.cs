/*
 * Describes one table column: its name, storage type, nullability, length, scale and default.
 * ColumnType is derived from the storage type, and a column built from a name starts non-nullable.
 */
using System;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
	public class Column : IColumn
	{		
		private Column()
		{
		}

		public Column(string name): this()
		{
			Name = name;
			Nullable = false;
		}

		public Column(string name, StorageType type): this(name)
		{
			StorageType = type;
		}

		public string Name { get; internal set; }

		public StorageType StorageType { get; set; }

		public bool Nullable { get; internal set; }

		public int Length { get; internal set; }

		public int Scale { get; internal set; }

		public string Default { get; internal set; }

        public Type ColumnType
        {
            get
            {
                // Throws NotSupportedException when StorageType has no entry in the .NET type map.
                return StorageType.ToNetType();
            }
        }
    }
}
