using System.ComponentModel.DataAnnotations;
using DevExpress.Xpo;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.PointsRuleSets
{
    /// <summary>
    /// A points rule set on its edit page, with the changes to its rules; it is stored as a row of the
    /// table SoftwareLicensePointsRuleSet.
    /// </summary>
    [Persistent("SoftwareLicensePointsRuleSet")]
    public class PointsRuleSetEditModel : EditModelBase
    {
        public PointsRuleSetEditModel()
        {
            PointsRules = new ListChanges<int, PointsRuleEditModel>();
        }

        [System.ComponentModel.DataAnnotations.Key]
        [DevExpress.Xpo.Key(true)]
        [Persistent("SoftwareLicensePointsRuleSetID")]
        public int PointsRuleSetID { get; set; }

        [Persistent("Description")]
        public string Name { get; set; }

        [Persistent("SoftwareLicenseTypeID")]
        public int PointsRuleSetTypeID { get; set; }

        /// <summary>
        /// The rules added, edited and removed on the page.
        /// </summary>
        public ListChanges<int, PointsRuleEditModel> PointsRules { get; set; }
    }
}
