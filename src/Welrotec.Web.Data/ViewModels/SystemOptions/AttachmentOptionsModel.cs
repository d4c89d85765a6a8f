/*
 * Attachment options, with no members of their own.
 */
namespace Welrotec.Web.Data.ViewModels.SystemOptions
{
    public class AttachmentOptionsModel
    {
    }
}
