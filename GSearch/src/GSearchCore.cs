/*
 * Holds the shared request pipeline and data types for every search service. A service class
 * supplies ServiceURI, Deserialize and three On... event hooks. SearchAsync builds the address
 * from the argument's ToQueryString, and a BackgroundWorker fetches it and deserializes the body.
 * The progress and completion callbacks then turn the worker's results into SearchEventArgs for
 * those hooks. ArgStrings maps each enum's numeric value to its query value, and the DataContract
 * types mirror the JSON reply.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace GSearch
{
    /// <summary>
    /// Progress runs Connecting, then ResultsReceivedWaiting once the response stream is open, then
    /// ResultsReceived or Error.
    /// </summary>
    public enum SearchStatus
    {
        Connecting,
        ResultsReceivedWaiting,
        ResultsReceived,
        Error
    };

    public class SearchEventArgs : EventArgs
    {
        /// <summary>
        /// Result and Ex are null for the Connecting and ResultsReceivedWaiting reports; Ex is set
        /// only for errors.
        /// </summary>
        public SearchEventArgs(SearchStatus status, GResponse result, Exception ex)
        {
            this.Status = status;
            this.Result = result;
            this.Ex = ex;
        }

        public SearchStatus Status { get; private set; }
        public GResponse Result { get; private set; }
        public Exception Ex { get; private set; }
    }

    [DataContract]
    public class GResponse
    {
        [DataMember(Name = "responseDetails")]
        public string ResponseDetails { get; set; }
        /// <summary>
        /// The reply's own status code; only 200 is treated as success in
        /// worker_RunWorkerCompleted.
        /// </summary>
        [DataMember(Name = "responseStatus")]
        public int ResponseStatus { get; set; }
    }

    [DataContract]
    public class GResponseData
    {
        [DataMember(Name = "cursor")]
        public GCursor Cursor { get; set; }
    }

    [DataContract]
    public class GResults
    {
    }

    [DataContract]
    public class GCursor
    {
        [DataMember(Name = "pages")]
        public GPage[] Pages { get; set; }
    }

    [DataContract]
    public class GPage
    {
        [DataMember(Name = "start")]
        public int Start { get; set; }
        [DataMember(Name = "label")]
        public int Label { get; set; }
    }

    public enum SearchHostLang
    {
        English = 0,
        French = 1,
        German = 2,
        Italian = 3,
        Spanish = 4
    };

    public enum SearchResultSize
    {
        Small = 0,
        Large = 1
    };

    public enum SearchSafety
    {
        Moderate = 0,
        Active = 1,
        Off = 2
    };

    public enum SearchScoring
    {
        Relevance = 0,
        Date = 1
    };

    /// <summary>
    /// Query values indexed by the numeric value of their enum; an empty entry sends nothing.
    /// </summary>
    internal static class ArgStrings
    {
        internal static readonly string[] hlmap = { "en", "fr", "de", "it", "es" };
        internal static readonly string[] rszmap = { "small", "large" };
        internal static readonly string[] safemap = { "moderate", "active", "off" };
        internal static readonly string[] scoringmap = { "", "d" };
        internal static readonly string[] lrtmap = { "blended", "kmlonly", "localonly" };
        internal static readonly string[] lrmap = { "", "lang_en", "lang_fr", "lang_de", "lang_it", "lang_es" };
        internal static readonly string[] imgszmap = { "", "icon", "small", "medium", "large", "xlarge", "huge" };
        internal static readonly string[] imgcolormap = { "", "black", "blue", "brown", "gray", "green", "orange", "pink", "purple", "red", "teal", "white", "yellow" };
        internal static readonly string[] imgtypemap = { "", "face", "photo", "clipart", "lineart" };
        internal static readonly string[] filetypemap = { "", "jpg", "png", "gif", "bmp" };
        internal static readonly string[] rightsmap = { "", "cc_publicdomain" };
        internal static readonly string[] brrmap = { "0", "1" };
        internal static readonly string[] psmap = { "", "as_psrg=1", "as_psra=1" };
        internal static readonly string[] topicmap = { "", "h", "w", "b", "n", "t", "el", "p", "e", "s", "m" };
        internal static readonly string[] nedmap = { "us", "uk", "ca", "au", "in" };
    }

    public class SearchArgs
    {
        public virtual String ToQueryString()
        {
            // For example, Terms "a b", English, Small, StartIndex 8 and no key give
            // "v=1.0&q=a%20b&hl=en&rsz=small&start=8". A null Terms makes Uri.EscapeDataString
            // throw ArgumentNullException.
            string retVal = "v=1.0&q=" + Uri.EscapeDataString(Terms)
                + "&hl=" + ArgStrings.hlmap[Convert.ToInt32(HostLang)]
                + "&rsz=" + ArgStrings.rszmap[Convert.ToInt32(ResultSize)]
                + "&start=" + StartIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The key is escaped and left out when null or empty.
            retVal += OptionalArg("key", ApiKey);
            return retVal;
        }

        /// <summary>
        /// "&amp;name=value" with the value escaped, or nothing when the value is empty.
        /// </summary>
        protected static string OptionalArg(string name, string value)
        {
            return String.IsNullOrEmpty(value) ? "" : "&" + name + "=" + Uri.EscapeDataString(value);
        }

        public string Terms { get; set; }
        public SearchHostLang HostLang { get; set; }
        public SearchResultSize ResultSize { get; set; }
        public string ApiKey { get; set; }
        /// <summary>
        /// Formatted with the invariant culture so the thread's culture cannot change the digits or
        /// sign.
        /// </summary>
        public int StartIndex { get; set; }
    }

    public abstract class GSearchCore
    {
        public virtual string ServiceURI
        {
            // GSEARCH_SERVICE_URI, when set, replaces the base address of the search service.
            get
            {
                string uri = Environment.GetEnvironmentVariable("GSEARCH_SERVICE_URI");
                return String.IsNullOrEmpty(uri) ? "http://ajax.googleapis.com/ajax/services/search/" : uri;
            }
        }

        /// <summary>
        /// The query string is built on the calling thread, so a bad argument throws here. The
        /// request runs on a BackgroundWorker whose events come back to the calling thread when it
        /// has a synchronization context, as the window's dispatcher does.
        /// </summary>
        protected void SearchAsync(SearchArgs args)
        {
            // ServiceURI is read here, on the calling thread, so the environment variable is
            // checked once per search.
            string uri = ServiceURI + "?" + args.ToQueryString();
            // A fresh worker per call, so searches started together run independently and each
            // raises its own series of events on this object.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync(uri);
        }

        /// <summary>
        /// Runs on the worker thread; any exception from the request or the JSON read is caught by
        /// BackgroundWorker and shows up as e.Error in worker_RunWorkerCompleted.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // The percentage is unused; the status rides in UserState, which
            // worker_ProgressChanged casts back.
            worker.ReportProgress(0, SearchStatus.Connecting);
            using (WebResponse response = WebRequest.Create((string)e.Argument).GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                worker.ReportProgress(0, SearchStatus.ResultsReceivedWaiting);
                // Deserialize must read the whole body here, since the stream and response are
                // disposed at the end of the using blocks.
                e.Result = Deserialize(stream);
            }
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnSearchProgressChanged(new SearchEventArgs((SearchStatus)e.UserState, null, null));
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Checked first because reading e.Result while an error is set throws.
            if (null != e.Error)
            {
                OnSearchFailed(new SearchEventArgs(SearchStatus.Error, null, e.Error));
                return;
            }
            GResponse result = (GResponse)e.Result;
            // A reply that parses but carries a non-200 status goes out as a progress event with
            // status Error, the response, and an exception holding ResponseDetails; neither
            // SearchComplete nor SearchFailed is raised.
            if (200 != result.ResponseStatus)
            {
                OnSearchProgressChanged(new SearchEventArgs(SearchStatus.Error, result, new Exception(result.ResponseDetails)));
                return;
            }
            SearchEventArgs se = new SearchEventArgs(SearchStatus.ResultsReceived, result, null);
            // Success raises progress with ResultsReceived and then completion, both with the same
            // event-args object.
            OnSearchProgressChanged(se);
            OnSearchComplete(se);
        }

        protected abstract void OnSearchComplete(SearchEventArgs e);
        protected abstract void OnSearchFailed(SearchEventArgs e);
        protected abstract void OnSearchProgressChanged(SearchEventArgs e);
        protected abstract GResponse Deserialize(Stream result);

        protected GResponse DeserializeImpl<T>(Stream result) where T : GResponse
        {
            // The serializer is built for the concrete response type, so responseData is read into
            // that service's data and result classes.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            return (GResponse)serializer.ReadObject(result);
        }
    }
}
