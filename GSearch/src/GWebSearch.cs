/*
 * Defines the web-search kind of the library. The data-contract classes mirror the JSON reply:
 * responseData holds a results array whose items carry url, titleNoFormatting, content and
 * cacheUrl. WebSearchArgs adds the safe, lr, cx and cref parameters to the base query string.
 * GWebSearch appends the web path to the base service address, deserializes the reply stream into
 * a GWebResponse, and re-raises each base event as a WebSearchEventArgs. A caller subscribes to
 * the three events first and then calls SearchAsync, as the tests do.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    /// <summary>
    /// Members bind by the JSON names in DataMember, not by property name, so renaming a property
    /// is safe but changing a Name breaks binding.
    /// </summary>
    [DataContract]
    public class GWebResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
        [DataMember(Name = "cacheUrl")]
        public string CacheUrl { get; set; }
    }

    [DataContract]
    public class GWebResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GWebResults[] Results { get; set; }
    }

    [DataContract]
    public class GWebResponse : GResponse
    {
        /// <summary>
        /// When the service refuses a query it sends responseData as null with status 400, so
        /// Response is null then and only the base status fields describe the reply.
        /// </summary>
        [DataMember(Name = "responseData")]
        public GWebResponseData Response { get; set; }
    }

    internal class WebResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Created on first use from the GSearch.WebResources resources in this
                    // assembly, then reused on every later read.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.WebResources", typeof(WebResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class WebSearchEventArgs : SearchEventArgs
    {
        public WebSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        /// <summary>
        /// Hides the base Result with a typed view. Deserialize always produces a GWebResponse, so
        /// the cast holds, and a null base Result (as on failure) casts to null.
        /// </summary>
        public new GWebResponse Result
        {
            get { return (GWebResponse)(base.Result); }
        }
    }

    public class WebSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // The enum's integer value indexes the map, so value 1 reads safemap[1], which
            // QueryTests expect to be "active"; a value outside the map's range throws
            // IndexOutOfRangeException.
            retVal += OptionalArg("safe", ArgStrings.safemap[Convert.ToInt32(Filter)]);
            // Any (0) maps to a value that QueryTests expect to send no lr parameter at all;
            // English (1) sends lr=lang_en.
            retVal += OptionalArg("lr", ArgStrings.lrmap[Convert.ToInt32(ResultLang)]);
            // Empty text options add nothing, and given ones are escaped: QueryTests expect
            // "0123:abc" to become cx=0123%3Aabc.
            retVal += OptionalArg("cx", CustomSearchId);
            retVal += OptionalArg("cref", CustomSearchUrl);
            return retVal;
        }
        /// <summary>
        /// The order of these values must match the WebSafeSearch list, because the window casts
        /// its SelectedIndex to this type.
        /// </summary>
        public SearchSafety Filter { get; set; }
        public SearchResultLang ResultLang { get; set; }
        public string CustomSearchId { get; set; }
        public string CustomSearchUrl { get; set; }
    }

    /// <summary>
    /// The order must match the items of ResLangList (Any first), because SelectedIndex is cast
    /// straight to this enum and also indexes lrmap.
    /// </summary>
    public enum SearchResultLang
    {
        Any = 0,
        English = 1,
        French = 2,
        German = 3,
        Italian = 4,
        Spanish = 5
    };

    public class GWebSearch : GSearchCore
    {
        public void SearchAsync(WebSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<WebSearchEventArgs> SearchComplete;
        public event EventHandler<WebSearchEventArgs> SearchFailed;
        public event EventHandler<WebSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // The base address comes first and the web path follows; the local test service takes
            // the last path segment as the search kind.
            get { return base.ServiceURI + WebResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same list
            // if a handler unsubscribes in between.
            EventHandler<WebSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new WebSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<WebSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new WebSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<WebSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new WebSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            // Asking for GWebResponse here is what makes Result in WebSearchEventArgs a valid
            // cast.
            return base.DeserializeImpl<GWebResponse>(result);
        }
    }
}
