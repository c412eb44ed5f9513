/*
 * Turns a table, unit or group name into an object by building a full type name from a namespace
 * and the name, then creating that type through reflection. The constructor fixes the three
 * namespaces once. ResolveTableFile and ResolveTableFilesGroup join a namespace to the requested
 * name and pass it to GetInstanceFromParameters, with the session and parent group as constructor
 * arguments. Table names are tried in the tables namespace before the units namespace. A name that
 * yields no suitable object raises ArgumentException.
 */
using System;
using System.Linq;
using LorleTec.Sync.Common;
using System.Reflection;

namespace LorleTec.Sync.One
{
    public class NamesResolver : NamesResolverBase
    {
        private string tablesNameSpace;
        private string unitsNameSpace;
        private string groupsNameSpace;
        /// <summary>
        /// Only types in the assembly that holds NamesResolver are searched, so a table class
        /// defined in another assembly is never found.
        /// </summary>
        private Assembly assembly;

        /// <summary>
        /// Each namespace is taken from an anchor type. For example,
        /// "LorleTec.Sync.One.Tables.TbAziende" gives "LorleTec.Sync.One.Tables". Moving an anchor
        /// type to another namespace changes which namespace is searched.
        /// </summary>
        public NamesResolver()
        {
            Type tAuxTables = typeof(Tables.TbAziende);
            int pos = tAuxTables.FullName.LastIndexOf('.');
            this.tablesNameSpace = tAuxTables.FullName.Substring(0, pos);

            Type t_AuxUnits = typeof(Units.Docs);
            pos = t_AuxUnits.FullName.LastIndexOf('.');
            this.unitsNameSpace = t_AuxUnits.FullName.Substring(0, pos);

            Type tAuxGroups = typeof(Groups.FilesGroup);
            pos = tAuxGroups.FullName.LastIndexOf('.');
            this.groupsNameSpace = tAuxGroups.FullName.Substring(0, pos);
            
            this.assembly = typeof(NamesResolver).Assembly;            
        }
                
        /// <summary>
        /// Returns null instead of throwing when the type is absent or no public constructor fits.
        /// A constructor fits when its parameter count equals the argument count and each argument
        /// is an instance of its parameter type, or is null while the parameter is not a value
        /// type. For example, the arguments (session, null) fit ArticoliKit(SyncSessionBase,
        /// TableFilesGroup).
        /// </summary>
        static object GetInstanceFromParameters(Assembly a, string typeName, params object[] pars)
        {
            Type t = a.GetType(typeName);
            if (t == null)
            {
                return null;
            }

            System.Reflection.ConstructorInfo constructorInfo = t.GetConstructors().FirstOrDefault(c =>
            {
                ParameterInfo[] parameters = c.GetParameters();
                return parameters.Length == pars.Length &&
                    parameters.Select((pi, i) => pars[i] == null ? !pi.ParameterType.IsValueType : pi.ParameterType.IsInstanceOfType(pars[i])).All(ok => ok);
            });
            if (constructorInfo == null)
            {
                return null;
            }

            return constructorInfo.Invoke(pars);
        }        

        public override Common.TableFile ResolveTableFile(SyncSessionBase session, string name)
        {
            // This is the same lookup with no parent group, so null goes in as the second
            // constructor argument.
            return this.ResolveTableFile(session, name, null);
        }

        public override Common.TableFile ResolveTableFile(SyncSessionBase session, string name, TableFilesGroup parentGroup)
        {
            string s_Aux = tablesNameSpace + "." + name;            
            TableFile tableGroup = null;

            // The 'as' cast turns a type that is found here but is not a TableFile into null,
            // which sends the lookup on to the units namespace.
            tableGroup = NamesResolver.GetInstanceFromParameters(this.assembly, s_Aux, session, parentGroup) as TableFile;

            if (tableGroup == null)
            {
                s_Aux = unitsNameSpace + "." + name;
                tableGroup = NamesResolver.GetInstanceFromParameters(this.assembly, s_Aux, session, parentGroup) as TableFile;

                if (tableGroup == null)
                {
                    throw new ArgumentException(String.Format("Tabella/unità '{0}' non supportata", name));
                }
            }

            return tableGroup;
        }        

        public override TableFilesGroup ResolveTableFilesGroup(SyncSessionBase session, string name)
        {
            string s_Aux = groupsNameSpace + "." + name;
            TableFilesGroup tableGroup = null;
            // Null is passed as the second argument, so only constructors taking a session and a
            // reference-type second parameter can match.
            tableGroup = NamesResolver.GetInstanceFromParameters(this.assembly, s_Aux, session, null) as TableFilesGroup;

            if (tableGroup == null)
            {
                throw new ArgumentException(String.Format("Gruppo tabelle '{0}' non supportato", name));
            }

            return tableGroup;
        }
    }
}
