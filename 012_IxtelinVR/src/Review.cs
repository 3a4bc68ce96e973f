using Newtonsoft.Json.Linq;
using Ixtelin.VR.Commons;
using System;

namespace Ixtelin.VR
{
    public class Review : ObservableObject
    {
        #region ID

        /// <summary>
        /// The <see cref="ID" /> property's name.
        /// </summary>
        public const string IDPropertyName = "ID";

        private int _id = default(int);

        /// <summary>
        /// Sets and gets the ID property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int ID
        {
            get
            {
                return _id;
            }

            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(IDPropertyName);
            }
        }

        #endregion

        #region Content

        /// <summary>
        /// The <see cref="Content" /> property's name.
        /// </summary>
        public const string ContentPropertyName = "Content";

        private string _content;

        /// <summary>
        /// Sets and gets the Content property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Content
        {
            get
            {
                return _content;
            }

            set
            {
                if (_content == value)
                {
                    return;
                }

                _content = value;
                RaisePropertyChanged(ContentPropertyName);
            }
        }

        #endregion

        #region Score

        /// <summary>
        /// The <see cref="RatingScore" /> property's name.
        /// </summary>
        public const string RatingScorePropertyName = "RatingScore";

        private double _ratingScore = default(double);


        /// <summary>
        /// Sets and gets the RatingScore property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public double RatingScore
        {
            get
            {
                return _ratingScore;
            }

            set
            {
                if (_ratingScore == value)
                {
                    return;
                }

                _ratingScore = value;
                RaisePropertyChanged(RatingScorePropertyName);
            }
        }

        #endregion

        #region CreateTime

        /// <summary>
        /// The <see cref="CreateTime" /> property's name.
        /// </summary>
        public const string CreateTimePropertyName = "CreateTime";

        private DateTime _createTime = default(DateTime);

        /// <summary>
        /// Sets and gets the CreateTime property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return _createTime;
            }

            set
            {
                if (_createTime == value)
                {
                    return;
                }

                _createTime = value;
                RaisePropertyChanged(CreateTimePropertyName);
            }
        }

        #endregion

        #region UpdateTime

        /// <summary>
        /// The <see cref="UpdateTime" /> property's name.
        /// </summary>
        public const string UpdateTimePropertyName = "UpdateTime";

        private DateTime _updateTime = default(DateTime);

        /// <summary>
        /// Sets and gets the UpdateTime property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DateTime UpdateTime
        {
            get
            {
                return _updateTime;
            }

            set
            {
                if (_updateTime == value)
                {
                    return;
                }

                _updateTime = value;
                RaisePropertyChanged(UpdateTimePropertyName);
            }
        }

        #endregion

        #region User

        /// <summary>
        /// The <see cref="User" /> property's name.
        /// </summary>
        public const string UserPropertyName = "User";

        private User _user;

        /// <summary>
        /// Sets and gets the User property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public User User
        {
            get
            {
                return _user;
            }

            set
            {
                if (_user == value)
                {
                    return;
                }

                _user = value;
                RaisePropertyChanged(UserPropertyName);
            }
        }

        #endregion

        #region CommentsCount

        /// <summary>
        /// The <see cref="CommentsCount" /> property's name.
        /// </summary>
        public const string CommentsCountPropertyName = "CommentsCount";

        private int _commentsCount = default(int);

        /// <summary>
        /// Sets and gets the CommentsCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int CommentsCount
        {
            get
            {
                return _commentsCount;
            }

            set
            {
                if (_commentsCount == value)
                {
                    return;
                }

                _commentsCount = value;
                RaisePropertyChanged(CommentsCountPropertyName);
            }
        }

        #endregion

        #region ApprovalsCount

        /// <summary>
        /// The <see cref="ApprovalsCount" /> property's name.
        /// </summary>
        public const string ApprovalsCountPropertyName = "ApprovalsCount";

        private int _approvalCount = default(int);

        /// <summary>
        /// Sets and gets the ApprovalsCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int ApprovalsCount
        {
            get
            {
                return _approvalCount;
            }

            set
            {
                if (_approvalCount == value)
                {
                    return;
                }

                _approvalCount = value;
                RaisePropertyChanged(ApprovalsCountPropertyName);
            }
        }

        #endregion

        #region DisapprovalCount

        /// <summary>
        /// The <see cref="DisapprovalsCount" /> property's name.
        /// </summary>
        public const string DisapprovalsCountPropertyName = "DisapprovalsCount";

        private int _disapprovalsCount = default(int);

        /// <summary>
        /// Sets and gets the DisapprovalsCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DisapprovalsCount
        {
            get
            {
                return _disapprovalsCount;
            }

            set
            {
                if (_disapprovalsCount == value)
                {
                    return;
                }

                _disapprovalsCount = value;
                RaisePropertyChanged(DisapprovalsCountPropertyName);
            }
        }

        #endregion

        #region Report

        /// <summary>
        /// The <see cref="Report" /> property's name.
        /// </summary>
        public const string ReportPropertyName = "Report";

        private ReportStatuses _report = default(ReportStatuses);

        /// <summary>
        /// Sets and gets the Report property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ReportStatuses Report
        {
            get
            {
                return _report;
            }

            set
            {
                if (_report == value)
                {
                    return;
                }

                _report = value;
                RaisePropertyChanged(ReportPropertyName);
            }
        }

        #endregion

        #region Approve

        /// <summary>
        /// The <see cref="Approval" /> property's name.
        /// </summary>
        public const string ApprovalPropertyName = "Approval";

        private ApprovalStatuses _approval = default(ApprovalStatuses);

        /// <summary>
        /// Sets and gets the Approval property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ApprovalStatuses Approval
        {
            get
            {
                return _approval;
            }

            set
            {
                if (_approval == value)
                {
                    return;
                }

                _approval = value;
                RaisePropertyChanged(ApprovalPropertyName);
            }
        }


        #endregion

        #region FromJson

        public static Review FromJson(JObject jObj)
        {
            dynamic json = jObj;
            Review retVal = new Review();

            retVal.ID = jObj["id"].ToInt();
            retVal.Content = json.content;
            retVal.RatingScore = jObj["rating_score"].ToDouble();
            retVal.CreateTime = ((string)jObj["create_time"]).ToLocalTime();
            retVal.UpdateTime = ((string)jObj["update_time"]).ToLocalTime();

            retVal.User = User.FromJson(json.user);

            retVal.CommentsCount = jObj["comments_count"].ToInt();
            retVal.ApprovalsCount = jObj["approvals_count"].ToInt();
            retVal.DisapprovalsCount = jObj["disapprovals_count"].ToInt();

            retVal.Report = ((string)jObj["report"]).ToEnum(ReportStatuses.Unreported);
            retVal.Approval = ((string)jObj["approval"]).ToEnum(ApprovalStatuses.None);

            return retVal;
        }

        #endregion
    }


    public class Screenshot : ObservableObject
    {

        #region Thumbnail

        /// <summary>
        /// The <see cref="Thumbnail" /> property's name.
        /// </summary>
        public const string ThumbnailPropertyName = "Thumbnail";

        private string _thumbnail;

        /// <summary>
        /// Sets and gets the Thumbnail property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }

            set
            {
                if (_thumbnail == value)
                {
                    return;
                }

                _thumbnail = value;
                RaisePropertyChanged(ThumbnailPropertyName);
            }
        }

        #endregion

        #region Source

        /// <summary>
        /// The <see cref="Source" /> property's name.
        /// </summary>
        public const string SourcePropertyName = "Source";

        private string _source;

        /// <summary>
        /// Sets and gets the Source property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Source
        {
            get
            {
                return _source;
            }

            set
            {
                if (_source == value)
                {
                    return;
                }

                _source = value;
                RaisePropertyChanged(SourcePropertyName);
            }
        }

        #endregion

        #region FromJson

        public static Screenshot FromJson(JObject jObj)
        {
            dynamic json = jObj;
            Screenshot retVal = new Screenshot();

            retVal.Thumbnail = json.thumbnail;
			retVal.Source = json.source;

            return retVal;
        }

        #endregion

    }

    public class User : ObservableObject
    {
        #region Account

        /// <summary>
        /// The <see cref="Account" /> property's name.
        /// </summary>
        public const string AccountPropertyName = "Account";

        private string _account;

        /// <summary>
        /// Sets and gets the Account property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Account
        {
            get
            {
                return _account;
            }

            set
            {
                if (_account == value)
                {
                    return;
                }

                _account = value;
                RaisePropertyChanged(AccountPropertyName);
            }
        }

        #endregion
        #region NickName

        /// <summary>
        /// The <see cref="NickName" /> property's name.
        /// </summary>
        public const string NickNamePropertyName = "NickName";

        private string _nickName;

        /// <summary>
        /// Sets and gets the NickName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string NickName
        {
            get
            {
                return _nickName;
            }

            set
            {
                if (_nickName == value)
                {
                    return;
                }

                _nickName = value;
                RaisePropertyChanged(NickNamePropertyName);
            }
        }

        #endregion

        #region Avatar

        /// <summary>
        /// The <see cref="Avatar" /> property's name.
        /// </summary>
        public const string AvatarPropertyName = "Avatar";

        private string _avatar;

        /// <summary>
        /// Sets and gets the Avatar property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Avatar
        {
            get
            {
                return _avatar;
            }

            set
            {
                if (_avatar == value)
                {
                    return;
                }

                _avatar = value;
                RaisePropertyChanged(AvatarPropertyName);
            }
        }

        #endregion

        #region FromJson

        public static User FromJson(JObject jObj)
        {
            dynamic json = jObj;
            User retVal = new User();

            retVal.Account = json.account;
            retVal.NickName = json.nick_name;
			retVal.Avatar = json.avatar;

            return retVal;
        }

        #endregion
    }
}
