/*
 * Extends the paging metadata with a list of products and builds the whole page from one JSON
 * object.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class ProductsPage : Page
    {
        public const string ProductsPropertyName = "Products";
        private List<Product> _products = default(List<Product>);

        public List<Product> Products
        {
            get { return _products; }
            set
            {
                if (_products == value) return;
                _products = value;
                RaisePropertyChanged(ProductsPropertyName);
            }
        }

        public static ProductsPage FromJson(JObject jObj)
        {
            dynamic t = jObj;
            ProductsPage p = new ProductsPage();
            // Base fields are filled first. The list is then collected in full and assigned once,
            // so Products raises a single notification, and an empty products array yields an
            // empty list.
            Page.FillJson(jObj, p);
            List<Product> products = new List<Product>();
            foreach (var prodObj in t.products)
            {
                products.Add(Product.FromJson(prodObj));
            }
            p.Products = products;
            return p;
        }
    }
}
