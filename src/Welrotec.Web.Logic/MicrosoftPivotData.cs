/*
 * XML wrapper that pairs the statement's baseline date, written as an attribute, with its list of
 * license rows.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Welrotec.Web.Logic
{
    [XmlType("BaselineData")]
    public class MicrosoftPivotData
    {
        [XmlAttribute("BaselineDate")]
        public string BaselineDate { get; set; }

        [XmlArrayItem(typeof(MicrosoftLicenseStatementPreProcessor))]
        public List<MicrosoftLicenseStatementPreProcessor> Licenses { get; set; }

    }
}
