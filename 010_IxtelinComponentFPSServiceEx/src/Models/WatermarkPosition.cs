/*
 * Stores a watermark rectangle as start and end coordinates in doubles and compares positions by
 * value.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class WatermarkPosition
    {
        public double StartX { get; set; }

        public double StartY { get; set; }

        public double EndX { get; set; }

        public double EndY { get; set; }


        /// <summary>
        /// Two positions are equal only when all four doubles match exactly. Null or any other type
        /// returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var target = obj as WatermarkPosition;
            if (target == null)
                return false;

            if (this.StartX == target.StartX && this.StartY == target.StartY
                   && this.EndX == target.EndX && this.EndY == target.EndY)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
