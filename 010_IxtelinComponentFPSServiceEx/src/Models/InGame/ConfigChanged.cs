/*
 * Wraps a config of type T with its config name and the changed property's name. T must have a
 * parameterless constructor.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public class ConfigChanged<T> where T : new()
    {

        public string ChangedProperty { get; set; }


        public string ConfigName { get; set; }

        public T Config { get; set; }


    }

}
