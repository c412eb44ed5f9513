/*
 * Holds a report layout loaded from XML and renders it one page per call. Load builds report-level
 * sections, a single detail section, the group tree, totals and subreport definitions, each of
 * those itself a Report. RenderInitialize must run before the first Render: it resets group and
 * total state and flattens the group tree into ordered header and footer lists. Each Render draws
 * report and page headers from the top, then a state machine cycling group headers, detail rows
 * and group footers while space and records remain, then page and report footers stacked from the
 * bottom. Progress is kept in contextState, so a section that does not fit resumes there on the
 * next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LorleTec.Reports
{
    public class Report: IDrawable, IPersistable
    {
        string templateFile;

        private string paperName;
        private int pageheight;
        private int pagewidth;
        private int margleft;
        private int margright;
        private int margtop;
        private int margbottom;
        private bool landscape;
        private int fixheight;

        /// <summary>
        /// Non-detail report-level sections only; the detail is kept in detail, and group headers
        /// and footers stay in their groups.
        /// </summary>
        private List<Section> sections;

        private DrawableOmit omit;
        private List<Group> groups;
        /// <summary>
        /// Filled here with plain totals and by Group.Load with group-bound running totals.
        /// </summary>
        internal List<Total> totals;
        internal Section detail;

        public Report()
        {
            groups = new List<Group>();
            totals = new List<Total>();
            sections = new List<Section>();
            subReports = new List<Report>();
        }

        /// <summary>
        /// First subreport whose TemplateFile, taken from the definition's name attribute, equals
        /// the name under a culture-sensitive, case-sensitive comparison; null if none matches.
        /// </summary>
        internal Report GetSubReportDefinition(string subReportName)
        {
            Report subReport = null;

            if (subReports != null)
                subReport = subReports.FirstOrDefault(item => String.Compare(item.TemplateFile, subReportName) == 0);
           
            return subReport;
        }

        public Report(string templateFile): this()
        {
            this.templateFile = templateFile;
        }

        public string TemplateFile
        {
            get
            {
                return templateFile;
            }

            set
            {
                templateFile = value;
            }
        }

        internal void RenderInitialize(IStorage storage)
        {
            RenderInitialize(storage, 0);
        }

        /// <summary>
        /// startY is added to the top margin on the next Render, letting a subreport begin below
        /// its parent section. Render reads the lists built here, so this call has to come first.
        /// </summary>
        internal void RenderInitialize(IStorage storage, int startY)
        {
            contextState = new RenderContextState();
            contextState.StartY = startY;

            foreach (var group in groups)
            {
                group.ResetState(storage);
            }

            detailsToRender = new List<Section>();                
            groupHeaders = new List<Section>();
            groupFooters = new List<Section>();

            // prima vengono utilizzati i group header a partire dalla root dell'albero dei gruppi
            foreach (var group in groups)
            {
                // Outer group first: for group A containing B the order is A's headers, then B's.
                var subgroups = GetAllGroupHeaders(group);
                groupHeaders.AddRange(subgroups);
            }
        
            // detailsToRender holds the detail only when one was loaded, so its count tells Render
            // whether records are walked at all.
            if (detail != null)
            {
                detailsToRender.Add(detail);
            }

            foreach (var group in groups)
            {
                // a partire dalle foglie dell'albero dei gruppi
                var subgroups = GetAllGroupFootersReversed(group);
                // Inner group first: for A containing B the order is B's footers, then A's,
                // closing the inner group before the outer.
                groupFooters.AddRange(subgroups);
            }

            foreach (var total in totals)
            {
                total.Reset();
            }
        }

        /// <summary>
        /// Visits every group in the tree, each child before its parent.
        /// </summary>
        private void ForEachGroup(Action<Group> action)
        {
            foreach (var group in groups)
            {
                ForEachSubGroup(group, action);
            }
        }

        private void ForEachSubGroup(Group group, Action<Group> action)
        {
            foreach (var subGroup in group.Groups)
            {
                ForEachSubGroup(subGroup, action);
            }
            action(group);
        }

        private IList<Section> GetAllGroupHeaders(Group root)
        {
            List<Section> result = new List<Section>();
            result.AddRange(root.GroupHeaders);
            foreach (var group in root.Groups)
            {
                result.AddRange(GetAllGroupHeaders(group));
            }

            return result;
        }

        private IList<Section> GetAllGroupFootersReversed(Group root)
        {
            List<Section> result = new List<Section>();

            foreach (var group in root.Groups)
            {
                result.AddRange(GetAllGroupFootersReversed(group));
            }

            result.AddRange(root.GroupFooters);

            return result;
        }

        public DrawableOmit Omit
        {
            get
            {
                return omit;
            }
            set
            {
                throw new NotImplementedException("Omit non è implementata per il tipo Report");
            }
        }

        public int FixHeight
        {
            get
            {
                return fixheight;
            }
        }

        public string PaperName
        {
            get
            {
                return paperName;
            }
            set
            {
                paperName = value;
            }
        }
        public int PageHeight
        {
            get
            {
                return pageheight;
            }
            set
            {
                pageheight = value;
            }
        }
        public int PageWidth
        {
            get
            {
                return pagewidth;
            }
            set
            {
                pagewidth = value;
            }
        }
        public int MarginLeft
        {
            get
            {
                return margleft;
            }
            set
            {
                margleft = value;
            }
        }
        public int MarginRight
        {
            get
            {
                return margright;
            }
            set
            {
                margright = value;
            }
        }
        public int MarginTop
        {
            get
            {
                return margtop;
            }
            set
            {
                margtop = value;
            }
        }
        public int MarginBottom
        {
            get
            {
                return margbottom;
            }
            set
            {
                margbottom = value;
            }
        }
        public bool Landscape
        {
            get
            {
                return landscape;
            }
            set
            {
                landscape = value;
            }
        }

        public IEnumerable<Section> Sections
        {
            get
            {
                return sections;
            }
        }

        /// <summary>
        /// Carries progress between Render calls: the phase, the index of the next section in that
        /// phase's list, whether a record's details were cut off, and the page's start and end Y.
        /// </summary>
        private class RenderContextState
        {
            public int RestartRenderFromSectionIndex = 0;
            public int StartY = 0;
            public int EndY = 0;
            public RenderState CurrentState = RenderState.PrintingHeaders;
            /// <summary>
            /// Set when a page ended inside a record's detail sections, so that record's running
            /// totals are not evaluated twice.
            /// </summary>
            public bool SameRecord = false;
        }
        private RenderContextState contextState = new RenderContextState();
        private List<Section> detailsToRender;

        public bool IsSubreport { get; private set; }
        enum RenderState
        {
            PrintingHeaders,
            PrintingDetails,
            PrintingFooters
        }

        private List<Section> groupHeaders;
        private List<Section> groupFooters;
        private List<Report> subReports;
      

        /// <summary>
        /// Lowest Y reached by the last Render, or 0 before any; SubReportField uses it to size its
        /// parent section.
        /// </summary>
        internal int PrintedY
        {
            get
            {
                if (contextState != null)
                    return contextState.EndY;
                else
                    return 0;
            }
        }

        public virtual bool IsVisible(IStorage storage)
        {
            return Shared.CalculateObjectVisibility(omit, "", storage.IsFirstPage, storage.IsLastPage);
        }

        /// <summary>
        /// Draws one page and returns whether another call is needed.
        /// </summary>
        public bool Render(IRender engine, IStorage storage)
        {
            
            int availableHeight = pageheight - margtop - margbottom;
            int y = contextState.StartY + margtop;
            int maxBottomY = pageheight - margbottom;

            if (availableHeight <= 0)
            {
                throw new Exception(String.Format("Formato di carta errato, altezza pagina disponibile {0}", availableHeight));
            }

            if (storage.IsFirstPage)
            {
                RenderSectionsTopToDown(
                    sections.Where(section => section.Type == SectionType.Report_Header),
                    engine,
                    storage,
                    ref y,
                    ref availableHeight);
            }

            RenderSectionsTopToDown(
                sections.Where(section => section.Type == SectionType.Page_Header),
                engine,
                storage,
                ref y,
                ref availableHeight);

            // Page footer space is reserved up front, counting footers visible as if the page were
            // both first and last.
            availableHeight -= sections.Sum(section =>
            {
                if (section.Type == SectionType.Page_Footer && Shared.CalculateObjectVisibility(section.Omit, section.OmitFormula, true, true))
                    return section.Height;
                else
                    return 0;
            });

            // All group headers and footers count as fixed space, plus visible report footers,
            // when estimating how many detail rows fit.
            int fixHeightSections = groupHeaders.Sum(item => item.Height) + groupFooters.Sum(item => item.Height);
            int detailHeightSections = detailsToRender.Sum(item => item.Height);

            foreach (var section in sections.Where(section => section.Type == SectionType.Report_Footer))
            {
                if (Shared.CalculateObjectVisibility(section.Omit, section.OmitFormula, true, true))
                    fixHeightSections += section.Height;
            }

            // A subreport draws inside the parent's page, so it gets unbounded space and renders
            // all records in one call; its copied PageHeight still has to pass the check above.
            if (IsSubreport)
            {
                availableHeight = Int32.MaxValue;
            }


            // Example: 1000 available, 200 fixed and 40 per detail gives 20 details. With 10
            // records left from index 0, the page is marked as last. Without a detail section no
            // record is printed, so the first page is the last.
            int detailSectionsPerPage = (int)Math.Floor((double)(availableHeight - fixHeightSections) / (double)detailHeightSections);            
            // Only an estimate; the report footer step below can still set IsLastPage.
            storage.IsLastPage = detailHeightSections == 0 || storage.CurrentRecordIndex + detailSectionsPerPage >= storage.RecordCount; 

            // detail cannot be null in this block, since RenderInitialize adds it only when
            // loaded. y and the space first move past the detail section's own height.
            if (detailsToRender.Count > 0)
            {
                //Stampo il campo di righe da stampare!
                y += detail.Height;
                availableHeight -= detail.Height;

                //se il campo "detail" è nella pagina, se ho dati e stampando un record rimane pagina per un altro
                while (availableHeight > 0 && storage.HasMoreRecords)
                {
                    // Each pass runs one phase; a phase that stops early leaves availableHeight at
                    // 0 and stores its resume index.
                    switch (contextState.CurrentState)
                    {
                        case RenderState.PrintingHeaders:
                            // si puliscono i valori per il running total che sono associati a una sezione di footer
                            ForEachGroup(group =>
                            {
                                // Running totals bound to a group whose header or footer flag is
                                // set, directly or through an ancestor, are cleared before the new
                                // group's rows are counted.
                                if (group.IsChanged)
                                {
                                    foreach (var total in totals)
                                    {
                                        if (total is RunningTotal && ((RunningTotal)total).Group == group)
                                            total.Reset();
                                    }
                                }
                            });

                            // Headers resume from the stored index. They are only reached at the
                            // start and after footers, since rows that keep every group unchanged
                            // stay in PrintingDetails.
                            int restartFrom = RenderSectionsInDetailSection(groupHeaders, contextState.RestartRenderFromSectionIndex, engine, storage, ref y, ref availableHeight);
                            if (restartFrom == groupHeaders.Count)
                            {
                                contextState.RestartRenderFromSectionIndex = 0;
                                contextState.CurrentState = RenderState.PrintingDetails;
                            }
                            else
                            {
                                contextState.RestartRenderFromSectionIndex = restartFrom;
                            }
                            break;

                        case RenderState.PrintingFooters:
                            // Footers draw while the just-printed record is current; when all are
                            // done NextRecord undoes the earlier step back, and the following
                            // record's headers come next.
                            restartFrom = RenderSectionsInDetailSection(groupFooters, contextState.RestartRenderFromSectionIndex, engine, storage, ref y, ref availableHeight);
                            if (restartFrom == groupFooters.Count)
                            {
                                contextState.RestartRenderFromSectionIndex = 0;
                                contextState.CurrentState = RenderState.PrintingHeaders;
                                storage.NextRecord();
                            }
                            else
                            {
                                contextState.RestartRenderFromSectionIndex = restartFrom;
                            }
                            break;

                        case RenderState.PrintingDetails:
                            // A record whose details were split over a page has its totals
                            // evaluated only once.
                            if (contextState.SameRecord)
                            {
                                contextState.SameRecord = false;
                            }
                            else
                            {
                                EvaluateRunningTotals(storage);
                            }
                            restartFrom = RenderSectionsInDetailSection(detailsToRender, contextState.RestartRenderFromSectionIndex, engine, storage, ref y, ref availableHeight);
                            // Example: with records keyed A, A, B, finishing the first A stays in
                            // PrintingDetails; finishing the second moves to B, raises the footer
                            // flag and switches to PrintingFooters.
                            if (restartFrom == detailsToRender.Count)
                            {
                                contextState.RestartRenderFromSectionIndex = 0;                               
                                storage.NextRecord();
                                foreach(var group in groups)
                                {
                                    // Every group refreshes its flags against the new record
                                    // before the footer check.
                                    group.UpdateGroupKey(storage);
                                }

                                if (storage.HasMoreRecords)
                                {
                                    foreach (var group in groups)
                                    {
                                        // The check stops at the first top-level group whose
                                        // subtree has a footer change.
                                        if (contextState.CurrentState != RenderState.PrintingFooters && HasGroupFooterChanged(group))
                                        {                                            
                                            contextState.CurrentState = RenderState.PrintingFooters;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // After the last record all footers are due.
                                    contextState.CurrentState = RenderState.PrintingFooters;
                                }

                                if (contextState.CurrentState == RenderState.PrintingFooters)
                                {
                                    // torno al record precedente prima di passare alla sezione di footer
                                    // (per gestire casi dove il record corrente non rientra nella pagina corrente)
                                    storage.PrevRecord();
                                }
                            }
                            else
                            {
                                contextState.RestartRenderFromSectionIndex = restartFrom;
                                contextState.SameRecord = true;
                            }
                            break;
                    }
                }
            }
            // Bottom of the drawn content; may be pushed down to the page bottom below.
            contextState.EndY = y;

            //Continuo a stampare il campo "Page_Footer"!
            int heightPageFooterPrinted = 0;            
            int pageBottomY = maxBottomY;
            // Page footer space was already reserved above, so it is not subtracted again.
            int reservedPageFooterHeight = 0;
            // Footers are placed upward from the bottom margin in reverse declaration order, so
            // the last declared sits lowest; maxBottomY moves up, and report footers then stack
            // above them.
            heightPageFooterPrinted += RenderSectionsDownToTop(
                sections.Where(section => section.Type == SectionType.Page_Footer).Reverse(),
                engine,
                storage,
                ref maxBottomY,
                ref reservedPageFooterHeight);

            // Records are done but the page is not yet last: report footers go here only if their
            // total declared height fits, otherwise IsLastPage stays false and the method returns
            // true, so they go on a later page.
            if (!storage.HasMoreRecords && !storage.IsLastPage)
            {
                // aggiungo report footer
                var reportFooterSections = sections.Where(section => section.Type == SectionType.Report_Footer);
                int reportFooterHeight = (int)reportFooterSections.Sum(section => section.Height);
                if (reportFooterHeight <= availableHeight)
                {
                    storage.IsLastPage = true;
                    heightPageFooterPrinted +=
                        RenderSectionsDownToTop(
                            reportFooterSections,
                            engine,
                            storage,
                            ref maxBottomY,
                            ref availableHeight);
                }
            }
            else if (storage.IsLastPage)
            {
                // On a page already marked last, report footers are drawn without a size check.
                heightPageFooterPrinted +=
                    RenderSectionsDownToTop(
                        sections.Where(section => section.Type == SectionType.Report_Footer),
                        engine,
                        storage,
                        ref maxBottomY,
                        ref availableHeight);

            }

            // When any footer was drawn, the content is treated as reaching the page bottom, so
            // PrintedY reports it.
            if (heightPageFooterPrinted > 0 && pageBottomY > contextState.EndY)
            {
                contextState.EndY = pageBottomY;
            }

            // True while another page must be rendered. Records are only walked by a detail section.
            return (storage.HasMoreRecords && detailsToRender.Count > 0) || !storage.IsLastPage;
        }

        private void EvaluateRunningTotals(IStorage storage)
        {
            foreach (var total in totals)
            {
                total.Evaluate(storage);
            }
        }

        /// <summary>
        /// Returns the index to resume from, equal to the list's count when all are done; hidden
        /// sections are skipped as done. A section that does not fit zeroes availableHeight and is
        /// returned for retry; one with NewPageAfter is drawn, then the next index is returned with
        /// availableHeight 0. Example: three visible sections of 30 with 70 left draw two, leave 10
        /// and return 2.
        /// </summary>
        private int RenderSectionsInDetailSection(List<Section> sectionsToRender, int startFromSectionIndex, IRender engine, IStorage storage, ref int top, ref int availableHeight)
        {
            int i = startFromSectionIndex;
            for (; i < sectionsToRender.Count; i++)
            {
                Section section = sectionsToRender[i];
                if (section.IsVisible(storage))
                {
                    if (availableHeight >= section.Height)
                    {
                        RenderSectionTopToDown(section, engine, storage, ref top, ref availableHeight);
                        if (section.NewPageAfter)
                        {
                            i += 1;
                            startFromSectionIndex = i;
                            availableHeight = 0;
                            break;
                        }
                        continue;
                    }
                    else
                    {
                        startFromSectionIndex = i;
                        availableHeight = 0;
                        break;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// True if this group or any descendant has a footer change; IsChangedFooter itself also
        /// counts ancestors.
        /// </summary>
        private bool HasGroupFooterChanged(Group group)
        {
            bool result = group.IsChangedFooter;
            if (!result)
            {
                foreach (var subgroup in group.Groups)
                {
                    if (HasGroupFooterChanged(subgroup))
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }       

        /// <summary>
        /// No space check: every visible section is drawn and counted, even past the available
        /// height.
        /// </summary>
        private int RenderSectionsTopToDown(IEnumerable<Section> sections, IRender engine, IStorage storage, ref int y, ref int availableHeight)
        {
            int count = 0;
            foreach (var section in sections)
            {
                if (section.IsVisible(storage))
                {
                    RenderSectionTopToDown(section, engine, storage, ref y, ref availableHeight);
                    count += 1;
                }                    
            }
            return count;
        }

        private int RenderSectionsDownToTop(IEnumerable<Section> sections, IRender engine, IStorage storage, ref int y, ref int availableHeight)
        {
            int count = 0;
            foreach (var section in sections)
            {
                if (section.IsVisible(storage))
                {
                    RenderSectionDownToTop(section, engine, storage, ref y, ref availableHeight);
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Advances by PrintedHeight, the height recorded during Render (SubReportField sets it on
        /// its parent), then zeroes it so a stale value is not reused by the next draw.
        /// </summary>
        private void RenderSectionTopToDown(Section section, IRender engine, IStorage storage, ref int y, ref int availableHeight)
        {
            section.Location = new Point(section.Location.X, y);
            section.Render(engine, storage);
            y = y + section.PrintedHeight;
            availableHeight = availableHeight - section.PrintedHeight;
            section.PrintedHeight = 0;
        }

        /// <summary>
        /// Puts the section's bottom edge at y and moves y up by its declared Height; PrintedHeight
        /// is not used here.
        /// </summary>
        private void RenderSectionDownToTop(Section section, IRender engine, IStorage storage, ref int y, ref int availableHeight)
        {
            section.Location = new Point(section.Location.X, y - section.Height);
            section.Render(engine, storage);
            y = y - section.Height;
            availableHeight = availableHeight - section.Height;
        }

        /// <summary>
        /// First total whose name matches ignoring case in the current culture, or null.
        /// </summary>
        public Total GetTotal(string name)
        {
            foreach (var total in totals)
            {
                if (String.Compare(name, total.Name, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    return total;
                }
            }
            return null;
        }
      

        /// <summary>
        /// Totals load first, then groups, subreport definitions and sections, so totals already
        /// exist when groups and fields look them up. Any failure is rethrown wrapped with the
        /// original as inner exception.
        /// </summary>
        public void Load(XElement node)
        {
            try
            {
                // running-totals
                var runningTotalNodes = node.Elements().Where(item => item.Name.LocalName == "running-total").ToList();
                foreach (var runningTotalNode in runningTotalNodes)
                {
                    // Report-level totals are plain Total objects bound to no group, so the header
                    // phase never resets them.
                    Total total = new Total(this);
                    total.Load(runningTotalNode);
                    totals.Add(total);
                }

                // groups
                var groupNodes = node.Elements().Where(item => item.Name.LocalName == "group").ToList();
                foreach (var groupNode in groupNodes)
                {
                    Group group = new Group(this);
                    group.Load(groupNode);
                    groups.Add(group);
                }

                // sottoreport
                var subreports = node.Descendants("subreport-definitions");
                var subreportNodes = subreports != null ? subreports.Descendants("subreport-definition") : null; 
                var subreports1 = subreportNodes != null ? subreportNodes.ToList() : null;                
                
                if (subreports1 != null)
                {
                    foreach (var subreport in subreports1)
                    {
                        var subreportSection = new Report(subreport.Attribute("name").Value);
                        subreportSection.Load(subreport);
                        // sections holds only non-detail sections, so a subreport is accepted only
                        // if it has nothing but a detail.
                        if (subreportSection.sections.Count > 0)
                            throw new NotSupportedException(String.Format("Il sottoreport {0} deve avere una sola sezione di tipo dettaglio", subreportSection.TemplateFile));
                        // Only page height is copied, which lets the subreport's Render pass its
                        // page height check with zero margins.
                        subreportSection.PageHeight = this.PageHeight;
                        subreportSection.IsSubreport = true;
                        subReports.Add(subreportSection);
                    }
                }

                // sections
                var sectionNodes = node.Elements().Where(item => item.Name.LocalName == "section").ToList();
                foreach (var sectionNode in sectionNodes)
                {
                    Section section = null;
                    SectionType type = SectionType.Undefined;
                    try
                    {
                        // Matched ignoring case; an unknown value is rethrown with its text.
                        type = (SectionType)Enum.Parse(typeof(SectionType), Shared.AttributeValue(sectionNode, "type").ToLower(), true);
                    }
                    catch (Exception)
                    {
                        throw new Exception(String.Format("Tipo sezione non valido {0}", Shared.AttributeValue(sectionNode, "type").ToLower()));
                    }
                    
                    switch (type)
                    {
                        case SectionType.Report_Header:
                            section = new ReportHeader(this);
                            break;
                        case SectionType.Page_Header:
                            section = new PageHeader(this);
                            break;
                        case SectionType.Detail:
                            section = new Detail(this);
                            break;
                        case SectionType.Report_Footer:
                            section = new ReportFooter(this);
                            break;
                        case SectionType.Page_Footer:
                            section = new PageFooter(this);
                            break;
                        case SectionType.Group_Header:
                            // Group headers and footers are accepted only inside a group element.
                            throw new Exception("Sezione group header non prevista");                            
                        case SectionType.Group_Footer:
                            throw new Exception("Sezione group footer non prevista");
                    }

                    section.Load(sectionNode);
                    // A later detail replaces an earlier one, including one loaded from a group.
                    if (section.Type == SectionType.Detail)
                    {
                        detail = section;
                    }
                    else
                    {
                        sections.Add(section);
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
