/*
 * Runs book searches through the shared core and turns replies into GBookResponse. BookSearchArgs
 * adds the as_brr parameter to the core query, and ServiceURI joins the base address with the book
 * path from resources. Deserialize picks the JSON type, and the On... overrides rewrap each core
 * event as BookSearchEventArgs before raising the public events.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    [DataContract]
    public class GBookResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "authors")]
        public string Authors { get; set; }
        [DataMember(Name = "tbUrl")]
        public string TbUrl { get; set; }
    }

    [DataContract]
    public class GBookResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GBookResults[] Results { get; set; }
    }

    [DataContract]
    public class GBookResponse : GResponse
    {
        [DataMember(Name = "responseData")]
        public GBookResponseData Response { get; set; }
    }

    internal class BookResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Built on the first read and kept in the static field for later calls.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.BookResources", typeof(BookResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class BookSearchEventArgs : SearchEventArgs
    {
        public BookSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GBookResponse Result
        {
            // Null for progress events before the reply arrives and for failures; otherwise the
            // object Deserialize built as GBookResponse.
            get { return (GBookResponse)(base.Result); }
        }
    }

    public class BookSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // Both brrmap entries are non-empty, so as_brr is always sent: AllBooks (0) gives
            // "&as_brr=0" and FullViewOnly (1) gives "&as_brr=1". A value outside 0 and 1 throws
            // here.
            retVal += OptionalArg("as_brr", ArgStrings.brrmap[Convert.ToInt32(BookTypes)]);
            return retVal;
        }
        public SearchBookViewTypes BookTypes { get; set; }
    }

    /// <summary>
    /// Member values index brrmap, so a new member needs a matching entry there.
    /// </summary>
    public enum SearchBookViewTypes
    {
        AllBooks = 0,
        FullViewOnly = 1
    };

    public class GBookSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so only book arguments are accepted.
        /// </summary>
        public void SearchAsync(BookSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<BookSearchEventArgs> SearchComplete;
        public event EventHandler<BookSearchEventArgs> SearchFailed;
        public event EventHandler<BookSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // The base address, or its environment override, followed by the book path.
            get { return base.ServiceURI + BookResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // Copied to a local so a handler removed on another thread after the null check cannot
            // cause a null call.
            EventHandler<BookSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new BookSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<BookSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new BookSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<BookSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new BookSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            return base.DeserializeImpl<GBookResponse>(result);
        }
    }
}
