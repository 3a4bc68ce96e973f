/*
 * Observable video entry with thumbnail and source strings, each raising a property-change
 * notification only when its value really changes.
 */
using Ixtelin.VR.Commons;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
	public class Video : ObservableObject
	{
		public const string ThumbnailPropertyName = "Thumbnail";
		
		private string _thumbnail = null;
		
		public string Thumbnail
		{
			get
			{
				return _thumbnail;
			}
			
			set
			{
				if (_thumbnail == value)
				{
					return;
				}
				
				_thumbnail = value;
				RaisePropertyChanged(ThumbnailPropertyName);
			}
		}
		
		public const string SourcePropertyName = "Source";
		
		private string _source = null;
		
		public string Source
		{
			get
			{
				return _source;
			}
			
			set
			{
				if (_source == value)
				{
					return;
				}
				
				_source = value;
				RaisePropertyChanged(SourcePropertyName);
			}
		}
		
		/// <summary>
		/// Copies the thumbnail and source fields into a new Video; a missing field leaves that
		/// property null.
		/// </summary>
		public static Video FromJson(JObject jObj)
		{
			dynamic e = jObj;
			Video ps = new Video();
			ps.Thumbnail = e.thumbnail;
			ps.Source = e.source;
			return ps;
		}
	}
}
