/*
 * Runs video searches through the shared core. VideoSearchArgs adds a scoring parameter to the
 * core query, and ServiceURI appends the video path to the base address. Deserialize reads the
 * reply as GVideoResponse, and the On... overrides rewrap each core event as VideoSearchEventArgs
 * before raising the public events.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    [DataContract]
    public class GVideoResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "tbUrl")]
        public string TbUrl { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
        [DataMember(Name = "playUrl")]
        public string PlayUrl { get; set; }
    }

    [DataContract]
    public class GVideoResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GVideoResults[] Results { get; set; }
    }

    [DataContract]
    public class GVideoResponse : GResponse
    {
        /// <summary>
        /// Read from the "responseData" key; status and details come from the GResponse base.
        /// </summary>
        [DataMember(Name = "responseData")]
        public GVideoResponseData Response { get; set; }
    }

    internal class VideoResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Created on the first read and then reused from the static field.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.VideoResources", typeof(VideoResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class VideoSearchEventArgs : SearchEventArgs
    {
        public VideoSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GVideoResponse Result
        {
            // Null for the early progress events and for failures; otherwise the GVideoResponse
            // that Deserialize built, so the cast holds.
            get { return (GVideoResponse)(base.Result); }
        }
    }

    public class VideoSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // VideoScoring Date (1) adds "&scoring=d"; Relevance (0) maps to "" and adds nothing.
            retVal += OptionalArg("scoring", ArgStrings.scoringmap[Convert.ToInt32(VideoScoring)]);
            return retVal;
        }
        public SearchScoring VideoScoring { get; set; }
    }

    public class GVideoSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so only video arguments are accepted.
        /// </summary>
        public void SearchAsync(VideoSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<VideoSearchEventArgs> SearchComplete;
        public event EventHandler<VideoSearchEventArgs> SearchFailed;
        public event EventHandler<VideoSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // The base address or its environment override, then the video path from resources.
            get { return base.ServiceURI + VideoResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Copied to a local so removing the last handler on another thread after the check
            // cannot cause a null call.
            EventHandler<VideoSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new VideoSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<VideoSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new VideoSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<VideoSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new VideoSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            // The concrete type makes responseData read as GVideoResponseData with video result
            // fields.
            return base.DeserializeImpl<GVideoResponse>(result);
        }
    }
}
