// Stand-in for the Facebook C# SDK's media stream (see FacebookClient.cs): a stream with its content type and file name.
using System.IO;

namespace Facebook
{
    public class FacebookMediaStream
    {
        public string ContentType { get; set; }

        public string FileName { get; set; }

        private Stream value;

        public FacebookMediaStream SetValue(Stream value)
        {
            this.value = value;
            return this;
        }
    }
}
