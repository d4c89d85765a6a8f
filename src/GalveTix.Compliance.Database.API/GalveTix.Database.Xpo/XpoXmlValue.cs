namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// An XML document handed to a table function or stored procedure as one value.
    /// </summary>
    public class XpoXmlValue
    {
        public XpoXmlValue(string xml)
        {
            Xml = xml;
        }

        public string Xml { get; private set; }

        public override string ToString()
        {
            return Xml;
        }
    }
}
