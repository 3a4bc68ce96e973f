namespace ElementSprite
{
    /// <summary>
    /// 透明度动作
    /// </summary>
    public class OpacityAction : SpriteAction
    {
        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get { return this._opacity; } set { this._opacity = value; } }

        private double _opacity = 1;
    }
}
