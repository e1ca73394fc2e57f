/*
 * Names each sound effect; a member's value is its index into AudioManager's clip list.
 */
namespace Audio
{
    public enum AudioClipType
    {
        Placing,
        Removing,
        Click,
        Screenshot,
        BlueprintError
    }
}
