/*
 * Describes a rectangle as integer X, Y, Width and Height plus a Tag string, in a data-contract
 * object for serialization. No size or sign rule is enforced.
 */
namespace Ixtelin.Component.FPSServiceEx.Models
{
    [System.Runtime.Serialization.DataContract]
    internal class Region
    {

        [System.Runtime.Serialization.DataMember]
        public int X { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Y { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Width { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Height { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Tag { get; set; }
    }
}
