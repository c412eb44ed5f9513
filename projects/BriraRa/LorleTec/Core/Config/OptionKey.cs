/*
 * A node in a tree of named option keys. Each key has a parent link, a lazily created collection
 * of child keys and a lazily created collection of values. Genealogy follows parent links to build
 * the path of names from the root down to this key. GetDistinctScoped asks the value collection
 * for the scoped value of each of its keys for a given area and user name. Id is set only by the
 * constructor that takes a StorageOptionKey.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleTec.Core.Config
{
    public class OptionKey
    {
        OptionKeys childs;
        OptionValues values;

        OptionKey parent;
        object id;
        string name = "";
        string des = "";
        bool restartRequired = false;

        public object Id { get { return id; } }
        public string Name
        {
            get { return name; }
            set
            {
                // Changing the name drops the child collection, so the next Childs read returns a
                // new empty one. Assigning the same name keeps the children.
                if (name != value) childs = null;
                name = value;
            }
        }

        public string Description
        {
            // An empty or null description falls back to the key name.
            get { if (string.IsNullOrEmpty(des)) return name; else return des; }
            set { des = value; }
        }

        public bool RestartRequired
        {
            get { return restartRequired; }
            set { restartRequired = value; }
        }

        public OptionKey(string name)
        {
            this.name = name;
        }
        public OptionKey(StorageOptionKey key) : this(key.Name)
        {
            this.id = key.Id;
        }

        public OptionKey Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public OptionKeys Childs
        {
            get
            {
                if (childs == null)
                    childs = new OptionKeys();
                return childs;
            }
            set { childs = value; }
        }


        public OptionValues Values
        {
            get
            {
                if (values == null)
                    values = new OptionValues();
                return values;
            }
        }

        /// <summary>
        /// If no value collection was ever created, this returns an empty list without creating
        /// one. Keys whose scoped lookup returns null are left out.
        /// </summary>
        public List<OptionValue> GetDistinctScoped(string area, string username)
        {
            List<OptionValue> vals = new List<OptionValue>();
            if (values != null)
            {
                OptionValue v;
                foreach (string key in values.Keys)
                {
                    v = values.GetScoped(key, null, area, username);
                    if (v != null)
                        vals.Add(v);
                }
            }
            return vals;
        }

        public string[] Genealogy
        {
            get
            {
                OptionKey nexx = this;
                List<string> path = new List<string>();
                // Each ancestor's name is inserted in front of those already collected. For
                // example, "Grid" with parent "UI" (which has no parent) gives ["UI", "Grid"]. The
                // raw name is used, not Description. Parent links must not form a cycle, or this
                // loop never ends.
                while (nexx != null)
                {
                    path.Insert(0, nexx.name);
                    nexx = nexx.Parent;
                }

                return path.ToArray();
            }
        }
    }
}
