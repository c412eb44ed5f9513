/*
 * Describes in code how a data grid shows a table: each GridField carries a column name, header
 * text, width and three capability flags, and AddField stores it in AllFields and, according to
 * its flags, also in SearchFields and InputFields. The builder methods return the profile, so
 * calls can be chained. Lookups by column name ignore case and give -1 or false when a list is
 * missing. The profile can also build a comma-separated column list for a SQL select, serialize
 * fields to "{name;header;width}" text, and hand loading, saving and resetting over to
 * Shared.ProfilesData, keyed by the current company code and ProcID.
 */
namespace BriraRa;

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Profilo per caricare e salvare via codice un dataGrid.
/// </summary>
public class ProfileGrid
{
    /// <summary>
    /// The values are single bits combined with |, so All equals 7 (1 + 2 + 4) and a field can
    /// carry any subset of the three.
    /// </summary>
    [Flags]
    public enum FieldOptions
    {
        None = 0,
        Visible = 1,
        SearchField = 2,
        Input = 4,
        All = Visible + SearchField + Input,
    }

    public int Cod;
    public string ProcID = string.Empty;
    public string SortField = string.Empty;
    public string DefaultSearchField = string.Empty;
    /// <summary>
    /// AllFields keeps every added field in insertion order; SearchFields and InputFields hold the
    /// same instances again. All three stay null until the first AddField, and InputFields stays
    /// null until a field with Input is added.
    /// </summary>
    public ArrayList AllFields;
    public ArrayList SearchFields;
    public ArrayList InputFields;
    public bool CheckBox;
    public bool ShowData = true;
    public float FontSize = 10;

    /// <summary>
    /// Evita che la chiave della tabella venga agggiunta alle SortField e SearchField di default
    /// </summary>
    public bool DontSort;


    public ProfileGrid()
    {
    }

    /// <summary>
    /// Create a profile
    /// </summary>
    /// <param name="procid"></param>
    public ProfileGrid(string procid)
    {
        this.ProcID = procid;
    }

    /// <summary>
    /// Create a profile applicabile a tabelle di tipo cod, des, starec
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public static ProfileGrid SimpleTable(string tableName)
    {
        ProfileGrid profile = new ProfileGrid(tableName);
        // Starec is added with FieldOptions.None, so it appears only in AllFields and is neither
        // visible nor searchable.
        profile.AddField("Cod", "Codice", FieldOptions.Visible | FieldOptions.SearchField)
            .AddField("Des", "Descrizione", FieldOptions.Visible | FieldOptions.SearchField)
            .AddField("Starec", "Stato rec.");

        profile.DefaultSearchField = "Des";
        profile.SortField = "Des";
        return profile;
    }

    public void DefaultTemplate()
    {
        // The stored template is reset for the current company code and this ProcID; the fields
        // already held by this instance are not changed here.
        Shared.ProfilesData.DefaultTemplate(
            Shared.GetCurrentParamAz.Cod, this.ProcID);
        this.Cod = 0;
    }

    /// <summary>
    /// The lookup runs over SearchFields only, so a column that is in AllFields but not searchable
    /// returns false.
    /// </summary>
    public bool FieldsContains(String columnName)
    {
        return ArrayListContains(columnName, this.SearchFields);
    }

    public bool InputFieldsContains(String columnName)
    {
        return ArrayListContains(columnName, this.InputFields);
    }

    public int FieldsIndexOf(String columnName)
    {
        return ArrayListIndexOf(columnName, this.SearchFields);
    }

    public int InputFieldsIndexOf(String columnName)
    {
        return ArrayListIndexOf(columnName, this.InputFields);
    }

    public int AllFieldsIndexOf(String columnName)
    {
        return ArrayListIndexOf(columnName, this.AllFields);
    }

    #region private

    private bool ArrayListContains(String columnName, ArrayList arrayList)
    {
        int index = ArrayListIndexOf(columnName, arrayList);
        return (index != -1);
    }

    /// <summary>
    /// The scan is linear and compares names ignoring case; when a name repeats, the first match
    /// wins. A null list or no match gives -1, and every element must be a GridField or the cast
    /// throws.
    /// </summary>
    private int ArrayListIndexOf(String columnName, ArrayList arrayList)
    {
        int result = -1;

        if (arrayList != null)
        {
            for (int i = 0; i < arrayList.Count; i++)
            {
                GridField field = ((GridField)arrayList[i]);

                if (String.Compare(columnName, field.Name, true) == 0)
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }

    #endregion

    #region Create

    /// <summary>
    /// Add a field to all fields
    /// </summary>
    /// <param name="columnName"></param>
    /// <returns></returns>
    public ProfileGrid AddField(String columnName)
    {
        return AddField(columnName, columnName, FieldOptions.None);
    }

    /// <summary>
    /// Aggiunge un campo con un nome alternativo alla colonna
    /// </summary>
    /// <param name="columnName"></param>
    /// <param name="caption"></param>
    /// <returns></returns>
    public ProfileGrid AddField(String columnName, String caption)
    {
        return AddField(columnName, caption, FieldOptions.None);
    }

    /// <summary>
    /// Aggiunge coppie colonna+alias a partire dalla coppia di nomi iniziale
    /// </summary>
    /// <param name="firstColumnName"></param>
    /// <param name="firstColumnCaption"></param>
    /// <param name="otherColumnPairs"></param>
    /// <example>
    /// AddFields(
    ///               "ClasseEff", "Apertura",
    ///               "CliSosp", "Limite di cassa renditizio",
    ///              "ImportoUtilizzato", "Importo utilizzato",
    ///              "ProponiBanca", "Banca predefinita",
    ///              "Codice", "Cod. cliente"
    ///     );
    /// </example>
    /// <returns></returns>
    public ProfileGrid AddFields(String firstColumnName, String firstColumnCaption, params string[] otherColumnPairs)
    {
        AddField(firstColumnName, firstColumnCaption, FieldOptions.None);

        // otherColumnPairs is read as a name at i and a caption at i + 1, so its length must be
        // even. With an odd length the final i + 1 is out of range and throws after the earlier
        // fields were already added.
        for (int i = 0; i < otherColumnPairs.Length; i += 2)
        {
            AddField(otherColumnPairs[i], otherColumnPairs[i + 1], FieldOptions.None);
        }

        return this;
    }

    public ProfileGrid AddField(String columnName, String caption, FieldOptions capabilities)
    {
        GridField field = new GridField(columnName, caption);

        // The flags are broken out into the three bools of the field; its Options property
        // rebuilds them later, e.g. Visible | SearchField becomes 3 again.
        field.SearchField = ((capabilities & FieldOptions.SearchField) != 0);
        field.Visible = ((capabilities & FieldOptions.Visible) != 0);
        field.Input = ((capabilities & FieldOptions.Input) != 0);

        return AddField(field);
    }

    public ProfileGrid AddField(GridField field)
    {
        // Lists are created on demand, so a profile built only through AddField always has
        // SearchFields and AllFields. InputFields can still be null, which the lookup methods
        // treat as an empty list.
        if (this.SearchFields == null)
            this.SearchFields = new ArrayList();

        if (this.AllFields == null)
            this.AllFields = new ArrayList();

        if (field.Input && this.InputFields == null)
            this.InputFields = new ArrayList();

        AllFields.Add(field);

        if (field.SearchField)
            SearchFields.Add(field);

        if (field.Input)
            InputFields.Add(field);

        return this;
    }

    #endregion

    #region serialize and deserialize

    /// <summary>
    /// Sostituzione dei campi, per applicazioni non critiche
    /// </summary>
    /// <returns></returns>
    public String GetFieldListForSqlSelect()
    {
        return GetFieldListForSqlSelect(FieldOptions.All);
    }

    /// <summary>
    /// Sostituzione dei campi, per applicazioni non critiche
    /// </summary>
    /// <param name="options">Opzioni che devono soddisfare i campi da visualizzare</param>
    /// <returns></returns>
    public String GetFieldListForSqlSelect(FieldOptions options)
    {
        StringBuilder result = new StringBuilder();

        // A profile with no fields gives an empty string before any building starts.
        if (this.AllFields == null) return string.Empty;

        foreach (GridField field in this.AllFields)
        {
            // A field is taken when All is asked for, when it has every requested flag, or when it
            // is a search field. For example, with options Visible a Visible+Input field (5 & 1 ==
            // 1) is kept, an Input-only field is skipped, and a SearchField-only field is kept
            // through SearchFields.
            if (options == FieldOptions.All || (field.Options & options) == options || ArrayListContains(field.Name, this.SearchFields))
            {
                result.Append(field.Name);
                result.Append(", ");
            }
        }

        // Each name was followed by ", ", so the last two characters are dropped: "Cod, Des, "
        // becomes "Cod, Des".
        if (result.Length > 0) result.Remove(result.Length - 2, 2);

        return result.ToString();
    }

    public static string SerializeFields(ArrayList fields, FieldOptions options)
    {
        if (fields == null) return string.Empty;

        StringBuilder sb = new StringBuilder(fields.Count);
        foreach (GridField field in fields)
        {
            // Unlike the select list, a search field here is included only when it carries every
            // requested flag. With options None every field passes, because x & 0 == 0.
            if (options == FieldOptions.All || (field.Options & options) == options)
            {
                // Doubled braces are literal, so a field gives e.g. "{Des;Descrizione;0}", and
                // entries are joined by the comma added next.
                sb.AppendFormat("{{{0};{1};{2}}}", field.Name, field.HeaderText, field.Width);
                sb.Append(",");
            }
        }

        // Drops the trailing comma, so two fields give "{Cod;Codice;0},{Des;Descrizione;0}".
        if (sb.Length != 0) sb.Remove(sb.Length - 1, 1);

        return sb.ToString();
    }

    public static void Load(ProfileGrid profile)
    {
        // Load passes ProcID explicitly and lets the store fill the given profile; Save passes
        // only the company code and the profile object itself.
        Shared.ProfilesData.LoadGridTemplate(
            Shared.GetCurrentParamAz.Cod,
            profile.ProcID,
            profile);
    }

    public static void Save(ProfileGrid profile)
    {
        Shared.ProfilesData.SaveGridTemplate(
            Shared.GetCurrentParamAz.Cod,
            profile);
    }

    #endregion serialize and deserialize

    #region nested type

    /// <summary>
    /// Classe che rappresenta un campo di ricerca
    /// </summary>
    public class GridField
    {
        private string name;
        private string headerText;
        private string defaultHeaderText;
        private bool visible;
        private bool searchField;
        private bool input;
        private int width = 0;

        public GridField()
        {
        }

        public GridField(String name, String headerText)
        {
            this.name = name;

            // A null or empty caption falls back to the column name, while defaultHeaderText keeps
            // the raw argument, so DefaultHeaderText can be null or empty even when HeaderText is
            // not.
            if (String.IsNullOrEmpty(headerText))
            {
                this.headerText = name;
            }
            else
            {
                this.headerText = headerText;
            }
            this.defaultHeaderText = headerText;
        }

        /// <summary>
        /// Nome del campo (testo per la ricerca)
        /// </summary>
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public bool SearchField
        {
            get { return this.searchField; }
            set { this.searchField = value; }
        }

        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        public bool Input
        {
            get { return this.input; }
            set { this.input = value; }
        }

        public String HeaderText
        {
            get { return this.headerText; }
            set
            {
                // The setter turns ';' into a space, so text assigned this way cannot split the
                // "{name;header;width}" form. A null value falls back to Name, handled the same
                // way.
                if (value == null)
                {
                    this.headerText = (this.Name == null) ? null : this.Name.Replace(';', ' ');
                    return;
                }
                this.headerText = value.Replace(';', ' ');
            }
        }

        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        public String DefaultHeaderText
        {
            get { return this.defaultHeaderText; }
        }

        public override string ToString()
        {
            return string.Format("{{{0};{1};{2}}}", name, headerText, width);
        }

        /// <summary>
        /// Rebuilt from the three bools on every read; Visible and Input set gives 5.
        /// </summary>
        public FieldOptions Options
        {
            get
            {
                FieldOptions options = FieldOptions.None;
                if (this.Visible) options |= FieldOptions.Visible;
                if (this.SearchField) options |= FieldOptions.SearchField;
                if (this.Input) options |= FieldOptions.Input;
                return options;
            }
        }
    }

    #endregion
}
