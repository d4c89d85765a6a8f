/*
 * Holds a file's raw bytes together with its name.
 */
using Welrotec.Web.Data.ViewModels;
using System;
using System.Data.SqlClient;

namespace Welrotec.Web.Logic.Services.OracleLmsAuditEvidence
{
    public class OracleLmsFile
    {
        public byte[] File { get; set; }
        public String Name { get; set; }
    }
}
