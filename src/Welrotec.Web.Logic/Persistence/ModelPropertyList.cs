using Welrotec.Web.Core;
using Welrotec.Web.Core.Display;
using Welrotec.Web.Core.Models;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Class that stores the properties of a viewmodel and allows adding additional custom properties and sets the order of a tab's properties or lists the tabs in a view model 
    /// in a certain order
    /// </summary>
    public class ModelPropertyList
    {
        /// <summary>
        /// The order of this list is the order in which tabs are offered.
        /// </summary>
        private LinkedList<ModelProperty> m_TabList;                                              // List containing the name of all tabs                                           
        private Dictionary<string, LinkedList<ModelProperty>> m_TabPropertyList;           // List of properties for each tab.  TabName, List of properties        
        private Dictionary<ModelProperty, string> m_ModelPropertyToPropertyName;          // Property to PropertyName
        private Dictionary<string, List<ModelProperty>> m_PropertyNameToModelPropertyList; // PropertyName to list of properties
        private Dictionary<string, List<ModelProperty>> m_CustomPropertyList;              // List of custom properties from db that were matched to viewmodel, PropertyName, List of properties        

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelPropertyList" /> class.
        /// </summary>
        private ModelPropertyList()
        {
            m_TabList = new LinkedList<ModelProperty>();
            m_TabPropertyList = new Dictionary<string, LinkedList<ModelProperty>>();
            m_CustomPropertyList = new Dictionary<string, List<ModelProperty>>();
            m_ModelPropertyToPropertyName = new Dictionary<ModelProperty, string>();
            m_PropertyNameToModelPropertyList = new Dictionary<string, List<ModelProperty>>();
        }

        /// <summary>
        /// Generates the model property list from the model
        /// </summary>
        public static ModelPropertyList FromModel(object obj, Type type, IEnumerable<UIItem> items)
        {
            var modelPropertyList = new ModelPropertyList();

            // The metadata walk and the merge both run inside the scope that sets IsBinding to
            // true on the current request item.
            using (HttpContext.Current.Wrapper().BeginPushRequestItem<bool>(i => i.IsBinding, true))
            {
                // Root properties are registered under the empty property name. Merge must come
                // after this call because it looks up anchors in the maps built here.
                modelPropertyList.GetPropertyRecursive(tabModelProperty: null, metadataList: ModelMetadataProviders.Current.GetMetadataForProperties(obj, type), propertyName: string.Empty);
                modelPropertyList.Merge(items);
            }

            return modelPropertyList;
        }

        /// <summary>
        /// Gets the tab list.
        /// </summary>
        public StringWithKey<string> TabList(string selectedTabName)
        {
            var tabList =
                m_TabList.Select(i => new KeyValuePair<string, string>(i.PropertyName, i.DisplayName))
                .ToList();

            // With no selected tab the first tab is used; First() throws if the model has no tabs.
            return new StringWithKey<string>(
                !(String.IsNullOrWhiteSpace(selectedTabName)) ?
                    selectedTabName : tabList.First().Key, tabList);
        }

        /// <summary>
        /// Gets the property list.
        /// </summary>        
        public StringWithKey<string> PropertyList(string tabName, string selectedPropertyName)
        {
            Ensure.ArgumentNotNull("tabName", tabName);

            var list = new List<ModelProperty>();
            var sectionmodelPropertyList = new List<ModelProperty>();
            StringWithKey<string> modelPropertyList = null;

            // A whitespace or unknown tab name returns null, not an empty list.
            if (!string.IsNullOrWhiteSpace(tabName) && m_TabPropertyList.ContainsKey(tabName))
            {
                foreach (var prop in m_TabPropertyList[tabName])
                {
                    // Layout sections are listed before the other properties; each group keeps its
                    // order within the tab.
                    if (prop.ModelType == typeof(LayoutSection))
                    {
                        sectionmodelPropertyList.Add(prop);
                    }
                    else
                    {
                        list.Add(prop);
                    }
                }

                modelPropertyList = new StringWithKey<string>(
                    selectedPropertyName,
                    sectionmodelPropertyList.Concat(list).Select(i => new KeyValuePair<string, string>(i.PropertyName, i.DisplayName)).ToList()
                );
            }

            return modelPropertyList;
        }

        /// <summary>
        /// Returns the list of custom properties that were matched with this model
        /// </summary>
        public Dictionary<string, List<ModelProperty>> CustomPropertyList()
        {
            return m_CustomPropertyList;
        }

        /// <summary>
        /// Recursively gets the list of properties from the model and any custom properties from the db stored in a list.
        /// </summary>
        private void GetPropertyRecursive(ModelProperty tabModelProperty, IEnumerable<ModelMetadata> metadataList, string propertyName)
        {
            // The current tab carries forward, so properties before the first LayoutTab belong to
            // no tab. They are still recorded in the name maps.
            var currentTabModelProperty = tabModelProperty; 
            var modelPropertyList = new List<ModelProperty>();
            // The list is keyed by the parent property name, and the assignment replaces any
            // earlier list under the same name.
            m_PropertyNameToModelPropertyList[propertyName] = modelPropertyList;
            foreach (var metadata in metadataList)
            {
                var modelProperty = new ModelProperty(metadata);
                modelPropertyList.Add(modelProperty);
                m_ModelPropertyToPropertyName[modelProperty] = propertyName;

                if (!metadata.IsInternal())
                {
                    if (metadata.ModelType == typeof(LayoutTab))
                    {
                        currentTabModelProperty = modelProperty;
                        m_TabList.AddLast(currentTabModelProperty);
                        m_TabPropertyList[currentTabModelProperty.PropertyName] = new LinkedList<ModelProperty>();
                    }
                    else if (metadata.ModelType == typeof(LayoutSection) || !IsNestedType(metadata))
                    {
                        if (currentTabModelProperty != null && m_TabPropertyList.ContainsKey(currentTabModelProperty.PropertyName))
                        {
                            m_TabPropertyList[currentTabModelProperty.PropertyName].AddLast(modelProperty);
                        }
                    }
                    else
                    {
                        // Nested objects are only descended into when they implement
                        // ICustomProperties. Other nested types are recorded but listed under no
                        // tab.
                        if (metadata.ModelType.GetInterfaces().Where(i => i == typeof(ICustomProperties)).Any())
                        {
                            // A tab found inside the nested model does not change the caller's
                            // current tab, because currentTabModelProperty is a local passed by
                            // value.
                            GetPropertyRecursive(currentTabModelProperty, ModelMetadataProviders.Current.GetMetadataForProperties(metadata.Model, metadata.ModelType), metadata.PropertyName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if the metadata is a nested object
        /// </summary>
        /// <param name="metadata">Model metadata</param>
        /// <returns>True if nested type</returns>
        private bool IsNestedType(ModelMetadata metadata)
        {
            // StringWithKey subclasses count as leaf values, like primitives.
            return !Conversion.IsPrimitiveType(metadata.ModelType) && !metadata.ModelType.IsSubclassOf(typeof(StringWithKey));
        }

        /// <summary>
        /// Adds the item to the list and sets the order by moving the model property before or after a specified one in the list
        /// </summary>
        private void AddToList(LinkedList<ModelProperty> list, ModelProperty model, UIItem item)
        {
            var relativePosition = new ModelProperty(item.RelativePositionTo, item.RelativePositionTo);

            // Positioning relative to its own tab name means the start of that tab.
            if (item.UIInsertTypeID == (int)UIInsertType.BeforeAll || string.Compare(item.TabName, item.RelativePositionTo, true) == 0)
            {
                list.AddFirst(model);
                return;
            }

            // If the anchor is not found, or the insert type is neither Before nor After, the item
            // is not added to the list at all.
            var findmodelProperty = list.Find(relativePosition);
            if (findmodelProperty != null)
            {
                if (item.UIInsertTypeID == (int)UIInsertType.Before)
                {
                    list.AddBefore(findmodelProperty, model);
                }
                else if (item.UIInsertTypeID == (int)UIInsertType.After)
                {
                    list.AddAfter(findmodelProperty, model);
                }
            }
        }

        /// <summary>
        /// Merges the current model property list with the custom properties from the database
        /// </summary>        
        private void Merge(IEnumerable<UIItem> items)
        {
            foreach (var item in items)
            {
                var beforeAll = false;
                var afterAll = false;
                var modelProperty = new ModelProperty(item);
                ModelProperty relativePosition = null;

                // A tab placed After a tab that has a successor is added with its original
                // settings first. The item is then rewritten as Before that successor, so the
                // name-map insertion below lands in the same place. Example: tabs A, B and a new
                // tab after A gives A, new, B. After the last tab, it is appended.
                if (modelProperty.ModelType == typeof(LayoutTab))
                {
                    m_TabPropertyList[modelProperty.PropertyName] = new LinkedList<ModelProperty>();
                    var lastRelativePosition = string.Empty;
                    int i = 0;
                    relativePosition = new ModelProperty(item.RelativePositionTo, item.RelativePositionTo);

                    if (item.UIInsertTypeID == (int)UIInsertType.BeforeAll)
                    {
                        beforeAll = true;
                    }
                    else if (item.UIInsertTypeID == (int)UIInsertType.After)
                    {
                        var findmodelProperty = m_TabList.Find(relativePosition);

                        if (findmodelProperty != null && findmodelProperty.Next != null && findmodelProperty.Next.Value != null)
                        {
                            relativePosition = findmodelProperty.Next.Value;
                            lastRelativePosition = relativePosition.PropertyName;
                            // i holds the rewritten insert type, and doubles as the flag that a
                            // rewrite is pending.
                            i = (int)UIInsertType.Before;
                        }
                        else
                        {
                            afterAll = true;
                        }
                    }

                    AddToList(m_TabList, modelProperty, item);
                    if (i > 0)
                    {
                        item.RelativePositionTo = lastRelativePosition;
                        item.UIInsertTypeID = i;
                    }
                }
                else
                {
                    // If no tab is specified, figure out which container (LayoutSection or LayoutTab) this belongs to
                    if (string.IsNullOrWhiteSpace(item.TabName) && m_TabPropertyList.ContainsKey(item.RelativePositionTo))
                    {
                        // The Item is a Tab since it is not setup to be put in a particular Tab and is positioned relative
                        // to a Tab in TabList so move Relative Position Value to Tab
                        item.TabName = item.RelativePositionTo;
                    }

                    if (item.UIInsertTypeID == (int)UIInsertType.BeforeAll && item.TabName != null && m_TabPropertyList.ContainsKey(item.TabName))
                    {
                        // Since this is before all, using the tab name will put it before all fields in that tab.
                        item.RelativePositionTo = item.TabName;
                        // AddToList turns this into AddFirst through the tab-name match, and the
                        // name-map insertion lands right after the tab entry.
                        item.UIInsertTypeID = (int)UIInsertType.After;
                    }

                    if (item.TabName != null && m_TabPropertyList.ContainsKey(item.TabName))
                    {
                        AddToList(m_TabPropertyList[item.TabName], modelProperty, item);
                    }

                    relativePosition = new ModelProperty(item.RelativePositionTo, item.RelativePositionTo);
                }

                // Only the first property equal to the anchor is used. An item whose anchor is not
                // found stays out of every name list and out of the custom list.
                foreach (var prop in m_ModelPropertyToPropertyName.Keys)
                {
                    if (prop.Equals(relativePosition))
                    {
                        var propertyName = m_ModelPropertyToPropertyName[prop];//Get propertyname                        
                        var modelPropertyList = m_PropertyNameToModelPropertyList[propertyName];
                        // SequenceNumber 1 marks the property for renumbering after the merge.
                        modelProperty.SequenceNumber = 1; // Mark as a custom property                     
                        if (m_PropertyNameToModelPropertyList.ContainsKey(propertyName))
                        {
                            var index = modelPropertyList.IndexOf(prop);
                            if (beforeAll)
                            {//At beginning of list
                                index = 0;
                            }

                            if (afterAll)
                            {
                                // afterAll overrides beforeAll and the After increment, and
                                // appends to the end of the list.
                                index = modelPropertyList.Count;
                            }
                            else if (item.UIInsertTypeID == (int)UIInsertType.After)
                            {//Increment one to put after
                                index++;
                            }

                            if (!m_CustomPropertyList.ContainsKey(propertyName))
                            {
                                m_CustomPropertyList[propertyName] = new List<ModelProperty>();
                            }

                            m_CustomPropertyList[propertyName].Add(modelProperty);
                            m_PropertyNameToModelPropertyList[propertyName].Insert(index, modelProperty);
                            m_ModelPropertyToPropertyName[modelProperty] = propertyName;
                            // The break is required: the dictionary was just modified while its
                            // Keys are being enumerated, and continuing the loop would throw.
                            break;
                        }
                    }
                }
            }

            // Update the sequence number to the real number for all field which had a sequence number of 1                        
            foreach (var modelPropertyList in m_PropertyNameToModelPropertyList.Values)
            {
                for (int i = 0; i < modelPropertyList.Count; i++)
                {
                    // Any property holding 1 is renumbered, not only those merged here.
                    if (modelPropertyList[i].SequenceNumber == 1)
                    {
                        // Numbers are 1-based positions. Example: for [a, custom, b] the custom
                        // entry becomes 2.
                        modelPropertyList[i].SequenceNumber = i + 1;
                    }
                }
            }
        }
    }
}
