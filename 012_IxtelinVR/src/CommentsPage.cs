using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
	public class CommentsPage : Page
	{
		public const string CommentsPropertyName = "Comments";
		private List<Comment> _items = default(List<Comment>);
		public List<Comment> Comments
		{
			get
			{
				return _items;
			}
			set
			{
				if (_items == value)
				{
					return;
				}
				
				_items = value;
				RaisePropertyChanged(CommentsPropertyName);
			}
		}
		
		public static CommentsPage FromJson(JObject jObj)
		{
			dynamic ts = jObj;
			CommentsPage ps = new CommentsPage();
			Page.FillJson(jObj, ps);
			List<Comment> S = new List<Comment>();
			foreach (JObject itemx in ts.comments)
			{
				S.Add(Comment.FromJson(itemx));
			}
			
			ps.Comments = S;
			return ps;
		}
	}
}
