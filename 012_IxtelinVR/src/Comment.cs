using System;

using Newtonsoft.Json.Linq;

using Ixtelin.VR.Commons;

namespace Ixtelin.VR
{
    public class Comment : ObservableObject
    {
        public const string IDPropertyName = "ID";
        private int _id = default(int);
        public const string ContentPropertyName = "Content";
        private string _content = null;
        public const string CreateTimePropertyName = "CreateTime";
        private DateTime _createTime = default(DateTime);
        public const string UserPropertyName = "User";
        private User _user = null;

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

        public string Content
        {
            get { return _content; }
            set
            {
                if (_content == value) return;
                _content = value;
                RaisePropertyChanged(ContentPropertyName);
            }
        }

        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                if (_createTime == value) return;
                _createTime = value;
                RaisePropertyChanged(CreateTimePropertyName);
            }
        }

        public User User
        {
            get { return _user; }
            set
            {
                if (_user == value) return;
                _user = value;
                RaisePropertyChanged(UserPropertyName);
            }
        }

        public static Comment FromJson(JObject jObj)
        {
            dynamic t = jObj;
            Comment c = new Comment();
            c.ID = jObj["id"].ToInt();
            c.Content = t.content;
            c.CreateTime = ((string)t.create_time).ToLocalTime();
            c.User = User.FromJson(t.user);
            return c;
        }
    }
}
