/*
 * Something with an on/off state that can be toggled, such as a lamp.
 */
namespace GeneralSystems.Switchable
{
    public interface ISwitchable
    {
        bool IsOn { get; }
        void SwitchActiveState();
    }
}
