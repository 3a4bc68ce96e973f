/*
 * Holds the streaming settings. Most are plain properties, but several enforce rules in their
 * accessors: FPS starts at 60, Delay is clamped, TimeoutMilliSeconds falls back to a default,
 * ChatColor is never null on read, and FirstTimeStream reads true at most once after each set.
 */
using System.Collections.Generic;

namespace Ixtelin.Component.FPSServiceEx.Models
{
    public class StreamingConfig
    {
        public StreamingConfig()
        {
            FPS = 60;
        }

        private bool _firstTimeStream;

        bool hasReadfirstTimeStream = false;

        /// <summary>
        /// 仅有第一次返回True，返回之后再次调用会重新返回False
        /// </summary>
        public bool FirstTimeStream
        {
            // After the flag is set to true, the first read marks it as read and returns true, and
            // the second read clears _firstTimeStream and returns false. Any read uses up the
            // flag, so only one caller sees true. If the flag was never set, it reads false.
            get
            {
                if (!hasReadfirstTimeStream)
                    hasReadfirstTimeStream = true;
                else
                {
                    if (_firstTimeStream && hasReadfirstTimeStream)
                        _firstTimeStream = false;
                }

                return _firstTimeStream;
            }

            set
            {
                _firstTimeStream = value;
                if (value)
                {
                    hasReadfirstTimeStream = false;
                }
            }
        }

        public bool SaveCopyToLocal { get; set; }

        public string Hotkey { get; set; }

        public List<Account.StreamingAccount> Accounts { get; set; }

        public Evnelia.Model.FPS.Resolution VideoResolution { get; set; }

        public Evnelia.Model.FPS.Quality StreamingQuality { get; set; }

        public int FPS { get; set; }

        int delay;
        /// <summary>
        /// Delay is clamped to 0..999 on both write and read, so setting 1500 reads back as 999 and
        /// setting -5 reads back as 0.
        /// </summary>
        public int Delay
        {
            get
            {
                if (delay < 0)
                    delay = 0;
                if (delay > 999)
                    delay = 999;

                return delay;
            }

            set
            {
                if (value < 0)
                    value = 0;
                if (value > 999)
                    value = 999;

                delay = value;
            }
        }

        public bool IsDelay { get; set; }


        public string EncoderName { get; set; }

        /// <summary>
        /// Pro Monitor上面的编码器名字
        /// </summary>
        public string EncoderNamePro { get; set; }


        int timeoutMilliSeconds;

        /// <summary>
        /// Writes below 30 are ignored and the old value is kept. A stored value of 30 or less
        /// reads as 60000, so a new instance reports 60000.
        /// </summary>
        public int TimeoutMilliSeconds
        {
            get
            {
                if (timeoutMilliSeconds <= 30)
                {
                    timeoutMilliSeconds = 60000;
                }

                return timeoutMilliSeconds;

            }

            set
            {
                if (value < 30)
                    return;
                timeoutMilliSeconds = value;
            }
        }

        ChatColor _ChatColor;
        /// <summary>
        /// ChatColor is created lazily, so reads never return null. Setting null makes the next
        /// read create a new, empty ChatColor.
        /// </summary>
        public ChatColor ChatColor
        {
            get
            {
                if (_ChatColor == null)
                    _ChatColor = new ChatColor();
                return _ChatColor;
            }
            set
            {
                _ChatColor = value;
            }
        }


        /// <summary>
        /// 自动调整直播设置
        /// 使用设备能分析出最佳的设置-直播设置，目的让直播更流畅
        /// </summary>
        public bool UseAutomaticSetting { get; set; }

    }
}
