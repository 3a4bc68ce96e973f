/*
 * Holds paging metadata (an offset, a count and a total) as observable properties, and copies them
 * from a JSON object into an existing instance so that derived page types can fill these shared
 * fields before their own.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class Page : ObservableObject
    {
        public const string OffsetPropertyName = "Offset";
        private int _offset = default(int);
        public const string CountPropertyName = "Count";
        private int _count = default(int);
        public const string TotalPropertyName = "Total";
        private int _total = default(int);
        
        public int Offset
        {
            get { return _offset; }
            set
            {
                // Returning early on an equal value means a notification is raised only when the
                // stored number changes, so assigning the same offset twice raises once.
                if (_offset == value) return;
                _offset = value;
                RaisePropertyChanged(OffsetPropertyName);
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
        
        public int Total
        {
            get { return _total; }
            set
            {
                if (_total == value) return;
                _total = value;
                RaisePropertyChanged(TotalPropertyName);
            }
        }

        /// <summary>
        /// Writes through the setters, so each of offset, count and total raises its change
        /// notification when it differs from the current value.
        /// </summary>
        public static void FillJson(JObject jObj, Page p)
        {
            p.Offset =
                jObj["offset"].ToInt();
            p.Count =
                jObj["count"].ToInt();
            p.Total =
                jObj["total"].ToInt();
        }
    }
}
