/*
 * Maps the EasingFunctions enum to a new WPF easing object that keeps its default settings.
 */
using System.Windows.Media.Animation;

namespace ElementSprite
{
    static class InnerEasingFunctionsExtensions
    {
        public static EasingFunctionBase ToEasingFunction(this EasingFunctions easing)
        {
            // Each call returns a fresh instance. A caller can set EasingMode on it without
            // changing the easing used by other actions.
            switch (easing)
            {
                case EasingFunctions.Back:
                    return new BackEase();
                case EasingFunctions.Bounce:
                    return new BounceEase();
                case EasingFunctions.Circle:
                    return new CircleEase();
                case EasingFunctions.Cubic:
                    return new CubicEase();
                case EasingFunctions.Elastic:
                    return new ElasticEase();
                case EasingFunctions.Quadratic:
                    return new QuadraticEase();
                case EasingFunctions.Quartic:
                    return new QuarticEase();
                case EasingFunctions.Quintic:
                    return new QuinticEase();
                case EasingFunctions.Sine:
                    return new SineEase();
                case EasingFunctions.Power:
                // Power and any unlisted value fall back to PowerEase with Power 1. That produces
                // linear progress over time.
                default:
                    return new PowerEase { Power = 1 };
            }
        }
    }
}
