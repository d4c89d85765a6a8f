using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Welrotec.Common.Logging;
using GalveTix.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// A utility class to manage SoT properties that may be overridden.
	/// </summary>
	/// <typeparam name="TPersistent">The type of the persistent object that carries the overrideable property values.</typeparam>
	/// <typeparam name="TPersistentProperty">The type of the values that are stored with the presistent object.</typeparam>
	/// <typeparam name="TProperty">The type of the values as exposed in the model</typeparam>
	public class OverrideablePropertyPersistence<TPersistent, TPersistentProperty, TProperty> where TPersistent: DatabaseObject
	{
	/// <summary>
	/// Keeps a property in two columns: the effective value and a sibling "Default" column that
	/// holds the base value once it has been overridden.
	/// </summary>
	private static readonly ILogger log = LogManager.GetLogger("Welrotec.Web.Logic.Persistence.OverrideablePropertyPersistence");
		private TPersistent m_DatabaseObject;
		private string m_PropertyName;
		private string m_DefaultPropertyName;
		private bool m_AllowOverride;

		/// <summary>
		/// Creates a persistence utility for overrideable properties represented by reference types.
		/// </summary>
		/// <param name="persistentObject">The persistent object.</param>
		/// <param name="propertyAccessor">A (typed) expression that evaluates to the property that will be read</param>
		/// <param name="allowOverride">Determines whether the property should be overrideable.</param>
		/// <typeparam name="TFactPersistent">The type of the persistent object.</typeparam>
		/// <typeparam name="TFactProperty">The type of the persistent and exposed property.</typeparam>
		/// <returns>Returns a new persistence utility.</returns>
		public static OverrideablePropertyPersistence<TFactPersistent, TFactProperty, TFactProperty> OverrideAccessorFor<TFactPersistent, TFactProperty>(TFactPersistent persistentObject, Expression<Func<TFactPersistent, TFactProperty>> propertyAccessor, bool allowOverride) where TFactPersistent : DatabaseObject where TFactProperty : class
		{
			// The persistent and model types are the same here, so an unset value is null.
			return new OverrideablePropertyPersistence<TFactPersistent, TFactProperty, TFactProperty>(persistentObject, propertyAccessor, allowOverride);
		}

		/// <summary>
		/// Creates a persistence utility for overrideable properties represented by nullable types.
		/// </summary>
		/// <param name="computer">The persistent object.</param>
		/// <param name="propertyAccessor">A (typed) expression that evaluates to the property that will be read.</param>
		/// <param name="allowOverride">Determines whether the property should be overrideable.</param>
		/// <typeparam name="TFactPersistent">The type of the persistent object.</typeparam>
		/// <typeparam name="TFactProperty">The type of the persistent property.</typeparam>
		/// <returns>Returns a new persistence utility.</returns>
		public static OverrideablePropertyPersistence<TFactPersistent, TFactProperty, TFactProperty?> NullableOverrideAccessorFor<TFactPersistent, TFactProperty>(TFactPersistent computer, Expression<Func<TFactPersistent, TFactProperty>> propertyAccessor, bool allowOverride) where TFactPersistent : DatabaseObject where TFactProperty : struct
		{
			// The model type is the nullable form, so "no value" is null rather than the struct's
			// default, such as 0.
			return new OverrideablePropertyPersistence<TFactPersistent, TFactProperty, TFactProperty?>(computer, propertyAccessor, allowOverride);
		}
		
		/// <summary>
		/// Creates a new persistence utility.
		/// </summary>
		/// <param name="persistentObject">The persistent object that carries the properties that should be managed.</param>
		/// <param name="propertyAccessor">An (typed) expression that evaluates to the value that should be read.</param>
		/// <param name="allowOverride">A flag that determines whether the property as an overrideable property.</param>
		public OverrideablePropertyPersistence(TPersistent persistentObject, Expression<Func<TPersistent, TPersistentProperty>> propertyAccessor, bool allowOverride)
		{
			Ensure.ArgumentNotNull("persistentObject", persistentObject);
			Ensure.ArgumentNotNull("propertyAccessor", propertyAccessor);

			m_DatabaseObject = persistentObject;

			// The column name is taken from the accessor expression's text. Both columns are then
			// read and written by name through the object's indexer.
			string propertyName = Conversion.GetExpressionText(propertyAccessor);

			m_PropertyName = propertyName;
			// For example, a property "Name" uses "NameDefault" as its base-value column.
			m_DefaultPropertyName = m_PropertyName + "Default";

			m_AllowOverride = allowOverride;
		}
		
		/// <summary>
		/// Maps the overrideable property from the persistent object to the view model.
		/// </summary>
		/// <param name="targetModel">The view model that represents the property</param>
		public void MapToModel(OverrideablePropertyModel<TProperty> targetModel)
		{
			// A property counts as overridden whenever its Default column differs from
			// default(TProperty). For example, Name "X" with NameDefault "Y" maps to base "Y" and
			// override "X". With NameDefault null, it maps to base "X" and no override.
			bool isOverridden = !Object.Equals(DefaultPropertyValue, default(TProperty));
			targetModel.AllowOverride = m_AllowOverride;

			if (isOverridden)
			{
				if (log.IsDebugEnabled) log.Debug("Map {0}: (overridden) {1}/def:{2} ", m_PropertyName, PropertyValue, DefaultPropertyValue);

				targetModel.BaseValue = DefaultPropertyValue;
				targetModel.OverriddenValue = PropertyValue;
			}
			else
			{
				if (log.IsDebugEnabled) log.Debug("Map {0}: (base) {1} ", m_PropertyName, PropertyValue);

				targetModel.BaseValue = PropertyValue;
				targetModel.OverriddenValue = default(TProperty);
			}
		}

		/// <summary>
		/// Updates the persistent object from the view model.
		/// </summary>
		/// <param name="sourceModel">The view model that contains the property</param>
		public void GetFromModel(OverrideablePropertyModel<TProperty> sourceModel)
		{
			// Based on whether we allow the properties to be overridden or not, fill the
			// persistent objects properties either with the base or the overridden data.
			
			if (m_AllowOverride && !Object.Equals(sourceModel.OverriddenValue, default(TProperty)))
			{
				// This branch runs only when overriding is allowed and the override differs from
				// default(TProperty). The main column then gets the override and the Default
				// column gets the base.
				if (log.IsDebugEnabled) log.Debug("Saving {0}: (overridden) {1}/def:{2} ", m_PropertyName, sourceModel.OverriddenValue, sourceModel.BaseValue);

				PropertyValue = sourceModel.OverriddenValue;
				DefaultPropertyValue = sourceModel.BaseValue;
			}
			else
			{
				// Resetting the Default column to default(TProperty) is what makes MapToModel
				// later read the property as not overridden.
				if (log.IsDebugEnabled) log.Debug("Saving {0}: (base) {1} ", m_PropertyName, sourceModel.BaseValue);

				PropertyValue = sourceModel.BaseValue;
				DefaultPropertyValue = default(TProperty);
			}
		}

		/// <summary>
		/// Gets or sets the property value of the database object.
		/// </summary>
		/// <value>The effective value.</value>
		private TProperty PropertyValue
		{
			// With the nullable accessor, a null column value unboxes to null instead of throwing.
			get { return (TProperty)m_DatabaseObject[m_PropertyName]; }
			set { m_DatabaseObject[m_PropertyName] = value; }
		}

		/// <summary>
		/// Gets or sets the default property value of the database object. (Used only for overridden properties.)
		/// </summary>
		/// <value>The default value.</value>
		private TProperty DefaultPropertyValue
		{
			get { return (TProperty)m_DatabaseObject[m_DefaultPropertyName]; }
			set { m_DatabaseObject[m_DefaultPropertyName] = value; }
		}
	}
}
