/*
 * Holds one rotation key: an angle and a rotation center. Each value starts as NaN, which the
 * rotate executor treats as not specified, so an action can change the angle alone and leave the
 * center as it is.
 */
namespace ElementSprite
{
    /// <summary>
    /// 旋转动作
    /// </summary>
    public class RotateAction : SpriteAction
    {
        /// <summary>
        /// 旋转角度
        /// </summary>
        public double Angle { get { return this._angle; } set { this._angle = value; } }

        /// <summary>
        /// 旋转中心点X
        /// </summary>
        public double CenterX { get { return this._centerX; } set { this._centerX = value; } }

        /// <summary>
        /// 旋转中心点Y
        /// </summary>
        public double CenterY { get { return this._centerY; } set { this._centerY = value; } }

        private double _angle = double.NaN;
        private double _centerX = double.NaN;
        private double _centerY = double.NaN;
    }
}
