#region Using Statements

using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

#endregion Using Statements

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// A class used to handle access rights for licenses
	/// </summary>
	public class LicenseAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseAccessRight"/> class.
		/// </summary>
		public LicenseAccessRight()
			: base("CMLicenses")
		{
		}

		/// <summary>
		/// Populates feature sets
		/// </summary>
		/// <returns>A list of access features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			var featureSet = new List<AccessFeature>();
			featureSet.Add(AccessRightHelper.List(this.Name));
			featureSet.Add(AccessRightHelper.Read(this.Name));
			featureSet.Add(AccessRightHelper.Modify(this.Name));
			featureSet.Add(AccessRightHelper.Create(this.Name));
			// Upgrade is checked under its own name, CMLicenseUpgrade, not under this right's
			// name.
			featureSet.Add(AccessRightHelper.Execute("CMLicenseUpgrade"));
			featureSet.Add(AccessRightHelper.Delete(this.Name));
			featureSet.Add(AccessRightHelper.Configure(this.Name));
			// From here on each feature targets another name with an explicit privilege.
			// CMGroupAlloc appears twice: Configure as Private and List as ReadOnly.
			featureSet.Add(AccessRightHelper.Execute("CMLicenseType", PrivilegeType.Private));
			featureSet.Add(AccessRightHelper.Configure("CMGroupAlloc", PrivilegeType.Private));
			featureSet.Add(AccessRightHelper.List("CMGroupAlloc", PrivilegeType.ReadOnly));
			featureSet.Add(AccessRightHelper.Modify("CMLicenseAlloc", PrivilegeType.WritePublic));
			featureSet.Add(AccessRightHelper.Create("CMLicSim", PrivilegeType.Private));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}
}
