namespace BriraRa{
  using System;
  using LorleTec.Core;
  using LorleTec.Core.Data;

  public class Grid {

    /// <summary>
    /// Crea una stringa SQL box valida partendo da una stringa da convertire
    /// </summary>
    public static string BuildSqlBoxedValue(string data, Type type, bool contiene) {
      try {
        if (type == typeof(System.String) || type == typeof(System.Char)) {
          // The trailing wildcard is always added and the leading one only when contiene is true.
          // So "abc" becomes a prefix match, or a substring match when contiene is true.
          return Conversions.ToSql((contiene ? SqlLiterals.SQL_WILDCARD_LIKE : "") + data + SqlLiterals.SQL_WILDCARD_LIKE);
        }

        if (type == typeof(DateTime))
          return Conversions.ToSqlDateOnly(Conversions.ToDate(data));

        if (type == typeof(Boolean)) {
          bool b = false;
          if (data == "1") b = true; 
          else b = Conversions.ToBool(data);
          return Conversions.ToSql(b);
        }

        if (type == typeof(decimal))
          return Conversions.ToSql(Conversions.ToDecimal(data));

        if (type == typeof(float))
          return Conversions.ToSql(Conversions.ToFloat(data));

        if (type == typeof(int))
          return Conversions.ToSql(Conversions.ToInt(data));

        return Conversions.ToSql(data);
      } catch {
        // Any conversion failure yields an empty string, so callers must check for it.
        return String.Empty;
      }
    }


    /// <summary>
    /// Crea un operatore SQL valido partendo dal tipo del campo
    /// </summary>
    public static String BuildSqlOperator(Type type) {
      if (type == typeof(string))
        return " LIKE ";

      // Every type other than string, char included, filters as a lower bound.
      return " >= ";
    }

    /// <summary>
    /// Aggiunge parentesi quadre al campo
    /// </summary>
    public static string AddSquare(String field) {
      return "[" + field + "]";
    }

    /// <summary>
    /// Rimuove eventuali parentesi quadre al campo
    /// </summary>
    public static string DelSquare(String field) {
      // Strips the first and last character once both brackets appear anywhere: "[Name]" gives
      // "Name".
      if (field.IndexOf('[') == -1 || field.IndexOf(']') == -1)
        return field;

      return field.Substring(1, field.Length - 2);
    }
  }
}
