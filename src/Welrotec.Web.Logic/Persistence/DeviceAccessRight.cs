#region Using Statements

using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

#endregion Using Statements

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// A class that handles roles and their access levels
	/// </summary>
	public class DeviceAccessRight : BaseAccessRight
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceAccessRight"/> class.
		/// </summary>
		public DeviceAccessRight()
			: base("EntComputers")
		{
		}

		/// <summary>
		/// Populates the Default Set
		/// </summary>
		/// <returns>A set of Access Features</returns>
		public override List<AccessFeature> PopulateDefaultFeatureSet()
		{
			var featureSet = new List<AccessFeature>();
			featureSet.Add(AccessRightHelper.List(this.Name));
			featureSet.Add(AccessRightHelper.Read(this.Name));
			featureSet.Add(AccessRightHelper.Modify(this.Name));
			featureSet.Add(AccessRightHelper.Create(this.Name));
			featureSet.Add(AccessRightHelper.Delete(this.Name));
			// These three features belong to CMInventory, not this right's name, so device access
			// also grants creating and modifying inventory. Only Execute is limited, to
			// PrivilegeType.Private; the others pass no privilege.
			featureSet.Add(AccessRightHelper.Create("CMInventory"));
			featureSet.Add(AccessRightHelper.Modify("CMInventory"));
			featureSet.Add(AccessRightHelper.Execute("CMInventory", PrivilegeType.Private));
			this.featureSets.Add(PrivilegeType.None, featureSet);
			return featureSet;
		}
	}
}
