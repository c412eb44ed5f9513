using System;
using System.Collections.Generic;

namespace LorleTec.Core.Config
{
    /// <summary>
    /// Collezione con hashtable con chiave per il nome dell'opzione, e il valore di ogni chiave è una
    /// lista di opzioni, ordinata per chiave con chiave secondaria per area e chiave terziaria per
    /// username. Quindi il valore di ogni chiave nell'hashtable è una lista di opzioni con lo stesso
    /// nome, e quindi aventi lo stesso schema, le sole modifiche indipendenti l'una dall'altra sono
    /// quelle relative al modo con cui viene memorizzato il valore.
    /// </summary>
    public class OptionValues
    {
        /// <summary>
        /// While true, Add and Remove skip the per-key sort; EndEdit re-sorts every key, so lists
        /// are only in order again after EndEdit runs.
        /// </summary>
        private bool inEdit;

        /// <summary>
        /// Ogni chiave memorizza una lista di OptionValue senza verificare che gli option value
        /// siano omogenei. Queste vengono verificate all'inserimento in Add()
        /// </summary>
        protected Dictionary<string, List<OptionValue>> values = new Dictionary<string, List<OptionValue>>();

        public OptionValues()
        {
        }

        /// <summary>
        /// Restituisce il numero di definizioni di OptionValue presenti
        /// </summary>
        public int Count
        {
            // Counts distinct option names (dictionary keys), not the total number of stored
            // values across all lists.
            get { return values.Count; }
        }

        /// <summary>
        /// Restituisce l'opzione con il nome indicato, senza area e senza username,
        /// oppure null se non esiste.
        /// </summary>
        /// <param name="name"></param>
        public OptionValue this[string name]
        {
            get
            {
                // Only the entry with empty area and empty username matches; scoped entries are
                // never returned by this indexer.
                return GetExact(name, "", "");
            }
        }

        public Dictionary<string, List<OptionValue>>.ValueCollection Values
        {
            get { return values.Values; }
        }

        public Dictionary<string, List<OptionValue>>.KeyCollection Keys
        {
            get { return values.Keys; }
        }

        /// <summary>
        /// Da chiamare prima di effettuare operazioni multiple di inserimento/cancellazione al seguito
        /// ottimizza prestazioni evitando chiamate multiple alla funzione di sort.
        /// </summary>
        public void BeginEdit()
        {
            inEdit = true;
        }

        /// <summary>
        /// Da chiamare a fine lavorazione.
        /// </summary>
        public void EndEdit()
        {
            inEdit = false;
            foreach (string key in values.Keys)
            {
                Sort(key);
            }
        }

        /// <summary>
        /// Aggiunge value alla lista corretta sulla base del nome, se la chiave non esiste crea una
        /// nuova lista in automatico. Mantiene l'ordinamento per Username e Area.
        /// Poichè ogni List associata a chiave deve essere omogenea (rappresentare nomi appartenenti
        /// tutti allo stesso schema di option value), attualmente verifica che non vengano inserite
        /// definizioni diverse nella stessa lista, dando errore se ciò accade.
        /// </summary>
        /// <param name="value"></param>
        public void Add(OptionValue value)
        {
            // recupera la lista sulla base del nome dell'opzione
            List<OptionValue> list;
            // Dictionary keys are compared with the default comparer, so names differing only in
            // case get separate lists even though the checks below compare names ignoring case.
            if (values.TryGetValue(value.Name, out list) == false)
            {
                list = new List<OptionValue>();
                values.Add(value.Name, list);
            }
            else
            {
                foreach (OptionValue value2 in list)
                {
                    // Since the list was found by the exact name, this check fails only for
                    // entries whose name differs from the key in case.
                    if (String.Compare(value2.Name, value.Name, true) != 0)
                    {
                        throw new ArgumentException(String.Format(
                                 "Impossibile memorizzare opzioni etereogenee nella stessa lista di option values."
                                  + " Nome opzione {0}, nome della lista {1}", value.Name, value2.Name));
                    }
                    // Area and username are compared ignoring case, so "Sales" and "sales" count
                    // as the same slot and the second Add throws.
                    if (String.Compare(value2.Username, value.Username, true) == 0
                        && String.Compare(value2.Area, value.Area, true) == 0)
                    {
                        throw new ArgumentException(String.Format(
                                  "Impossibile memorizzare opzioni etereogenee nella stessa lista di option values."
                                   + " Opzione duplicata {0}", value.Name));
                    }
                }
            }
            list.Add(value);
            // Inside BeginEdit/EndEdit the list is left unsorted; GetScoped takes the first match,
            // so lookups made before EndEdit can return a less specific value.
            if (!inEdit) Sort(value.Name);
        }

        /// <summary>
        /// Riordina le opzioni della chiave: quelle con area precedono quelle senza area, ordinate per area;
        /// a parità, quelle con username precedono quelle senza, poi l'ordine è per username, ascendente.
        /// </summary>
        /// <param name="key"></param>
        private void Sort(string key)
        {
            // GetScoped stops at the first match, so this order is what makes an entry with an
            // area win over one without. For example, entries (user "", area "A") and (user "",
            // area "") sort as A first, so asking for area "A" returns it rather than the global
            // one.
            values[key].Sort(delegate(OptionValue a, OptionValue b)
            {
                int cmp = 0;
                // Both entries have user and area: order by area, then username, ignoring case.
                if (!String.IsNullOrEmpty(a.Username) && !String.IsNullOrEmpty(b.Username)
                    && !String.IsNullOrEmpty(a.Area) && !String.IsNullOrEmpty(b.Area))
                {
                    cmp = String.Compare(a.Area, b.Area, true);
                    if (cmp == 0) cmp = String.Compare(a.Username, b.Username, true);
                    return cmp;
                }
                else if (!String.IsNullOrEmpty(a.Area) && !String.IsNullOrEmpty(b.Area))
                {
                    cmp = String.Compare(a.Area, b.Area, true);
                    if (cmp == 0) cmp = String.IsNullOrEmpty(a.Username).CompareTo(String.IsNullOrEmpty(b.Username));
                    return cmp;
                }
                else if (!String.IsNullOrEmpty(a.Area) && String.IsNullOrEmpty(b.Area))
                {
                    cmp = -1;
                    return cmp;
                }
                else if (String.IsNullOrEmpty(a.Area) && !String.IsNullOrEmpty(b.Area))
                {
                    cmp = 1;
                    return cmp;
                }
                else
                {
                    // Neither has an area: a non-empty username sorts before an empty one, then
                    // order by username.
                    cmp = String.IsNullOrEmpty(a.Username).CompareTo(String.IsNullOrEmpty(b.Username));
                    if (cmp == 0) cmp = String.Compare(a.Username, b.Username, true);
                    if (cmp == 0) cmp = String.Compare(a.Area, b.Area, true);
                    return cmp;
                }
            });
        }

        public bool ContainsAny(string name)
        {
            bool ret = false;

            List<OptionValue> list;
            if (values.TryGetValue(name, out list))
            {
                foreach (OptionValue o in list)
                {
                    // Repeats the name check ignoring case; the lookup key itself is already
                    // case-sensitive.
                    if (String.Compare(o.Name, name, true) == 0)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Verifica che esista un valore per uno specifico livello di
        /// Area e Username.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="area"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool ContainsExact(string name, string area, string username)
        {
            bool ret = false;
            List<OptionValue> list;
            // A null area or username is treated as empty, which is how entries without a scope
            // are stored and matched.
            string strArea = area ?? "";
            string strUsername = username ?? "";

            if (values.TryGetValue(name, out list))
            {
                foreach (OptionValue o in list)
                {
                    if (String.Compare(o.Name, name, true) == 0)
                    {
                        if (String.Compare(o.Area ?? "", strArea, true) == 0)
                        {
                            if (String.Compare(o.Username ?? "", strUsername, true) == 0)
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Verifica che esista un valore per tutta area o
        /// per tutto username, o il valore esatto.
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="area"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool ContainsScoped(string valueName, string area, string username)
        {
            bool ret = false;
            List<OptionValue> list;
            string strArea = area ?? "";
            string strUsername = username ?? "";

            if (values.TryGetValue(valueName, out list))
            {
                foreach (OptionValue o in list)
                {
                    if (String.Compare(o.Name, valueName, true) == 0)
                    {
                        // Matches the exact area and user, or a generic-user entry in the same
                        // area, or a fully generic entry; the first one found ends the search.
                        if ((String.Compare(o.Area ?? "", strArea, true) == 0
                            && String.Compare(o.Username ?? "", strUsername, true) == 0)
                            || (String.IsNullOrEmpty(o.Username) && String.Compare(o.Area ?? "", strArea, true) == 0)
                            || ((String.IsNullOrEmpty(o.Username)) && (String.IsNullOrEmpty(o.Area))))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Restituisce il valore dell'opzione, utilizzando il seguente ordine:
        /// 1) Valore per Area e Username specifici.
        /// 2) Valore per Area specifica e Username generico.
        /// 3) Valore Area e Username generici
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="defaultValue"></param>
        /// <param name="area"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public OptionValue GetScoped(string valueName, object defaultValue, string area, string username)
        {
            try
            {
                OptionValue ret = null;
                List<OptionValue> list;

                if (values.TryGetValue(valueName, out list))
                {
                    foreach (OptionValue o in list)
                    {
                        // Update default value from schema
                        if (defaultValue == null && o.Schema != null)
                            defaultValue = o.Schema.Default;

                        // As in ContainsScoped, a null area or username is compared as empty.
                        if ((String.Compare(o.Area ?? "", area ?? "", true) == 0
                            && String.Compare(o.Username ?? "", username ?? "", true) == 0)
                            || (String.IsNullOrEmpty(o.Username) && String.Compare(o.Area ?? "", area ?? "", true) == 0)
                            || ((String.IsNullOrEmpty(o.Username)) && (String.IsNullOrEmpty(o.Area))))
                        {
                            ret = o;
                            break;
                        }
                    }
                }

                // When nothing matches, a new unsaved value is built from the default (possibly
                // null) and stamped with the requested area and username; it is not added to the
                // collection.
                if (ret == null)
                {
                    ret = new OptionValue("", valueName, defaultValue);
                    ret.Username = username;
                    ret.Area = area;
                }

                return ret;
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this line.
                throw ex;
            }
        }

        /// <summary>
        /// Restituisce un valore di configurazione specifico per quelle coordinate univoche
        /// di opzione, area, username.
        /// NOTA che questo non è il metodo consigliato per la chiamata diretta, il metodo GetScoped è invece il
        /// metodo generico che cerca gli opzionali via area e username e verifica se esistono
        /// opzioni indipendenti da tali coordinate.
        /// </summary>
        /// <param name="valueName"></param>
        /// <param name="area"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public OptionValue GetExact(string valueName, string area, string username)
        {
            // With a null default the result is simply null when no exact entry exists.
            return GetExact(valueName, null, area, username);
        }
        /// <summary>
        /// The defaultValue argument is accepted but never used; a miss always returns null.
        /// </summary>
        public OptionValue GetExact(string valueName, object defaultValue, string area, string username)
        {
                OptionValue ret = null;
                List<OptionValue> list;
                string strArea = area ?? "";
                string strUsername = username ?? "";

                if (values.TryGetValue(valueName, out list))
                {
                    foreach (OptionValue o in list)
                    {
                        if (String.Compare(o.Name, valueName, true) == 0)
                        {
                            if (String.Compare(o.Area ?? "", strArea, true) == 0)
                            {
                                if (String.Compare(o.Username ?? "", strUsername, true) == 0)
                                {
                                    ret = o;
                                    break;
                                }
                            }
                        }
                    }
                }
                return ret;
        }


        /// <summary>
        /// Rimuove un valore di configurazione.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Remove(OptionValue value)
        {
            bool deleted = false;

            List<OptionValue> list;
            // If the name is unknown, nothing is removed and false is returned.
            if (values.TryGetValue(value.Name, out list))
            {
                deleted = list.Remove(value);
            }

            // Sort indexes values[key] directly, so it runs only when a list exists for the name.
            if (!inEdit && list != null) Sort(value.Name);
            return deleted;
        }
    }
}
