/*
 * Tests the local-search kind end to end and its query building. One test runs a search, checks
 * the progress sequence and the bound fields, then pages by reusing the args with a new
 * StartIndex. Another checks the exact query string under a culture whose decimal separator is a
 * comma. The last two check the two failure paths. A refused query is reported through an Error
 * progress event, while a refused connection is reported through SearchFailed. Every search goes
 * through the Search helper and SearchRunner.
 */
using System;
using System.Globalization;
using System.Threading;
using GSearch;
using Xunit;

namespace GSearch.Tests
{
    [Collection("service")]
    public class LocalSearchTests
    {
        /// <summary>
        /// Subscribes all three handlers before starting, so no event raised during the search is
        /// missed.
        /// </summary>
        static SearchEvents<LocalSearchEventArgs> Search(LocalSearchArgs args)
        {
            return SearchRunner.Run<LocalSearchEventArgs>((progress, complete, failed) =>
            {
                GLocalSearch gls = new GLocalSearch();
                gls.SearchProgressChanged += progress;
                gls.SearchComplete += complete;
                gls.SearchFailed += failed;
                gls.SearchAsync(args);
            });
        }

        [Fact]
        public void LocalSearchReturnsMatchesAndPagesThroughStartIndex()
        {
            // As ExecLocalSearch fills them, with a search center and the first result type.
            LocalSearchArgs lsa = new LocalSearchArgs();
            lsa.Terms = "pizza";
            lsa.HostLang = (SearchHostLang)0;
            lsa.ResultSize = (SearchResultSize)0;
            lsa.ApiKey = "";
            // A search center is sent as sll=latitude,longitude.
            lsa.SearchCenter = new Coordinate();
            lsa.SearchCenter.Latitude = 47.6;
            lsa.SearchCenter.Longitude = -122.3;
            lsa.Results = (SearchLocalResults)0;

            SearchEvents<LocalSearchEventArgs> first = Search(lsa);
            Assert.Null(first.Failed);
            // A successful search raises exactly these three progress events, in this order,
            // before SearchComplete.
            Assert.Equal(new[] { SearchStatus.Connecting, SearchStatus.ResultsReceivedWaiting, SearchStatus.ResultsReceived },
                first.Progress.ConvertAll(e => e.Status));
            // The final progress event and SearchComplete carry the same response object, not two
            // deserialized copies.
            Assert.Same(first.Progress[2].Result, first.Complete.Result);
            GLocalResults[] results = first.Complete.Result.Response.Results;
            Assert.Equal(4, results.Length);
            Assert.All(results, r => Assert.Contains("pizza", r.TitleNoFormatting, StringComparison.OrdinalIgnoreCase));
            Assert.Equal("Luigi's Pizza", results[0].TitleNoFormatting);
            Assert.Equal("http://local.example.com/l1", results[0].Url);
            Assert.Equal("12 Harbor Street", results[0].StreetAddress);
            Assert.Equal("Seattle", results[0].City);
            Assert.Equal("http://maps.example.com/dd/l1", results[0].DdUrl);
            // The service adds a page for each i while i*4 < match count. A second page that holds
            // one result means there are five matches: i=0 gives start 0, i=1 gives start 4, and
            // i=2 stops because 8 is not below 5. The starts arrive as JSON strings and bind here
            // as integers.
            GPage[] pages = first.Complete.Result.Response.Cursor.Pages;
            Assert.Equal(new[] { 0, 4 }, Array.ConvertAll(pages, p => p.Start));
            Assert.Equal(new[] { 1, 2 }, Array.ConvertAll(pages, p => p.Label));

            // LocalSearchToPage reuses the arg set with the start index of the page clicked.
            lsa.StartIndex = pages[1].Start;
            // Start 4 skips the first page, leaving only the fifth match.
            GLocalResults[] second = Search(lsa).Complete.Result.Response.Results;
            Assert.Single(second);
            Assert.Equal("Napoli Pizza House", second[0].TitleNoFormatting);
        }

        [Fact]
        public void LocalSearchArgsBuildTheQuery()
        {
            // Under de-DE the decimal separator is a comma, so the expected "47.5,8.25" proves the
            // coordinates are formatted with a point regardless of culture; the finally block
            // restores the culture for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                LocalSearchArgs lsa = new LocalSearchArgs();
                lsa.Terms = "pizza & pasta";
                lsa.HostLang = SearchHostLang.French;
                lsa.ResultSize = SearchResultSize.Large;
                lsa.ApiKey = "k 1";
                lsa.StartIndex = 8;
                lsa.SearchCenter = new Coordinate();
                lsa.SearchCenter.Latitude = 47.5;
                lsa.SearchCenter.Longitude = 8.25;
                lsa.Bounding = new BoundingRect();
                lsa.Bounding.Term1 = 0.5;
                lsa.Bounding.Term2 = 0.25;
                lsa.Results = SearchLocalResults.KmlOnly;
                // Spaces escape as %20 rather than +, "&" escapes as %26, and the parameters
                // appear in a fixed order: v, q, hl, rsz, start, key, sll, sspn, mrt.
                Assert.Equal("v=1.0&q=pizza%20%26%20pasta&hl=fr&rsz=large&start=8&key=k%201&sll=47.5,8.25&sspn=0.5,0.25&mrt=kmlonly",
                    lsa.ToQueryString());

                // No key, no center and no bounding box send none of them; LocalOnly is the default.
                lsa = new LocalSearchArgs();
                lsa.Terms = "pizza";
                lsa.ApiKey = "";
                Assert.Equal("v=1.0&q=pizza&hl=en&rsz=small&start=0&mrt=localonly", lsa.ToQueryString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RefusedQueryEndsInProgressError()
        {
            LocalSearchArgs lsa = new LocalSearchArgs();
            // The service answers empty terms with HTTP 200 and a body whose responseStatus is 400
            // and whose details say "invalid query". The library reports that as an Error progress
            // event carrying those details, and Run stops on it.
            lsa.Terms = "";
            SearchEvents<LocalSearchEventArgs> events = Search(lsa);
            Assert.Null(events.Failed);
            Assert.Null(events.Complete);
            LocalSearchEventArgs last = events.Progress[events.Progress.Count - 1];
            Assert.Equal(SearchStatus.Error, last.Status);
            Assert.Contains("invalid query", last.Ex.Message);
        }

        [Fact]
        public void RefusedConnectionEndsInSearchFailed()
        {
            // Saved so that the finally block can point the library back at the fixture's service
            // for the tests that follow.
            string address = Environment.GetEnvironmentVariable("GSEARCH_SERVICE_URI");
            // FreeAddress opens a listener on port 0, reads the port it got and closes it again,
            // so nothing is listening there and the connection is refused.
            Environment.SetEnvironmentVariable("GSEARCH_SERVICE_URI", SearchRunner.FreeAddress());
            try
            {
                LocalSearchArgs lsa = new LocalSearchArgs();
                lsa.Terms = "pizza";
                SearchEvents<LocalSearchEventArgs> events = Search(lsa);
                Assert.Null(events.Complete);
                Assert.Equal(SearchStatus.Error, events.Failed.Status);
                Assert.NotNull(events.Failed.Ex);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GSEARCH_SERVICE_URI", address);
            }
        }
    }
}
