using Autofac;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Welrotec.Web.Logic.Services.Licenses
{
    /// <summary>Helper class for management of transfer quantity application</summary>
    public class PartialRenewalLogic
    {
        private List<LicensePartialRenewalPurchaseListModel> _allPurchases;                 // Store list of entire set of purchase entities for the given license in the view model for ease of use
        private List<LicensePartialRenewalPurchaseListModel> _allMaintenance;               // Store a collection of the maintenance purchases to ease use of this logic class
        private List<LicensePartialRenewalPurchaseListModel> _allMaintenanceOnly;           // Store a collection of the maintenance only purchases to ease use of this logic class
        private List<LicensePartialRenewalPurchaseListModel> _allSoftwareOnly;              // Store a collection of the software only purchases to ease use of this logic class
        private List<LicensePartialRenewalPurchaseListModel> _allExpiringMaintenance;        // Store a collection of the maintenance purchases to ease use of this logic class

        public PartialRenewalLogic(LicensePartialRenewalModel model)
        {
            _allPurchases = model.Purchases.ToList();
            _allMaintenance = _allPurchases.Where(pod => pod.Maintained != 0).ToList();
            _allMaintenanceOnly = _allPurchases.Where(pod => pod.IsMaintenanceOnly).ToList();
            // Excludes ClassicCAL software. A purchase typed MaintenanceOnly still counts if it
            // has a software SKU type.
            _allSoftwareOnly = _allPurchases.Where(pod => ((pod.Maintained == 0) && (pod.Licensed != 0) && ((pod.SoftwareSKUTypeID.HasValue || pod.PurchaseOrderDetailTypeID != (int)KBSoftwarePurchaseOrderType.MaintenanceOnly)) && (pod.SoftwareSKUTypeID != (int)KBSoftwareSKUType.ClassicCAL))).ToList();
            // Depends on _allMaintenance and _allMaintenanceOnly, so it must run after they are
            // filled.
            _allExpiringMaintenance = GetExpiringSetOfMaintenance();
            // The flag lets the recalculation clear only non-expiring purchases.
            _allExpiringMaintenance.ForEach(pod => pod.IsExpiring = 1);
        }

        /// <summary>Clear previous transfer quantity allocations and recalculate it using the currently stored transfer quantities for the maintenance purchases (e.g. after recalculating the transfer quantity for an individual maintenance purchase)</summary>
        public void RecalculateTransferQuantityForPurchasesHistoricalAndSoftwareOnlyPurchases()
        {
            // Clear all the current allocations before re-allocating them
            foreach (LicensePartialRenewalPurchaseListModel ep in _allPurchases.Where(p => p.IsExpiring == 0))
            {
                // Expiring maintenance keeps its transfer quantity because those values are the
                // input to the recalculation.
                ep.TransferQuantity = 0;
            }
            List<LicensePartialRenewalPurchaseListModel> maintenanceToMove = _allExpiringMaintenance.Where(pod => (pod.TransferQuantity != 0)).ToList();    // Get all the ending maintenance with some transfer quantity from the viewmodel sent from the POD screen
            CalculateTransferQuantityForHistoricalMaintenanceAndSoftwarePurchases(maintenanceToMove);
        }

        /// <summary>Calculate the transfer quantities for a given set of ending maintenance purchases (or, if none are given, calculate it for all the maintenance to move) in preparation of calculating the transfer quantities for software-only purchases</summary>
        public void SetInitialTransferQuantityForPurchases(int[] purchaseOrderDetailIDs = null)
        {
            // Falls back to the expiry date nearest today when no IDs are given or none of them
            // names an expiring maintenance purchase. Unknown IDs mixed with valid ones are
            // ignored. The transfer quantity is the unrenewed part: Maintained 10 with 4 renewed
            // gives 6.
            List<LicensePartialRenewalPurchaseListModel> maintenanceToMove = (purchaseOrderDetailIDs == null || purchaseOrderDetailIDs.Length == 0 || !_allExpiringMaintenance.Any(pod => purchaseOrderDetailIDs.Contains(pod.PurchaseOrderDetailID))) ? GetExpiringSetOfMaintenanceToMove() : _allExpiringMaintenance.Where(pod => purchaseOrderDetailIDs.Contains(pod.PurchaseOrderDetailID)).ToList();
            // Pre-initialise the transfer quantities that we are going to use for the transfer candidates based on the remaining maintenance on the selected ending maintenance
            maintenanceToMove.ForEach(maintpod => maintpod.TransferQuantity = maintpod.Maintained - GetQuantityRenewedForEndingMaintenancePurchase(maintpod));
            CalculateTransferQuantityForHistoricalMaintenanceAndSoftwarePurchases(maintenanceToMove);
        }

        private void CalculateTransferQuantityForHistoricalMaintenanceAndSoftwarePurchases(List<LicensePartialRenewalPurchaseListModel> maintenanceToMove)
        {
            // Only SpecialClassicCAL maintenance seeds the worklist. Other types get no allocation
            // here unless they are queued later as a candidate.
            List<LicensePartialRenewalPurchaseListModel> outstandingMaintenanceToMove = maintenanceToMove.Where(pod => pod.PurchaseOrderDetailTypeID == (int)KBSoftwarePurchaseOrderType.SpecialClassicCAL).ToList();        // Exclude pops brought forwards from previous renewals that are not renewed further
            while (outstandingMaintenanceToMove.Count > 0)
            {
                LicensePartialRenewalPurchaseListModel current = outstandingMaintenanceToMove.First();
                int needed = current.TransferQuantity;
                // Matching uses the full transfer quantity of current while needed shrinks. The
                // loop ends once no software-only purchase with the same start date has quantity
                // left.
                LicensePartialRenewalPurchaseListModel properMatch = FindSoftwareOnlyPurchasesMatchingMaintenancePurchase(current, current.TransferQuantity);
                while (properMatch != null && needed > 0)
                {
                    // Always positive for a returned match, so each pass either uses up needed or
                    // exhausts a purchase, which keeps the loop finite.
                    int softwareRemaining = properMatch.Licensed - properMatch.TransferQuantity;
                    int toUse = Math.Min(needed, softwareRemaining);
                    properMatch.TransferQuantity += toUse;
                    needed -= toUse;
                    properMatch = FindSoftwareOnlyPurchasesMatchingMaintenancePurchase(current, current.TransferQuantity);
                }
                if (needed > 0)
                {
                    // Aligned means the candidate expired on the start day of current or the day
                    // before. Only candidates with unallocated maintained quantity qualify.
                    List<LicensePartialRenewalPurchaseListModel> alignedCandidates = _allMaintenance.Where(pod => (((pod.Maintained - pod.TransferQuantity) > 0) && PurchaseEndDateAlignsWithPurchaseStartdate(pod, current))).ToList();
                    // The on-or-before test also holds for every aligned candidate, so those are
                    // excluded to keep each candidate in one list.
                    List<LicensePartialRenewalPurchaseListModel> otherCandidates = _allMaintenance.Where(pod => (((pod.Maintained - pod.TransferQuantity) > 0) && PurchaseEndDateMatchesOrIsBeforePurchaseStartdate(pod, current) && !alignedCandidates.Contains(pod))).ToList();
                    while (needed > 0 && (alignedCandidates.Any() || otherCandidates.Any()))
                    {
                        LicensePartialRenewalPurchaseListModel candidate = FindBestCandidateByTransferQuantity(current, alignedCandidates);
                        if (candidate != null)
                        {
                            alignedCandidates.Remove(candidate);
                        }
                        if (candidate == null)      // No remaining suitable candidates
                        {
                            // Cannot be null here. The loop only runs while either list has items,
                            // and the aligned search returns null only when its list is empty.
                            candidate = FindBestCandidateByEndDate(current, otherCandidates);
                            otherCandidates.Remove(candidate);
                        }
                        int maintenanceRemaining = candidate.Maintained - candidate.TransferQuantity;
                        if (maintenanceRemaining >= needed)
                        {
                            candidate.TransferQuantity = candidate.TransferQuantity + needed;
                            needed = 0;
                        }
                        else
                        {
                            candidate.TransferQuantity += maintenanceRemaining;
                            needed -= maintenanceRemaining;
                        }
                        if (candidate.Maintained != 0 && candidate.Licensed == 0)
                        {
                            // A candidate with maintenance but no licence is queued so that its
                            // own transfer quantity is traced further back through older
                            // purchases. Items are appended, so the worklist is handled in arrival
                            // order.
                            outstandingMaintenanceToMove.Add(candidate);
                        }
                    }
                    if (needed > 0)
                    {
                        // Last resort: software-only purchases of any date, with quantity fit
                        // first and the nearest purchase order date breaking ties.
                        LicensePartialRenewalPurchaseListModel poorlyMatched = FindSoftwareOnlyPurchasesMatchingTransferQuantity(current, needed);
                        while (poorlyMatched != null && needed > 0)
                        {
                            int softwareRemaining = poorlyMatched.Licensed - poorlyMatched.TransferQuantity;
                            int toUse = Math.Min(needed, softwareRemaining);
                            poorlyMatched.TransferQuantity += toUse;
                            needed -= toUse;
                            poorlyMatched = FindSoftwareOnlyPurchasesMatchingTransferQuantity(current, needed);
                        }
                    }
                }
                // current is always the first entry, so Remove drops it and not a duplicate of it
                // queued later as a candidate.
                outstandingMaintenanceToMove.Remove(current);
            }
        }

        private LicensePartialRenewalPurchaseListModel FindBestCandidateByTransferQuantity(LicensePartialRenewalPurchaseListModel current, IEnumerable<LicensePartialRenewalPurchaseListModel> candidates)
        {
            // Look for a single purchase with remaining maintained quantity that perfectly matches the remaining software transfer quantity
            LicensePartialRenewalPurchaseListModel candidate = candidates.Where(can => ((can.Maintained - can.TransferQuantity) == current.TransferQuantity)).FirstOrDefault();

            // Look for the *smallest* purchase that partially matches the current maintenance
            if (candidate == null)
            {
                // Restricted to candidates already partly allocated, so an allocation in progress
                // is finished before a fresh purchase is split.
                candidate = candidates.Where(can => can.TransferQuantity > 0).OrderBy(can => (can.Maintained - can.TransferQuantity)).FirstOrDefault();
            }

            // Look for the *largest* purchase that partially matches the current maintenance
            if (candidate == null)
            {
                // Returns null only when the candidate list is empty.
                candidate = candidates.OrderBy(can => -(can.Maintained - can.TransferQuantity)).FirstOrDefault();
            }
            return candidate;
        }

        private LicensePartialRenewalPurchaseListModel FindBestCandidateByEndDate(LicensePartialRenewalPurchaseListModel current, IEnumerable<LicensePartialRenewalPurchaseListModel> candidates)
        {
            // Look for a single purchase with remaining maintained quantity that perfectly matches the remaining software transfer quantity
            LicensePartialRenewalPurchaseListModel candidate = candidates.Where(can => ((can.Maintained - can.TransferQuantity) == current.TransferQuantity)).OrderBy(can => (((current.EffectiveDate != null) ? ((DateTime)current.EffectiveDate).Date : current.PurchaseOrderDate.Date) - can.ExpiryDate)).FirstOrDefault();

            // Candidates end on or before the start of current, so the smallest difference is the
            // most recent expiry. One ending 2 days before sorts ahead of one ending 30 days
            // before.
            if (candidate == null)
            {
                candidate = candidates.OrderBy(can => (((current.EffectiveDate != null) ? ((DateTime)current.EffectiveDate).Date : current.PurchaseOrderDate.Date) - can.ExpiryDate)).FirstOrDefault();
            }
            return candidate;
        }

        /// <summary>Return the set of purchases that match the given criteria in ascending order of remaining quantity without going over</summary>
        private LicensePartialRenewalPurchaseListModel FindSoftwareOnlyPurchasesMatchingMaintenancePurchase(LicensePartialRenewalPurchaseListModel maintenancePurchase, int transferQuantity)
        {
            IEnumerable<LicensePartialRenewalPurchaseListModel> sameDateSet = _allSoftwareOnly.Where(socan => PurchaseStartDatesMatch(maintenancePurchase, socan));
            LicensePartialRenewalPurchaseListModel bestMatch = sameDateSet.Where(socan => ((socan.Licensed - socan.TransferQuantity) == transferQuantity)).FirstOrDefault();
            if (bestMatch == null)
            {
                bestMatch = sameDateSet.Where(socan => ((socan.Licensed - socan.TransferQuantity) >= transferQuantity)).OrderBy(socan => (socan.Licensed - socan.TransferQuantity)).FirstOrDefault();
            }
            if (bestMatch == null)
            {
                // Returns null once every same-date purchase has nothing left, which ends the
                // caller's loop.
                bestMatch = sameDateSet.Where(socan => ((socan.Licensed - socan.TransferQuantity) > 0)).OrderBy(socan => -(socan.Licensed - socan.TransferQuantity)).FirstOrDefault();
            }
            return bestMatch;
        }

        /// <summary>Return the set of purchases that match the given criteria in ascending order of remaining quantity without going over</summary>
        private LicensePartialRenewalPurchaseListModel FindSoftwareOnlyPurchasesMatchingTransferQuantity(LicensePartialRenewalPurchaseListModel maintenancePurchase, int transferQuantity)
        {
            DateTime maintenanceStartDate = (maintenancePurchase.EffectiveDate != null) ? (DateTime)maintenancePurchase.EffectiveDate : maintenancePurchase.PurchaseOrderDate;
            // Day distance uses the software purchase order date, not its effective date. Among
            // equal quantities the closest in time wins.
            LicensePartialRenewalPurchaseListModel bestMatch = _allSoftwareOnly.Where(socan => ((socan.Licensed - socan.TransferQuantity) == transferQuantity)).OrderBy(socan => Math.Abs((socan.PurchaseOrderDate - maintenanceStartDate).Days)).FirstOrDefault();
            if (bestMatch == null)
            {
                bestMatch = _allSoftwareOnly.Where(socan => ((socan.Licensed - socan.TransferQuantity) >= transferQuantity)).OrderBy(socan => (socan.Licensed - socan.TransferQuantity)).ThenBy(socan => Math.Abs((socan.PurchaseOrderDate - maintenanceStartDate).Days)).FirstOrDefault();
            }
            if (bestMatch == null)
            {
                bestMatch = _allSoftwareOnly.Where(socan => ((socan.Licensed - socan.TransferQuantity) > 0)).OrderBy(socan => -(socan.Licensed - socan.TransferQuantity)).ThenBy(socan => Math.Abs((socan.PurchaseOrderDate - maintenanceStartDate).Days)).FirstOrDefault();
            }
            return bestMatch;
        }

        private bool PurchaseEndDateAlignsWithPurchaseStartdate(LicensePartialRenewalPurchaseListModel endingPurchase, LicensePartialRenewalPurchaseListModel startingPurchase)
        {
            // A missing expiry never aligns. A purchase expiring on the 31st aligns with a start
            // on the 31st or on the 1st of the next month.
            return ((endingPurchase.ExpiryDate != null) && (((DateTime)endingPurchase.ExpiryDate).Date == ((startingPurchase.EffectiveDate != null) ? ((DateTime)startingPurchase.EffectiveDate).Date : startingPurchase.PurchaseOrderDate.Date) || (((DateTime)endingPurchase.ExpiryDate).Date.AddDays(1) == ((startingPurchase.EffectiveDate != null) ? ((DateTime)startingPurchase.EffectiveDate) : startingPurchase.PurchaseOrderDate).Date)));
        }

        private bool PurchaseEndDateMatchesOrIsBeforePurchaseStartdate(LicensePartialRenewalPurchaseListModel endingPurchase, LicensePartialRenewalPurchaseListModel startingPurchase)
        {
            // Inclusive test, compared by date only. A missing expiry never qualifies.
            return ((endingPurchase.ExpiryDate != null) && (((DateTime)endingPurchase.ExpiryDate).Date <= ((startingPurchase.EffectiveDate != null) ? ((DateTime)startingPurchase.EffectiveDate).Date : startingPurchase.PurchaseOrderDate.Date)));
        }

        /// <summary>
        /// The start is EffectiveDate when set, otherwise PurchaseOrderDate, compared by date only.
        /// </summary>
        private bool PurchaseStartDatesMatch(LicensePartialRenewalPurchaseListModel purchase1, LicensePartialRenewalPurchaseListModel purchase2)
        {
            return ((((purchase1.EffectiveDate != null) ? ((DateTime)purchase1.EffectiveDate).Date : purchase1.PurchaseOrderDate.Date) == ((purchase2.EffectiveDate != null) ? ((DateTime)purchase2.EffectiveDate).Date : purchase2.PurchaseOrderDate.Date)));
        }

        private bool PurchaseExpiryDatesMatch(LicensePartialRenewalPurchaseListModel purchase1, LicensePartialRenewalPurchaseListModel purchase2)
        {
            // Two missing expiry dates do not match.
            return ((purchase1.ExpiryDate != null) && (purchase2.ExpiryDate != null) && (((DateTime)purchase1.ExpiryDate).Date == ((DateTime)purchase2.ExpiryDate).Date));
        }

        /// <summary>Calculate the set of purchases that are classed as moving into renewal</summary>
        public List<LicensePartialRenewalPurchaseListModel> GetExpiringSetOfMaintenance()
        {
            IEnumerable<LicensePartialRenewalPurchaseListModel> nonRenewedMaintenance = _allMaintenance.Where(pod => (pod.ExpiryDate != null));
            // Expiring means not fully renewed, so a fully renewed purchase is left out.
            List<LicensePartialRenewalPurchaseListModel> expiringMaintenance = nonRenewedMaintenance.Where(pod => (GetQuantityRenewedForEndingMaintenancePurchase(pod) < pod.Maintained)).ToList();
            return expiringMaintenance;
        }

        /// <summary>Calculate the maintained quantity that was renewed</summary>
        public int GetQuantityRenewedForEndingMaintenancePurchase(LicensePartialRenewalPurchaseListModel purchase)
        {
            int renewalCountForThisPurchase = 0;
            if (purchase.Maintained > 0 && purchase.ExpiryDate != null)
            {
                // Ending maintenance that shares this expiry date is filled largest Maintained
                // first, and ties keep list order. With purchases of 10 and 5 and renewals
                // totalling 12, the 10 counts 10 renewed and the 5 counts 2.
                List<LicensePartialRenewalPurchaseListModel> endingMaintenanceOrderedBySmallestRemaining = _allMaintenance.Where(p => PurchaseExpiryDatesMatch(purchase, p)).OrderByDescending(p => p.Maintained).ToList();
                // Only maintenance-only purchases starting on this expiry day or the day after
                // count as renewals of it.
                int renewalMaintenance = _allMaintenanceOnly.Where(renewalPurchase => (PurchaseEndDateAlignsWithPurchaseStartdate(purchase, renewalPurchase))).Sum(renewalPurchase => renewalPurchase.Maintained);
                foreach (LicensePartialRenewalPurchaseListModel endingPurchase in endingMaintenanceOrderedBySmallestRemaining)
                {
                    int used = Math.Min(endingPurchase.Maintained, renewalMaintenance);
                    renewalMaintenance -= used;
                    if (endingPurchase == purchase)
                    {
                        renewalCountForThisPurchase = used;
                        break;
                    }
                }
            }
            // Stays 0 when the purchase has no positive maintained quantity, has no expiry date,
            // or is not among the maintenance purchases.
            return renewalCountForThisPurchase;
        }

        /// <summary>
        /// Calculate the set of purchases that can be applied to all the ending maintenances
        /// Selected purchases must have the same expiry date as the first result after ordering the pods by days from today
        /// </summary>
        public List<LicensePartialRenewalPurchaseListModel> GetExpiringSetOfMaintenanceToMove()
        {
            // Uses local time.
            DateTime today = DateTime.Now.Date;
            // Value is safe because the expiring set only holds purchases with an expiry date.
            // Ties in distance go to the earlier date, so an expiry 5 days ago beats one 5 days
            // ahead.
            List<LicensePartialRenewalPurchaseListModel> orderedByTimeFromNow = _allExpiringMaintenance.OrderBy(pod => Math.Abs((today - (pod.ExpiryDate.Value.Date)).Days)).ThenBy(pod => pod.ExpiryDate.Value.Date).ToList();
            if (orderedByTimeFromNow.Count() > 0)
            {
                DateTime bestNonRenewedDate = orderedByTimeFromNow.Select(pod => pod.ExpiryDate.Value.Date).First();
                // Every purchase sharing that expiry date is returned, not just the nearest one.
                List<LicensePartialRenewalPurchaseListModel> practicallyTheSameMaintenance = orderedByTimeFromNow.Where(pod => (pod.ExpiryDate.Value.Date == bestNonRenewedDate)).ToList();
                return practicallyTheSameMaintenance;
            }
            else
            {
                return new List<LicensePartialRenewalPurchaseListModel>();
            }
        }
    }
}
