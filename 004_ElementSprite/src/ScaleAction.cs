/*
 * Holds one scale key with separate X and Y factors. NaN, the default, means the axis is not
 * specified, and the scale executor then leaves that axis alone.
 */
namespace ElementSprite
{
    /// <summary>
    /// 缩放动作
    /// </summary>
    public class ScaleAction : SpriteAction
    {
        /// <summary>
        /// X轴缩放
        /// </summary>
        public double ScaleX { get { return this._scaleX; } set { this._scaleX = value; } }

        /// <summary>
        /// Y轴缩放
        /// </summary>
        public double ScaleY { get { return this._scaleY; } set { this._scaleY = value; } }

        private double _scaleX = double.NaN;
        private double _scaleY = double.NaN;
    }
}
