/*
 * Builds the default list of access rights for roles. Each BaseAccessRight subclass is paired with
 * license terms, and AddAccessRights creates an instance and adds its full AccessRight only when
 * CheckLicenseTerm accepts at least one of those terms. The collected rights are then sorted by
 * display name, so the order of the calls below does not affect the result.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// A class used to return all of the access rights
	/// </summary>
	public class RoleAccessRights
	{
		/// <summary>
		/// Arrange a list of default static roles
		/// </summary>
		/// <returns>A list of standard roles.</returns>
		public static IEnumerable<AccessRight> GetDefaultRoleAccessRights()
		{
			var accessRights = new List<AccessRight>();

			// Each call passes one or two license terms, and a type listed with two terms is
			// included if either term passes.
			AddAccessRights<AdministratorAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<ApplicationAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<BusinessReportingPortalAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<ContractAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<CorporateUnitAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<CostCenterAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<CategoriesAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<DeviceAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<DiscoveryDeviceAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<HardwareAssetAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<LicenseAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<LocationAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<PurchaseAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<ReportAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<RoleAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<SapAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<UserAccessRight>(accessRights, "FNMS full product", "FNMS Application Rationalization");
			AddAccessRights<VendorAccessRight>(accessRights, "FNMS full product");
			AddAccessRights<ImportAccessRight>(accessRights, "FNMS full product");

			// string.Compare is culture-sensitive and places a null DisplayName, such as one from
			// a missing resource, before any other name.
			accessRights.Sort((r1, r2) => string.Compare(r1.DisplayName, r2.DisplayName));
			return accessRights;
		}

		/// <summary>
		/// Check if in-product licenses are activated, and add new access right if so.
		/// </summary>
		public static void AddAccessRights<T>(List<AccessRight> accessRights, params string[] licenseTerms) where T : BaseAccessRight, new()
		{
			bool shouldAdd = false;

			// With null or no terms, shouldAdd stays false and nothing is added.
			if (licenseTerms != null && licenseTerms.Length > 0)
			{
				shouldAdd = licenseTerms.Any(term => AccessRightHelper.CheckLicenseTerm(term));
			}

			if (shouldAdd)
			{
				// A fresh instance is needed for each call because GetAccessRight adds keys to the
				// instance's featureSets dictionary, and Dictionary.Add throws on a key already
				// present. With PrivilegeType.None, the result holds the None, ReadOnly,
				// WritePublic, Private and SuperAdministrator sets.
				accessRights.Add(new T().GetAccessRight());
			}
		}
	}
}
