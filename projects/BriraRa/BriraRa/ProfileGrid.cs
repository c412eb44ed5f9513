/*
 * Describes the column layout of a grid for one procedure id. It holds a list of all fields plus
 * SearchFields and InputFields sublists, the sort and default search columns, and display flags.
 * Chained AddField calls build a GridField from flags and place it in AllFields and, by its flags,
 * in the sublists. Name lookups scan a list ignoring case. The fields become either a
 * comma-separated SELECT column list or a "{name;header;width}" string, and Load, Save and
 * DefaultTemplate pass the profile to Shared.ProfilesData with Shared.GetCurrentParamAz.Cod.
 */
using System;
using System.Collections;
using System.Text;

namespace BriraRa
{
    public class ProfileGrid
    {
        /// <summary>
        /// Set back to 0 by DefaultTemplate.
        /// </summary>
        public int Cod = 0;
        public string ProcID = string.Empty;
        /// <summary>
        /// The lists start null and are created lazily by AddField(GridField). InputFields stays
        /// null until a field with Input is added, and the lookups treat a null list as empty.
        /// </summary>
        public ArrayList AllFields = null; 
        public ArrayList SearchFields = null; 
        public ArrayList InputFields = null; 
        public string SortField = string.Empty;
        public string DefaultSearchField = string.Empty;

        public bool ShowData = true;
        public bool CheckBox = false;
        public bool DontSort = false;
        public float FontSize = 10;

        public ProfileGrid()
        {
        }

        /// <summary>
        /// The table name doubles as ProcID. Cod and Des are visible and searchable, while Starec
        /// gets neither flag. Searching and sorting both default to Des.
        /// </summary>
        public static ProfileGrid SimpleTable(string tableName)
        {
            ProfileGrid profileGrid = new ProfileGrid(tableName);

            profileGrid
                .AddField("Cod", "Codice", FieldOptions.Visible | FieldOptions.SearchField)
                .AddField("Des", "Descrizione", FieldOptions.Visible | FieldOptions.SearchField)
                .AddField("Starec", "Stato rec.")
                ;
            profileGrid.DefaultSearchField = "Des";
            profileGrid.SortField = "Des";

            return profileGrid;
        }

        public ProfileGrid(string procid)
        {
            ProcID = procid;
        }

        public void DefaultTemplate()
        {
            // ProfilesData receives the current Shared.GetCurrentParamAz.Cod and this ProcID.
            Shared.ProfilesData.DefaultTemplate(Shared.GetCurrentParamAz.Cod, ProcID );
            Cod = 0;
        }

        /// <summary>
        /// Only SearchFields is checked here, not AllFields.
        /// </summary>
        public bool FieldsContains(string columnName)
        {
            return ArrayListContains(columnName, SearchFields);
        }

        public bool InputFieldsContains(string columnName)
        {
            return ArrayListContains(columnName, InputFields);
        }

        public int FieldsIndexOf(string columnName)
        {
            return ArrayListIndexOf(columnName, SearchFields);
        }

        public int InputFieldsIndexOf(string columnName)
        {
            return ArrayListIndexOf(columnName, InputFields);
        }

        public int AllFieldsIndexOf(string columnName)
        {
            return ArrayListIndexOf(columnName, AllFields);
        }

        private bool ArrayListContains(string columnName, ArrayList arrayList)
        {
            return ArrayListIndexOf(columnName, arrayList) != -1;
        }

        /// <summary>
        /// This is a linear scan using string.Compare with ignoreCase true, and the first match
        /// wins. With two fields named "cod" and "Cod", either name returns the earlier index. A
        /// null list gives -1.
        /// </summary>
        private int ArrayListIndexOf(string columnName, ArrayList arrayList)
        {
            int foundIndex = -1;
            if (arrayList != null)
                for (int i = 0; i < arrayList.Count; i++)
                {
                    GridField field = (GridField)arrayList[i];
                    if (string.Compare(columnName, field.Name, true) == 0)
                    {
                        foundIndex = i;
                        break;
                    }
                }
            return foundIndex;
        }

        public ProfileGrid AddField(string columnName)
        {
            return AddField(columnName, columnName, FieldOptions.None);
        }

        public ProfileGrid AddField(string columnName, string caption)
        {
            return AddField(columnName, caption, FieldOptions.None);
        }

        /// <summary>
        /// After the first pair, the array alternates name and caption. For example,
        /// ("Cod","Codice","Des","Descrizione") adds two fields. The array must have even length:
        /// an odd length reads past the end at i + 1 and throws IndexOutOfRangeException.
        /// </summary>
        public ProfileGrid AddFields(string firstColumnName, string firstColumnCaption, params string[] otherColumnPairs )
        {

            AddField(firstColumnName, firstColumnCaption, FieldOptions.None);
            for (int i = 0; i < otherColumnPairs.Length; i += 2)
            {
                AddField(otherColumnPairs[i], otherColumnPairs[i + 1], FieldOptions.None);
            }
            return this;
        }

        public ProfileGrid AddField(string columnName, string caption, FieldOptions capabilities)
        {
            GridField field = new GridField(columnName, caption);
            // Each flag bit becomes one boolean. For example, Visible | SearchField (1 | 2 = 3)
            // sets Visible and SearchField and leaves Input false.
            field.SearchField = (capabilities & FieldOptions.SearchField) != 0;
            field.Visible = (capabilities & FieldOptions.Visible) != 0;
            field.Input = (capabilities & FieldOptions.Input) != 0;
            return AddField(field);
        }

        public ProfileGrid AddField(GridField field)
        {
            if (SearchFields == null) SearchFields = new ArrayList();
            if (AllFields == null) AllFields = new ArrayList();
            if (field.Input && InputFields == null) InputFields = new ArrayList();

            // Every field goes into AllFields and no duplicate check is made. The same instance is
            // shared with the sublists, so a later change to the field shows in each list.
            AllFields.Add(field);
            if (field.SearchField) SearchFields.Add(field);
            if (field.Input) InputFields.Add(field);

            return this;
        }
        public string GetFieldListForSqlSelect()
        {
            return GetFieldListForSqlSelect(FieldOptions.All);
        }

        /// <summary>
        /// With a specific option set, a field is listed if it has all those flags or is a search
        /// field. With no field ever added (AllFields null) the list is empty.
        /// </summary>
        public string GetFieldListForSqlSelect(FieldOptions options)
        {
            StringBuilder fieldList = new StringBuilder();
            if (AllFields == null) return string.Empty;
            foreach (GridField field in AllFields)
            {
                // Take options = Visible (1) as an example. A field with Visible|Input (5) passes,
                // since 5 & 1 == 1. A search-only field passes through the SearchFields check, and
                // an Input-only field is left out. With None (0), (x & 0) == 0 holds for every
                // field, so every field is listed.
                if (options == FieldOptions.All || (field.Options & options) == options || ArrayListContains(field.Name, SearchFields))
                {
                    fieldList.Append(field.Name);
                    fieldList.Append(", ");
                }
            }
            // This trims the trailing ", ", so "Cod, Des, " becomes "Cod, Des".
            if (fieldList.Length > 0)
                fieldList.Remove(fieldList.Length - 2, 2);

            return fieldList.ToString();
        }

        /// <summary>
        /// Here a field is listed only if it has all the option flags; there is no search-field
        /// exception. Entries are joined by commas, for example
        /// "{Cod;Codice;0},{Des;Descrizione;0}". A null list gives an empty string.
        /// </summary>
        public static string SerializeFields(ArrayList fields, FieldOptions options)
        {
            if (fields == null) return string.Empty;

            StringBuilder sb = new StringBuilder(fields.Count);
            foreach (GridField field in fields)
            {
                if (options == FieldOptions.All || (field.Options & options) == options)
                {
                    sb.AppendFormat("{{{0};{1};{2}}}", field.Name, field.HeaderText, field.Width);
                    sb.Append(",");
                }
            }

            // This removes the comma left after the last entry.
            if (sb.Length != 0)
                sb.Remove(sb.Length - 1, 1);

            return sb.ToString();
        }

        public static void Load(ProfileGrid profile)
        {
            Shared.ProfilesData.LoadGridTemplate(Shared.GetCurrentParamAz.Cod, profile.ProcID, profile);
        }

        public static void Save(ProfileGrid profile)
        {
            Shared.ProfilesData.SaveGridTemplate(Shared.GetCurrentParamAz.Cod, profile);
        }

        public class GridField
        {
            public GridField()
            {
            }

            /// <summary>
            /// A null or empty caption makes headerText fall back to the name, but
            /// defaultHeaderText keeps the raw argument, so it may be null or empty. Assigning the
            /// field directly skips the HeaderText setter, so a ';' passed here is not replaced.
            /// </summary>
            public GridField(string name, string headerText)
            {
                this.name = name;
                if (string.IsNullOrEmpty(headerText))
                    this.headerText = name;
                else
                    this.headerText = headerText;
                this.defaultHeaderText = headerText;
            }
            private string name;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            private string headerText;
            private string defaultHeaderText;
            private bool visible;
            private bool searchField;
            private bool input;

            public bool SearchField
            {
                get { return searchField; }
                set { searchField = value; }
            }

            public bool Visible
            {
                get { return visible; }
                set { visible = value; }
            }

            public bool Input
            {
                get { return input; }
                set { input = value; }
            }

            public string HeaderText
            {
                get { return headerText; }
                set 
                {
                    // ';' separates the parts of the "{name;header;width}" strings, so it is
                    // replaced with a space. A null value falls back to Name, or stays null if
                    // Name is null.
                    if (value == null)
                        headerText = (Name == null) ? null : Name.Replace(';', ' ');
                    else
                        headerText = value.Replace(';', ' ');
                }
            }
            
            public int Width
            {
                get { return width; }
                set { width = value; }
            }
            private int width;

            public string DefaultHeaderText
            {
                get {return defaultHeaderText;}
            }

            /// <summary>
            /// This uses the same format as each SerializeFields entry.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{{{0};{1};{2}}}", name, headerText, width);
            }

            /// <summary>
            /// The value is rebuilt from the three booleans on every read. For example, Visible and
            /// Input give 1 | 4 = 5.
            /// </summary>
            public FieldOptions Options
            {
                get 
                {
                    FieldOptions o = FieldOptions.None;
                    if (Visible) o |= FieldOptions.Visible;
                    if (SearchField) o |= FieldOptions.SearchField;
                    if (Input) o |= FieldOptions.Input;
                    return o; 
                }
            }
        }

        [Flags()]
        public enum FieldOptions
        {
            None = 0,
            Visible = 1,
            SearchField = 2,
            Input = 4,
            /// <summary>
            /// All is 1 | 2 | 4. GetFieldListForSqlSelect and SerializeFields treat it as "no
            /// filter".
            /// </summary>
            All = 7
        }
    }
}
