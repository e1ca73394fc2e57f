/*
 * Keys for workshop texts, looked up by member name in the Texts resource.
 */
namespace Localization
{
    public enum WorkshopMessagesFields
    {
        WorkshopTitle,
        UploadImage,
        Less1Mb,
        ItemExists,
        UploadSuccess,
        UploadFailed
    }
}
