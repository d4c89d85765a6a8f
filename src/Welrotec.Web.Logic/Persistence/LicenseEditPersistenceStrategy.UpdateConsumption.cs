/*
 * Writes a software license's per-user, per-computer and per-database-instance consumption rows
 * back to the database from the edit model's change-tracked lists. Each of the three update
 * methods runs the same way. It skips unless its list reports changes, opens a session transaction
 * and builds a set of ids from newly added entries. Then, for every entry, it looks up the
 * existing SoftwareLicenseAllocation row by the license id plus one key column and inserts,
 * updates or removes it. Whether a row should exist comes from the entry's Assigned flag, falling
 * back to whether a row already exists, and is forced by membership in the added-entry set.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;

using DevExpress.Xpo;
using GalveTix.Database;
using GalveTix.Database.API;

using GalveTix.Compliance.Database.API;


using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Persistence
{
	
	public partial class LicenseEditPersistenceStrategy : DynamicPersistenceStrategy<LicenseEditModel>
	{
      /// <summary>
      /// Reconciles user allocations of model.SoftwareLicenseID keyed by ComplianceUserID, passing
      /// null for every other key column in lookup, insert and removal alike.
      /// </summary>
      protected virtual void UpdateUserConsumption(LicenseEditModel model)
      {
         // Does nothing without user consumption or without changes; otherwise every entry in the
         // list, not only the changed ones, is reconciled against the database.
         if (model.UserConsumption != null && model.UserConsumption.Consumption_Users.HasChanges())
         {
            // The commit is the last step inside this block, so it is reached only after every
            // entry was processed without an exception.
            using (IDbTransaction transaction = Session.DoTransaction())
            {
               // GetAll is materialized once so the loop runs over a fixed list.
               var userAllocations = model.UserConsumption.Consumption_Users.GetAll().ToList();

               // Ids of newly added entries whose Assigned is null or true, or that carry an
               // exemption reason; e.g. an added entry with Assigned false and exemption reason 3
               // is still persisted.
               HashSet<int> rudeAssignments = new HashSet<int>(model.UserConsumption.Consumption_Users
                  .Added.Where(al => al.Assigned != false || al.SoftwareLicenseExemptionReasonID > 0).Select(al => al.ComplianceUserID));

               // Entries without a positive ComplianceUserID are skipped entirely: no lookup, no
               // insert, no removal.
               foreach (LicenseUserConsumptionEditModel entry in userAllocations.Where(alloc => alloc.ComplianceUserID > 0))
               {
                  SoftwareLicenseAllocation oldRow =
                     DatabaseLayer.SoftwareLicenseAllocation.GetByUniqueKey(
                        model.SoftwareLicenseID, null, entry.ComplianceUserID, null, null, null, null);

                  bool assignedByRude = rudeAssignments.Contains(entry.ComplianceUserID);

                  bool oldRowPresent = (oldRow != null);
                  // When Assigned is null the current state is kept: an existing row stays and a
                  // missing row is not created unless the user is in the added set. The branches
                  // below map this to insert, update or remove; no row and nothing to persist does
                  // nothing.
                  bool persist = assignedByRude || (entry.Assigned ?? oldRowPresent);

                  int numberAllocated = 0; // 0 for reserved - this could incremented by a value from the view model

                  if (!oldRowPresent && persist)
                  {
                     // INSERT
                     oldRow = new SoftwareLicenseAllocation(
                        model.SoftwareLicenseID, null, entry.ComplianceUserID, null, null, null, null);

                     // New user rows start with nothing allocated and nothing used.
                     oldRow.NumberAllocated = numberAllocated;
                     oldRow.NumberUsed = 0;
                     // Takes SoftwareLicenseAllocationStatusDefault whether or not
                     // SoftwareLicenseAllocationStatus has a value.
                     oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatusDefault;
                     SetLicenseExemptionReasonId(entry, oldRow);
                     SetSoftwareLicenseKeyId(entry, oldRow);
                     // Passes the license type because the setter fills the user type column only
                     // for certain license types and clears it otherwise.
                     SetSoftwareLicenseAllocationUserTypeId(model.SoftwareLicenseTypeID, entry, oldRow);

                     DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                  }

                  else if (oldRowPresent && persist)
                  {
                     // UPDATE

                     if (oldRow.SoftwareLicenseExemptionReasonID != entry.SoftwareLicenseExemptionReasonID)
                     {
                        // Each setter runs only when the raw values differ; the setter then maps
                        // zero or negative ids to null.
                        SetLicenseExemptionReasonId(entry, oldRow);
                     }
                     if (oldRow.SoftwareLicenseKeyID != entry.SoftwareLicenseKeyID)
                     {
                        SetSoftwareLicenseKeyId(entry, oldRow);
                     }
                     if (oldRow.SoftwareLicenseAllocationUserTypeID != entry.SoftwareLicenseAllocationUserType)
                     {
                        // The setter derives the stored value from the license type, so the stored
                        // user type can still differ from the entry's after it runs.
                        SetSoftwareLicenseAllocationUserTypeId(model.SoftwareLicenseTypeID, entry, oldRow);
                     }

                     // Status is touched only when the entry carries an explicit status, but the
                     // value written is SoftwareLicenseAllocationStatusDefault, as in the insert
                     // path.
                     if (entry.SoftwareLicenseAllocationStatus.HasValue 
                        && entry.SoftwareLicenseAllocationStatusDefault != oldRow.SoftwareLicenseAllocationStatusID)
                     {
                        oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatusDefault;
                     }

                     // Saved whether or not any field changed.
                     DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                  }
                  else if (oldRowPresent && !persist)
                  {
                     // DELETE
                     DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(
                        model.SoftwareLicenseID, null, entry.ComplianceUserID, null, null, null, null);
                  }
               }
               // One explicit commit covers all inserts, updates and removals made in the loop.
               Session.ExplicitCommitTransaction();
            }
         }
      }

      /// <summary>
      /// Only license types 26 and 32 store a user type, using a positive entry value or else 1;
      /// every other license type clears the column.
      /// </summary>
      private static void SetSoftwareLicenseAllocationUserTypeId(int softwareLicenseTypeId, LicenseUserConsumptionEditModel allocation, SoftwareLicenseAllocation link)
      {
         if (softwareLicenseTypeId == 26 || softwareLicenseTypeId == 32)
         {
            if (allocation.SoftwareLicenseAllocationUserType > 0)
            {
               link.SoftwareLicenseAllocationUserTypeIDNullable = allocation.SoftwareLicenseAllocationUserType;
            }
            else
            {
               // In case of the Microsoft SPLA license, the Allocation usertype is mandatory. So if not set, use the DEVICE license.
               link.SoftwareLicenseAllocationUserTypeIDNullable = 1;
            }
         }
         else
         {
            link.SoftwareLicenseAllocationUserTypeIDNullable = null;
         }
      }

      /// <summary>
      /// Treats a zero or negative key id as no key and stores null, so the nullable column never
      /// holds a non-positive id.
      /// </summary>
      private static void SetSoftwareLicenseKeyId(LicenseUserConsumptionEditModel allocation, SoftwareLicenseAllocation link)
      {
         if (allocation.SoftwareLicenseKeyID > 0)
         {
            link.SoftwareLicenseKeyIDNullable = allocation.SoftwareLicenseKeyID;
         }
         else
         {
            link.SoftwareLicenseKeyIDNullable = null;
         }
      }

      /// <summary>
      /// Same mapping as the key setter: a positive exemption reason id is stored, anything else
      /// becomes null.
      /// </summary>
      private static void SetLicenseExemptionReasonId(LicenseUserConsumptionEditModel allocation, SoftwareLicenseAllocation link)
      {
         if (allocation.SoftwareLicenseExemptionReasonID > 0)
         {
            link.SoftwareLicenseExemptionReasonIDNullable = allocation.SoftwareLicenseExemptionReasonID;
         }
         else
         {
            link.SoftwareLicenseExemptionReasonIDNullable = null;
         }
      }

      /// <summary>
      /// Reconciles computer allocations keyed by logical device id taken from each entry's
      /// TreeKey; here NumberAllocated and status come from the entry and every entry is processed.
      /// </summary>
      protected virtual void UpdateComputerConsumption(LicenseEditModel model)
      {
         if (model.ComputerConsumption != null && model.ComputerConsumption.Consumption_Computers.HasChanges())
         {
            using (IDbTransaction transaction = Session.DoTransaction())
            {
               var computerAllocations = model.ComputerConsumption.Consumption_Computers.GetAll().ToList();

               // Added entries count when Assigned is null, when their status is anything but 4 (a
               // null status counts too, as the lifted comparison yields true), or when they carry
               // an exemption reason. Keys drop every leading 'L' and 'D' character, e.g. "LD1234"
               // becomes 1234; a non-numeric remainder throws.
               HashSet<int> rudeAssignments = new HashSet<int>(model.ComputerConsumption.Consumption_Computers
                  .Added.Where(al => al.Assigned == null
                     || al.SoftwareLicenseAllocationStatus != 4
                     || al.SoftwareLicenseExemptionReasonID > 0)
                  .Select(al => Convert.ToInt32(al.TreeKey.TrimStart('L', 'D'))));

               foreach (LicenseComputerConsumptionEditModel entry in computerAllocations)
               {
                  string treeKey = entry.TreeKey;

                  int logicalDeviceId = 0;
                  // A purely numeric key such as "1234" is used as is; a key shorter than two
                  // characters makes Substring throw.
                  if (Int32.TryParse(treeKey, out logicalDeviceId) == false)
                  {
                     // TreeKey could be like LD1234. If the conversion of the whole tree key did
                     // not succeed, then try to remove first 2 characters and then try to convert
                     logicalDeviceId = Convert.ToInt32(treeKey.Substring(2));
                  }

                  SoftwareLicenseAllocation oldRow =
                     DatabaseLayer.SoftwareLicenseAllocation.GetByUniqueKey(
                        model.SoftwareLicenseID, logicalDeviceId, null, null, null, null, null);

                  bool assignedByRude = rudeAssignments.Contains(logicalDeviceId);

                  bool oldRowPresent = (oldRow != null);
                  // Besides the user-path rules, a missing row is also created when the entry asks
                  // for a positive allocation; e.g. Assigned false, no row and NumberAllocated 3
                  // gives an insert.
                  bool persist = assignedByRude
                     || (entry.Assigned ?? oldRowPresent)
                     || (!oldRowPresent && (entry.NumberAllocated ?? 0) > 0);

                  if (!oldRowPresent && persist)
                  {
                     // INSERT
                     oldRow = new SoftwareLicenseAllocation(
                        model.SoftwareLicenseID, logicalDeviceId, null, null, null, null, null);


                     int numberAllocated = 0;
                     // A missing NumberAllocated becomes 0 and a missing status becomes 1.
                     oldRow.NumberAllocated = entry.NumberAllocated ?? numberAllocated;
                     oldRow.NumberUsed = 0;
                     oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatus ?? 1;

                     // Status 4 survives an insert only when nothing is allocated: status 4 with
                     // NumberAllocated 2 is stored as 1, while status 4 with 0 is saved as is.
                     if (oldRow.SoftwareLicenseAllocationStatusID == 4
                        &&
                         oldRow.NumberAllocated != 0)
                     {
                        oldRow.SoftwareLicenseAllocationStatusID = 1;
                     }

                     // Exemption reason and key are mapped inline with the same positive-or-null
                     // rule as the shared setters.
                     if (entry.SoftwareLicenseExemptionReasonID > 0)
                     {
                        oldRow.SoftwareLicenseExemptionReasonIDNullable = entry.SoftwareLicenseExemptionReasonID;
                     }
                     else
                     {
                        oldRow.SoftwareLicenseExemptionReasonIDNullable = null;
                     }

                     if(entry.SoftwareLicenseKeyID > 0)
                     {
                        oldRow.SoftwareLicenseKeyIDNullable = entry.SoftwareLicenseKeyID;
                     }
                     else
                     {
                        oldRow.SoftwareLicenseKeyIDNullable = null;
                     }

                     DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                  }
                  else if (oldRowPresent && persist)
                  {
                     // UPDATE

                     if (oldRow.SoftwareLicenseExemptionReasonID != entry.SoftwareLicenseExemptionReasonID)
                     {
                        if (entry.SoftwareLicenseExemptionReasonID > 0)
                        {
                           oldRow.SoftwareLicenseExemptionReasonIDNullable = entry.SoftwareLicenseExemptionReasonID;
                        }
                        else
                        {
                           oldRow.SoftwareLicenseExemptionReasonIDNullable = null;
                        }
                     }

                     // NumberAllocated and status are overwritten only when the entry carries a
                     // value, so a null keeps the stored one.
                     if (entry.NumberAllocated.HasValue)
                     {
                        if (oldRow.NumberAllocated != entry.NumberAllocated.Value)
                        {
                           oldRow.NumberAllocated = entry.NumberAllocated.Value;
                        }
                     }

                     if (entry.SoftwareLicenseAllocationStatus.HasValue)
                     {
                        if (oldRow.SoftwareLicenseAllocationStatusID != entry.SoftwareLicenseAllocationStatus.Value)
                        {
                           oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatus.Value;
                        }
                     }

                     // Unlike the exemption reason, the key is written on every update without
                     // comparing to the stored value.
                     if (entry.SoftwareLicenseKeyID > 0)
                     {
                        oldRow.SoftwareLicenseKeyIDNullable = entry.SoftwareLicenseKeyID;
                     }
                     else
                     {
                        oldRow.SoftwareLicenseKeyIDNullable = null;
                     }

                     // A row whose status ends as 4, whether set from the entry or already stored,
                     // is removed by its unique key instead of being saved.
                     if(oldRow.SoftwareLicenseAllocationStatusID == 4)
                     {
                        DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(
                           model.SoftwareLicenseID, logicalDeviceId, null, null, null, null, null);
                     }
                     else
                     {
                        DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                     }
                  }
                  else if (oldRowPresent && !persist)
                  {
                     // DELETE
                     DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(
                        model.SoftwareLicenseID, logicalDeviceId, null, null, null, null, null);
                  }
               }
               // A single commit covers every change made in the loop.
               Session.ExplicitCommitTransaction();

            }

         }
      }

      /// <summary>
      /// Reconciles allocations keyed either by a database instance (TreeKey starting with "IN") or
      /// by a logical device, filling exactly one of the two key columns and passing null for the
      /// other in lookup, insert and removal.
      /// </summary>
      protected virtual void UpdateOracleInstanceConsumption(LicenseEditModel model)
      {
         if (model.InstanceConsumption != null && model.InstanceConsumption.Consumption_Instances.HasChanges())
         {
            using (IDbTransaction transaction = Session.DoTransaction())
            {
               var instanceAllocations = model.InstanceConsumption.Consumption_Instances.GetAll().ToList();

               // The added set trims any leading 'I', 'N', 'L' and 'D' characters, so "IN42" and
               // "LD42" both give 42; exemption reasons play no part here.
               HashSet<int> rudeAssignments = new HashSet<int>(model.InstanceConsumption.Consumption_Instances
                  .Added.Where(al => al.Assigned == null
                     || al.SoftwareLicenseAllocationStatus != 4)
                  .Select(al => Convert.ToInt32(al.TreeKey.TrimStart('I', 'N', 'L', 'D'))));

               foreach (LicenseOracleInstanceConsumptionEditModel entry in instanceAllocations)
               {
                  string treeKey = entry.TreeKey;
                  int? logicalDeviceId = null;
                  int? databaseInstanceId = null;
                  // "IN42" yields instance 42 with no device; the length check sends a bare "IN"
                  // to the device branch, where Substring(2) is empty and Convert throws.
                  if (treeKey.Length > 2 && treeKey.Substring(0, 2) == "IN")
                  {
                     databaseInstanceId = Convert.ToInt32(treeKey.Substring(2));
                  }
                  else
                  {
                     int treeKeyValue;
                     // Otherwise a numeric key like "15" is device 15, and a prefixed key like
                     // "LD15" loses its first two characters.
                     if (Int32.TryParse(entry.TreeKey, out treeKeyValue) == false)
                     {
                        logicalDeviceId = Convert.ToInt32(treeKey.Substring(2));
                     }
                     else
                     {
                        logicalDeviceId = treeKeyValue;
                     }
                  }

                  SoftwareLicenseAllocation oldRow =
                     DatabaseLayer.SoftwareLicenseAllocation
                        .GetByUniqueKey(model.SoftwareLicenseID, logicalDeviceId, null, databaseInstanceId, null, null, null);

                  // Only device keys are checked against the added set; instance entries rely on
                  // Assigned, the existing row or a positive NumberAllocated.
                  bool assignedByRude = logicalDeviceId.HasValue && rudeAssignments.Contains(logicalDeviceId.Value);
                  bool oldRowPresent = (oldRow != null);
                  bool persist = assignedByRude || (entry.Assigned ?? oldRowPresent) || (!oldRowPresent && (entry.NumberAllocated ?? 0) > 0);

                  if (!oldRowPresent && persist)
                  {
                     // INSERT
                     oldRow = new SoftwareLicenseAllocation(model.SoftwareLicenseID, logicalDeviceId, null, databaseInstanceId, null, null, null);
                     
                     // Inserts here set no license key, and a status of 4 is stored as given even
                     // with a non-zero allocation.
                     oldRow.NumberAllocated = entry.NumberAllocated ?? 0;
                     oldRow.NumberUsed = 0;

                     if (entry.SoftwareLicenseExemptionReasonID > 0)
                     {
                        oldRow.SoftwareLicenseExemptionReasonIDNullable = entry.SoftwareLicenseExemptionReasonID;
                     }
                     else
                     {
                        oldRow.SoftwareLicenseExemptionReasonIDNullable = null;
                     }
                     oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatus ?? 1; 
                     DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                  }
                  else if (oldRowPresent && persist)
                  {
                     // UPDATE

                     if (oldRow.SoftwareLicenseExemptionReasonID != entry.SoftwareLicenseExemptionReasonID)
                     {
                        if (entry.SoftwareLicenseExemptionReasonID > 0)
                        {
                           oldRow.SoftwareLicenseExemptionReasonIDNullable = entry.SoftwareLicenseExemptionReasonID;
                        }
                        else
                        {
                           oldRow.SoftwareLicenseExemptionReasonIDNullable = null;
                        }
                     }

                     // Update rules match the computer path except that the license key is never
                     // written.
                     if (entry.NumberAllocated.HasValue)
                     {
                        if (oldRow.NumberAllocated != entry.NumberAllocated.Value)
                        {
                           oldRow.NumberAllocated = entry.NumberAllocated.Value;
                        }
                     }

                     if (entry.SoftwareLicenseAllocationStatus.HasValue)
                     {
                        if (oldRow.SoftwareLicenseAllocationStatusID != entry.SoftwareLicenseAllocationStatus.Value)
                        {
                           oldRow.SoftwareLicenseAllocationStatusID = entry.SoftwareLicenseAllocationStatus.Value;
                        }
                     }

                     // As in the computer path, a final status of 4 removes the row instead of
                     // saving it.
                     if (oldRow.SoftwareLicenseAllocationStatusID == 4)
                     {
                        DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, logicalDeviceId, null, databaseInstanceId, null, null, null);
                     }
                     else
                     {
                        DatabaseLayer.SoftwareLicenseAllocation.Save(oldRow);
                     }

                  }
                  else if (oldRowPresent && !persist)
                  {
                     // DELETE
                     DatabaseLayer.SoftwareLicenseAllocation.RemoveByUniqueKey(model.SoftwareLicenseID, logicalDeviceId, null, databaseInstanceId, null, null, null);
                  }
               }
               // A single commit covers every change made in the loop.
               Session.ExplicitCommitTransaction();
            }

         }
      }
  }
}
