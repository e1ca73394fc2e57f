/*
 * Keys for informational texts; each member's name is its key in the Texts resource.
 */
namespace Localization
{
    public enum InformationalMessagesFields
    {
        EmptyString,
        PostTweetSuccess,
        PostTweetFailed
    }
}
