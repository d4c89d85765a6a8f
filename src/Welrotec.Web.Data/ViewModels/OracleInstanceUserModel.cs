using System;

namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A user of an Oracle instance that a licence covers.
    /// </summary>
    public class OracleInstanceUserModel
    {
        public string OracleUser { get; set; }

        public string AccountStatus { get; set; }

        public DateTime? CreationDate { get; set; }

        public bool IsManualUser { get; set; }

        public DateTime? LastLogonDate { get; set; }

        public OracleInstanceUserModel_PrimaryKey PrimaryKey { get; set; } = new OracleInstanceUserModel_PrimaryKey();

        public int? TempTablespace { get; set; }
    }
}
