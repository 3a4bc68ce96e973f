using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class Product : ObservableObject
    {
        public const string IDPropertyName = "ID";
        private int _id = default(int);
        public const string NamePropertyName = "Name";
        private string _name = null;
        public const string DescriptionPropertyName = "Description";
        private string _description = null;
        public const string SizePropertyName = "Size";
        private long _size = default(long);
        public const string CategoriesPropertyName = "Categories";
        private List<ProductCategories> _categories = null;
        public const string GenresPropertyName = "Genres";
        private List<ProductGenres> _genres = null;
        public const string PlatformsPropertyName = "Platforms";
        private List<ProductPlatforms> _platforms = null;
        public const string PackageFormatPropertyName = "PackageFormat";
        private ProductPackageFormats _packageFormat = default(ProductPackageFormats);
        public const string SalePropertyName = "Sale";
        private ProductSale _sale = null;
        public const string RatingPropertyName = "Rating";
        private ProductRating _rating = null;
        public const string VideosPropertyName = "Videos";
        private List<Video> _videos = null;
        public const string ScreenshotsPropertyName = "Screenshots";
        private List<Screenshot> _screenshots = null;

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

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value) return;
                _description = value;
                RaisePropertyChanged(DescriptionPropertyName);
            }
        }

        public long Size
        {
            get { return _size; }
            set
            {
                if (_size == value) return;
                _size = value;
                RaisePropertyChanged(SizePropertyName);
            }
        }

        public List<ProductCategories> Categories
        {
            get { return _categories; }
            set
            {
                if (_categories == value) return;
                _categories = value;
                RaisePropertyChanged(CategoriesPropertyName);
            }
        }

        public List<ProductGenres> Genres
        {
            get { return _genres; }
            set
            {
                if (_genres == value) return;
                _genres = value;
                RaisePropertyChanged(GenresPropertyName);
            }
        }

        public List<ProductPlatforms> Platforms
        {
            get { return _platforms; }
            set
            {
                if (_platforms == value) return;
                _platforms = value;
                RaisePropertyChanged(PlatformsPropertyName);
            }
        }

        public ProductPackageFormats PackageFormat
        {
            get { return _packageFormat; }
            set
            {
                if (_packageFormat == value) return;
                _packageFormat = value;
                RaisePropertyChanged(PackageFormatPropertyName);
            }
        }

        public ProductSale Sale
        {
            get { return _sale; }
            set
            {
                if (_sale == value) return;
                _sale = value;
                RaisePropertyChanged(SalePropertyName);
            }
        }

        public ProductRating Rating
        {
            get { return _rating; }
            set
            {
                if (_rating == value) return;
                _rating = value;
                RaisePropertyChanged(RatingPropertyName);
            }
        }

        public List<Video> Videos
        {
            get { return _videos; }
            set
            {
                if (_videos == value) return;
                _videos = value;
                RaisePropertyChanged(VideosPropertyName);
            }
        }

        public List<Screenshot> Screenshots
        {
            get { return _screenshots; }
            set
            {
                if (_screenshots == value) return;
                _screenshots = value;
                RaisePropertyChanged(ScreenshotsPropertyName);
            }
        }

        public static Product FromJson(JObject jObj)
        {
            dynamic t = jObj;
            Product p = new Product();
            p.ID = jObj["id"].ToInt();
            p.Name = t.name;
            p.Description = t.description;
            p.Size = jObj["size"].ToByteSize();
            p.Categories = ((JArray)t.categories).ToEnums<ProductCategories>();
            p.Genres = ((JArray)t.genres).ToEnums<ProductGenres>();
            p.Platforms = ((JArray)t.platforms).ToEnums<ProductPlatforms>();
            p.PackageFormat = ((string)t.package_format).ToEnum<ProductPackageFormats>(ProductPackageFormats.Zip);
            p.Sale = jObj["sale"] is JObject ? ProductSale.FromJson((JObject)jObj["sale"]) : null;
            p.Rating = jObj["rating"] is JObject ? ProductRating.FromJson((JObject)jObj["rating"]) : null;
            p.Videos = (jObj["videos"] as JArray ?? new JArray()).Select(v => Video.FromJson((JObject)v)).ToList();
            p.Screenshots = (jObj["screenshots"] as JArray ?? new JArray()).Select(s => Screenshot.FromJson((JObject)s)).ToList();
            return p;
        }
    }
}
