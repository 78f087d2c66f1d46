/*
 * Sends blog search requests through the shared core and hands back typed results. The core builds
 * the query from BlogSearchArgs, fetches the address from ServiceURI, then calls Deserialize to
 * read the JSON reply into GBlogResponse. It raises its events through the three On... overrides,
 * which rewrap each SearchEventArgs as BlogSearchEventArgs so handlers see the blog response type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    /// <summary>
    /// One blog hit; the DataMember names are the JSON keys read from each entry of the results
    /// array.
    /// </summary>
    [DataContract]
    public class GBlogResults : GResults
    {
        [DataMember(Name = "postUrl")]
        public string PostUrl { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
        [DataMember(Name = "blogUrl")]
        public string BlogUrl { get; set; }
    }

    [DataContract]
    public class GBlogResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GBlogResults[] Results { get; set; }
    }

    [DataContract]
    public class GBlogResponse : GResponse
    {
        /// <summary>
        /// Read from the "responseData" key; the status and details come from the GResponse base.
        /// </summary>
        [DataMember(Name = "responseData")]
        public GBlogResponseData Response { get; set; }
    }

    internal class BlogResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Created on the first read and then kept in the static field; it looks up the
                    // embedded resource named here in this assembly.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.BlogResources", typeof(BlogResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            // The blog path that GBlogSearch.ServiceURI appends to the base address.
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class BlogSearchEventArgs : SearchEventArgs
    {
        public BlogSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GBlogResponse Result
        {
            // The cast holds because Deserialize here builds GBlogResponse; for progress events
            // before the reply and for failures the base Result is null, and so is this.
            get { return (GBlogResponse)(base.Result); }
        }
    }

    public class BlogSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // Scoring Date (1) picks "d" and adds "&scoring=d"; Relevance (0) picks the empty
            // entry, so nothing is added.
            retVal += OptionalArg("scoring", ArgStrings.scoringmap[Convert.ToInt32(Scoring)]);
            return retVal;
        }
        public SearchScoring Scoring { get; set; }
    }

    public class GBlogSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so callers can only pass blog arguments.
        /// </summary>
        public void SearchAsync(BlogSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<BlogSearchEventArgs> SearchComplete;
        public event EventHandler<BlogSearchEventArgs> SearchFailed;
        public event EventHandler<BlogSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            get { return base.ServiceURI + BlogResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Copied to a local so a handler removed between the check and the call cannot leave a
            // null delegate to invoke.
            EventHandler<BlogSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new BlogSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<BlogSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new BlogSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<BlogSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new BlogSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            return base.DeserializeImpl<GBlogResponse>(result);
        }
    }
}
