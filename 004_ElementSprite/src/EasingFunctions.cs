/*
 * Easing kinds that TranslateStage.To turns into easing functions through ToEasingFunction.
 */
namespace ElementSprite
{
    public enum EasingFunctions
    {
        Back,
        Bounce,
        Circle,
        Cubic,
        Elastic,
        Quadratic,
        Quartic,
        Quintic,
        Sine,
        Power,
    }
}
