namespace GalveTix.Compliance.Common
{
    /// <summary>
    /// The outcome of an operation: whether it succeeded, its message, and the data it produced.
    /// </summary>
    public class ComplianceCommonResult
    {
        public ComplianceCommonResult(bool success, string message)
            : this(success, message, null)
        {
        }

        public ComplianceCommonResult(bool success, string message, object data)
        {
            SetResult(success, message, data);
        }

        public bool Success { get; private set; }

        public string Message { get; private set; }

        public object Data { get; private set; }

        public void SetResult(bool success, string message, object data)
        {
            Success = success;
            Message = message;
            Data = data;
        }
    }
}
