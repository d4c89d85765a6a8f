/*
 * Keeps licences in step with their templates through three proposal tables in the XPO session
 * from the database layer: title proposals, one licence type proposal a licence, and use right
 * proposals. ExecuteForLicense writes proposals by comparing a licence with its template
 * application and with its metric's template use right row, the row whose licence ID is 0.
 * Recalculate deletes stale proposals and calls ExecuteForLicense again. Accept copies chosen
 * proposals into the licence rows and writes history. Use rights go through reflection: a use
 * right name ID indexes s_UseRightNames from 1, and Format and Parse carry values between
 * properties and the invariant-culture strings that proposals hold.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// Proposes, accepts and recalculates updates to licences. A licence follows its template: the template application
    /// that it covers, and the licence metric whose licence type and default use rights it takes. Where the licence differs
    /// from its template, the engine proposes the template's application, licence type or use right value; an accepted
    /// proposal is written into the licence, an ignored one is not proposed again.
    /// </summary>
    public class LicenseUpdateEngine
    {
        /// <summary>
        /// The use rights that a licence takes from its template, by use right name ID (their position, from 1).
        /// </summary>
        private static readonly string[] s_UseRightNames =
        {
            "CoverOnPremise", "CoverAllCloudProviders", "LicenseMobilityApplies", "ReassignmentTimeLimitApplies",
            "ReassignmentTimeLimit", "ThirdPartyAccessAllowed", "NumberOfProcessorsPerOSE", "TotalNumberOfCoresPerVMPerLicense",
            "NumberOfCoresPerSocket", "MinimumCoresPerHostNullable", "MinimumCoresPerProcessor"
        };

        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public LicenseUpdateEngine(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            // History entries are written under the "SoftwareLicense" table name.
            m_History = new ComplianceHistoryWriter(m_Session, "SoftwareLicense");
        }

        /// <summary>
        /// Compares the licence with its template and stores a proposal for each difference not yet proposed.
        /// </summary>
        public void ExecuteForLicense(int licenseID)
        {
            SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(licenseID);
            if (license == null)
            {
                throw new ArgumentException("There is no licence with ID " + licenseID + ".", "licenseID");
            }

            // The template application is proposed only where it is neither linked nor already
            // proposed in any status, so an ignored proposal is not made again.
            if (license.TemplateSoftwareTitleID.HasValue
                && !m_Session.Query<SoftwareTitleLicense>().Any(t => t.SoftwareLicenseID == licenseID && t.SoftwareTitleID == license.TemplateSoftwareTitleID.Value)
                && !m_Session.Query<SoftwareTitleLicenseProposal>().Any(p => p.SoftwareLicenseID == licenseID && p.SoftwareTitleID == license.TemplateSoftwareTitleID.Value))
            {
                m_Session.Save(new SoftwareTitleLicenseProposal
                {
                    SoftwareLicenseID = licenseID,
                    SoftwareTitleID = license.TemplateSoftwareTitleID.Value,
                    SoftwareLicenseProposalStatusID = (int)SoftwareLicenseProposalType.Added
                });
            }

            SoftwareLicenseMetricInfo metric = license.SoftwareLicenseMetricIDNullable.HasValue
                ? m_Session.Query<SoftwareLicenseMetricInfo>().FirstOrDefault(m => m.SoftwareLicenseMetricID == license.SoftwareLicenseMetricIDNullable.Value)
                : null;
            // Without a metric there is nothing to compare the type or use rights with, so only
            // the title proposal can have been made.
            if (metric == null)
            {
                return;
            }
            // one proposal a licence (and a use right): a later value of the template takes the place of the one proposed,
            // accepted or ignored before
            SoftwareLicenseTypeChangeProposal typeProposal = m_Session.Query<SoftwareLicenseTypeChangeProposal>().FirstOrDefault(p => p.SoftwareLicenseID == licenseID);
            // A metric type of 0 proposes nothing. Example: metric type 3 on a type 1 licence with
            // a stored proposal for 3 does nothing; with a stored proposal for 2, that row is
            // reused, set to 3 and marked Added again.
            if (metric.SoftwareLicenseTypeID != 0 && metric.SoftwareLicenseTypeID != license.LicenseTypeID
                && (typeProposal == null || typeProposal.ProposedSoftwareLicenseTypeID != metric.SoftwareLicenseTypeID))
            {
                typeProposal = typeProposal ?? new SoftwareLicenseTypeChangeProposal { SoftwareLicenseID = licenseID };
                typeProposal.ProposedSoftwareLicenseTypeID = metric.SoftwareLicenseTypeID;
                typeProposal.SoftwareLicenseProposalStatusID = (int)SoftwareLicenseProposalType.Added;
                m_Session.Save(typeProposal);
            }

            // The template's use rights are the metric's row that belongs to no licence (licence
            // ID 0).
            SoftwareLicenseUseRight template = m_Session.Query<SoftwareLicenseUseRight>()
                .FirstOrDefault(r => r.SoftwareLicenseID == 0 && r.SoftwareLicenseMetricID == metric.SoftwareLicenseMetricID);
            if (template == null)
            {
                return;
            }
            // The licence may have no use right row; Value then gives null for every name.
            SoftwareLicenseUseRight useRight = m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == licenseID);
            for (int nameID = 1; nameID <= s_UseRightNames.Length; nameID++)
            {
                PropertyInfo property = typeof(SoftwareLicenseUseRight).GetProperty(s_UseRightNames[nameID - 1]);
                string proposedValue = Format(property.GetValue(template));
                // A per-pass copy for the query's lambda, since a for loop's variable is one
                // variable for all passes.
                int useRightNameID = nameID;
                // Only the licence-wide proposal, the one flagged IsSoftwareTitleProductIDNull, is
                // matched and written here.
                SoftwareLicenseUseRightProposal proposal = m_Session.Query<SoftwareLicenseUseRightProposal>()
                    .FirstOrDefault(p => p.SoftwareLicenseID == licenseID && p.SoftwareLicenseUseRightNameID == useRightNameID && p.IsSoftwareTitleProductIDNull);
                // Values compare as strings. A template cores-per-socket value of 4 gives "4"; a
                // licence holding 4, or a stored proposal of "4", skips the name, while a licence
                // holding 2 gets a proposal of "4". A template value of null against a licence
                // without use rights also skips.
                if (proposedValue == Value(useRight, nameID) || (proposal != null && proposal.ProposedValue == proposedValue))
                {
                    continue;
                }
                // An existing proposal row is rewritten and set to Added again, rather than a
                // second row being added.
                proposal = proposal ?? new SoftwareLicenseUseRightProposal { SoftwareLicenseID = licenseID, SoftwareLicenseUseRightNameID = nameID, IsSoftwareTitleProductIDNull = true };
                proposal.ProposedValue = proposedValue;
                // the operator has set the licence's use rights since they were last updated from the template
                proposal.Conflicted = !license.UseRightsAutoUpdated;
                proposal.SoftwareLicenseProposalStatusID = (int)SoftwareLicenseProposalType.Added;
                m_Session.Save(proposal);
            }
        }

        /// <summary>
        /// Drops the licences' open proposals (ignored ones stay, and accepted ones, whose values the licence holds) and
        /// proposes afresh.
        /// </summary>
        public void Recalculate(int[] licenseIDs)
        {
            foreach (int licenseID in licenseIDs)
            {
                // The ID and the Ignored status are copied into locals for the query lambdas;
                // ignored proposals are never deleted here.
                int id = licenseID;
                int ignored = (int)SoftwareLicenseProposalType.Ignored;
                SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(id);
                SoftwareLicenseUseRight useRight = m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == id);
                // A title proposal is deleted only where its title is not linked, so one whose
                // link exists (an accepted one) stays.
                m_Session.Query<SoftwareTitleLicenseProposal>().Where(p => p.SoftwareLicenseID == id && p.SoftwareLicenseProposalStatusID != ignored).ToList()
                    .Where(p => !m_Session.Query<SoftwareTitleLicense>().Any(t => t.SoftwareLicenseID == id && t.SoftwareTitleID == p.SoftwareTitleID)).ToList().ForEach(m_Session.Delete);
                // A type proposal stays only while it names the licence's current type.
                m_Session.Query<SoftwareLicenseTypeChangeProposal>().Where(p => p.SoftwareLicenseID == id && p.SoftwareLicenseProposalStatusID != ignored).ToList()
                    .Where(p => p.ProposedSoftwareLicenseTypeID != license.LicenseTypeID).ToList().ForEach(m_Session.Delete);
                // A use right proposal stays only while its value equals the licence's current
                // value, compared as Format strings; a licence without use rights gives null, so
                // only proposals of null stay.
                m_Session.Query<SoftwareLicenseUseRightProposal>().Where(p => p.SoftwareLicenseID == id && p.SoftwareLicenseProposalStatusID != ignored).ToList()
                    .Where(p => p.ProposedValue != Value(useRight, p.SoftwareLicenseUseRightNameID)).ToList().ForEach(m_Session.Delete);
                // The remaining proposals keep ExecuteForLicense from writing the same values
                // again.
                ExecuteForLicense(id);
            }
        }

        /// <summary>
        /// Writes the proposals into their licences, with their history; the proposals stay, listed as accepted.
        /// </summary>
        public void Accept(int[] useRightProposalIDs, int[] titleProposalIDs, int[] typeChangeProposalIDs)
        {
            // Use rights are written first, then titles, then types; IDs that match no proposal
            // are passed over.
            foreach (SoftwareLicenseUseRightProposal proposal in m_Session.Query<SoftwareLicenseUseRightProposal>().Where(p => useRightProposalIDs.Contains(p.SoftwareLicenseUseRightProposalID)).ToList())
            {
                // A licence with no use right row gets a new one here, holding the proposed value
                // besides its defaults.
                SoftwareLicenseUseRight useRight = m_Session.Query<SoftwareLicenseUseRight>().FirstOrDefault(r => r.SoftwareLicenseID == proposal.SoftwareLicenseID)
                    ?? new SoftwareLicenseUseRight { SoftwareLicenseID = proposal.SoftwareLicenseID };
                PropertyInfo property = typeof(SoftwareLicenseUseRight).GetProperty(s_UseRightNames[proposal.SoftwareLicenseUseRightNameID - 1]);
                object oldValue = property.GetValue(useRight);
                // Parse turns the stored string back into the property's type; a null proposal
                // sets the property to null.
                property.SetValue(useRight, Parse(proposal.ProposedValue, property.PropertyType));
                m_Session.Save(useRight);
                SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(proposal.SoftwareLicenseID);
                if (license != null)
                {
                    // Marking the use rights as updated from the template means later proposals
                    // from ExecuteForLicense are not flagged Conflicted.
                    license.UseRightsAutoUpdated = true;
                    m_Session.Save(license);
                }
                m_History.Write(proposal.SoftwareLicenseID, "Updated", property.Name, oldValue, proposal.ProposedValue);
            }

            foreach (SoftwareTitleLicenseProposal proposal in m_Session.Query<SoftwareTitleLicenseProposal>().Where(p => titleProposalIDs.Contains(p.SoftwareTitleLicenseProposalID)).ToList())
            {
                // An application that is already linked is neither linked again nor written to
                // history.
                if (!m_Session.Query<SoftwareTitleLicense>().Any(t => t.SoftwareLicenseID == proposal.SoftwareLicenseID && t.SoftwareTitleID == proposal.SoftwareTitleID))
                {
                    m_Session.Save(new SoftwareTitleLicense { SoftwareLicenseID = proposal.SoftwareLicenseID, SoftwareTitleID = proposal.SoftwareTitleID });
                    m_History.Write(proposal.SoftwareLicenseID, "Updated", "SoftwareTitle", null, proposal.SoftwareTitleID);
                }
            }

            foreach (SoftwareLicenseTypeChangeProposal proposal in m_Session.Query<SoftwareLicenseTypeChangeProposal>().Where(p => typeChangeProposalIDs.Contains(p.SoftwareLicenseTypeChangeProposalID)).ToList())
            {
                SoftwareLicense license = m_Session.GetObjectByKey<SoftwareLicense>(proposal.SoftwareLicenseID);
                // A licence already of the proposed type is left untouched, and the history is
                // written before the change so that it records the old type.
                if (license != null && license.LicenseTypeID != proposal.ProposedSoftwareLicenseTypeID)
                {
                    m_History.Write(license.SoftwareLicenseID, "Updated", "LicenseTypeID", license.LicenseTypeID, proposal.ProposedSoftwareLicenseTypeID);
                    license.LicenseTypeID = proposal.ProposedSoftwareLicenseTypeID;
                    m_Session.Save(license);
                }
            }
        }

        /// <summary>
        /// The licence's value of the use right, as a proposal holds it.
        /// </summary>
        private static string Value(SoftwareLicenseUseRight useRight, int useRightNameID)
        {
            // The name ID picks the property as in ExecuteForLicense: ID 1 is CoverOnPremise.
            return useRight == null ? null : Format(typeof(SoftwareLicenseUseRight).GetProperty(s_UseRightNames[useRightNameID - 1]).GetValue(useRight));
        }

        private static string Format(object value)
        {
            // Invariant culture keeps the strings the same on any server: 2.5 gives "2.5" and true
            // gives "True".
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object Parse(string value, Type type)
        {
            // Convert.ChangeType does not take Nullable types, so an int? property is parsed as
            // int: "4" gives 4.
            Type valueType = Nullable.GetUnderlyingType(type) ?? type;
            return value == null ? null : Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
        }
    }
}
