/*
 * Builds the SQL for one table's sync selects and expands custom tags that depend on the agent
 * being synced. ReplaceSelectCustomTags walks the query text and swaps each scalar tag token and
 * each list tag for a value from ReplaceAndCacheTableField or ReplaceAndCacheTableList.
 * RetrieveCustomTagsSqlValue resolves a single tag key through the same two helpers. Both helpers
 * build a query on TbAgenti or TbAgentiRel and let ReplaceSelectFilterTags fill in the publication
 * and agent filters. They run it on a new connection from the session and store the formatted
 * result in session.DataSelectCustomTagsCache, so each key reaches the database once per session.
 */
using System;
using System.Data.Common;

using LorleTec.Core;
using LorleTec.Internal.Core.Data;
using LorleTec.Internal.Core.Data.Virtual;
using LorleTec.Sync.Common;


namespace LorleTec.Sync.One
{
    public class DataSelectOne : DataSelect
    {
        /// <summary>
        /// Incremental clause: it starts from the SysSyncData rows of this table whose Id is above
        /// the previous sync id and no higher than the max one, in Id order. It left joins the
        /// table on publication and Guid, so a change row with no matching table row still comes
        /// back, with null table columns.
        /// </summary>
        protected const string fromClauseOne = "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id";
        /// <summary>
        /// Initial-load clause: every row of the table that belongs to the publication.
        /// </summary>
        protected const string fromClauseInitOne = "from <TABLENAME> where Az = <FILTER_PUBID>";

        /// <summary>
        /// Uses the default incremental and initial clauses with an empty whereClauseInit.
        /// </summary>
        public DataSelectOne(string name)
            : this(name, "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id", "from <TABLENAME> where Az = <FILTER_PUBID>", "")
        {
        }
        /// <summary>
        /// Keeps the default clauses and passes whereClauseInit on to the base; TbListini and
        /// TbVett use this form to add their VisMob condition.
        /// </summary>
        public DataSelectOne(string name, string whereClauseInit)
            : this(name, "from SysSyncData left join <TABLENAME> on SysSyncData.PubId = <TABLENAME>.Az and SysSyncData.GuidRec = <TABLENAME>.Guid where SysSyncData.PubId = <FILTER_PUBID> and SysSyncData.Tabella = '<TABLENAME>' and SysSyncData.Id > <FILTER_PRECSYNCDATAID> and SysSyncData.Id <= <FILTER_MAXSYNCDATAID> order by SysSyncData.id", "from <TABLENAME> where Az = <FILTER_PUBID>", whereClauseInit)
        {
        }
        /// <summary>
        /// Takes custom clauses and leaves whereClauseInit empty.
        /// </summary>
        public DataSelectOne(string name, string fromClause, string fromClauseInit) : this(name, fromClause, fromClauseInit, "")
        {
        }

        public DataSelectOne(string name, string fromClause, string fromClauseInit, string whereClauseInit) 
            : base(name, fromClause, fromClauseInit, whereClauseInit)
        {
        }

        /// <summary>
        /// Each tag is searched from index 0, and the loop repeats until the helper returns -1,
        /// meaning no occurrence is left after the last insertion point. All scalar tags are
        /// expanded before any list tag.
        /// </summary>
        public override string ReplaceSelectCustomTags(string sql, SyncSessionBase session)
        {
            foreach (var scalarTag in CUSTOM_TAG.ScalarTags)
            {
                int lastIndex = 0;
                while (lastIndex != -1)
                    lastIndex = ReplaceSelectNextTableField(ref sql, scalarTag, lastIndex, session);
            }

            // List tags are handled in ListTags order. Each replace covers every occurrence at
            // once, so the loop normally ends on its second search.
            foreach (var listTag in CUSTOM_TAG.ListTags)
            {
                int lastIndex = 0;
                while (lastIndex != -1)
                {
                    lastIndex = ReplaceSelectNextTableList(ref sql, listTag, lastIndex, session);
                }
            }
            return sql;
        }

        /// <summary>
        /// Tag literals recognised in select text. A ScalarTag is followed by '.Field' and yields
        /// one value; a ListTag stands alone and yields a list in parentheses.
        /// </summary>
        public class CUSTOM_TAG
        {
            public const string TBAGENTI_PARTID = "<TBAGENTI_PARTID>";
            public const string TBAGENTIREL_CODFIGLIO_LIST = "<TBAGENTIREL_CODFIGLIO_LIST>";
            public const string TBAGENTIREL_CODPADRI_LIST = "<TBAGENTIREL_CODPADRI_LIST>";

            public const string TBAGENTI_CODCLSART_LIST = "<TBAGENTI_CODCLSART_LIST>";

            public static readonly string[] ScalarTags = new string[]
            {
                TBAGENTI_PARTID
            };
            public static readonly string[] ListTags = new string[]
            {
                TBAGENTIREL_CODFIGLIO_LIST,
                TBAGENTI_CODCLSART_LIST,
                TBAGENTIREL_CODPADRI_LIST
            };
        }

        /// <summary>
        /// A key that contains the scalar tag is treated as a full '&lt;TBAGENTI_PARTID&gt;.Field'
        /// token. The list branches pass the key itself, so it must equal the list tag exactly or
        /// ReplaceAndCacheTableList throws. A key that matches none of the tags yields an empty
        /// string.
        /// </summary>
        public override string RetrieveCustomTagsSqlValue(string tagKey, SyncSessionBase session)
        {
            string selectCustomTagValue = "";
            if (tagKey.IndexOf(CUSTOM_TAG.TBAGENTI_PARTID) != -1)
            {
                selectCustomTagValue = ReplaceAndCacheTableField(CUSTOM_TAG.TBAGENTI_PARTID, tagKey, session);
            }
            else if (tagKey.IndexOf(CUSTOM_TAG.TBAGENTIREL_CODFIGLIO_LIST) != -1)
            {
                selectCustomTagValue = ReplaceAndCacheTableList(tagKey, session);
            }
            else if (tagKey.IndexOf(CUSTOM_TAG.TBAGENTIREL_CODPADRI_LIST) != -1)
            {
                selectCustomTagValue = ReplaceAndCacheTableList(tagKey, session);
            }
            else if (tagKey.IndexOf(CUSTOM_TAG.TBAGENTI_CODCLSART_LIST) != -1)
            {
                selectCustomTagValue = ReplaceAndCacheTableList(tagKey, session);
            }
            return selectCustomTagValue;
        }

        /// <summary>
        /// Finds the next occurrence of the tag at or after startIndex and takes everything up to
        /// the next space as the token, so a token must be followed by a space or an
        /// ArgumentException is thrown. Example: in 'where X = &lt;TBAGENTI_PARTID&gt;.CodZona and
        /// ...' the token is '&lt;TBAGENTI_PARTID&gt;.CodZona'. Every copy of the token is
        /// replaced, and the returned index points just past the inserted value, so the next search
        /// starts after it.
        /// </summary>
        private int ReplaceSelectNextTableField(ref string sql, string tag, int startIndex, SyncSessionBase session)
        {
            startIndex = sql.IndexOf(tag, startIndex);
            if (startIndex != -1)
            {
                var endTagIndex = sql.IndexOf(" ", startIndex); // cerco il primo spazio successivo al tag
                if (endTagIndex == -1)
                    throw new ArgumentException(string.Format("Wrong tag sintax {0} in '{1}'", tag, sql));

                var tableField = sql.Substring(startIndex, endTagIndex - startIndex);
                // nel tag è specificato il campo escluso il prefisso (es  <TBAGENTI_PARTID>.Ent<TIPOEV>)
                var value = ReplaceAndCacheTableField(tag, tableField, session);
                sql = sql.Replace(tableField, value);
                startIndex += value.Length;
            }
            return startIndex;
        }

        /// <summary>
        /// Replaces every occurrence of the list tag with its cached list and returns the found
        /// index plus one. It returns -1 when the tag no longer occurs from startIndex on.
        /// </summary>
        private int ReplaceSelectNextTableList(ref string sql, string tag, int startIndex, SyncSessionBase session)
        {
            startIndex = sql.IndexOf(tag, startIndex);
            if (startIndex != -1)
            {
                var value = ReplaceAndCacheTableList(tag, session);
                sql = sql.Replace(tag, value);
                startIndex++;
            }
            return startIndex;
        }

        /// <summary>
        /// The cache key is the whole token, so '&lt;TBAGENTI_PARTID&gt;.Cod1' and
        /// '&lt;TBAGENTI_PARTID&gt;.Cod2' are fetched and stored separately. Stripping
        /// '&lt;TBAGENTI_PARTID&gt;.' from '&lt;TBAGENTI_PARTID&gt;.CodZona' leaves 'CodZona',
        /// which is read from the TbAgenti row for the current publication and agent code.
        /// </summary>
        private string ReplaceAndCacheTableField(string tag, string key, SyncSessionBase session)
        {
            if (!session.DataSelectCustomTagsCache.ContainsKey(key))
            {
                var fieldName = key.Replace(tag + ".", "");
                string sql = "";
                if (tag == CUSTOM_TAG.TBAGENTI_PARTID)
                {
                    // cerco un campo di TbAgenti con filtro <FILTER_PARTID> 
                    sql = string.Format("select {0} from TbAgenti where Az = <FILTER_PUBID> and Cod = <FILTER_PARTID>", fieldName);
                    sql = ReplaceSelectFilterTags(sql, session);
                }
                else
                {
                    // Only TBAGENTI_PARTID has a field query; any other tag is rejected before the
                    // database is touched.
                    throw new ArgumentException(string.Format("Not implemented tag {0} in '{1}'", tag, key));
                }

                object value = null;
                using (DbConnection cn = session.CreateConnection(session.DbConnectionString))
                {
                    cn.Open();
                    DbCommand cmd = session.CreateCommand(sql, cn);
                    // ExecuteScalar returns the first column of the first result row.
                    value = cmd.ExecuteScalar();
                }
                // The value is stored as Conversions.ToSql returns it; this string is what takes
                // the token's place in the select text.
                session.DataSelectCustomTagsCache.Add(key, Conversions.ToSql(value));
            }
            return session.DataSelectCustomTagsCache[key];
        }

        /// <summary>
        /// The cache key is the tag itself, because a list tag carries no field suffix. Each branch
        /// reads one column, formats every value with Conversions.ToSql, joins the values with ', '
        /// and wraps them in parentheses. For example, rows v1 and v2 give '(v1, v2)', and no rows
        /// give '()'.
        /// </summary>
        private string ReplaceAndCacheTableList(string tag, SyncSessionBase session)
        {
            if (!session.DataSelectCustomTagsCache.ContainsKey(tag))
            {
                string sql = "";
                string tagList = "";

                if (tag == CUSTOM_TAG.TBAGENTIREL_CODFIGLIO_LIST)
                {
                    // Codes of the child agents whose parent is the current agent.
                    sql = "select CodFiglio from TbAgentiRel where Az = <FILTER_PUBID> and CodPadre = <FILTER_PARTID>";
                    sql = ReplaceSelectFilterTags(sql, session);
                    using (var cn = session.CreateConnection(session.DbConnectionString))
                    {
                        cn.Open();
                        using (var cmd = cn.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            // Each list query is allowed 300 seconds.
                            cmd.CommandTimeout = 300;
                            using (var rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    tagList += Conversions.ToSql(rdr.GetValue(0)) + ", ";
                                }
                            }
                        }
                    }
                    if (tagList != "")
                        tagList = tagList.Remove(tagList.Length - 2, 2); // tolgo virgola e spazio finale
                    tagList = "(" + tagList + ")";
                }
                else if (tag == CUSTOM_TAG.TBAGENTIREL_CODPADRI_LIST)
                {
                    // Distinct codes of the current agent's parents, so each parent appears once
                    // in the list.
                    sql = "select distinct CodPadre from TbAgentiRel where Az = <FILTER_PUBID> and CodFiglio = <FILTER_PARTID>";
                    sql = ReplaceSelectFilterTags(sql, session);
                    using (var cn = session.CreateConnection(session.DbConnectionString))
                    {
                        cn.Open();
                        using (var cmd = cn.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            cmd.CommandTimeout = 300;
                            using (var rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    tagList += Conversions.ToSql(rdr.GetValue(0)) + ", ";
                                }
                            }
                        }
                    }
                    if (tagList != "")
                        tagList = tagList.Remove(tagList.Length - 2, 2); // tolgo virgola e spazio finale
                    tagList = "(" + tagList + ")";
                }
                else if (tag == CUSTOM_TAG.TBAGENTI_CODCLSART_LIST)
                {
                    // The CodClsArt of every child agent of the current agent; one value may hold
                    // several codes in a single text field.
                    sql = "select TbAgenti.CodClsArt from TbAgentiRel inner join TbAgenti on TbAgentiRel.az = TbAgenti.az and TbAgentiRel.CodFiglio = TbAgenti.cod where TbAgentiRel.Az = <FILTER_PUBID> and TbAgentiRel.CodPadre = <FILTER_PARTID>";
                    sql = ReplaceSelectFilterTags(sql, session);
                    System.Collections.Generic.List<string> codClsArtList = new System.Collections.Generic.List<string>();
                    using (var cn = session.CreateConnection(session.DbConnectionString))
                    {
                        cn.Open();
                        using (var cmd = cn.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            cmd.CommandTimeout = 300;
                            using (var rdr = cmd.ExecuteReader())
                            {
                                while (rdr.Read())
                                {
                                    // A null CodClsArt becomes an empty string before it is split.
                                    string codClsRow = rdr.IsDBNull(0) ? "" : rdr.GetString(0);
                                    // Splits on comma, space and semicolon and keeps empty
                                    // entries, so 'A, B' yields 'A', '' and 'B'.
                                    string[] codClss2 = codClsRow.Split(',', ' ', ';');
                                    foreach (string c in codClss2)
                                        if (!codClsArtList.Contains(c)) codClsArtList.Add(c);
                                }
                            }
                        }
                    }
                    if (codClsArtList.Count > 0)
                    {
                        foreach (string c in codClsArtList)
                            tagList += Conversions.ToSql(c) + ", ";
                        tagList = tagList.Remove(tagList.Length - 2, 2); // tolgo virgola e spazio finale
                    }
                    tagList = "(" + tagList + ")";
                }
                else
                {
                    throw new ArgumentException(string.Format("Not implemented tag {0}", tag));
                }

                // The list is cached for the session, so later lookups of this tag reuse it
                // without another query.
                session.DataSelectCustomTagsCache.Add(tag, tagList);
            }
            return session.DataSelectCustomTagsCache[tag];
        }

    }
}
