/*
 * Runs patent searches through the shared core. PatentSearchArgs adds scoring and, when a status
 * is chosen, a ready-made status parameter to the core query. The core fetches ServiceURI and
 * Deserialize reads GPatentResponse, and the On... overrides rewrap each core event as
 * PatentSearchEventArgs for the public handlers.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    [DataContract]
    public class GPatentResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
        [DataMember(Name = "tbUrl")]
        public string TbUrl { get; set; }
    }

    [DataContract]
    public class GPatentResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GPatentResults[] Results { get; set; }
    }

    [DataContract]
    public class GPatentResponse : GResponse
    {
        [DataMember(Name = "responseData")]
        public GPatentResponseData Response { get; set; }
    }

    internal class PatentResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Created on first use and then kept in the static field.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.PatentResources", typeof(PatentResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class PatentSearchEventArgs : SearchEventArgs
    {
        public PatentSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GPatentResponse Result
        {
            // Null before the reply arrives and on failure; otherwise the GPatentResponse built by
            // Deserialize.
            get { return (GPatentResponse)(base.Result); }
        }
    }

    public class PatentSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // Date (1) adds "&scoring=d"; Relevance (0) adds nothing.
            retVal += OptionalArg("scoring", ArgStrings.scoringmap[Convert.ToInt32(Scoring)]);
            // The status table holds whole parameters, since issued and filed each have their own.
            if (SearchPatentStatus.All != Types)
                retVal += "&" + ArgStrings.psmap[Convert.ToInt32(Types)];
            // For example, IssuedOnly (1) appends "&as_psrg=1" unescaped, while All (0) is skipped
            // by the check, so no bare "&" is added.
            return retVal;
        }
        public SearchScoring Scoring { get; set; }
        /// <summary>
        /// The default, All, adds no status parameter.
        /// </summary>
        public SearchPatentStatus Types { get; set; }
    }

    /// <summary>
    /// Values index psmap, so members and entries must stay in the same order.
    /// </summary>
    public enum SearchPatentStatus
    {
        All = 0,
        IssuedOnly = 1,
        FiledOnly = 2
    };

    public class GPatentSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so only patent arguments are accepted.
        /// </summary>
        public void SearchAsync(PatentSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<PatentSearchEventArgs> SearchComplete;
        public event EventHandler<PatentSearchEventArgs> SearchFailed;
        public event EventHandler<PatentSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // The base address or its environment override, followed by the patent path.
            get { return base.ServiceURI + PatentResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Read into a local so an unsubscribe on another thread after the check cannot lead to
            // a null call.
            EventHandler<PatentSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new PatentSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<PatentSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new PatentSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<PatentSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new PatentSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            // The concrete type makes responseData read as GPatentResponseData with patent result
            // fields.
            return base.DeserializeImpl<GPatentResponse>(result);
        }
    }
}
