namespace GalveTix.Compliance.Security.Sso
{
    /// <summary>
    /// A user-defined field of an identity: a code and its value.
    /// </summary>
    public class Udf
    {
        public Udf(string code, string value)
        {
            Code = code;
            Value = value;
        }

        public string Code { get; private set; }

        public string Value { get; private set; }
    }
}
