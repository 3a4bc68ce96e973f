using Newtonsoft.Json.Linq;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class DeviceType : ObservableObject
    {
        public const string IDPropertyName = "ID";
        private int _id = default(int);
        public const string NamePropertyName = "Name";
        private string _name = null;

        public int ID
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                RaisePropertyChanged(IDPropertyName);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                RaisePropertyChanged(NamePropertyName);
            }
        }

        public static DeviceType FromJson(JObject jObj)
        {
            dynamic t = jObj;
            return new DeviceType { ID = jObj["id"].ToInt(), Name = t.name };
        }
    }

    public class Device : DeviceType
    {
        public const string DeviceTypeIDPropertyName = "DeviceTypeID";
        private int _deviceTypeId = default(int);

        public int DeviceTypeID
        {
            get { return _deviceTypeId; }
            set
            {
                if (_deviceTypeId == value) return;
                _deviceTypeId = value;
                RaisePropertyChanged(DeviceTypeIDPropertyName);
            }
        }

        public new static Device FromJson(JObject jObj)
        {
            dynamic t = jObj;
            return new Device { ID = jObj["id"].ToInt(), Name = t.name, DeviceTypeID = jObj["device_type"].ToInt() };
        }
    }
}
