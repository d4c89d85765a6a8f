/*
 * Loads vendors into a VendorPropertyAdapter by copying named fields through reflection. On
 * saving, it copies those fields back and collects each changed field as an old and new value pair
 * for the history. All work goes through the one XpoSession taken from the database layer in the
 * constructor, and the history writer shares that session. Custom property values are stored per
 * vendor and are removed before the vendor itself on delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads, saves and deletes vendors with their custom property values, and records their history.
    /// </summary>
    public class VendorPersistence
    {
        /// <summary>
        /// These standard fields are copied both ways. Each name must be a public property of
        /// VendorPropertyAdapter and a field that the vendor's indexer accepts; otherwise
        /// reflection yields null and the copy throws.
        /// </summary>
        private static readonly string[] s_Properties =
        {
            "VendorName", "BusinessPhoneNumber", "FaxPhoneNumber", "Email", "Website",
            "AddressStreet", "AddressCity", "AddressState", "AddressCountry", "AddressZIP"
        };

        private readonly XpoSession m_Session;
        private readonly ComplianceHistoryWriter m_History;

        public VendorPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Vendor");
        }

        /// <summary>
        /// The properties of the vendor, or those of a new vendor where the ID is 0.
        /// </summary>
        public VendorPropertyAdapter GetPropertyAdapter(int vendorID)
        {
            // All property definitions are loaded, but values only for a stored vendor, since the
            // filter matches nothing when the ID is 0.
            var adapter = new VendorPropertyAdapter(
                m_Session.Query<VendorProperty>().ToList(),
                m_Session.Query<VendorPropertyValue>().Where(v => vendorID != 0 && v.VendorID == vendorID).ToList());
            if (vendorID == 0)
            {
                return adapter;
            }
            Vendor vendor = GetVendor(vendorID);
            adapter.VendorID = vendor.VendorID;
            // The four audit fields are read here but never copied back by Save, which stamps them
            // itself.
            foreach (string property in s_Properties.Concat(new[] { "CreationUser", "CreationDate", "UpdatedUser", "UpdatedDate" }))
            {
                typeof(VendorPropertyAdapter).GetProperty(property).SetValue(adapter, vendor[property]);
            }
            return adapter;
        }

        /// <summary>
        /// Creates the vendor where the ID is 0, else updates it; writes the changed custom property values.
        /// </summary>
        /// <param name="suppressHistory">Whether to leave the change out of the vendor's history.</param>
        /// <returns>The vendor's ID.</returns>
        public int Save(ref VendorPropertyAdapter adapter, bool suppressHistory, int vendorID = 0)
        {
            bool isNew = vendorID == 0;
            // A new vendor's creation fields are stamped once here; an unknown non-zero ID throws
            // from GetVendor.
            Vendor vendor = isNew ? new Vendor { CreationUser = ComplianceHistoryWriter.OperatorLogin, CreationDate = DateTime.Now } : GetVendor(vendorID);
            var changes = new List<KeyValuePair<string, object[]>>();
            foreach (string property in s_Properties)
            {
                object oldValue = vendor[property];
                object newValue = typeof(VendorPropertyAdapter).GetProperty(property).GetValue(adapter);
                // Null counts as empty text, so null against "" is no change and is neither
                // written nor recorded.
                if (!Equals(oldValue ?? String.Empty, newValue ?? String.Empty))
                {
                    changes.Add(new KeyValuePair<string, object[]>(property, new[] { oldValue, newValue }));
                    vendor[property] = newValue;
                }
            }
            vendor.UpdatedUser = ComplianceHistoryWriter.OperatorLogin;
            vendor.UpdatedDate = DateTime.Now;
            // The custom values are saved after the vendor, keyed by the vendor's ID as it stands
            // after saving.
            m_Session.Save(vendor);
            CustomPropertyValueRows.Save(m_Session, adapter.VendorPropertyValueCollection, "VendorID", vendor.VendorID, "VendorPropertyID");

            if (!suppressHistory)
            {
                if (isNew)
                {
                    m_History.Write(vendor.VendorID, "Created");
                }
                // A new vendor gets only the Created entry; its individual field changes are not
                // written to the history.
                foreach (var change in changes.Where(c => !isNew))
                {
                    m_History.Write(vendor.VendorID, "Updated", change.Key, change.Value[0], change.Value[1]);
                }
            }
            // Through the ref parameter the caller's adapter now carries the ID, so a later Save
            // can pass it to update instead of creating again.
            adapter.VendorID = vendor.VendorID;
            return vendor.VendorID;
        }

        public void Delete(int vendorID)
        {
            Vendor vendor = m_Session.GetObjectByKey<Vendor>(vendorID);
            // An unknown ID deletes nothing and writes no history.
            if (vendor == null)
            {
                return;
            }
            foreach (VendorPropertyValue value in m_Session.Query<VendorPropertyValue>().Where(v => v.VendorID == vendorID).ToList())
            {
                m_Session.Delete(value);
            }
            m_Session.Delete(vendor);
            // The deletion is always recorded, since this method takes no flag to suppress
            // history.
            m_History.Write(vendorID, "Deleted");
        }

        public void Delete(int[] vendorIDs)
        {
            // Each ID is deleted in turn, and unknown ones are skipped.
            foreach (int vendorID in vendorIDs)
            {
                Delete(vendorID);
            }
        }

        private Vendor GetVendor(int vendorID)
        {
            Vendor vendor = m_Session.GetObjectByKey<Vendor>(vendorID);
            if (vendor == null)
            {
                throw new ArgumentException("There is no vendor with ID " + vendorID + ".", "vendorID");
            }
            return vendor;
        }
    }
}
