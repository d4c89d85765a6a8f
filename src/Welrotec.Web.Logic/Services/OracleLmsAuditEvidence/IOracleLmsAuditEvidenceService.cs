/*
 * Declares Oracle LMS audit evidence operations: listing evidence, fetching one OracleLmsFile,
 * checking for and requesting report generation, and reading status.
 */
using Welrotec.Web.Data.ViewModels;
using System;
using System.Collections.Generic;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.OracleLmsAuditEvidence
{
    public interface IOracleLmsAuditEvidenceService : ILogicService
    {
        IEnumerable<OracleLmsListmodel> GetAllOracleLmsAuditEvidence();
        OracleLmsFile GetOracleLMSAuditEvidence();
        bool HasPendingLMSReportGeneration();
        /// <summary>
        /// Returns a Guid for the generation request.
        /// </summary>
        Guid RequestLMSReportGeneration();
        OracleLmsStatusModel GetOracleLmsStatus();
    }
}
