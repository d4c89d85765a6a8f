using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// SapAccessRight
	/// </summary>
	public class SapAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SapAccessRight"/> class.
		/// </summary>
		public SapAccessRight()
			: base("SAP")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A feature set of features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			var featureSet = new List<AccessFeature>();
			// Each child is a new instance whose parameterless overload uses the child's own name
			// as the group. The combined list therefore spans four groups, and only that list is
			// registered on this instance.
			featureSet.AddRange(new SapLicensePositionAccessRight().PopulateDefaultFeatureSet());
			featureSet.AddRange(new SapOptimisationAccessRight().PopulateDefaultFeatureSet());
			featureSet.AddRange(new SapAnalysisToolsAccessRight().PopulateDefaultFeatureSet());
			featureSet.AddRange(new SapConfigurationAccessRight().PopulateDefaultFeatureSet());
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}

	/// <summary>
	/// SapLicensePositionAccessRight
	/// </summary>
	public class SapLicensePositionAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SapLicensePositionAccessRight"/> class.
		/// </summary>
		public SapLicensePositionAccessRight()
			: base("SAPLicensePos")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A feature set of features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			// Uses this right's own name as the group, as the other SAP sub-rights do.
			return PopulateDefaultFeatureSet(this.Name);
		}

		/// <summary>
		/// groupName changes only the group; every feature still uses this.Name as its own name.
		/// </summary>
		public override List<AccessFeature> PopulateDefaultFeatureSet(string groupName)
		{
			var featureSet = new List<AccessFeature>();
			featureSet.Add(AccessRightHelper.List(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Modify(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Create(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Delete(this.Name, groupName, PrivilegeType.None));
			// Transfer is the only feature granted at WritePublic; the other four use
			// PrivilegeType.None.
			featureSet.Add(AccessRightHelper.Transfer(this.Name, groupName, PrivilegeType.WritePublic));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}

	/// <summary>
	/// SapOptimisationAccessRight
	/// </summary>
	public class SapOptimisationAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SapOptimisationAccessRight"/> class.
		/// </summary>
		public SapOptimisationAccessRight()
			: base("SAPOptimization")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A feature set of features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			return PopulateDefaultFeatureSet(this.Name);
		}

		public override List<AccessFeature> PopulateDefaultFeatureSet(string groupName)
		{
			var featureSet = new List<AccessFeature>();
			featureSet.Add(AccessRightHelper.List(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Modify(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Create(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Delete(this.Name, groupName, PrivilegeType.None));
			// Execute at WritePublic is the only feature in this group above PrivilegeType.None.
			featureSet.Add(AccessRightHelper.Execute(this.Name, groupName, PrivilegeType.WritePublic));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}

	/// <summary>
	/// SapAnalysisToolsAccessRight
	/// </summary>
	public class SapAnalysisToolsAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SapAnalysisToolsAccessRight"/> class.
		/// </summary>
		public SapAnalysisToolsAccessRight()
			: base("SAPAnalysisTools")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A feature set of features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			return PopulateDefaultFeatureSet(this.Name);
		}

		public override List<AccessFeature> PopulateDefaultFeatureSet(string groupName)
		{
			var featureSet = new List<AccessFeature>();
			// Only List is granted, so this group carries no read, write or execute feature.
			featureSet.Add(AccessRightHelper.List(this.Name, groupName, PrivilegeType.None));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}

	/// <summary>
	/// SapConfigurationAccessRight
	/// </summary>
	public class SapConfigurationAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SapConfigurationAccessRight"/> class.
		/// </summary>
		public SapConfigurationAccessRight()
			: base("SAPConfiguration")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A feature set of features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			return PopulateDefaultFeatureSet(this.Name);
		}

		public override List<AccessFeature> PopulateDefaultFeatureSet(string groupName)
		{
			var featureSet = new List<AccessFeature>();
			featureSet.Add(AccessRightHelper.List(this.Name, groupName, PrivilegeType.None));
			// Unlike the other SAP sub-rights, this group includes Read and has no WritePublic
			// feature.
			featureSet.Add(AccessRightHelper.Read(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Modify(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Create(this.Name, groupName, PrivilegeType.None));
			featureSet.Add(AccessRightHelper.Delete(this.Name, groupName, PrivilegeType.None));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}
}
