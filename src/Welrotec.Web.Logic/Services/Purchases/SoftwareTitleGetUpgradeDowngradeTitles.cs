/*
 * Maps one row of software-title ranking data, keyed by title ID, for XPO persistence.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;


namespace Welrotec.Web.Logic.Services.Purchases
{
	[Persistent]
	public class SoftwareTitleGetUpgradeDowngradeTitles
	{
		public SoftwareTitleGetUpgradeDowngradeTitles()
		{

		}

		[Key]
		public Int32 SoftwareTitleID { get; set; }

		public Int32 SoftwareTitleLicenseReasonID { get; set; }

		public Int64 Ranking { get; set; }
	}
}
