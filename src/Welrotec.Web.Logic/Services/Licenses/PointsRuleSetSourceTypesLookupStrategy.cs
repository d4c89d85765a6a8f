using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.PointsRuleSets;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Welrotec.Web.Logic.Services.Licenses
{
	/// <summary>
	/// A source type lookup for points rule sets.
	/// </summary>
	public class PointsRuleSetSourceTypesLookupStrategy : ICustomValueRangeLookupStrategy
	{
		private IResourceValueRangeLookupStrategy m_ResourceLookup;

		/// <summary>
		/// Initializes a new instance of the <see cref="PointsRuleSetSourceTypesLookupStrategy" /> class.
		/// </summary>
		/// <param name="resourceLookup">The resource lookup.</param>
		public PointsRuleSetSourceTypesLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
		{
			// A null lookup is rejected here so Lookup never has to check for it.
			Ensure.ArgumentNotNull("resourceLookup", resourceLookup);

			m_ResourceLookup = resourceLookup;
		}

		/// <summary>
		/// Gets a value indicating whether strategy supports context free lookup.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance [supports context free lookup]; otherwise, <c>false</c>.
		/// </value>
		public bool SupportsContextFreeLookup { get { return true; } }

		/// <summary>
		/// Lookups the specified metadata.
		/// </summary>
		/// <returns>collection of key value pairs</returns>
		public IList<KeyValuePair<object, string>> Lookup()
		{
			// The values come only from the PointsRuleSetState enum, which is why
			// SupportsContextFreeLookup can return true.
			return m_ResourceLookup.LookupForEnum(typeof(PointsRuleSetState));
		}

		/// <summary>
		/// Lookups the specified metadata.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <returns>
		/// collection of key value pairs
		/// </returns>
		public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
		{
			// The metadata is ignored, so this returns the same list as the context-free overload.
			return Lookup();
		}
	}
}
