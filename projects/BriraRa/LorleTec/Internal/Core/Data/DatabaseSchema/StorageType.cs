/*
 * Translates a column type between three forms: a string type id, the StorageType enum and a .NET
 * Type. It also parses text values into objects of the matching .NET type. Four dictionaries are
 * filled once in a static constructor; StorageTypeFactory reads the two forward maps, and the
 * extension methods read the two reverse maps. A lookup that misses throws NotSupportedException
 * and never falls back to a default. Because no .NET type maps forward to the ansi and long-text
 * types, a .NET type always resolves to the plain Char or String storage type.
 */
using System;
using System.Collections.Generic;

namespace LorleTec.Internal.Core.Data.DatabaseSchema
{
    public static class StorageTypeFactory
    {
        /// <summary>
        /// The lookup uses the default string comparer, so it is case-sensitive: "int32" gives
        /// Int32, while "Int32" throws NotSupportedException. A null id makes TryGetValue throw
        /// ArgumentNullException instead.
        /// </summary>
        public static StorageType FromTypeId(string storageTypeId)
        {
            StorageType type;
            if (!StorageTypeExtensions.TypeIdToStorageTypeMap.TryGetValue(storageTypeId,
                                                                            out type))
            {
                throw new NotSupportedException(string.Format("StorageTypeId {0} non supportato",
                                                                storageTypeId));
            }
            return type;
        }

        /// <summary>
        /// A nullable type is unwrapped first, then an enum is reduced to its underlying integer type,
        /// so an enum or a nullable enum whose underlying type is int maps to Int32.
        /// </summary>
        public static StorageType FromNetType(Type type)
        {
            //verifico se é un nullable
            if (Nullable.GetUnderlyingType(type) != null)
                type = Nullable.GetUnderlyingType(type);

            //verifico che non sia un'enum
            if (type.IsEnum)
                type = Enum.GetUnderlyingType(type);

            // After unwrapping, typeof(int?) becomes int and gives Int32, and an enum backed by
            // byte gives Int8. A type not added in the static constructor, such as uint, throws
            // NotSupportedException.
            StorageType storageType;
            if (!StorageTypeExtensions.NetTypeToStorageTypeMap.TryGetValue(type,
                                                                            out storageType))
            {
                throw new NotSupportedException(string.Format("Type {0} non supportato",
                                                                type));
            }
            return storageType;
        }
    }

    public static class StorageTypeExtensions
    {
        /// <summary>
        /// All four maps are filled in the static constructor and only read afterwards by the
        /// methods shown. The two Net maps are not exact inverses, because the reverse map holds
        /// four extra entries.
        /// </summary>
        internal static Dictionary<string, StorageType> TypeIdToStorageTypeMap = new Dictionary<string, StorageType>();
        internal static Dictionary<StorageType, string> StorageTypeToTypeIdMap = new Dictionary<StorageType, string>();
        internal static Dictionary<Type, StorageType> NetTypeToStorageTypeMap = new Dictionary<Type, StorageType>();
        internal static Dictionary<StorageType, Type> StorageTypeToNetType = new Dictionary<StorageType, Type>();

        /// <summary>
        /// Steps run in a fixed order: each reverse map is built by walking its forward map only
        /// after that map is complete. The extra reverse entries are added last. Add throws on a
        /// duplicate key, so a StorageType listed twice in a forward map would make the inversion
        /// fail and the type could not be initialized.
        /// </summary>
        static StorageTypeExtensions()
        {
            TypeIdToStorageTypeMap.Add("ansi-string", StorageType.AnsiString);
            TypeIdToStorageTypeMap.Add("ansi-char", StorageType.AnsiChar);
            TypeIdToStorageTypeMap.Add("ansi-text", StorageType.AnsiLongText);
            TypeIdToStorageTypeMap.Add("char", StorageType.Char);
            TypeIdToStorageTypeMap.Add("text", StorageType.LongText);
            TypeIdToStorageTypeMap.Add("string", StorageType.String);
            TypeIdToStorageTypeMap.Add("bool", StorageType.Boolean);
            TypeIdToStorageTypeMap.Add("int8", StorageType.Int8);
            TypeIdToStorageTypeMap.Add("int16", StorageType.Int16);
            TypeIdToStorageTypeMap.Add("int32", StorageType.Int32);
            TypeIdToStorageTypeMap.Add("int64", StorageType.Int64);
            TypeIdToStorageTypeMap.Add("single", StorageType.Single);
            TypeIdToStorageTypeMap.Add("double", StorageType.Double);
            TypeIdToStorageTypeMap.Add("decimal", StorageType.Decimal);
            TypeIdToStorageTypeMap.Add("datetime", StorageType.DateTime);
            TypeIdToStorageTypeMap.Add("bytearray", StorageType.Binary);
            TypeIdToStorageTypeMap.Add("guid", StorageType.Guid);

            // Each StorageType appears once as a value above, so inverting gives one id per type;
            // for example, Binary maps back to "bytearray".
            foreach (var map in TypeIdToStorageTypeMap)
            {
                StorageTypeToTypeIdMap.Add(map.Value,
                                            map.Key);
            }

            NetTypeToStorageTypeMap.Add(typeof(char),
                                            StorageType.Char);
            NetTypeToStorageTypeMap.Add(typeof(string),
                                            StorageType.String);
            NetTypeToStorageTypeMap.Add(typeof(bool),
                                            StorageType.Boolean);
            NetTypeToStorageTypeMap.Add(typeof(byte),
                                            StorageType.Int8);
            NetTypeToStorageTypeMap.Add(typeof(short),
                                            StorageType.Int16);
            NetTypeToStorageTypeMap.Add(typeof(int),
                                            StorageType.Int32);
            NetTypeToStorageTypeMap.Add(typeof(long),
                                            StorageType.Int64);
            NetTypeToStorageTypeMap.Add(typeof(float),
                                            StorageType.Single);
            NetTypeToStorageTypeMap.Add(typeof(double),
                                            StorageType.Double);
            NetTypeToStorageTypeMap.Add(typeof(decimal),
                                            StorageType.Decimal);
            NetTypeToStorageTypeMap.Add(typeof(DateTime),
                                            StorageType.DateTime);
            NetTypeToStorageTypeMap.Add(typeof(byte[]),
                                            StorageType.Binary);
            NetTypeToStorageTypeMap.Add(typeof(Guid),
                                            StorageType.Guid);

            // Inverting gives, for example, Binary to byte[] and Int8 to byte.
            foreach (var map in NetTypeToStorageTypeMap)
            {
                StorageTypeToNetType.Add(map.Value,
                                            map.Key);
            }

            // These four types have no .NET type pointing at them in the forward map. They are
            // added here so that ToNetType, and through it Column.ColumnType, can still resolve
            // them.
            StorageTypeToNetType.Add(StorageType.AnsiString,
                                        typeof(string));
            StorageTypeToNetType.Add(StorageType.AnsiChar,
                                        typeof(char));
            StorageTypeToNetType.Add(StorageType.AnsiLongText,
                                        typeof(string));
            StorageTypeToNetType.Add(StorageType.LongText,
                                        typeof(string));
        }

        /// <summary>
        /// Text types return the input string unchanged, including null. Double, Single, Decimal
        /// and DateTime parse with invariant formatting, so "1.5" always means one and a half. The
        /// integer types call Parse without a format provider and so follow the current culture.
        /// Each numeric case returns the value boxed as its own .NET type, which matches ToNetType.
        /// </summary>
        public static object Parse(this StorageType storageType,
                                    string data)
        {
            switch (storageType)
            {
                case StorageType.AnsiChar:
                case StorageType.AnsiString:
                case StorageType.AnsiLongText:
                case StorageType.Char:
                case StorageType.LongText:
                case StorageType.String:
                    return data;
                case StorageType.Boolean:
                    // bool.Parse accepts "True" or "false" in any letter case. Any other input,
                    // including null, is caught here and falls through to the "1"/"0" check. For
                    // example, "1" gives true, and "yes" or null ends in a FormatException.
                    var booleanValue = false;
                    var isParseSuccessful = true;
                    try
                    {
                        booleanValue = bool.Parse(data);
                    }
                    catch
                    {
                        isParseSuccessful = false;
                    }
                    
                    if (!isParseSuccessful)
                    {
                        if (data == "1")
                        {
                            booleanValue = true;
                        }
                        else if (data == "0")
                        {
                            booleanValue = false;
                        }
                        else
                        {
                            throw new FormatException(string.Format("Cannot convert value '{0}' to boolean", data));
                        }
                    }
                    return booleanValue;
                case StorageType.Int64:
                    return long.Parse(data);
                case StorageType.Int32:
                    return int.Parse(data);
                case StorageType.Int16:
                    return short.Parse(data);
                case StorageType.Int8:
                    // Int8 maps to the unsigned byte, so the accepted range is 0 to 255. For
                    // example, "-1" or "256" throws OverflowException.
                    return byte.Parse(data);
                case StorageType.Double:
                    return double.Parse(data,
                                        System.Globalization.NumberFormatInfo.InvariantInfo);
                case StorageType.Single:
                    return float.Parse(data,
                                        System.Globalization.NumberFormatInfo.InvariantInfo);
                case StorageType.Decimal:
                    return decimal.Parse(data,
                                        System.Globalization.NumberFormatInfo.InvariantInfo);
                case StorageType.DateTime:
                    return DateTime.Parse(data,
                                        System.Globalization.DateTimeFormatInfo.InvariantInfo);
                case StorageType.Guid:
                    // The result is a 16-byte array, not a Guid. The text must be sixteen hex byte
                    // values separated by hyphens, such as "0A-1B-…", with sixteen parts. Each
                    // part is read with Convert.ToByte in base 16, so a part longer than one byte,
                    // like an eight-digit group, throws OverflowException.
                    var result = new byte[16];
                    var index = 0;
                    var split = data.Split(new[] { '-' });
                    foreach (var s in split)
                    {
                        // The check comes before the write, so a seventeenth part raises this
                        // FormatException instead of an index error on the array.
                        if (index == 16)
                        {
                            throw new FormatException(string.Format("Cannot convert value '{0}' to guid. Il valore contiene piu' di 16 bytes.", data));
                        }
                        result[index] = Convert.ToByte(s,
                                                        16);
                        index++;
                    }
                    // Fewer than sixteen parts would leave trailing zero bytes, so that case is
                    // rejected here.
                    if (index < 16)
                    {
                        throw new FormatException(string.Format("Cannot convert value '{0}' to guid. Il valore non contiene esattamente 16 bytes.", data));
                    }
                    return result;
                case StorageType.Binary:
                    // Binary text is decoded by Conversions.DecodeData, and its result is returned
                    // as is.
                    return LorleTec.Core.Conversions.DecodeData(data);
                // Every StorageType added to the maps is handled above, so only a value outside
                // that set reaches this branch.
                default:
                    throw new NotSupportedException(string.Format("StorageType {0} non supportato",
                                                                    storageType));
            }
        }

        /// <summary>
        /// This is the reverse of StorageTypeFactory.FromTypeId, and it is only guaranteed for the
        /// seventeen types registered with an id.
        /// </summary>
        public static string ToTypeId(this StorageType storageType)
        {
            string typeId;
            if (!StorageTypeToTypeIdMap.TryGetValue(storageType,
                                                    out typeId))
            {
                throw new NotSupportedException(string.Format("StorageType {0} non supportato",
                                                                storageType));
            }
            return typeId;
        }

        /// <summary>
        /// Resolves all the registered types, including the ansi ones: AnsiString, AnsiLongText and
        /// LongText all give string, and AnsiChar gives char.
        /// </summary>
        public static Type ToNetType(this StorageType storageType)
        {
            Type type;
            if (!StorageTypeToNetType.TryGetValue(storageType,
                                                    out type))
            {
                throw new NotSupportedException(string.Format("StorageType {0} non supportato",
                                                                storageType));
            }

            return type;
        }
    }
}
