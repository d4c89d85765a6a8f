/*
 * Fixed English texts that the web core's UI helper shows in place of an empty value, each
 * returned by a static read-only property.
 */
namespace Welrotec.Web.Core.Properties
{
    /// <summary>
    /// The texts of the web core.
    /// </summary>
    public static class Resources
    {
        public static string UiHelper_EmptyValue_All
        {
            get { return "All"; }
        }

        public static string UiHelper_EmptyValue_Any
        {
            get { return "Any"; }
        }

        public static string UiHelper_EmptyValue_None
        {
            get { return "None"; }
        }
    }
}
