using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
	public class DeviceTypesPage : Page
	{
		public const string DeviceTypesPropertyName = "DeviceTypes";
		private List<DeviceType> _items = default(List<DeviceType>);
		public List<DeviceType> DeviceTypes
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
				RaisePropertyChanged(DeviceTypesPropertyName);
			}
		}
		
		public static DeviceTypesPage FromJson(JObject jObj)
		{
			dynamic ts = jObj;
			DeviceTypesPage ps = new DeviceTypesPage();
			Page.FillJson(jObj, ps);
			List<DeviceType> S = new List<DeviceType>();
			foreach (JObject itemx in ts.device_types)
			{
				S.Add(DeviceType.FromJson(itemx));
			}
			
			ps.DeviceTypes = S;
			return ps;
		}
	}
}
