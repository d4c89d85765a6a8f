using System.Threading.Tasks;

namespace Welrotec.Import.Services.Http
{
    /// <summary>
    /// A client that reads JSON answers of a web service over HTTP.
    /// </summary>
    public interface IHttpBackgroundClient
    {
        /// <summary>
        /// The JSON answer at the URL, read as T.
        /// </summary>
        Task<T> GetData<T>(string url);
    }
}
