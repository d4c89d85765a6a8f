/*
 * Stores report-builder views as saved searches and runs previews of them. On load, the saved
 * search's XML is parsed into selected objects, columns and a filter expression, and the stored
 * filter elements are turned into a DevExpress criteria string. On create or update, XML is built
 * from the model and compiled once to get a column mapping. It is then rebuilt with that mapping
 * so the filter can be written as condition elements, saved, compiled again for first use, and the
 * session's preview snapshots are removed. Previews compile the same XML to SQL and read results
 * through a snapshot manager, keyed by a query context built per model session. The inner
 * GenerateCriteriaFromXml and GenerateXmlFromCriteria classes carry out the two filter
 * translations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using System.Xml.XPath;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Filtering;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Compliance.Logic.Core.API.CustomView;
using GalveTix.Compliance.Logic.Core.Impl;
using GalveTix.Compliance.Logic.Core.Impl.Database;
using GalveTix.Networking.WebService;

namespace Welrotec.Web.Logic.Persistence
{
    public class ReportBuilderPersistenceStrategy : PersistenceStrategyBase<ReportBuilderView>
    {
        /// <summary>
        /// Every preview query context starts with this prefix, so DeleteOldPreviewSnapshots can
        /// target all previews at once while sparing the current session's context.
        /// </summary>
        private const string c_ReportPreviewQueryContextPrefix = "Reports/Preview/";
        private static readonly ILogger log = LogManager.GetLogger<ReportBuilderPersistenceStrategy>();

        /// <summary>
        /// Invoked on each preview, schema or snapshot-cleanup call, so every such operation works
        /// with the manager instance the factory returns at that moment.
        /// </summary>
        private readonly Func<ReportSnapshotManager> m_ReportSnapshotManagerFactory;

        public ReportBuilderPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, Func<ReportSnapshotManager> reportSnapshotFactory)
            : base(databaseLayer)
        {
            m_ReportSnapshotManagerFactory = reportSnapshotFactory;
        }

        /// <summary>
        /// Looks up the search-type column by its ColumnName, requires its SelectOptionsSQL to be
        /// non-empty, runs that SQL, and projects each row into a value triple. The query must
        /// return columns named ID, ResourceName and DefaultName. ID is kept as a raw object, and
        /// both inner classes key their enum lookups on it.
        /// </summary>
        public IList<ReportColumnValues> GetColumnPossibleValues(string columnName)
        {
            ComplianceSearchTypeColumn column = Session.EnsureObjectByField<ComplianceSearchTypeColumn>("ColumnName", columnName);
            Ensure.NotEmpty("column.SelectOptionsSQL", column.SelectOptionsSQL);

            IList<ReportColumnValues> result = null;
            using (IDataReader reader = Session.GetReaderFromSql(column.SelectOptionsSQL, null))
            {
                DataTable schemaTable = new DataTable();
                // Loading into a DataTable reads every row up front, and ToList runs inside the
                // using block, so the list is complete before the reader is disposed.
                schemaTable.Load(reader);
                result = schemaTable.Rows.Cast<DataRow>().Select(row => new ReportColumnValues()
                {
                    ID = row["ID"],
                    ResourceName = (string)row["ResourceName"],
                    DefaultName = (string)row["DefaultName"]
                }).ToList();
            }
            return result;
        }

        /// <summary>
        /// Builds one system-object model per requested name, in the order given. Each model
        /// carries its columns as fields and its outgoing relations as links, both sorted by
        /// translated display name. Types, columns, relations and translations are each read in one
        /// batch before the loop, so the query count does not grow with the number of names.
        /// </summary>
        public IEnumerable<ReportBuilderSystemObjectModel> GetReportObjects(params string[] names)
        {
            Ensure.ArgumentNotNull("names", names);

            List<ComplianceSearchType> allSearchTypes = Session.Query<ComplianceSearchType>().Where(searchType => searchType.TypeName != "Custom").ToList();
            // Lets a relation's ToSearchTypeID be resolved to a type name. A relation that points
            // at the Custom type, or at an unknown ID, makes the parentObjectName lookup below
            // throw KeyNotFoundException.
            Dictionary<int, ComplianceSearchType> allSearchTypesById = allSearchTypes.ToDictionary(searchType => searchType.ComplianceSearchTypeID);

            // SingleOrDefault also throws when two non-Custom search types share a TypeName, so
            // type names must be unique.
            List<ComplianceSearchType> searchTypes = names.Select(name => allSearchTypes.SingleOrDefault(searchType => searchType.TypeName == name)).ToList();
            List<int> searchTypeIds = searchTypes.Select(searchType => searchType.ComplianceSearchTypeID).ToList();
            List<ComplianceSearchTypeColumn> searchTypeColumns = Session.Query<ComplianceSearchTypeColumn>().Where(col => searchTypeIds.Contains(col.ComplianceSearchTypeID)).ToList();
            List<ComplianceSearchTypeRelation> searchTypeRelations = Session.Query<ComplianceSearchTypeRelation>().Where(rel => searchTypeIds.Contains(rel.FromSearchTypeID)).ToList();

            // Type names, column names and relation descriptions are translated through one query.
            // Any resource name without a translation falls back to the raw name in the lookups
            // below.
            IDictionary<string, string> translations = GetTranslations(
                searchTypes.Select(searchType => searchType.TypeNameResourceName)
                    .Concat(searchTypeColumns.Select(col => col.ColumnNameResourceName))
                    .Concat(searchTypeRelations.Select(rel => rel.DescriptionResourceName)));
            List<ReportBuilderSystemObjectModel> result = new List<ReportBuilderSystemObjectModel>();
            foreach (string name in names)
            {
                ComplianceSearchType mainSearchType = allSearchTypes.SingleOrDefault(searchType => searchType.TypeName == name);
                // A name with no matching non-Custom search type ends the whole call with an
                // exception, so no partial result is returned.
                if (mainSearchType == null)
                {
                    throw new DBConcurrencyException();
                }
                // A field counts as searchable only when its column's FilterGroupType is 1, 5 or
                // 8. Every other value, including zero, makes it non-searchable.
                var fields = searchTypeColumns.Where(col => col.ComplianceSearchTypeID == mainSearchType.ComplianceSearchTypeID)
                    .Select(col =>
                        new ReportBuilderSystemFieldModel(
                            id: col.ComplianceSearchTypeColumnID,
                            name: col.ColumnName,
                            displayName: Conversion.GetValueOrDefault(translations, col.ColumnNameResourceName, col.ColumnName),
                            isDefault: col.SelectByDefault,
                            isSearchable: col.FilterGroupType == 1 || col.FilterGroupType == 5 || col.FilterGroupType == 8,
                            linkAction: col.LinkAction,
                            linkController: col.LinkController,
                            linkIndicateOrigin: col.LinkIndicateOrigin,
                            linkFragmentField: col.LinkFragmentField))
                    .OrderBy(field => field.DisplayName);
                // A link's display name tries the translation first, then DescriptionDefault, then
                // RelationName. For example, with no translation and a null DescriptionDefault,
                // the link shows its RelationName.
                var links = searchTypeRelations.Where(rel => rel.FromSearchTypeID == mainSearchType.ComplianceSearchTypeID)
                    .Select(rel =>
                        new ReportBuilderSystemLinkModel(
                            id: rel.ComplianceSearchTypeRelationID,
                            name: rel.RelationName,
                            displayName: Conversion.GetValueOrDefault(translations, rel.DescriptionResourceName, rel.DescriptionDefault ?? rel.RelationName),
                            parentObjectName: allSearchTypesById[rel.ToSearchTypeID].TypeName,
                            allowMultiple: rel.ToMany))
                    .OrderBy(field => field.DisplayName);
                ReportBuilderSystemObjectModel resultObject = new ReportBuilderSystemObjectModel(mainSearchType.ComplianceSearchTypeID, mainSearchType.TypeName, Conversion.GetValueOrDefault(translations, mainSearchType.TypeNameResourceName, mainSearchType.TypeName), fields, links);
                result.Add(resultObject);
            }
            return result;
        }

        /// <summary>
        /// Builds a fresh unsaved model through CreateNewReport and returns the object choices it
        /// exposes, so the list matches exactly what a new report would offer.
        /// </summary>
        public IEnumerable<KeyValuePair<object, string>> GetDefaultReportObjectNames()
        {
            ReportBuilderView newModel = CreateNewReport();
            return newModel.System.AvailableSystemObjectNames.PossibleValues;
        }

        /// <summary>
        /// Returns preview rows for the model's current selection. When no objects are selected, it
        /// returns an empty list without compiling anything. Otherwise it compiles the model to SQL
        /// and a column mapping. It then asks the snapshot manager for results under this session's
        /// query context, passing the negated first-load flag of the current request.
        /// </summary>
        public IEnumerable GetPreviewResults(ReportBuilderView model, object queryParams = null, bool forceGenerate = true)
        {
            if (model.SelectedObjects.Count() > 0)
            {
                ReportSnapshotManager snapshotManager = m_ReportSnapshotManagerFactory();

                string sql;
                CustomViewColumnMappingCollection columnMapping;
                BuildReportQuery(model, out sql, out columnMapping);
                // When forcing regeneration, old previews from other sessions are removed. This
                // session's context is excluded from that cleanup, so its snapshot is left for
                // GetReportResults to rebuild.
                if (forceGenerate)
                {
                    DeleteOldPreviewSnapshots(snapshotManager, model);
                }

                var context = GetPreviewQueryContext(model);
                return snapshotManager.GetReportResults(sql, columnMapping, queryParams, forceGenerate, !HttpContext.Current.Wrapper().IsFirstLoad(), autoCreateNewSnapshot: true, timeout: 1000, queryContext: context);
            }
            else
            {
                return new List<EmptyReportPreview>();
            }
        }

        /// <summary>
        /// Like GetPreviewResults, but compiles the query only to describe the result columns, and
        /// never touches existing snapshots.
        /// </summary>
        public IEnumerable GetReportSchema(ReportBuilderView model)
        {
            if (model.SelectedObjects.Count() > 0)
            {
                ReportSnapshotManager snapshotManager = m_ReportSnapshotManagerFactory();

                string sql;
                CustomViewColumnMappingCollection columnMapping;
                BuildReportQuery(model, out sql, out columnMapping);
                return snapshotManager.GetReportSchema(sql, columnMapping);
            }
            else
            {
                return new List<EmptyReportPreview>();
            }
        }

        /// <summary>
        /// The type argument is ignored: every empty report starts from the same model, with every
        /// non-Custom search type offered under a single category.
        /// </summary>
        protected override ReportBuilderView LoadEmptyCore(int? type)
        {
            ReportBuilderView model = CreateNewReport();
            return model;
        }

        /// <summary>
        /// Loads the saved search by key, then fills a base empty model from its XML. MapToModel
        /// relies on that model starting with no selected objects, because the first object element
        /// it meets becomes the first selected object. Column positions are then renumbered into
        /// one contiguous sequence.
        /// </summary>
        protected override ReportBuilderView LoadCore(int key)
        {
            ComplianceSavedSearch report = Session.EnsureObjectByKey<ComplianceSavedSearch>(key);
            ReportBuilderView model = base.LoadEmptyCore();

            MapToModel(report, model);
            FixColumnPositions(model);

            return model;
        }

        /// <summary>
        /// Inserts a new saved search inside one transaction. If model.Id already names a stored
        /// saved search, that record's parsed object and column structure replaces the model's own
        /// SelectedObjects. Name, description, filter and the other fields still come from the
        /// model.
        /// </summary>
        protected override void CreateCore(ReportBuilderView model)
        {
            using (IDbTransaction transaction = Session.DoTransaction())
            {
                ComplianceSavedSearch savedView = Session.GetObjectByKey<ComplianceSavedSearch>(model.Id);
                if(savedView != null)
                {
                    ReportBuilderView savedViewModel = new ReportBuilderView();
                    MapToModel(savedView, savedViewModel);

                    model.SelectedObjects = savedViewModel.SelectedObjects;
                }

                XDocument xml = null;
                ComplianceSearchType mainSearchType = null;
                // Without a SavedSearchLink, XML is generated from the model, and the search type
                // is the type of the first selected object. So at least one object must be
                // selected, or First() throws. With a link, no XML is generated, and the search
                // type falls back to the one named Custom.
                if(string.IsNullOrEmpty(model.SavedSearchLink))
                {
                    xml = CreateXmlForReport(model);
                    mainSearchType = Session.EnsureObjectByField<ComplianceSearchType>("TypeName", model.SelectedObjects.First().Name);
                }

                ComplianceSavedSearch report = new ComplianceSavedSearch();
                report.ComplianceSearchTypeID = mainSearchType != null ? mainSearchType.ComplianceSearchTypeID
                                                                       : DatabaseLayer.ComplianceSearchType.GetByTypeName("Custom").ComplianceSearchTypeID;

                MapFromModel(model, xml, report);
                // The search mapping is cleared on every newly created record, whatever
                // MapFromModel set.
                report.SearchMapping = null;
                Session.Save(report);

                // The record is committed before the ID is copied back and before the search is
                // compiled. A failure in compilation or snapshot cleanup therefore does not undo
                // the insert.
                Session.ExplicitCommitTransaction();

                model.Id = report.ComplianceSavedSearchID;

                if(string.IsNullOrEmpty(model.SavedSearchLink))
                {
                    model.ViewUrl = GetViewUrl(report.ComplianceSavedSearchID);

                    // Compile the query handler for the first use
                    SearchUserDefined searchUserDefined = new SearchUserDefined(this.DatabaseLayer);
                    // Compiles the stored XML once right after saving, so the first time the view
                    // is opened does not pay for compilation.
                    searchUserDefined.EnsureSearchCompiled(report.ComplianceSavedSearchID);
                }
                else
                {
                    // Linked searches do not get the report view URL. They point back at their
                    // link, with the new record's ID appended as the _reportId parameter.
                    model.ViewUrl = model.SavedSearchLink.UrlAppendParameter("_reportId", model.Id.ToString());
                }

                // Removes this session's preview snapshots and any old ones left by other
                // sessions, since the report is now saved.
                DeletePreviewSnapshots(model);
            }
        }

        /// <summary>
        /// Unlike CreateCore, this always regenerates XML from the model, whether or not a
        /// SavedSearchLink is set, and always sets the report view URL. The search type chosen at
        /// creation is left unchanged. The XML is built before the transaction opens, because
        /// building it queries search types and compiles the XML.
        /// </summary>
        protected override void UpdateCore(int key, ReportBuilderView model)
        {
            var xml = CreateXmlForReport(model);

            using (IDbTransaction transaction = Session.DoTransaction())
            {
                ComplianceSavedSearch report = Session.EnsureObjectByKey<ComplianceSavedSearch>(key);

                MapFromModel(model, xml, report);
                Session.Save(report);

                Session.ExplicitCommitTransaction();

                model.ViewUrl = GetViewUrl(key);

                // Compile the query handler for the latest version of the SQL
                SearchUserDefined searchUserDefined = new SearchUserDefined(this.DatabaseLayer);
                // Recompiles the saved search so the compiled query handler matches the SQL
                // produced by the XML just saved.
                searchUserDefined.EnsureSearchCompiled(key);

                DeletePreviewSnapshots(model);
            }
        }

        /// <summary>
        /// Rebuilds the model from the stored record. Scalars are copied directly.
        /// RestrictedAccessTypeID 1 maps to Personal, and any other value maps to Public. Every
        /// object and column name in the XML is collected first, so search types, columns and
        /// translations can each be loaded in a single query. Objects are then walked in document
        /// order to rebuild the main chain and its child objects.
        /// </summary>
        private void MapToModel(ComplianceSavedSearch report, ReportBuilderView model)
        {
            Ensure.ArgumentNotNull("report", report);

            model.IsNew = false;
            model.Id = report.ComplianceSavedSearchID;
            model.Name = report.SearchName;
            model.Description = report.Description;
            model.ViewUrl = GetViewUrl(model.Id);
            model.FolderID = report.ComplianceSearchFolderID;
            model.Access = report.RestrictedAccessTypeID == 1 ? SavedViewAccess.Personal : SavedViewAccess.Public;

            // SearchXML must hold parseable custom-view XML, or Parse throws before any objects
            // are mapped.
            XDocument customViewXml = XDocument.Parse(report.SearchXML);

            // The //object query returns objects at every depth, in document order. Because a
            // major object's child relations are written before the relation to the next major
            // object, each parent is registered in objectXmlToModelMap before its children are
            // reached.
            var allObjectElements = customViewXml.XPathSelectElements("//object");
            var allObjectNames = (from obj in allObjectElements
                                  select Conversion.GetValueOrDefault(obj.Attribute("name"), (string)null)).Distinct().ToList();
            var allObjects = Session.GetObjectsByField<ComplianceSearchType>("TypeName", allObjectNames).ToDictionary(obj => obj.TypeName);

            var allColumnElements = customViewXml.XPathSelectElements("//column");
            var allColumnNames = (from col in allColumnElements
                                  select Conversion.GetValueOrDefault(col.Attribute("name"), (string)null)).Distinct().ToList();
            // Columns are keyed by ColumnName alone, so two loaded columns sharing a ColumnName
            // make ToDictionary throw.
            var allColumns = Session.GetObjectsByField<ComplianceSearchTypeColumn>("ColumnName", allColumnNames).ToDictionary(obj => obj.ColumnName);

            var translations = GetTranslations(
                allObjectNames.Select(name => allObjects[name].TypeNameResourceName)
                    .Concat(allColumns.Values.Select(col => col.ColumnNameResourceName)));

            Dictionary<XElement, int> objectXmlToModelMap = new Dictionary<XElement, int>();
            Dictionary<XElement, string> filterExpressions = new Dictionary<XElement, string>();
            foreach (XElement obj in allObjectElements)
            {
                // The first object met always counts as major, because SelectedObjects is still
                // empty at that point. Later objects count as major only when their major
                // attribute is true.
                bool isMajorObject = model.SelectedObjects.Count == 0 || Conversion.GetValueOrDefault<bool>(obj.Attribute("major"), false);
                var reportFields = new List<ReportBuilderReportFieldModel>();
                foreach (XElement col in obj.XPathSelectElements("column"))
                {
                    string columnName = Conversion.GetValueOrDefault(col.Attribute("name"), (string)null);
                    // Columns in the XML that no longer exist in the database are skipped without
                    // error.
                    if (allColumns.ContainsKey(columnName))
                    {
                        ComplianceSearchTypeColumn dbColumn = allColumns[columnName];
                        bool isVisible = Conversion.GetValueOrDefault<bool>(col.Attribute("show"), true);
                        int position = Conversion.GetValueOrDefault<int>(col.Attribute("index"), 0);
                        // A missing match attribute means senseMatch, so only an explicit noMatch
                        // makes the field non-searchable. This mirrors what CreateXmlForColumns
                        // writes.
                        ColumnMatchOptions columnMatch = Conversion.GetValueOrDefault<ColumnMatchOptions>(col.Attribute("match"), ColumnMatchOptions.senseMatch);
                        reportFields.Add(new ReportBuilderReportFieldModel()
                        {
                            Id = dbColumn.ComplianceSearchTypeColumnID,
                            Name = columnName,
                            DisplayName = dbColumn.IsColumnNameResourceNameNull ? "[" + columnName + "]" : Conversion.GetValueOrDefault(translations, dbColumn.ColumnNameResourceName, "[" + columnName + "]"),
                            IsVisible = isVisible,
                            Position = position,
                            IsSearchable = columnMatch != ColumnMatchOptions.noMatch
                        });
                    }
                }
                // For a major object, the link name is taken from its relation element that holds
                // the next major object, so it names the hop forward in the chain. The last object
                // has no such relation and gets null. For a child object, it is the name of the
                // enclosing relation element.
                XElement objParent = isMajorObject ? obj.XPathSelectElement("relation[object[@major=\"true\"]]") : obj.Parent;
                string objName = Conversion.GetValueOrDefault(obj.Attribute("name"), (string)null);
                ComplianceSearchType dbObject = allObjects[objName];
                var reportObject = new ReportBuilderReportObjectModel()
                {
                    Id = dbObject.ComplianceSearchTypeID,
                    Name = objName,
                    DisplayName = dbObject.IsTypeNameResourceNameNull ? "[" + objName + "]" : translations[dbObject.TypeNameResourceName],
                    Columns = reportFields,
                    LinkName = objParent != null ? Conversion.GetValueOrDefault(objParent.Attribute("name"), (string)null) : null
                };
                XElement filters = obj.XPathSelectElement("filter");
                if (isMajorObject)
                {
                    if (filters != null)
                    {
                        // The filter path joins the link names of the major objects already
                        // selected, trimming stray dots. For example, if A links to B through toB,
                        // B links to C through toC, and C is third, C's filter gets the path
                        // toB.toC. The first object's filter gets an empty path.
                        var objectPath = model.SelectedObjects.Select(selected => selected.LinkName ?? string.Empty);
                        filterExpressions.Add(filters, string.Join(".", objectPath.ToArray()).Trim(new[] { '.' }));
                    }
                    int reportObjectModelInd = model.SelectedObjects.Count;
                    objectXmlToModelMap.Add(obj, reportObjectModelInd);
                    model.SelectedObjects.Add(reportObject);
                }
                else if (objParent.Parent != null && objectXmlToModelMap.ContainsKey(objParent.Parent))
                {
                    int parentInd = objectXmlToModelMap[objParent.Parent];
                    model.SelectedObjects[parentInd].ChildObjects.Add(reportObject);
                    if (filters != null)
                    {
                        // The path takes the link names of the major objects up to and including
                        // the parent, then adds the child's own link. For example, with the parent
                        // at index 1 and the links toB and toC, a child linked through docs gets
                        // toB.toC.docs.
                        var objectPath = model.SelectedObjects.Take(parentInd + 1).Select(selected => selected.LinkName ?? string.Empty).Concat(new[] { reportObject.LinkName });
                        filterExpressions.Add(filters, string.Join(".", objectPath.ToArray()).Trim(new[] { '.' }));
                    }
                }
            }
            // A filter that cannot be rebuilt is logged with the full XML. FilterExpression then
            // stays unset, so the report still loads without its filter.
            try
            {
                model.FilterExpression = BuildFilterExpression(report, filterExpressions);
            }
            catch (Exception ex)
            {
                log.Warn(ex, "Cannot parse report filter: {0}", customViewXml.ToString());
            }
        }

        /// <summary>
        /// Rebuilds one criteria string from every stored filter element. It compiles the saved XML
        /// to get the column mapping. For each filter, it keeps the mappings under that filter's
        /// relation path and keys them as the remaining path, a colon and the column name. For
        /// example, with path toB, a mapping whose RelationPath is toB.docs and whose column is
        /// Name gets the key docs:Name. The parts are ANDed together, and null is returned when
        /// none remain.
        /// </summary>
        private string BuildFilterExpression(ComplianceSavedSearch report, Dictionary<XElement, string> filters)
        {
            string originalSql;
            CustomViewColumnMappingCollection originalMapping;
            SearchUserDefined searchUserDefined = new SearchUserDefined(this.DatabaseLayer);
            searchUserDefined.CompileSearchXml(report.SearchXML, out originalSql, out originalMapping);

            GenerateCriteriaFromXml generateCriteriaFromXml = new GenerateCriteriaFromXml(this);
            List<CriteriaOperator> criteriaList = new List<CriteriaOperator>();
            foreach (KeyValuePair<XElement, string> filter in filters)
            {
                string relation = filter.Value ?? string.Empty;
                // An empty relation keeps every mapping. Two kept mappings that produce the same
                // key make ToDictionary throw.
                var filteredMapping = originalMapping
                    .Where(map => relation == string.Empty || map.RelationPath.StartsWith(relation))
                    .ToDictionary(map => new String(map.RelationPath.Skip(relation.Length).Take(map.RelationPath.Length).ToArray()).Trim('.') + ":" + map.ColumnName);
                var filterXml = filter.Key;
                CriteriaOperator criteria = generateCriteriaFromXml.CreateCriteriaForFilterXml(filterXml, filteredMapping);
                // Conditions already present in earlier filters are stripped first.
                // RemoveDuplicateCriteria can return null when nothing new is left.
                criteriaList.AddRangeIfNotNull(new[] { RemoveDuplicateCriteria(criteriaList, criteria) });
            }
            CriteriaOperator allCriteria = criteriaList.AndIfNecessary();
            // IsNotNullRef is used because CriteriaOperator overloads the == operator to build
            // criteria, so a plain null comparison would not test the reference.
            return allCriteria.IsNotNullRef() ? allCriteria.ToString() : null;
        }

        /// <summary>
        /// Attempts to remove duplicate criteria from the criteria being added.
        /// If there are any duplicates, then don't un-duplicate the parent container, that's up to the caller to be aware of.
        /// </summary>
        private CriteriaOperator RemoveDuplicateCriteria(IEnumerable<CriteriaOperator> criteria, CriteriaOperator checkCriteria)
        {
            CriteriaOperator result = null;

            if (checkCriteria.IsNotNullRef())
            {
                //Find the criteria already added (and which is an And-containing Group operator)
                CriteriaOperator previousCriteria = criteria.AndIfNecessary().EnsureAndCriteria();
                if (previousCriteria.IsNotNullRef())
                {
                    //Check to see if any of the new criteria is repeated from the existing criteria:
                    checkCriteria = checkCriteria.EnsureAndCriteria();
                    result = ((GroupOperator)checkCriteria).Operands.Except(((GroupOperator)previousCriteria).Operands).AndIfNecessary();
                }
                else
                {
                    result = checkCriteria;
                }
            }

            return result;
        }


        /// <summary>
        /// Copies the model onto the record. A null name becomes Noname. A missing folder becomes
        /// the folder with system ID -17. Personal access is stored as 1 and everything else as 2.
        /// The creating operator is taken from the current request, so HttpContext.Current must be
        /// set, and it is rewritten on updates too. A null model filter keeps the record's existing
        /// filter.
        /// </summary>
        private void MapFromModel(ReportBuilderView model, XDocument xml, ComplianceSavedSearch report)
        {
            report.SearchName = model.Name ?? "Noname";
            report.Description = model.Description;
            if(model.FolderID.HasValue)
            {
                report.ComplianceSearchFolderID = model.FolderID.Value;
            }
            else
            {
                report.ComplianceSearchFolderID = Session.EnsureObjectByField<ComplianceSearchFolder>("ComplianceSearchFolderSystemID", -17).ComplianceSearchFolderID;
            }
            report.CreatedByOperatorID = HttpContext.Current.Wrapper().GetOperatorID();
            report.RestrictedAccessTypeID = model.Access == SavedViewAccess.Personal ? 1 : 2;
            // Linked searches pass a null document and are stored without XML. Stored SQL is
            // always cleared, and the search is always pointed at the Live connection.
            report.SearchXML = xml == null ? null : xml.ToString();
            report.SearchSQL = null;
            report.SearchSQLConnection = "Live";
            report.SavedSearchLink = model.SavedSearchLink;
            report.SavedSearchFilter = model.SavedSearchFilter ?? report.SavedSearchFilter;
        }

        /// <summary>
        /// Deleting reports is not supported by this strategy, and any attempt throws.
        /// </summary>
        protected override void DeleteCore(int key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The model carries its own flag. MapToModel clears it for every report loaded from
        /// storage.
        /// </summary>
        protected override bool IsNew(ReportBuilderView model)
        {
            return model.IsNew;
        }

        #region Private methods and classes

        /// <summary>
        /// Null and empty resource names are dropped before the lookup. The result maps each
        /// resource string to its translated value, and names with no row are simply absent.
        /// </summary>
        private IDictionary<string, string> GetTranslations(IEnumerable<string> resourceNames)
        {
            return Session.GetObjectsByKey<ComplianceTranslation>(resourceNames.Where(name => !String.IsNullOrEmpty(name)))
                          .ToDictionary(trans => trans.ResourceString, trans => trans.ResourceValue);
        }

        /// <summary>
        /// Builds the XML in two passes. The first pass uses an empty column mapping, so no filter
        /// conditions can be resolved and the XML holds only objects and columns. Compiling that
        /// XML yields the real mapping. The second pass uses it to write the filter elements.
        /// Column positions are renumbered first, which changes the model itself.
        /// </summary>
        private XDocument CreateXmlForReport(ReportBuilderView model)
        {
            FixColumnPositions(model);

            string internalSql;
            CustomViewColumnMappingCollection columnMap = new CustomViewColumnMappingCollection();
            SearchUserDefined searchUserDefined = new SearchUserDefined(this.DatabaseLayer);
            var xml = CreateXmlForReport(model, columnMap);
            searchUserDefined.CompileSearchXml(xml.ToString(), out internalSql, out columnMap);
            return CreateXmlForReport(model, columnMap);
        }

        private XDocument CreateXmlForReport(ReportBuilderView model, CustomViewColumnMappingCollection columnMap)
        {
            var reportObjects = model.SelectedObjects;
            // Every major and child object name is resolved once, with duplicates removed, so
            // relations can be checked against each parent's real links.
            var systemObjects = GetReportObjects(reportObjects.Select(obj => obj.Name).Concat(reportObjects.SelectMany(obj => obj.ChildObjects.Select(child => child.Name))).Distinct().ToArray()).ToDictionary(sysObj => sysObj.Name);

            // The root holds the name, description, schema version 2.0 and the calling assembly's
            // version. It holds the nested object chain only when at least one object was
            // resolved.
            var doc = new XDocument(new XElement("customview",
                                          new XComment("Custom view properties"),
                                             new XElement("name", model.Name),
                                             new XElement("description", model.Description),
                                             new XElement("schemaVersion", "2.0"),
                                             new XElement("productVersion", WebServiceVersion.FromCallingAssembly().ToString()),
                                             new XComment("Master custom view object"),
                                             systemObjects.Count() > 0 ? CreateXmlForReportObject(0, reportObjects, model.FilterExpression, systemObjects, columnMap) : null));
            return doc;
        }

        /// <summary>
        /// Writes the major object at objectIndex and recurses into the next one, so three objects
        /// A, B and C nest as A, then relation, B, relation, C. Each object holds its columns, a
        /// relation for each child object, the relation to the next major object, and then its
        /// filter. The same filter expression is passed at every depth. Each depth keeps only the
        /// conditions whose fields its mapping subset contains, so one condition can be written at
        /// more than one depth.
        /// </summary>
        private XElement CreateXmlForReportObject(int objectIndex, List<ReportBuilderReportObjectModel> reportObjects, string filterExpression, Dictionary<string, ReportBuilderSystemObjectModel> systemObjects, CustomViewColumnMappingCollection columnMapping)
        {
            ReportBuilderReportObjectModel reportObject = reportObjects[objectIndex];
            ReportBuilderSystemObjectModel systemObject = systemObjects[reportObject.Name];
            IEnumerable<XNode> columns = CreateXmlForColumns(reportObject);
            List<XNode> children = new List<XNode>();
            foreach (ReportBuilderReportObjectModel child in reportObject.ChildObjects)
            {
                children.AddRange(CreateXmlForRelation(systemObject, child.LinkName, CreateXmlForReportObject(child)));
            }
            int queryDepth = objectIndex + 1;
            if (objectIndex < reportObjects.Count - 1)
            {
                children.AddRange(CreateXmlForRelation(systemObject, reportObject.LinkName, CreateXmlForReportObject(objectIndex + 1, reportObjects, filterExpression, systemObjects, columnMapping)));
            }
            // Below the first level, the filter may use only mappings at this object's depth that
            // belong to this object, plus its child links' mappings one level deeper. The first
            // level gets the whole mapping.
            var colMapToQueryDepth = columnMapping.Where(map => map.QueryDepth == queryDepth && map.ParentName == reportObject.Name);
            var colMapToNext = reportObject.ChildObjects.SelectMany(child => columnMapping.Where(map => map.QueryDepth == queryDepth + 1 && map.RelationName == child.LinkName));
            List<XNode> filterXml = new List<XNode>();
            if (queryDepth == 1)
            {
                filterXml.AddRange(CreateXmlForFilter(reportObject.Name, filterExpression, columnMapping, queryDepth));
            }
            else
            {
                filterXml.AddRange(CreateXmlForFilter(reportObject.Name, filterExpression, colMapToQueryDepth.Concat(colMapToNext), queryDepth));
            }
            return new XElement("object",
                                new XAttribute("name", reportObject.Name),
                                new XAttribute("major", true),
                                columns,
                                children,
                                filterXml);
        }

        /// <summary>
        /// Child objects carry only their name and columns. They have no filter and no further
        /// relations.
        /// </summary>
        private XElement CreateXmlForReportObject(ReportBuilderReportObjectModel reportObject)
        {
            IEnumerable<XNode> columns = CreateXmlForColumns(reportObject);
            return new XElement("object",
                                new XAttribute("name", reportObject.Name),
                                columns);
        }

        /// <summary>
        /// Writes position, name, visibility and match mode for each column. Non-searchable columns
        /// are written as noMatch, which MapToModel reads back as not searchable.
        /// </summary>
        private IEnumerable<XNode> CreateXmlForColumns(ReportBuilderReportObjectModel reportObject)
        {
            List<XElement> result = reportObject.Columns.Select(col => 
                new XElement("column",
                    new XAttribute("index", col.Position),
                    new XAttribute("name", col.Name),
                    new XAttribute("show", col.IsVisible),
                    new XAttribute("match", col.IsSearchable ? ColumnMatchOptions.senseMatch : ColumnMatchOptions.noMatch)))
                .ToList();
            return result;
        }

        /// <summary>
        /// The link name must be one of the parent system object's links. Ensure.NotNull fails when
        /// it is not found, and SingleOrDefault throws when the name appears twice.
        /// </summary>
        private IEnumerable<XNode> CreateXmlForRelation(ReportBuilderSystemObjectModel parentObject, string linkName, params XElement[] childObjects)
        {
            var systemLink = parentObject.Links.SingleOrDefault(link => link.Name == linkName);
            Ensure.NotNull("systemLink", systemLink);

            return new List<XNode>(){
                                    new XComment(string.Format("Linked {0}", systemLink.Name)),
                                    new XElement("relation",
                                                 new XAttribute("name", systemLink.Name),
                                                 childObjects)};
        }

        /// <summary>
        /// Returns nothing when the expression parses to no criteria or when no condition could be
        /// mapped. Otherwise it returns a comment and a filter element that wraps the visitor's
        /// output. Mappings are keyed by FieldName, so duplicate field names in the subset make
        /// ToDictionary throw.
        /// </summary>
        private IEnumerable<XNode> CreateXmlForFilter(string objectName, string filterExpression, IEnumerable<CustomViewColumnMapping> columnMapping, int queryDepth)
        {
            List<XNode> result = new List<XNode>();
            var columnMap = columnMapping.ToDictionary(col => col.FieldName);
            var filterCriteria = CriteriaOperator.Parse(filterExpression);
            // ReferenceEquals is needed here for the same reason as IsNotNullRef above:
            // CriteriaOperator overloads ==.
            if (!ReferenceEquals(filterCriteria, null))
            {
                var filterXml = filterCriteria.Accept(new GenerateXmlFromCriteria(this, columnMap, queryDepth));
                if (filterXml != null)
                {
                    result.Add(new XComment(objectName + " filter"));
                    result.Add(new XElement("filter", filterXml));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the MVC URL for the View action of Reports with the report ID. It returns null
        /// when there is no current HTTP request, for example outside a web call.
        /// </summary>
        private string GetViewUrl(int reportId)
        {
            HttpContext context = HttpContext.Current;
            if(context != null)
            {
                UrlHelper url = new UrlHelper(context.Request.RequestContext);
                return url.Action("View", "Reports", new { id = reportId });
            }
            return null;
        }

        /// <summary>
        /// The model offers a single category, All, with ID 1, containing every non-Custom search
        /// type. Each display name is prefixed with a dash and the list is sorted. Fields and links
        /// are left null here, and GetReportObjects supplies them later.
        /// </summary>
        private ReportBuilderView CreateNewReport()
        {
            ReportBuilderView model = new ReportBuilderView();
            List<ComplianceSearchType> searchTypes = Session.Query<ComplianceSearchType>().Where(searchType => searchType.TypeName != "Custom").ToList();
            IDictionary<string, string> translations = GetTranslations(searchTypes.Select(col => col.TypeNameResourceName));
            var modelObjects = searchTypes.Select(searchType =>
                new ReportBuilderSystemObjectModel(searchType.ComplianceSearchTypeID, searchType.TypeName, "- " + Conversion.GetValueOrDefault(translations, searchType.TypeNameResourceName, searchType.TypeName), null, null))
                .OrderBy(obj => obj.DisplayName);
            ReportBuilderObjectCategoryModel allCategory = new ReportBuilderObjectCategoryModel(id: 1, name: "All", displayName: Properties.Resources.ObjectCategory_All, availableObjects: modelObjects);
            model.System.AvailableObjectCategories.Add(allCategory);
            return model;
        }

        /// <summary>
        /// Renumbers every column of every selected and child object into one sequence starting at
        /// 0. Each later ordering call sorts the whole list again, and LINQ ordering is stable. The
        /// effective order is therefore visible columns first, then by old position, then by
        /// display name. For example, hidden A at position 0, visible B at 3 and visible A at 3
        /// become visible A=0, visible B=1 and hidden A=2.
        /// </summary>
        private void FixColumnPositions(ReportBuilderView model)
        {
            List<ReportBuilderReportFieldModel> allReportColumns = model.SelectedObjects
                .SelectMany(obj => obj.Columns.Concat(obj.ChildObjects.SelectMany(child => child.Columns)))
                .OrderBy(col => col.DisplayName)
                .OrderBy(col => col.Position)
                .OrderByDescending(col => col.IsVisible).ToList();
            for (int i = 0; i < allReportColumns.Count; i++)
            {
                allReportColumns[i].Position = i;
            }
        }

        /// <summary>
        /// Runs the full two-pass XML generation, which renumbers column positions on the model,
        /// then compiles the result into SQL and its column mapping.
        /// </summary>
        private void BuildReportQuery(ReportBuilderView model, out string sql, out CustomViewColumnMappingCollection columnMapping)
        {
            var xml = CreateXmlForReport(model);

            SearchUserDefined searchUserDefined = new SearchUserDefined(this.DatabaseLayer);

            searchUserDefined.CompileSearchXml(xml.ToString(), out sql, out columnMapping);
        }

        private string GetPreviewQueryContext(ReportBuilderView model)
        {
            // Builds the context from the shared prefix and the model's session ID, so each
            // editing session reads and clears only its own preview snapshots.
            return c_ReportPreviewQueryContextPrefix + model.SessionUid.ToString("N");
        }

        /// <summary>
        /// Clears every snapshot of this session's context, then the old snapshots of other
        /// sessions.
        /// </summary>
        private void DeletePreviewSnapshots(ReportBuilderView model)
        {
            string queryContext = GetPreviewQueryContext(model);
            var snapshotManager = m_ReportSnapshotManagerFactory();

            snapshotManager.DeleteSnapshots(queryContext);

            DeleteOldPreviewSnapshots(snapshotManager, model);
        }

        private void DeleteOldPreviewSnapshots(ReportSnapshotManager snapshotManager, ReportBuilderView model)
        {
            // 2 × 60 × 60 = 7200 seconds.
            const int c_OldSnapshotThresholdInSeconds = 2 * 60 * 60;  // 2 hours

            string queryContextToDelete = c_ReportPreviewQueryContextPrefix;
            string excludeQueryContext = GetPreviewQueryContext(model);
            
            // Passes the shared prefix, this session's context as the one to exclude, and the
            // 7200-second threshold.
            snapshotManager.DeleteSnapshots(queryContextToDelete, excludeQueryContext, c_OldSnapshotThresholdInSeconds);
        }

        #region Inner classes

        /// <summary>
        /// Turns stored filter XML into DevExpress criteria by recursive descent. Parent gives
        /// access to a column's possible values, so enum filters can be translated.
        /// </summary>
        private class GenerateCriteriaFromXml
        {
            public GenerateCriteriaFromXml(ReportBuilderPersistenceStrategy parent)
            {
                Parent = parent;
            }

            public ReportBuilderPersistenceStrategy Parent
            {
                get;
                private set;
            }

            /// <summary>
            /// A null element gives null. Both filter and and AND their children, or ORs them, and
            /// condition builds a leaf. Any other element name throws NotSupportedException.
            /// </summary>
            public CriteriaOperator CreateCriteriaForFilterXml(XElement filter, IDictionary<string, CustomViewColumnMapping> columnMap)
            {
                CriteriaOperator result = null;
                if (filter != null)
                {
                    switch (filter.Name.LocalName)
                    {
                        case "filter":
                            result = CreateCriteriaForAndXml(filter, columnMap);
                            break;
                        case "and":
                            result = CreateCriteriaForAndXml(filter, columnMap);
                            break;
                        case "or":
                            result = CreateCriteriaForOrXml(filter, columnMap);
                            break;
                        case "condition":
                            result = CreateCriteriaForConditionXml(filter, columnMap);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                return result;
            }

            /// <summary>
            /// The operand sequence is lazy, so counting it translates every child once and the And
            /// call translates them again. One child is returned as it is, and no children give
            /// null.
            /// </summary>
            private CriteriaOperator CreateCriteriaForAndXml(XElement and, IDictionary<string, CustomViewColumnMapping> columnMap)
            {
                var operands = and.Elements().Select(elem => CreateCriteriaForFilterXml(elem, columnMap));
                if (operands.Count() > 1)
                {
                    return CriteriaOperator.And(and.Elements().Select(elem => CreateCriteriaForFilterXml(elem, columnMap)));
                }
                else
                {
                    return operands.FirstOrDefault();
                }
            }

            private CriteriaOperator CreateCriteriaForOrXml(XElement or, IDictionary<string, CustomViewColumnMapping> columnMap)
            {
                var operands = or.Elements().Select(elem => CreateCriteriaForFilterXml(elem, columnMap));
                if (operands.Count() > 1)
                {
                    return CriteriaOperator.Or(or.Elements().Select(elem => CreateCriteriaForFilterXml(elem, columnMap)));
                }
                else
                {
                    return operands.FirstOrDefault();
                }
            }

            /// <summary>
            /// Builds one leaf criterion from a condition element. The column is looked up first
            /// under relation, colon and column, which matches the keys BuildFilterExpression
            /// makes, and then under the bare column name. An unmapped column, or an operation with
            /// no case here, yields null, so that condition is dropped.
            /// </summary>
            private CriteriaOperator CreateCriteriaForConditionXml(XElement condition, IDictionary<string, CustomViewColumnMapping> columnMap)
            {
                CriteriaOperator result = null;

                string relation = Conversion.GetValueOrDefault(condition.Attribute("relation"), string.Empty);
                string column = Conversion.GetValueOrDefault(condition.Attribute("column"), (string)null);
                FilterConditionOperation operation = Conversion.GetValueOrDefault<FilterConditionOperation>(condition.Attribute("operation"), default(FilterConditionOperation));
                string propertyValue = Conversion.GetValueOrDefault(condition.Attribute("value"), (string)null);

                CustomViewColumnMapping columnObject = null;
                if (columnMap.TryGetValue(relation + ":" + column, out columnObject) || columnMap.TryGetValue(column, out columnObject))
                {
                    OperandProperty operandProperty = new OperandProperty(columnObject.FieldName);
                    switch (operation)
                    {
                        case FilterConditionOperation.endsWith:
                            result = new FunctionOperator(FunctionOperatorType.EndsWith, operandProperty, GetValueForCriteria(propertyValue, columnObject)); break;
                        case FilterConditionOperation.beginsWith:
                            result = new FunctionOperator(FunctionOperatorType.StartsWith, operandProperty, GetValueForCriteria(propertyValue, columnObject)); break;
                        case FilterConditionOperation.contains:
                            result = new FunctionOperator(FunctionOperatorType.Contains, operandProperty, GetValueForCriteria(propertyValue, columnObject)); break;
                        case FilterConditionOperation.equals:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.Equal); break;
                        case FilterConditionOperation.greaterThanOrEqual:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.GreaterOrEqual); break;
                        case FilterConditionOperation.lessThanOrEqual:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.LessOrEqual); break;
                        case FilterConditionOperation.notEquals:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.NotEqual); break;
                        case FilterConditionOperation.greaterThan:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.Greater); break;
                        case FilterConditionOperation.lessThan:
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.Less); break;
                        case FilterConditionOperation.notContains:
                            result = new UnaryOperator(UnaryOperatorType.Not, new FunctionOperator(FunctionOperatorType.Contains, operandProperty, GetValueForCriteria(propertyValue, columnObject))); break;
                        case FilterConditionOperation.containedIn:
                            // List operations expect the value attribute to hold a JSON array of
                            // strings, which GenerateXmlFromCriteria writes with ToJSON.
                            result = new InOperator(operandProperty, GetValueForCriteria(propertyValue.FromJSON<List<string>>(true), columnObject)); break;
                        case FilterConditionOperation.notContainedIn:
                            result = new UnaryOperator(UnaryOperatorType.Not, new InOperator(operandProperty, GetValueForCriteria(propertyValue.FromJSON<List<string>>(true), columnObject))); break;
                        case FilterConditionOperation.isNonFalse:
                            // For string fields, non-false means neither null nor empty. For other
                            // types, it means only not null. GenerateXmlFromCriteria reads this
                            // pair back as a single condition, because it skips comparisons with
                            // an empty string.
                            if (columnObject.FieldType == typeof(string))
                                result = CriteriaOperator.And(
                                    new UnaryOperator(UnaryOperatorType.Not, new UnaryOperator(UnaryOperatorType.IsNull, operandProperty)),
                                    new BinaryOperator(operandProperty, string.Empty, BinaryOperatorType.NotEqual));
                            else
                                result = new UnaryOperator(UnaryOperatorType.Not, new UnaryOperator(UnaryOperatorType.IsNull, operandProperty));
                            break;
                        case FilterConditionOperation.isNonTrue:
                            // The complement of the case above: for string fields, null or empty;
                            // for other types, null only.
                            if (columnObject.FieldType == typeof(string))
                                result = CriteriaOperator.Or(
                                    new UnaryOperator(UnaryOperatorType.IsNull, operandProperty),
                                    new BinaryOperator(operandProperty, string.Empty, BinaryOperatorType.Equal));
                            else
                                result = new UnaryOperator(UnaryOperatorType.IsNull, operandProperty);
                            break;
                        case FilterConditionOperation.between:
                            {
                                var betweenValues = GetValueForCriteria(propertyValue.FromJSON<List<string>>(true), columnObject);
                                // Only an array of exactly two values produces a range. Any other
                                // count leaves the condition null, so it is dropped.
                                if (betweenValues.Count() == 2)
                                    result = new BetweenOperator(operandProperty, betweenValues.ElementAt(0), betweenValues.ElementAt(1));
                            }
                            break;
                        case FilterConditionOperation.notBetween:
                            {
                                var betweenValues = GetValueForCriteria(propertyValue.FromJSON<List<string>>(true), columnObject);
                                if (betweenValues.Count() == 2)
                                    result = new NotOperator(new BetweenOperator(operandProperty, betweenValues.ElementAt(0), betweenValues.ElementAt(1)));
                            }
                            break;
                        case FilterConditionOperation.endsWithNC:
                            // The value is passed to Like as stored, without adding wildcards.
                            result = new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.Like); break;
                        case FilterConditionOperation.notEndsWithNC:
                            result = new UnaryOperator(UnaryOperatorType.Not, new BinaryOperator(operandProperty, GetValueForCriteria(propertyValue, columnObject), BinaryOperatorType.Like)); break;
                    }
                }
                return result;
            }

            /// <summary>
            /// For persistent enum columns, the stored value is an option ID in string form, and it
            /// is replaced by that option's DefaultName. An ID that is not among the options throws
            /// NotSupportedException. The value is then converted to the mapping's field type.
            /// </summary>
            private CriteriaOperator GetValueForCriteria(string propertyValue, CustomViewColumnMapping mapping)
            {
                object realPropertyValue = propertyValue;
                if (mapping.DefaultFilterType == EFilterType.PersistentEnumFilter)
                {
                    var possibleValues = GetPossibleValues(mapping);
                    if (possibleValues.ContainsKey(propertyValue))
                    {
                        realPropertyValue = possibleValues[propertyValue];
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
                return new ConstantValue(Conversion.ConvertTo(realPropertyValue, mapping.FieldType));
            }

            /// <summary>
            /// The list form of the conversion above. A single unknown ID fails the whole list.
            /// </summary>
            private IEnumerable<CriteriaOperator> GetValueForCriteria(IEnumerable<string> propertyValue, CustomViewColumnMapping mapping)
            {
                IEnumerable<object> realPropertyValue = propertyValue;
                if (mapping.DefaultFilterType == EFilterType.PersistentEnumFilter)
                {
                    var possibleValues = GetPossibleValues(mapping);
                    if (propertyValue.Any(val => !possibleValues.ContainsKey(val)))
                    {
                        throw new NotSupportedException();
                    }
                    else
                    {
                        realPropertyValue = propertyValue.Select(val => possibleValues[val]);
                    }
                }
                return realPropertyValue.Select(val => new ConstantValue(Conversion.ConvertTo(val, mapping.FieldType))).ToList();
            }

            /// <summary>
            /// Maps each option ID's string form to its DefaultName. Two options whose IDs have the
            /// same string form make ToDictionary throw.
            /// </summary>
            private Dictionary<string, object> GetPossibleValues(CustomViewColumnMapping mapping)
            {
                return Parent.GetColumnPossibleValues(mapping.ColumnName).ToDictionary(val => val.ID.ToString(), val => (object)val.DefaultName);
            }
        }

        /// <summary>
        /// Turns parsed criteria back into filter XML elements through the DevExpress visitor
        /// interface. m_IsNot holds whether the current node sits under an odd number of Not
        /// operators. m_FieldsNotFound counts leaves inside the current group whose property has no
        /// column mapping.
        /// </summary>
        private class GenerateXmlFromCriteria : ICriteriaVisitor<XElement>
        {
            private bool m_IsNot = false;
            private int m_FieldsNotFound = 0;

            public GenerateXmlFromCriteria(ReportBuilderPersistenceStrategy parent, IDictionary<string, CustomViewColumnMapping> columnMap, int queryDepth)
            {
                Parent = parent;
                ColumnMap = columnMap;
                QueryDepth = queryDepth;
            }

            public ReportBuilderPersistenceStrategy Parent
            {
                get;
                private set;
            }

            public IDictionary<string, CustomViewColumnMapping> ColumnMap
            {
                get;
                private set;
            }

            public int QueryDepth
            {
                get;
                private set;
            }

            /// <summary>
            /// The miss counter is reset for this group, and the saved count plus this group's
            /// misses is restored afterwards, so enclosing groups still see nested misses. An AND
            /// keeps whichever operands could be mapped. An OR is written only when every leaf
            /// inside it was mapped, because dropping one branch of an OR would make the written
            /// filter stricter than the expression.
            /// </summary>
            public XElement Visit(GroupOperator theOperator)
            {
                XElement result = null;
                int saveFieldsNotFound = m_FieldsNotFound;
                m_FieldsNotFound = 0;
                List<XElement> operands = theOperator.Operands.Select(op => op.Accept(this)).Where(op => Convert.ToBoolean(op != null)).Cast<XElement>().ToList();
                switch (theOperator.OperatorType)
                {
                    case GroupOperatorType.And:
                        result = CreateGroupOperation(FilterOperation.and, operands);
                        break;
                    case GroupOperatorType.Or:
                        if (m_FieldsNotFound == 0)
                        {
                            result = CreateGroupOperation(FilterOperation.or, operands);
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
                m_FieldsNotFound += saveFieldsNotFound;
                return result;
            }

            public XElement Visit(FunctionOperator theOperator)
            {
                XElement result = null;
                // The property is the first operand that names a property. For custom functions,
                // the first operand value is skipped and the second is taken as the value.
                string property = theOperator.Operands.OfType<OperandProperty>().First().PropertyName;
                object value = theOperator.OperatorType == FunctionOperatorType.Custom ? theOperator.Operands.OfType<OperandValue>().Skip(1).First().Value : theOperator.Operands.OfType<OperandValue>().First().Value;
                CustomViewColumnMapping columnMapping = null;
                if (ColumnMap.TryGetValue(property, out columnMapping))
                {
                    string relation = GetRelation(columnMapping);
                    string column = columnMapping.ColumnName;
                    object paramValue = GetValueForCondition(value, columnMapping);
                    switch (theOperator.OperatorType)
                    {
                        case FunctionOperatorType.StartsWith:
                            result = CreateCondition(relation, column, FilterConditionOperation.beginsWith, paramValue);
                            break;
                        case FunctionOperatorType.EndsWith:
                            result = CreateCondition(relation, column, FilterConditionOperation.endsWith, paramValue);
                            break;
                        case FunctionOperatorType.Contains:
                            result = CreateCondition(relation, column, m_IsNot ? FilterConditionOperation.notContains : FilterConditionOperation.contains, paramValue);
                            break;
                        // Only custom functions that DevExpressHelper recognises as Like are
                        // written. Other custom functions give null without being counted as
                        // missing fields.
                        case FunctionOperatorType.Custom:
                            if (Welrotec.Web.Core.Display.DevExpressHelper.IsLike(theOperator))
                            {
                                result = CreateCondition(relation, column, m_IsNot ? FilterConditionOperation.notEndsWithNC : FilterConditionOperation.endsWithNC, paramValue);
                            }
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    m_FieldsNotFound++;
                }
                return result;
            }

            /// <summary>
            /// The left side must be a property and the right side a constant, or the casts throw.
            /// </summary>
            public XElement Visit(BinaryOperator theOperator)
            {
                XElement result = null;
                string property = ((OperandProperty)theOperator.LeftOperand).PropertyName;
                object value = ((ConstantValue)theOperator.RightOperand).Value;
                CustomViewColumnMapping columnMapping = null;
                if (ColumnMap.TryGetValue(property, out columnMapping))
                {
                    string relation = GetRelation(columnMapping);
                    string column = columnMapping.ColumnName;
                    object paramValue = GetValueForCondition(value, columnMapping);
                    switch (theOperator.OperatorType)
                    {
                        case BinaryOperatorType.Equal:
                        case BinaryOperatorType.NotEqual:
                            // Equality tests against null or an empty string are skipped. For
                            // example, a string isNonTrue filter loads as IsNull OR equals empty.
                            // The empty test is skipped, the OR keeps the one remaining operand,
                            // and it is written back as the single isNonTrue condition.
                            if (paramValue == null || Equals(string.Empty, paramValue))
                            {
                                break;
                            }
                            result = CreateCondition(relation, column, MapBinaryOperatorToFilterCondition(theOperator.OperatorType, m_IsNot), paramValue);
                            break;
                        case BinaryOperatorType.Less:
                        case BinaryOperatorType.LessOrEqual:
                        case BinaryOperatorType.Greater:
                        case BinaryOperatorType.GreaterOrEqual:
                        case BinaryOperatorType.Like:
                            result = CreateCondition(relation, column, MapBinaryOperatorToFilterCondition(theOperator.OperatorType, m_IsNot), paramValue);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    m_FieldsNotFound++;
                }
                return result;
            }

            /// <summary>
            /// Null values become empty strings. Enum names are mapped back to IDs, and the list is
            /// stored as a JSON string, which CreateCriteriaForConditionXml parses again on load.
            /// </summary>
            public XElement Visit(InOperator theOperator)
            {
                XElement result = null;
                string property = ((OperandProperty)theOperator.LeftOperand).PropertyName;
                List<string> propertyValue = theOperator.Operands.Select(op => (((ConstantValue)op).Value ?? string.Empty).ToString()).ToList();
                CustomViewColumnMapping columnMapping = null;
                if (ColumnMap.TryGetValue(property, out columnMapping))
                {
                    string relation = GetRelation(columnMapping);
                    string column = columnMapping.ColumnName;
                    object paramValue = GetValueForCondition(propertyValue, columnMapping);
                    result = CreateCondition(relation, column, m_IsNot ? FilterConditionOperation.notContainedIn : FilterConditionOperation.containedIn, ((IEnumerable)paramValue).ToJSON(true));
                }
                else
                {
                    m_FieldsNotFound++;
                }
                return result;
            }

            /// <summary>
            /// Not flips the negation flag only while its operand is visited, then restores it, so
            /// Not(Not(x)) writes x unchanged. IsNull writes isNonTrue, or isNonFalse under an odd
            /// number of Nots. Any other unary type throws.
            /// </summary>
            public XElement Visit(UnaryOperator theOperator)
            {
                XElement result = null;
                switch (theOperator.OperatorType)
                {
                    case UnaryOperatorType.Not:
                        {
                            bool saveNot = m_IsNot;
                            m_IsNot = !m_IsNot;
                            result = theOperator.Operand.Accept(this);
                            m_IsNot = saveNot;
                        }
                        break;
                    case UnaryOperatorType.IsNull:
                        string property = ((OperandProperty)theOperator.Operand).PropertyName;
                        CustomViewColumnMapping columnMapping = null;
                        if (ColumnMap.TryGetValue(property, out columnMapping))
                        {
                            string relation = GetRelation(columnMapping);
                            string column = columnMapping.ColumnName;
                            result = m_IsNot ? CreateCondition(relation, column, FilterConditionOperation.isNonFalse) : CreateCondition(relation, column, FilterConditionOperation.isNonTrue);
                        }
                        else
                        {
                            m_FieldsNotFound++;
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }

                return result;
            }

            /// <summary>
            /// Both bounds are written as strings, with null turned into empty, in a two-item JSON
            /// array. That is the count the between case on load requires.
            /// </summary>
            public XElement Visit(BetweenOperator theOperator)
            {
                XElement result = null;
                string property = ((OperandProperty)theOperator.TestExpression).PropertyName;
                var propertyValue = new List<string> {(((OperandValue) theOperator.BeginExpression).Value ?? string.Empty).ToString()
                                                     ,(((OperandValue) theOperator.EndExpression).Value ?? string.Empty).ToString()};
                CustomViewColumnMapping columnMapping = null;
                if (ColumnMap.TryGetValue(property, out columnMapping))
                {
                    string relation = GetRelation(columnMapping);
                    string column = columnMapping.ColumnName;
                    object paramValue = GetValueForCondition(propertyValue, columnMapping);
                    result = CreateCondition(relation, column, m_IsNot ? FilterConditionOperation.notBetween : FilterConditionOperation.between, ((IEnumerable)paramValue).ToJSON(true));
                }
                else
                {
                    m_FieldsNotFound++;
                }
                return result;
            }

            /// <summary>
            /// A bare value node has no column to filter on, so reaching one throws.
            /// </summary>
            public XElement Visit(OperandValue theOperand)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// No children give null. One child is returned unwrapped, with no group element around
            /// it. More children are wrapped in an element named after the operation in lower case,
            /// which CreateCriteriaForFilterXml reads back as and or or.
            /// </summary>
            private XElement CreateGroupOperation(FilterOperation operation, IEnumerable<XElement> children)
            {
                if (children.Any())
                {
                    if (children.Count() == 1)
                    {
                        return children.First();
                    }
                    return new XElement(operation.ToString().ToLower(), children);
                }
                return null;
            }

            /// <summary>
            /// The relation attribute is left out when the relation is empty, and loading treats a
            /// missing one as empty. A value that converts to null is written as an empty string.
            /// </summary>
            private XElement CreateCondition(string relation, string property, FilterConditionOperation operation, object value = null)
            {
                return new XElement("condition", !string.IsNullOrEmpty(relation) ? new XAttribute("relation", relation) : null,
                                                 new XAttribute("column", property),
                                                 new XAttribute("operation", operation.ToString()),
                                                 new XAttribute("value", Conversion.ConvertTo<string>(value) ?? string.Empty));
            }

            /// <summary>
            /// For persistent enum columns, maps an option's DefaultName back to its ID, the
            /// reverse of GetValueForCriteria. An unknown name throws NotSupportedException. Other
            /// values pass through unchanged.
            /// </summary>
            private object GetValueForCondition(object propertyValue, CustomViewColumnMapping mapping)
            {
                object realPropertyValue = propertyValue;
                if (mapping.DefaultFilterType == EFilterType.PersistentEnumFilter)
                {
                    var possibleValues = GetPossibleValues(mapping);
                    if (possibleValues.ContainsKey(propertyValue))
                    {
                        return possibleValues[propertyValue];
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
                return realPropertyValue;
            }

            private IEnumerable GetValueForCondition(IEnumerable<string> propertyValue, CustomViewColumnMapping mapping)
            {
                if (mapping.DefaultFilterType == EFilterType.PersistentEnumFilter)
                {
                    var possibleValues = GetPossibleValues(mapping);
                    if (propertyValue.Any(val => !possibleValues.ContainsKey(val)))
                    {
                        throw new NotSupportedException();
                    }
                    else
                    {
                        return propertyValue.Select(val => possibleValues[val]).ToList();
                    }
                }
                return propertyValue;
            }

            /// <summary>
            /// Options are visited in ascending ID order, and a later entry overwrites an earlier
            /// one. Two options sharing a DefaultName therefore map to the higher ID; for example,
            /// Open with IDs 2 and 5 maps to 5.
            /// </summary>
            private Dictionary<object, object> GetPossibleValues(CustomViewColumnMapping mapping)
            {
                Dictionary<object, object> result = new Dictionary<object, object>();
                foreach (var val in Parent.GetColumnPossibleValues(mapping.ColumnName).OrderBy(val => val.ID))
                {
                    result[val.DefaultName] = val.ID;
                }
                return result;
            }

            /// <summary>
            /// Picks the relation attribute for a column, relative to the object that owns the
            /// filter. Fields at this depth or shallower need none. One level deeper uses the
            /// relation name. Anything deeper uses the full relation path. For example, at depth 1,
            /// a depth-2 field gives toB and a depth-3 field gives its path, such as toB.toC.
            /// </summary>
            private string GetRelation(CustomViewColumnMapping mapping)
            {
                if (mapping.QueryDepth <= QueryDepth)
                {
                    return string.Empty;
                }
                else if (mapping.QueryDepth == QueryDepth + 1)
                {
                    return mapping.RelationName;
                }
                else
                {
                    return mapping.RelationPath;
                }
            }

            /// <summary>
            /// Under negation, each comparison becomes its complement: Less becomes
            /// greaterThanOrEqual, Greater becomes lessThanOrEqual, and Like becomes notEndsWithNC.
            /// Equal and NotEqual swap. Operator types not listed fall back to equals, but
            /// Visit(BinaryOperator) only passes listed types.
            /// </summary>
            private FilterConditionOperation MapBinaryOperatorToFilterCondition(BinaryOperatorType binaryOperatorType, bool isInverted)
            {
                FilterConditionOperation result = FilterConditionOperation.equals;
                if (isInverted)
                {
                    switch (binaryOperatorType)
                    {
                        case BinaryOperatorType.Equal:
                            result = FilterConditionOperation.notEquals;
                            break;
                        case BinaryOperatorType.NotEqual:
                            result = FilterConditionOperation.equals;
                            break;
                        case BinaryOperatorType.Less:
                            result = FilterConditionOperation.greaterThanOrEqual;
                            break;
                        case BinaryOperatorType.LessOrEqual:
                            result = FilterConditionOperation.greaterThan;
                            break;
                        case BinaryOperatorType.Greater:
                            result = FilterConditionOperation.lessThanOrEqual;
                            break;
                        case BinaryOperatorType.GreaterOrEqual:
                            result = FilterConditionOperation.lessThan;
                            break;
                        case BinaryOperatorType.Like:
                            result = FilterConditionOperation.notEndsWithNC;
                            break;
                    }
                }
                else
                {
                    switch (binaryOperatorType)
                    {
                        case BinaryOperatorType.Equal:
                            result = FilterConditionOperation.equals;
                            break;
                        case BinaryOperatorType.NotEqual:
                            result = FilterConditionOperation.notEquals;
                            break;
                        case BinaryOperatorType.Less:
                            result = FilterConditionOperation.lessThan;
                            break;
                        case BinaryOperatorType.LessOrEqual:
                            result = FilterConditionOperation.lessThanOrEqual;
                            break;
                        case BinaryOperatorType.Greater:
                            result = FilterConditionOperation.greaterThan;
                            break;
                        case BinaryOperatorType.GreaterOrEqual:
                            result = FilterConditionOperation.greaterThanOrEqual;
                            break;
                        case BinaryOperatorType.Like:
                            result = FilterConditionOperation.endsWithNC;
                            break;
                    }
                }
                return result;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The empty results of GetPreviewResults and GetReportSchema are typed to this class,
        /// which exposes a single property marked as the key.
        /// </summary>
        private class EmptyReportPreview
        {
            [System.ComponentModel.DataAnnotations.Key]
            public int Key { get; set; }
        }
    }
}
