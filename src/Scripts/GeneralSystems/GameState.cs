/*
 * The modes the app can be in; systems such as selecting and undo act only in Placing.
 */
namespace GeneralSystems
{
    public enum GameState
    {
        MainMenu,
        Placing,
        Screenshotting,
        BluePrint
    }
}
