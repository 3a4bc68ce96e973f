/*
 * States an executor reports; Sprite.State forwards its script executor's state.
 */
namespace ElementSprite
{
    public enum ExecutorStates
    {
        Idle,
        Executing,
        Paused,
    }
}
