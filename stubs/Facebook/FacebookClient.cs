// Stand-in for the Facebook C# SDK, which no package registry here serves: only the members that
// MainControl.PostImage calls. A sign-in and posting service is not rebuilt here: Post sends nothing anywhere.
using System.Collections.Generic;

namespace Facebook
{
    public class FacebookClient
    {
        public FacebookClient(string accessToken)
        {
        }

        /// <summary>
        /// Sends nothing; returns a plain result naming the path it was asked to post to.
        /// </summary>
        public object Post(string path, object parameters)
        {
            return new Dictionary<string, object> { { "path", path } };
        }
    }
}
