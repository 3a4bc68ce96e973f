using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixtelin.VR
{
	public class DevicesPage : Page
	{
		public const string DevicesPropertyName = "Devices";
		private List<Device> _items = default(List<Device>);
		public List<Device> Devices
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
				RaisePropertyChanged(DevicesPropertyName);
			}
		}
		
		public static DevicesPage FromJson(JObject jObj)
		{
			dynamic ts = jObj;
			DevicesPage ps = new DevicesPage();
			Page.FillJson(jObj, ps);
			List<Device> S = new List<Device>();
			foreach (JObject itemx in ts.devices)
			{
				S.Add(Device.FromJson(itemx));
			}
			
			ps.Devices = S;
			return ps;
		}
	}
}
