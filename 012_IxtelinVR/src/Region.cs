/*
 * Observable model of a service region that raises a change notification only when a property's
 * value actually changes. FromJson builds a Region from a JSON object's name, status and
 * supported_countries fields.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
	public class Region : ObservableObject
	{
		public const string NamePropertyName = "Name";
		
		private string _name = default(string);
		
		public string Name
		{
			get
			{
				return _name;
			}
			
			set
			{
				// Returning early on an equal value keeps listeners from receiving updates that
				// change nothing.
				if (_name == value)
				{
					return;
				}
				
				_name = value;
				RaisePropertyChanged(NamePropertyName);
			}
		}
		
		public const string StatusPropertyName = "Status";
		
		private RegionStatuses _status = default(RegionStatuses);
		
		public RegionStatuses Status
		{
			get
			{
				return _status;
			}
			
			set
			{
				if (_status == value)
				{
					return;
				}
				
				_status = value;
				RaisePropertyChanged(StatusPropertyName);
			}
		}
		
		public const string SupportedCountriesPropertyName = "SupportedCountries";
		
		private List<string> _supportedCountries = default(List<string>);
		
		public List<string> SupportedCountries
		{
			get
			{
				return _supportedCountries;
			}
			
			set
			{
				// The list is compared by reference, so adding to or removing from the same list
				// raises no notification.
				if (_supportedCountries == value)
				{
					return;
				}
				
				_supportedCountries = value;
				RaisePropertyChanged(SupportedCountriesPropertyName);
			}
		}
		
		public static Region FromJson(JObject jObj)
		{
			dynamic ps = jObj;
			Region Q = new Region();
			Q.Name = ps.name;
			// Green is passed to ToEnum as the fallback status.
			Q.Status = ((string)ps.status).ToEnum<RegionStatuses>(RegionStatuses.Green);
			// If supported_countries is missing, the dynamic lookup gives null, the cast keeps
			// null, and ToList returns an empty list.
			Q.SupportedCountries = ((JArray)ps.supported_countries).ToList<string>();
			return Q;
		}
	}
}
