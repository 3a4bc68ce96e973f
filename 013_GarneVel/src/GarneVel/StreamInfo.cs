/*
 * Holds a created stream's connection details, each a string copied from the parsed reply.
 */
namespace GarneVel
{
    public class StreamInfo
    {
        public string protocl { get; set; }
        public string endpoint { get; set; }
        public string port { get; set; }

        public string streaming_id { get; set; }

        public string auth { get; set; }

        public StreamInfo()
        {
        }
    }
}
