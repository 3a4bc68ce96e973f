/*
 * Holds one skew key with separate X and Y angles. NaN, the default, means the angle is not
 * specified, and the skew executor then leaves it alone.
 */
namespace ElementSprite
{
    /// <summary>
    /// 偏移动作
    /// </summary>
    public class SkewAction : SpriteAction
    {
        /// <summary>
        /// X轴倾斜
        /// </summary>
        public double AngleX { get { return this._angleX; } set { this._angleX = value; } }

        /// <summary>
        /// Y轴倾斜
        /// </summary>
        public double AngleY { get { return this._angleY; } set { this._angleY = value; } }

        private double _angleX = double.NaN;
        private double _angleY = double.NaN;
    }
}
