/*
 * Tracks one node of a report's grouping tree: a key formula, nested sub-groups, and the header
 * and footer sections tied to key changes. Load builds the tree from XML and registers the group's
 * running totals and any detail section on the owning Report. During rendering, ResetState sets a
 * baseline key and UpdateGroupKey compares the key after each record move, recursing into
 * sub-groups. IsChangedHeader and IsChangedFooter also report a change in any ancestor, so an
 * outer break forces every inner group to break too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LorleTec.Reports
{
    public class Group : IPersistable
    {
        /// <summary>
        /// Null for a top-level group; read only to inherit ancestors' change flags.
        /// </summary>
        private Group parentGroup;
        private string groupKey = "";
        private List<Group> groups;
        private List<Section> groupHeaders;
        private List<Section> groupFooters;
        private Report report;
        /// <summary>
        /// Compared with Object.Equals, so boxed numbers and strings compare by value and two nulls
        /// count as equal.
        /// </summary>
        private object currentGroupKeyValue = null;
        private bool isChangedForHeaders = true;
        private bool isChangedForFooters = false;

        public Group(Report report) : this(report, null)
        {
        }
        public Group(Report report, Group parentGroup)
        {
            groups = new List<Group>();
            groupHeaders = new List<Section>();
            groupFooters = new List<Section>();
            this.report = report;
            this.parentGroup = parentGroup;
        }

        /// <summary>
        /// Called after the storage moves on. The key comes from Shared.EvaluateFormula on GroupKey
        /// alone; the storage argument is only read for HasMoreRecords and passed to sub-groups.
        /// </summary>
        internal void UpdateGroupKey(IStorage storage)
        {
            var currentValue = Shared.EvaluateFormula(GroupKey);

            foreach (var subGroup in groups)
            {
                subGroup.UpdateGroupKey( storage);
            }

            // After the last record only the footer flag is raised; the header flag and stored key
            // are left as they were.
            if (!storage.HasMoreRecords)
            {
                isChangedForFooters = true;
            }
            else if (!Object.Equals(currentGroupKeyValue, currentValue))
            {
                // Example: keys "A", "A", "B" are unchanged on the move to the second record and
                // changed on the move to the third, where "B" becomes the stored key.
                isChangedForHeaders = isChangedForFooters = true;
                currentGroupKeyValue = currentValue;
            }
            else
            {
                isChangedForHeaders = isChangedForFooters = false;
            }
        }

        public IList<Section> GroupHeaders
        {
            get
            {
                return groupHeaders;
            }
        }

        public IList<Section> GroupFooters
        {
            get
            {
                return groupFooters;
            }
        }

        public IList<Group> Groups
        {
            get
            {
                return groups;
            }
        }

        /// <summary>
        /// Takes the current key as baseline so the first record is not seen as a change, with
        /// headers due and footers not. Report.RenderInitialize calls it for each top-level group.
        /// </summary>
        internal void ResetState(IStorage storage)
        {
            currentGroupKeyValue = Shared.EvaluateFormula(GroupKey);
            isChangedForHeaders = true;
            isChangedForFooters = false;

            foreach (var group in groups)
            {
                group.ResetState(storage);
            }
        }

        public string GroupKey
        {
            get
            {
                return groupKey;
            }
            set
            {
                groupKey = value;
            }
        }

        internal bool IsChanged
        {
            get
            {
                return IsChangedHeader || IsChangedFooter;
            }
        }
        internal bool IsChangedHeader
        {
            get
            {
                // Example: an outer key moving from "A" to "B" while an inner key stays "X" still
                // gives the inner group a header change.
                return isChangedForHeaders || (parentGroup != null && parentGroup.IsChangedHeader);
            }
        }

        internal bool IsChangedFooter {
            get
            {
                return isChangedForFooters || (parentGroup != null && parentGroup.IsChangedFooter);
            }
        }

        /// <summary>
        /// Order is fixed: group-key, running totals, sub-groups, then sections, so sub-groups
        /// finish loading before this group's own sections. Any failure is rethrown wrapped, with
        /// the original as inner exception.
        /// </summary>
        public void Load(XElement node)
        {
            try
            {
                try
                {
                    GroupKey = Shared.AttributeValue(node, "group-key");
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Proprietà Name o Type mancante", ex);
                }

                // running-totals
                var runningTotalNodes = node.Elements().Where(item => item.Name.LocalName == "running-total").ToList();
                foreach (var runningTotalNode in runningTotalNodes)
                {
                    // Running totals bound to this group are stored on the report, which resets
                    // them when this group changes.
                    RunningTotal runningTotal = new RunningTotal(report, this);
                    runningTotal.Load(runningTotalNode);
                    report.totals.Add(runningTotal);
                }

                // groups
                var subgroupNodes = node.Elements().Where(item => item.Name.LocalName == "group").ToList();
                foreach (var groupNode in subgroupNodes)
                {
                    Group group = new Group(report, this);
                    group.Load(groupNode);
                    groups.Add(group);
                }

                // sections
                var sectionNodes = node.Elements().Where(item => item.Name.LocalName == "section").ToList();
                foreach (var sectionNode in sectionNodes)
                {
                    Section section = null;
                    SectionType type = SectionType.Undefined;
                    try
                    {
                        // Matched to SectionType ignoring case; an unknown value is rethrown with
                        // its text.
                        type = (SectionType)Enum.Parse(typeof(SectionType), Shared.AttributeValue(sectionNode, "type").ToLower(), true);
                    }
                    catch (Exception)
                    {
                        throw new Exception(String.Format("Tipo sezione non valido {0}", Shared.AttributeValue(sectionNode, "type").ToLower()));
                    }

                    switch (type)
                    {
                        case SectionType.Group_Header:
                            section = new GroupHeader(report, this);
                            break;
                        case SectionType.Detail:
                            section = new Detail(report, this);
                            break;
                        case SectionType.Group_Footer:
                            section = new GroupFooter(report, this);
                            break;
                    }

                    section.Load(sectionNode);
                    switch (type)
                    {
                        case SectionType.Group_Header:
                            groupHeaders.Add(section);
                            break;
                        case SectionType.Detail:
                            // Replaces the report's detail; the last loaded wins, and Report.Load
                            // loads groups before its own sections, so a report-level detail
                            // overrides one declared here.
                            report.detail = section;
                            break;
                        case SectionType.Group_Footer:
                            groupFooters.Add(section);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Errore nel caricamento delle sezioni", ex);
            }
        }
    }
}
