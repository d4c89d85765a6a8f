using System;
using System.Globalization;
using System.Xml.Linq;
using GalveTix.Compliance.Common;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The maintenance that a licence gets when purchases are processed into it: how it is set and its dates. A
    /// recommendation keeps it encoded (<see cref="CreateEncrypted"/>).
    /// </summary>
    public class MaintenanceDefinition
    {
        public int MaintenanceTypeID { get; set; }

        public DateTime? MaintenanceStartDate { get; set; }

        public DateTime? MaintenanceEndDate { get; set; }

        /// <summary>
        /// The definition as the encoded XML text that a recommendation keeps.
        /// </summary>
        public string CreateEncrypted()
        {
            var element = new XElement("maintenance",
                new XAttribute("type", MaintenanceTypeID),
                MaintenanceStartDate.HasValue ? new XAttribute("start", MaintenanceStartDate.Value.ToString("o", CultureInfo.InvariantCulture)) : null,
                MaintenanceEndDate.HasValue ? new XAttribute("end", MaintenanceEndDate.Value.ToString("o", CultureInfo.InvariantCulture)) : null);
            return XmlDefinitionHelper.Encrypt(new XElement("definitions", element).ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// The definition that the encoded text holds; an empty definition where there is no text.
        /// </summary>
        public static MaintenanceDefinition CreateFromEncrypted(string encrypted)
        {
            var definition = new MaintenanceDefinition();
            if (String.IsNullOrEmpty(encrypted))
            {
                return definition;
            }
            XElement element = XElement.Parse(XmlDefinitionHelper.Decrypt(encrypted)).Element("maintenance");
            definition.MaintenanceTypeID = (int)element.Attribute("type");
            definition.MaintenanceStartDate = element.Attribute("start") == null ? (DateTime?)null : DateTime.Parse(element.Attribute("start").Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            definition.MaintenanceEndDate = element.Attribute("end") == null ? (DateTime?)null : DateTime.Parse(element.Attribute("end").Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return definition;
        }

        public override bool Equals(object obj)
        {
            var other = obj as MaintenanceDefinition;
            return other != null && other.MaintenanceTypeID == MaintenanceTypeID
                && other.MaintenanceStartDate == MaintenanceStartDate && other.MaintenanceEndDate == MaintenanceEndDate;
        }

        public override int GetHashCode()
        {
            return MaintenanceTypeID ^ MaintenanceStartDate.GetHashCode() ^ MaintenanceEndDate.GetHashCode();
        }
    }
}
