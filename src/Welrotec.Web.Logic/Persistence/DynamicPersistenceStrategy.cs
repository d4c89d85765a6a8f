using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Base of the persistence strategies whose edit models can also be loaded for several objects at
    /// once and refreshed with the volatile values of the stored object.
    /// </summary>
    public abstract class DynamicPersistenceStrategy<TModel> : PersistenceStrategyBase<TModel> where TModel : class
    {
        private const int c_MaxPartDepth = 4;

        protected DynamicPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// One model for editing the given objects together.
        /// </summary>
        public TModel LoadMultiple(int[] keys)
        {
            Ensure.ArgumentNotNull("keys", keys);

            return Loaded(LoadMultipleCore(keys));
        }

        /// <summary>
        /// Takes into the model the values of the stored object that change without the model.
        /// </summary>
        public void RefreshModel(TModel model)
        {
            Ensure.ArgumentNotNull("model", model);
            RefreshModelCore(model);
        }

        protected virtual TModel LoadMultipleCore(int[] keys)
        {
            throw new NotSupportedException(GetType().Name + " does not edit several objects at once.");
        }

        protected virtual void RefreshModelCore(TModel model)
        {
        }

        /// <summary>
        /// A text of the model as the adapter takes it: in a single edit an empty text is no value; in a multi-edit
        /// the text is taken as the consolidated model gives it.
        /// </summary>
        protected static string ProcessStringForMapping(bool isMultiEdit, string value)
        {
            return !isMultiEdit && String.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Throws where the signed-in operator may not change the object.
        /// </summary>
        protected static void EnsureAllowed(bool allowed)
        {
            if (!allowed)
            {
                throw new UnauthorizedAccessException("You do not have the rights to change this item.");
            }
        }

        /// <summary>
        /// Gives the properties of the new model that the edit left as they were in the old model, and that
        /// held no value there, their value in the empty model (a new object of the kind the edit changed
        /// the object to), descending into the models' parts; the values that the object holds and the keys stay.
        /// </summary>
        /// <param name="path">The path of the parts from the root models, null at the roots.</param>
        protected void ResetModelProperties(object oldModel, object newModel, object emptyModel, string path, object newRoot, object oldRoot, int depth)
        {
            if (oldModel == null || newModel == null || emptyModel == null || depth > c_MaxPartDepth)
            {
                return;
            }
            foreach (PropertyInfo property in newModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.IsDefined(typeof(KeyAttribute), true))
                {
                    continue;
                }
                object oldValue = property.GetValue(oldModel);
                object newValue = property.GetValue(newModel);
                object emptyValue = property.GetValue(emptyModel);
                if (Conversion.IsPrimitiveType(property.PropertyType))
                {
                    if (Equals(oldValue, newValue) && Equals(oldValue, EmptyValue(property.PropertyType)))
                    {
                        property.SetValue(newModel, emptyValue);
                    }
                }
                else if (property.PropertyType.Namespace == newModel.GetType().Namespace && !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    ResetModelProperties(oldValue, newValue, emptyValue, PartPath(path, property.Name), newRoot, oldRoot, depth + 1);
                }
            }
        }

        private static string PartPath(string path, string name)
        {
            return path == null ? name : path + "." + name;
        }

        /// <summary>
        /// The value that a property of the type holds where it holds none: null, or a value type's default.
        /// </summary>
        private static object EmptyValue(Type type)
        {
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Takes another object's model into a model for editing several objects: the properties whose
        /// values differ between them lose their value, descending into the models' parts; the model records
        /// them by their path ("UseRights.DowngradeRights") as multi-valued.
        /// </summary>
        protected void ConsolidateModels(object model, object other)
        {
            ConsolidateModels(model, other, model as EditModelBase, null, 0);
        }

        private static void ConsolidateModels(object model, object other, EditModelBase root, string path, int depth)
        {
            if (model == null || other == null || depth > c_MaxPartDepth)
            {
                return;
            }
            foreach (PropertyInfo property in model.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.IsDefined(typeof(KeyAttribute), true) || property.Name == EditModelBase.c_MultiEditFlag)
                {
                    continue;
                }
                object value = property.GetValue(model);
                object otherValue = property.GetValue(other);
                if (Conversion.IsPrimitiveType(property.PropertyType))
                {
                    if (!Equals(value, otherValue))
                    {
                        if (root != null)
                        {
                            root.SetPropertyMultiValued(PartPath(path, property.Name));
                        }
                        property.SetValue(model, EmptyValue(property.PropertyType));
                    }
                }
                else if (property.PropertyType.Namespace == model.GetType().Namespace && !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    ConsolidateModels(value, otherValue, root, PartPath(path, property.Name), depth + 1);
                }
            }
        }

        /// <summary>
        /// Takes into the model of one of the objects edited together the values that the edit of the
        /// consolidated model changed, descending into the models' parts.
        /// </summary>
        protected void UpdateFromConsolidatedModel(object consolidated, object single)
        {
            UpdateFromConsolidatedModel(consolidated, single, consolidated as EditModelBase, null, 0);
        }

        /// <summary>
        /// A part's property is taken unless it was multi-valued and the edit left it without a value.
        /// </summary>
        private static void UpdateFromConsolidatedModel(object consolidated, object single, EditModelBase root, string path, int depth)
        {
            if (consolidated == null || single == null || depth > c_MaxPartDepth)
            {
                return;
            }
            foreach (PropertyInfo property in consolidated.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.IsDefined(typeof(KeyAttribute), true))
                {
                    continue;
                }
                if (Conversion.IsPrimitiveType(property.PropertyType))
                {
                    object value = property.GetValue(consolidated);
                    if (root == null || (path == null ? root.HasPropertyChanged(property.Name)
                        : !root.IsPropertyMultiValued(PartPath(path, property.Name)) || !Equals(value, EmptyValue(property.PropertyType))))
                    {
                        property.SetValue(single, value);
                    }
                }
                else if (property.PropertyType.IsGenericType && (property.PropertyType.GetGenericTypeDefinition() == typeof(ListChanges<>) || property.PropertyType.GetGenericTypeDefinition() == typeof(ListChanges<,>)))
                {
                    // The changes that the edit made to a related list apply to each of the objects edited together.
                    property.SetValue(single, property.GetValue(consolidated));
                }
                else if (property.PropertyType.Namespace == consolidated.GetType().Namespace && !typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    UpdateFromConsolidatedModel(property.GetValue(consolidated), property.GetValue(single), root, PartPath(path, property.Name), depth + 1);
                }
            }
        }

        /// <summary>
        /// Saves whether the operator ignores each alert that the model's notifications show.
        /// </summary>
        protected void UpdateNotifications(TModel model)
        {
            PropertyInfo property = typeof(TModel).GetProperty("Notifications");
            var notifications = property == null ? null : property.GetValue(model) as IEnumerable<NotificationModel>;
            foreach (NotificationModel notification in notifications ?? Enumerable.Empty<NotificationModel>())
            {
                Alert alert = Session.GetObjectByKey<Alert>(notification.AlertID);
                if (alert != null && alert.Ignored != notification.Ignored)
                {
                    alert.Ignored = notification.Ignored;
                    Session.Save(alert);
                }
            }
        }

        protected override void DeleteCore(int key)
        {
            throw new NotSupportedException(GetType().Name + " does not delete: its service does.");
        }

        /// <summary>
        /// An empty model; the strategies of objects that the operator creates load theirs with their defaults.
        /// </summary>
        protected override TModel LoadEmptyCore(int? type = null)
        {
            return Activator.CreateInstance<TModel>();
        }

        protected override void CreateCore(TModel model)
        {
            throw new NotSupportedException(GetType().Name + " does not create: its objects come from inventory.");
        }
    }
}
