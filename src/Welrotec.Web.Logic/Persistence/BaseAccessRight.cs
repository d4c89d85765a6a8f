#region Using Statements

using Welrotec.Web.Core;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Text;

#endregion Using Statements

namespace Welrotec.Web.Logic.Persistence
{
	/// <summary>
	/// A class that handles roles and their access levels
	/// </summary>
	public abstract class BaseAccessRight
	{
		/// <summary>
		/// Instance of the dictionary containing all feature sets
		/// </summary>
		protected Dictionary<PrivilegeType, IEnumerable<AccessFeature>> featureSets = new Dictionary<PrivilegeType, IEnumerable<AccessFeature>>();

		/// <summary>
		/// Gets or sets the Name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets the Features within the set with the various privilege levels
		/// </summary>
		public Dictionary<PrivilegeType, IEnumerable<AccessFeature>> FeatureSets
		{
			get
			{
				return this.featureSets;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseAccessRight"/> class.
		/// </summary>
		public BaseAccessRight(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Gets the AccessRight
		/// </summary>
		/// <returns>A populated AccessRight</returns>
		public AccessRight GetAccessRight(PrivilegeType privilegeType)
		{
			AccessRight access = new AccessRight();
			access.Name = this.Name;
			// ResourceManager.GetString returns null when no resource named "RightsFeatures_" plus
			// Name exists.
			access.DisplayName = Properties.Resources.ResourceManager.GetString("RightsFeatures_" + this.Name);
			// This is always None on the returned object, whatever level was requested. The
			// requested level shows only in the FeatureSets keys.
			access.PrivilegeType = PrivilegeType.None;
			// The return value is not used. The override is expected to store its list under
			// PrivilegeType.None in featureSets, because both branches below read
			// featureSets[None] and throw KeyNotFoundException if it is absent.
			this.PopulateDefaultFeatureSet();

			if (privilegeType != PrivilegeType.None)
			{
				// The narrowed set is stored under the requested level and the None entry is then
				// removed, so the result holds exactly one key. Dictionary.Add throws
				// ArgumentException if the key is already there, so this expects featureSets not
				// to hold the requested level yet.
				this.featureSets.Add(privilegeType, AccessRightUtil.SelectFeaturesByPrivilege(this.featureSets[PrivilegeType.None], privilegeType));
				this.featureSets.Remove(PrivilegeType.None);
			}
			else
			{
				// For None the default set stays under None, and the four other levels are added
				// alongside it.
				this.PopulateFeatureSets();
			}

			access.FeatureSets = this.featureSets;

			return access;
		}

		/// <summary>
		/// Populate All Other Feature Sets Using The Default Set
		/// </summary>
		public virtual void PopulateFeatureSets()
		{
			// Each level is filtered from the same None set. None must be present and none of
			// these four keys may exist yet, or Add throws.
			this.featureSets.Add(PrivilegeType.ReadOnly, AccessRightUtil.SelectFeaturesByPrivilege(this.featureSets[PrivilegeType.None], PrivilegeType.ReadOnly));
			this.featureSets.Add(PrivilegeType.WritePublic, AccessRightUtil.SelectFeaturesByPrivilege(this.featureSets[PrivilegeType.None], PrivilegeType.WritePublic));
			this.featureSets.Add(PrivilegeType.Private, AccessRightUtil.SelectFeaturesByPrivilege(this.featureSets[PrivilegeType.None], PrivilegeType.Private));
			this.featureSets.Add(PrivilegeType.SuperAdministrator, AccessRightUtil.SelectFeaturesByPrivilege(this.featureSets[PrivilegeType.None], PrivilegeType.SuperAdministrator));
		}

		/// <summary>
		/// Gets the fully populated AccessRight
		/// </summary>
		/// <returns>An access right</returns>
		public AccessRight GetAccessRight()
		{
			// Passing None yields all five levels: the default set plus the four filtered ones.
			return this.GetAccessRight(PrivilegeType.None);
		}

		/// <summary>
		/// When the system is licensed in parts (not Full License)
		/// The system will need to select a subset of the features to display based on the terms of the license
		/// </summary>
		/// <returns>An instance of a feature to be populated</returns>
		public abstract List<AccessFeature> PopulateDefaultFeatureSet();

		/// <summary>
		/// The base returns an empty list and leaves featureSets untouched. How groupName is used
		/// is up to the override.
		/// </summary>
		public virtual List<AccessFeature> PopulateDefaultFeatureSet(string groupName)
		{
			return new List<AccessFeature>();
		}

		/// <summary>
		/// Returns an Access Feature With Access Level Read/Write
		/// </summary>
		/// <param name="resourceName">The Name of the feature</param>
		/// <param name="action">The corresponding action class</param>
		/// <returns>The access feature with Read/Write access level</returns>
		private static AccessFeature GetAccessFeature(string resourceName, string action)
		{
			return GetAccessFeature(resourceName, action, PrivilegeType.None);
		}

		/// <summary>
		/// Returns an Access Feature With Access Level Read/Write
		/// </summary>
		/// <param name="resourceName">The Name of the feature</param>
		/// <param name="action">The corresponding action class</param>
		/// <returns>The access feature with Read/Write access level</returns>
		private static AccessFeature GetAccessFeature(string resourceName, string action, PrivilegeType minimumPrivilegeType)
		{
			return GetAccessFeature(resourceName, action, string.Empty, minimumPrivilegeType);
		}

		/// <summary>
		/// Returns An Access Feature With Access Level Read/Write
		/// </summary>
		/// <param name="resourceName">The Name of the feature</param>
		/// <param name="action">The corresponding action class</param>
		/// <param name="minimumPrivilegeType">The privilege type of the feature</param>
		/// <returns>The access feature with Read/Write access level</returns>
		private static AccessFeature GetAccessFeature(string resourceName, string action, string groupName, PrivilegeType minimumPrivilegeType)
		{
			// The feature's Name, and its display resource key, come from RightInfo.RightName
			// rather than from resourceName directly.
			RightInfo right = new RightInfo(resourceName, action);
			AccessFeature accessFeature = new AccessFeature()
			{
				Name = right.RightName,
				DisplayName = Properties.Resources.ResourceManager.GetString("RightsFeatures_" + right.RightName),
				AccessLevel = AccessFeatureState.Read_Write_Access_Allowed,
				GroupName = Properties.Resources.ResourceManager.GetString("RightsFeatures_" + groupName),
				ActionClass = action,
				ResourceName = resourceName,
				MinimumPrivilegeType = minimumPrivilegeType == PrivilegeType.None ? GetMinimumPrivilegeType(action) : minimumPrivilegeType
			};
			return accessFeature;
		}

		/// <summary>
		/// Returns a minimum privilege type based on the given action class
		/// </summary>
		/// <param name="actionClass">A string containing the action class</param>
		/// <returns>The minimum privilege type</returns>
		private static PrivilegeType GetMinimumPrivilegeType(string actionClass)
		{
			// Matching is exact and case-sensitive. Any action not listed here, including "bypass"
			// from AccessRightHelper.Bypass, falls through to SuperAdministrator.
			switch (actionClass)
			{
				case "list":
				case "read":
					return PrivilegeType.ReadOnly;
				case "create":
				case "modify":
				case "transfer":
				case "execute":
					return PrivilegeType.WritePublic;
				case "delete":
				case "configure":
					return PrivilegeType.Private;
				default:
					return PrivilegeType.SuperAdministrator;
			}
		}

		/// <summary>
		/// A helper class to quickly fix the access right values
		/// </summary>
		protected class AccessRightHelper
		{
			/// <summary>
			/// Returns an Access Feature With List Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with List access level</returns>
			public static AccessFeature List(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "list");
			}

			/// <summary>
			/// Returns an Access Feature With List Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with List access level</returns>
			public static AccessFeature List(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "list", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With List Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with List access level</returns>
			public static AccessFeature List(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "list", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an access feature with read access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>An access feature with Read access level</returns>
			public static AccessFeature Read(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "read");
			}

			/// <summary>
			/// Returns an access feature with read access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>An access feature with Read access level</returns>
			public static AccessFeature Read(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "read", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an access feature with read access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>An access feature with Read access level</returns>
			public static AccessFeature Read(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "read", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Modify(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "modify");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Modify(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "modify", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Modify(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "modify", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Create(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "create");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Create(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "create", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Create(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "create", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Execute(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "execute");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Execute(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "execute", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Execute(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "execute", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Bypass(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "bypass");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Bypass(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "bypass", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Bypass(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "bypass", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Delete(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "delete");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Delete(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "delete", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Delete(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "delete", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Transfer(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "transfer");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Transfer(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "transfer", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Transfer(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "transfer", groupName, minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Configure(string resourceName)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "configure");
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Configure(string resourceName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "configure", minimumPrivilegeType);
			}

			/// <summary>
			/// Returns an Access Feature With Read/Write Access
			/// </summary>
			/// <param name="resourceName">A string containing the name of the feature</param>
			/// <returns>The access feature with Read/Write access</returns>
			public static AccessFeature Configure(string resourceName, string groupName, PrivilegeType minimumPrivilegeType)
			{
				return BaseAccessRight.GetAccessFeature(resourceName, "configure", groupName, minimumPrivilegeType);
			}
		}
	}
}
