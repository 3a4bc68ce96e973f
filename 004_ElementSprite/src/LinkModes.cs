/*
 * Action kinds: To adds Continuous actions, and Set adds Discrete ones.
 */
namespace ElementSprite
{
    public enum LinkModes
    {
        Continuous,
        Discrete,
    }
}
