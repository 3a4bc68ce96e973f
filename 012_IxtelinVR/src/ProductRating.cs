/*
 * Represents a product's rating as an observable score plus the number of ratings behind it, built
 * from a JSON object with score and count keys.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class ProductRating : ObservableObject
    {
        public const string ScorePropertyName = "Score";
        private double _score = default(double);
        public const string CountPropertyName = "Count";
        private int _count = default(int);
        
        public double Score
        {
            get { return _score; }
            set
            {
                // Doubles are compared with ==, so a NaN score never equals the stored one and
                // raises the notification again every time it is assigned.
                if (_score == value) return;
                _score = value;
                RaisePropertyChanged(ScorePropertyName);
            }
        }
        
        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value) return;
                _count = value;
                RaisePropertyChanged(CountPropertyName);
            }
        }

        public static ProductRating FromJson(JObject jObj)
        {
            return new ProductRating()
            {
                Score = jObj["score"].ToDouble(),
                Count = jObj["count"].ToInt(),
            };
        }
    }
}
