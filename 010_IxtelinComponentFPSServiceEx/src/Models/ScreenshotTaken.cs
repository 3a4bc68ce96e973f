/*
 * Reports a screenshot that was taken: the mode used and the path of the saved file.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    internal class ScreenshotTaken
    {
        [System.Runtime.Serialization.DataMember]
        public ScreenshotMode Mode { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string FilePath { get; set; }
    }
}
