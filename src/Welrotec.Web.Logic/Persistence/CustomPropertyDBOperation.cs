/*
 * Creates, renames, re-scopes and deletes custom property records of type T, each pairing a
 * resource name with an optional object type ID, and keeps a matching string resource with its
 * en-US display text. Create and update call AddStringResource first, then bulk-save the property
 * records through the lazily opened XpoSession and write the IDs of the records now carrying the
 * resource name into model.PropertyIDList. All reads and saves on one instance go through that
 * single session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using DevExpress.Data.Filtering;

namespace Welrotec.Web.Logic.Persistence
{
    public class CustomPropertyDBOperation<T>
        where T : ICustomProperty, new()
    {
        /// <summary>
        /// Field name passed to GetObjectsByField to find property records by their resource name.
        /// </summary>
        private const string c_PropertyName = "PropertyName";
        protected XpoSession m_Session;

        protected IComplianceDatabaseLayer DatabaseLayer { get; set; }

        /// <summary>
        /// Opens the session on first use and reuses it afterwards; it depends on DatabaseLayer,
        /// which the constructor requires to be non-null.
        /// </summary>
        protected XpoSession Session
        {
            get
            {
                if (m_Session == null)
                {
                    m_Session = DatabaseLayer.GetXpoSession();
                }

                return m_Session;
            }
        }

        public CustomPropertyDBOperation(IComplianceDatabaseLayer databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            DatabaseLayer = databaseLayer;
        }

        /// <summary>
        /// Rejects a duplicate before writing anything. With sub-types chosen, a clash is an
        /// existing record with the same name and one of the chosen object type IDs, so the name
        /// may already exist for other types. Without sub-types, any record with the same name
        /// clashes. Example: an existing (Size, type 4) blocks Size for types {4,5} but not for
        /// {5,6}.
        /// </summary>
        public void CreateCustomProperty(CustomPropertyEditModel model)
        {
            IEnumerable<T> allCustomPropList = Session.GetAllObjects<T>();

            if (model.SubTypeList != null)
            {
                IEnumerable<T> list = allCustomPropList.Where(i => model.SubTypeList.Key.Contains(i.ObjectTypeID) && i.Name == model.ResourceName);

                if (list.Any())
                {
                    throw new ComplianceDuplicateRecordException();
                }
            }
            else
            {
                IEnumerable<T> list = allCustomPropList.Where(i => i.Name == model.ResourceName);
                if (list.Any())
                {
                    throw new ComplianceDuplicateRecordException();
                }
            }

            // Runs only after the duplicate check has passed, so a rejected create leaves the
            // string resource untouched.
            AddStringResource(model);

            List<T> customPropertyList = new List<T>();

            // Builds one record per chosen object type ID, so keys {5,6} give two records; without
            // sub-types, a single record is built with no ObjectTypeID set.
            if (model.SubTypeList != null)
            {
                foreach (int key in model.SubTypeList.Key)
                {
                    T newItem = new T();
                    newItem.Name = model.ResourceName;
                    newItem.ObjectTypeID = key;

                    customPropertyList.Add(newItem);
                }
            }
            else
            {
                T newItem = new T();
                newItem.Name = model.ResourceName;

                customPropertyList.Add(newItem);
            }

            Session.SaveBulk(customPropertyList);
            // Reads back by resource name so the records carry their assigned IDs; earlier records
            // with the same name for other object types are returned too, and their IDs also go
            // into PropertyIDList.
            customPropertyList = Session.GetObjectsByField<T>(c_PropertyName, model.ResourceName);

            model.PropertyIDList = customPropertyList.Select(i => i.ID).ToArray();
        }

        /// <summary>
        /// item.ItemResourceName is the stored name before the edit and model.ResourceName the name
        /// after it. Records are found by the old name, renamed, then matched to the chosen
        /// sub-types. When SubTypeList is null, existing records are only renamed; none are added
        /// or deleted.
        /// </summary>
        public void UpdateCustomProperty(UIItem item, CustomPropertyEditModel model)
        {
            // update the resource name
            AddStringResource(model);

            List<T> dbItemList = Session.GetObjectsByField<T>(c_PropertyName, item.ItemResourceName).ToList();

            if (item.ItemResourceName != model.ResourceName)
            {
                // Renaming happens before records are added, so both kept and new records carry
                // the new name at the bulk save.
                dbItemList.ToList().ForEach(i => i.Name = model.ResourceName);
            }

            if (model.SubTypeList != null)
            {
                IEnumerable<int> dbSubTypeIDList = dbItemList.Select(i => i.ObjectTypeID);
                // Example: stored types {1,2} and chosen types {2,3} give intersect {2}, so the
                // type 1 record is deleted and a type 3 record is added. intersect is a deferred
                // query over dbItemList, so each Contains call re-reads the list, including
                // records appended in the loop below.
                IEnumerable<int> intersect = dbSubTypeIDList.Intersect(model.SubTypeList.Key);

                // Remove all unchecked sub type
                dbItemList.Where(i => !intersect.Contains(i.ObjectTypeID)).ToList().ForEach(y => y.DeleteFromDB());

                // Add checked sub type
                foreach (int key in model.SubTypeList.Key)
                {
                    if (!intersect.Contains(key))
                    {
                        T newItem = new T();
                        newItem.Name = model.ResourceName;
                        newItem.ObjectTypeID = key;

                        dbItemList.Add(newItem);
                    }
                }
            }

            // Deleted records stay in the list; one bulk save persists renames, deletions and new
            // records together.
            Session.SaveBulk(dbItemList);

            dbItemList = Session.GetObjectsByField<T>(c_PropertyName, model.ResourceName);

            model.PropertyIDList = Session.GetObjectsByField<T>(c_PropertyName, model.ResourceName).Select(i => i.ID).ToArray();
        }

        public void DeleteCustomProperty(UIItem item)
        {
            // Only property records are removed here; the string resource and the culture entry
            // written by AddStringResource remain.
            List<T> dbItemList = Session.GetObjectsByField<T>(c_PropertyName, item.ItemResourceName).ToList();
            dbItemList.ToList().ForEach(i => i.DeleteFromDB());
            // Two entries could have been removed by the time we get to handling it.
            // Use save rather than delete, to avoid exception being thrown.
            Session.Save(dbItemList);
        }

        /// <summary>
        /// Looks up the resource string by its key, the resource name, and creates it if absent. It
        /// then finds or creates the en-US culture entry and sets its value to model.DisplayName.
        /// Only the en-US entry is written, and it is saved even when its value did not change.
        /// </summary>
        protected void AddStringResource(CustomPropertyEditModel model)
        {
            // insert/update string resource
            ComplianceResourceString stringResource = Session.GetObjectByKey<ComplianceResourceString>(model.ResourceName);
            if (null == stringResource)
            {
                stringResource = new ComplianceResourceString(model.ResourceName);
                Session.Save(stringResource);
            }

            // update resource string culture entry
            CriteriaOperator criteria = CriteriaOperator.Parse("ResourceString = ? AND CultureType = ?", model.ResourceName, "en-US");
            ResourceStringCultureType cultureType = Session.GetObject<ResourceStringCultureType>(criteria);
            if (null == cultureType)
            {
                cultureType = new ResourceStringCultureType(model.ResourceName, "en-US");
            }
            if (cultureType.ResourceValue != model.DisplayName)
            {
                cultureType.ResourceValue = model.DisplayName;
            }
            DatabaseLayer.ResourceStringCultureType.Save(cultureType);
        }

        /// <summary>
        /// Loads a UI item by key through the shared session, for use by derived operations.
        /// </summary>
        protected UIItem GetUIItem(int uiItemID)
        {
            return Session.GetObjectByKey<UIItem>(uiItemID);
        }
    }
}
