/*
 * Parses exchange-rate data from Json.NET objects into observable models: an ExchangeRate holds a
 * currency and a list of Exchange entries, each pairing a currency with a numeric rate.
 * ExchangeRate.FromJson reads the top-level object and hands each element of its exchanges array
 * to Exchange.FromJson. Each property setter raises a change notification only when the new value
 * differs from the stored one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Ixtelin.VR.Commons;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.VR
{
    public class ExchangeRate : ObservableObject
    {
        public const string CurrencyPropertyName = "Currency";

        private string _currency;


        public const string ExchangesPropertyName = "Exchanges";

        /// <summary>
        /// The list is replaced, not observed: items added to or removed from it in place raise no
        /// notification.
        /// </summary>
        private List<Exchange> _exchanges;

        public string Currency
        {
            get
            {
                return _currency;
            }

            set
            {
                if (_currency == value)
                {
                    return;
                }

                _currency = value;

                RaisePropertyChanged(CurrencyPropertyName);
            }
        }

        public List<Exchange> Exchanges
        {
            get
            {
                return _exchanges;
            }

            set
            {
                // Reference comparison, so assigning a new list with the same items still
                // notifies.
                if (_exchanges == value)
                {
                    return;
                }

                _exchanges = value;

                RaisePropertyChanged(ExchangesPropertyName);
            }
        }

        public static ExchangeRate FromJson(JObject jObj)
        {
            dynamic json = jObj;
            // Fields are read through dynamic. Each element of exchanges is cast to JObject, so a
            // non-object element throws InvalidCastException while ToList runs the query.
            return new ExchangeRate
            {
                Currency = json.currency,
                Exchanges = (from JObject x in (IEnumerable)json.exchanges
                             select Exchange.FromJson(x)).ToList()
            };
        }
    }

    public class Exchange : ObservableObject
    {
        public const string CurrencyPropertyName = "Currency";

        private string _currency;


        public const string RatePropertyName = "Rate";

        private double _rate;

        public string Currency
        {
            get
            {
                return _currency;
            }

            set
            {
                if (_currency == value)
                {
                    return;
                }

                _currency = value;

                RaisePropertyChanged(CurrencyPropertyName);
            }
        }

        public double Rate
        {
            get
            {
                return _rate;
            }

            set
            {
                // NaN never equals itself, so setting NaN again still notifies.
                if (_rate == value)
                {
                    return;
                }

                _rate = value;

                RaisePropertyChanged(RatePropertyName);
            }
        }

        public static Exchange FromJson(JObject jObj)
        {
            dynamic json = jObj;
            return new Exchange()
            {
                Currency = json.currency,
                Rate = jObj["rate"].ToDouble()
            };
        }
    }
}
