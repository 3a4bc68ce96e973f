/*
 * Page subclass holding one page of reviews. FromJson fills the shared page fields through
 * Page.FillJson, then converts each element of the reviews array with Review.FromJson.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
	public class ReviewsPage : Page
	{
		public const string ReviewsPropertyName = "Reviews";
		private List<Review> _reviews = default(List<Review>);
		public List<Review> Reviews
		{
			get
			{
				return _reviews;
			}
			set
			{
				if (_reviews == value)
				{
					return;
				}
				
				_reviews = value;
				RaisePropertyChanged(ReviewsPropertyName);
			}
		}
		
		public static ReviewsPage FromJson(JObject jObj)
		{
			dynamic ts = jObj;
			ReviewsPage ps = new ReviewsPage();
			Page.FillJson(jObj, ps);
			List<Review> S = new List<Review>();
			// The JSON needs a reviews array of objects. The list is built first and then assigned
			// once, so listeners get a single notification.
			foreach (JObject itemx in ts.reviews)
			{
				S.Add(Review.FromJson(itemx));
			}
			
			ps.Reviews = S;
			return ps;
		}
	}
}
