/*
 * Groups one stage per kind (opacity, translate, scale, rotate and skew), each created with the
 * script and exposed through a getter-only property, so callers configure them in place but cannot
 * replace them.
 */
namespace ElementSprite
{
    public class ScriptStage : Stage
    {
        public OpacityStage Opacity { get { return _opacity; } }
        public TranslateStage Translate { get { return _translate; } }
        public ScaleStage Scale { get { return _scale; } }
        public RotateStage Rotate { get { return _rotate; } }
        public SkewStage Skew { get { return _skew; } }

        private OpacityStage _opacity = new OpacityStage();
        private TranslateStage _translate = new TranslateStage();
        private ScaleStage _scale = new ScaleStage();
        private RotateStage _rotate = new RotateStage();
        private SkewStage _skew = new SkewStage();
    }
}
