/*
 * Describes a product's sale terms as observable properties: current and original price, currency,
 * release time, release status and whether the price is shown. FromJson builds one from a JSON
 * object, reading the number and flag keys by indexer and the string-valued keys through a dynamic
 * view of the same object, then assigns each value through its setter.
 */
using System;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class ProductSale : ObservableObject
    {
        public const string PricePropertyName = "Price";
        private double _price = default(double);
        public const string OriginalPricePropertyName = "OriginalPrice";
        private double _originalPrice = default(double);
        public const string CurrencyPropertyName = "Currency";
        private string _currency = null;
        public const string ReleaseTimePropertyName = "ReleaseTime";
        private DateTime _releaseTime = default(DateTime);
        public const string ReleaseStatusPropertyName = "ReleaseStatus";
        private ProductReleaseStatuses _releaseStatus = default(ProductReleaseStatuses);
        public const string IsShowPricePropertyName = "IsShowPrice";
        private bool _isShowPrice = default(bool);

        public double Price
        {
            get { return _price; }
            set
            {
                if (_price == value) return;
                _price = value;
                RaisePropertyChanged(PricePropertyName);
            }
        }

        public double OriginalPrice
        {
            get { return _originalPrice; }
            set
            {
                if (_originalPrice == value) return;
                _originalPrice = value;
                RaisePropertyChanged(OriginalPricePropertyName);
            }
        }

        public string Currency
        {
            get { return _currency; }
            set
            {
                // For strings the == check compares contents, so assigning an equal but separate
                // string raises no notification.
                if (_currency == value) return;
                _currency = value;
                RaisePropertyChanged(CurrencyPropertyName);
            }
        }
        
        public DateTime ReleaseTime
        {
            get { return _releaseTime; }
            set
            {
                if (_releaseTime == value) return;
                _releaseTime = value;
                RaisePropertyChanged(ReleaseTimePropertyName);
            }
        }
        
        public ProductReleaseStatuses ReleaseStatus
        {
            get { return _releaseStatus; }
            set
            {
                if (_releaseStatus == value) return;
                _releaseStatus = value;
                RaisePropertyChanged(ReleaseStatusPropertyName);
            }
        }

        public bool IsShowPrice
        {
            get { return _isShowPrice; }
            set
            {
                if (_isShowPrice == value) return;
                _isShowPrice = value;
                RaisePropertyChanged(IsShowPricePropertyName);
            }
        }

        public static ProductSale FromJson(JObject jObj)
        {
            // The dynamic alias lets the string fields be read as member access on the same
            // JObject, with each one converted at run time by the casts below.
            dynamic t = jObj;
            ProductSale p = new ProductSale();
            p.Price =
                jObj["price"].ToDouble();
            p.OriginalPrice =
                jObj["original_price"].ToDouble();
            // No cast here: the currency token is converted to string at run time when it is
            // assigned to the property.
            p.Currency =
                t.currency;
            // The release time arrives as a string and is turned into a DateTime by the
            // ToLocalTime extension.
            p.ReleaseTime =
                ((string)t.release_time).ToLocalTime();
            // The status text is mapped onto ProductReleaseStatuses, with Released passed to the
            // extension as its default argument.
            p.ReleaseStatus =
                ((string)t.release_status).ToEnum<ProductReleaseStatuses>(ProductReleaseStatuses.Released);
            p.IsShowPrice =
                jObj["is_show_price"].ToBool();
            return p;
        }
    }
}
