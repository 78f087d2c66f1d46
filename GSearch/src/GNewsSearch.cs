/*
 * Runs news searches through the shared core. NewsSearchArgs adds scoring, location,
 * quoted-person, topic and edition parameters to the core query, and ServiceURI adds the news path
 * to the base address. Deserialize reads the reply as GNewsResponse, and the On... overrides
 * rewrap each event as NewsSearchEventArgs before raising the public events.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    [DataContract]
    public class GNewsResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
        [DataMember(Name = "signedRedirectUrl")]
        public string SignedRedirectUrl { get; set; }
        [DataMember(Name = "publisher")]
        public string Publisher { get; set; }
        [DataMember(Name = "clusterUrl")]
        public string ClusterUrl { get; set; }
    }

    [DataContract]
    public class GNewsResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GNewsResults[] Results { get; set; }
    }

    [DataContract]
    public class GNewsResponse : GResponse
    {
        [DataMember(Name = "responseData")]
        public GNewsResponseData Response { get; set; }
    }

    internal class NewsResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Made on first read and then reused from the static field.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.NewsResources", typeof(NewsResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class NewsSearchEventArgs : SearchEventArgs
    {
        public NewsSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GNewsResponse Result
        {
            // Null for the connecting and waiting progress events and for failures; otherwise the
            // cast holds, since Deserialize builds GNewsResponse.
            get { return (GNewsResponse)(base.Result); }
        }
    }

    public class NewsSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            retVal += OptionalArg("scoring", ArgStrings.scoringmap[Convert.ToInt32(Scoring)]);
            // Location and QuotedPersonId are escaped free strings, left out when null or empty.
            retVal += OptionalArg("geo", Location);
            retVal += OptionalArg("qsid", QuotedPersonId);
            // Topic None (0) adds nothing; Sports (9) adds "&topic=s".
            retVal += OptionalArg("topic", ArgStrings.topicmap[Convert.ToInt32(Topic)]);
            // nedmap has no empty entry, so ned is always sent; the default US (0) gives
            // "&ned=us".
            retVal += OptionalArg("ned", ArgStrings.nedmap[Convert.ToInt32(Edition)]);
            return retVal;
        }
        public SearchScoring Scoring { get; set; }
        public string Location { get; set; }
        public string QuotedPersonId { get; set; }
        public SearchNewsTopics Topic { get; set; }
        public SearchNewsEdition Edition { get; set; }
    }

    /// <summary>
    /// Values index topicmap, so a new member needs its entry at the same position.
    /// </summary>
    public enum SearchNewsTopics
    {
        None = 0,
        Headlines = 1,
        World = 2,
        Business = 3,
        Nation = 4,
        SciTech = 5,
        Elections = 6,
        Politics = 7,
        Entertainment = 8,
        Sports = 9,
        Health = 10
    };

    /// <summary>
    /// Values index nedmap; an edition outside 0 to 4 throws when the query is built.
    /// </summary>
    public enum SearchNewsEdition
    {
        US = 0,
        UK = 1,
        Canada = 2,
        Australia = 3,
        India = 4
    };

    public class GNewsSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so only news arguments get through.
        /// </summary>
        public void SearchAsync(NewsSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<NewsSearchEventArgs> SearchComplete;
        public event EventHandler<NewsSearchEventArgs> SearchFailed;
        public event EventHandler<NewsSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // The environment override or default base address, then the news path from resources.
            get { return base.ServiceURI + NewsResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Taken into a local so removing the last handler on another thread after the check
            // cannot cause a null call.
            EventHandler<NewsSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new NewsSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<NewsSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new NewsSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<NewsSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new NewsSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            // Passing the concrete type makes responseData deserialize into GNewsResponseData with
            // news result fields.
            return base.DeserializeImpl<GNewsResponse>(result);
        }
    }
}
