/*
 * Holds one translation key with separate X and Y offsets. NaN, the default, means the axis is not
 * specified, and the translate executor then leaves it alone.
 */
namespace ElementSprite
{
    /// <summary>
    /// 平移动作
    /// </summary>
    public class TranslateAction : SpriteAction
    {
        /// <summary>
        /// X轴平移
        /// </summary>
        public double X {get{return this._x;} set{this._x = value;}}
        
        /// <summary>
        /// Y轴平移
        /// </summary>
        public double Y {get{return this._y;} set { this._y = value; } }
        
        private double _x = double.NaN;
        private double _y = double.NaN;
    }
}
