/*
 * Runs one search of each kind against the local service that ServiceFixture starts for the
 * "service" collection. Each test fills its args the way the window's Exec method does, then hands
 * SearchRunner a lambda that subscribes the three handlers and calls SearchAsync. Each test reads
 * Complete.Result.Response.Results and checks the count and the bound fields of the first result
 * against the service's data file. If a search fails, Complete stays null, and the chained access
 * throws a NullReferenceException instead of a plain assertion failure. The news test also checks
 * that a search with no terms goes through once a topic is set.
 */
using System;
using GSearch;
using Xunit;

namespace GSearch.Tests
{
    /// <summary>
    /// Each kind run with its args filled as its Exec method fills them from a new window: the
    /// terms, then every list at its first item and every text box empty.
    /// </summary>
    [Collection("service")]
    public class KindSearchTests
    {
        /// <summary>
        /// Fills only the fields every kind shares. Each cast of 0 picks the first list item, and
        /// the empty ApiKey keeps any key parameter out of the query, as
        /// LocalSearchArgsBuildTheQuery shows.
        /// </summary>
        static T Filled<T>(string terms) where T : SearchArgs, new()
        {
            T args = new T();
            args.Terms = terms;
            // Value 0 is English, which sends hl=en.
            args.HostLang = (SearchHostLang)0;
            // Value 0 is Small, which sends rsz=small, so the service pages four results at a time
            // instead of eight.
            args.ResultSize = (SearchResultSize)0;
            args.ApiKey = "";
            return args;
        }

        [Fact]
        public void WebSearchReturnsTheBoundFields()
        {
            WebSearchArgs wsa = Filled<WebSearchArgs>("garden");
            // These are the first items of the web lists and the empty custom-search boxes, so the
            // query sends safe=moderate and no lr, cx or cref.
            wsa.Filter = (SearchSafety)0;
            wsa.ResultLang = (SearchResultLang)0;
            wsa.CustomSearchId = "";
            wsa.CustomSearchUrl = "";
            // Run installs its own synchronization context, calls this lambda with its three
            // handlers, and pumps posted callbacks until SearchComplete, SearchFailed or an Error
            // progress arrives, failing after 20 idle seconds.
            GWebResults[] results = SearchRunner.Run<WebSearchEventArgs>((progress, complete, failed) =>
            {
                GWebSearch gws = new GWebSearch();
                gws.SearchProgressChanged += progress;
                gws.SearchComplete += complete;
                gws.SearchFailed += failed;
                gws.SearchAsync(wsa);
            }).Complete.Result.Response.Results;
            // With rsz=small the service takes at most four matches from start 0, so four results
            // is either a full first page or the whole match set.
            Assert.Equal(4, results.Length);
            Assert.Equal("http://www.example.com/garden/roses", results[0].Url);
            Assert.Equal("Growing roses in a small garden", results[0].TitleNoFormatting);
            Assert.Equal("Pruning, feeding and watering roses.", results[0].Content);
            Assert.Equal("http://cache.example.com/1", results[0].CacheUrl);
        }

        [Fact]
        public void ImageSearchReturnsTheBoundFields()
        {
            // The service keeps an item only if every lower-cased word occurs in the joined text
            // of all its fields, so exactly one image holds both "storm" and "lighthouse".
            ImageSearchArgs isa = Filled<ImageSearchArgs>("storm lighthouse");
            isa.Filter = (SearchSafety)0;
            isa.SearchDomain = "";
            isa.ImageSize = (SearchImageSize)0;
            isa.Color = (SearchImageColor)0;
            isa.ImageType = (SearchImageType)0;
            isa.FileType = (SearchImageFileType)0;
            isa.Restriction = (SearchImageRestrict)0;
            GImageResults[] results = SearchRunner.Run<ImageSearchEventArgs>((progress, complete, failed) =>
            {
                GImageSearch gis = new GImageSearch();
                gis.SearchProgressChanged += progress;
                gis.SearchComplete += complete;
                gis.SearchFailed += failed;
                gis.SearchAsync(isa);
            }).Complete.Result.Response.Results;
            Assert.Single(results);
            Assert.Equal("http://img.example.com/lighthouse2.jpg", results[0].Url);
            Assert.Equal("http://img.example.com/tb/lighthouse2.jpg", results[0].TbUrl);
            Assert.Equal("http://www.example.com/storm", results[0].OriginalContextUrl);
            Assert.Equal("Lighthouse in a storm", results[0].TitleNoFormatting);
            Assert.Equal("Waves breaking at a lighthouse", results[0].Content);
        }

        [Fact]
        public void VideoSearchReturnsTheBoundFields()
        {
            // Matching is by substring on lower-cased text, so "rye" finds "Rye bread"; it would
            // also match inside a longer word.
            VideoSearchArgs vsa = Filled<VideoSearchArgs>("rye");
            vsa.VideoScoring = (SearchScoring)0;
            GVideoResults[] results = SearchRunner.Run<VideoSearchEventArgs>((progress, complete, failed) =>
            {
                GVideoSearch gvs = new GVideoSearch();
                gvs.SearchProgressChanged += progress;
                gvs.SearchComplete += complete;
                gvs.SearchFailed += failed;
                gvs.SearchAsync(vsa);
            }).Complete.Result.Response.Results;
            Assert.Single(results);
            Assert.Equal("http://video.example.com/v3", results[0].Url);
            Assert.Equal("http://video.example.com/tb/v3.jpg", results[0].TbUrl);
            Assert.Equal("Rye bread", results[0].TitleNoFormatting);
            Assert.Equal("A dark rye bread loaf.", results[0].Content);
            Assert.Equal("http://video.example.com/play/v3", results[0].PlayUrl);
        }

        [Fact]
        public void BookSearchReturnsTheBoundFields()
        {
            // Words may match in different fields because the service joins every field before
            // matching: "sea" comes from the title and "holm" from the authors.
            BookSearchArgs bsa = Filled<BookSearchArgs>("sea holm");
            bsa.BookTypes = (SearchBookViewTypes)0;
            GBookResults[] results = SearchRunner.Run<BookSearchEventArgs>((progress, complete, failed) =>
            {
                GBookSearch gbs = new GBookSearch();
                gbs.SearchProgressChanged += progress;
                gbs.SearchComplete += complete;
                gbs.SearchFailed += failed;
                gbs.SearchAsync(bsa);
            }).Complete.Result.Response.Results;
            Assert.Single(results);
            Assert.Equal("http://books.example.com/b3", results[0].Url);
            Assert.Equal("Sea Birds of the North", results[0].TitleNoFormatting);
            Assert.Equal("Ida Holm", results[0].Authors);
            Assert.Equal("http://books.example.com/tb/b3.jpg", results[0].TbUrl);
        }

        [Fact]
        public void BlogSearchReturnsTheBoundFields()
        {
            BlogSearchArgs blsa = Filled<BlogSearchArgs>("marathon training");
            blsa.Scoring = (SearchScoring)0;
            GBlogResults[] results = SearchRunner.Run<BlogSearchEventArgs>((progress, complete, failed) =>
            {
                GBlogSearch gbls = new GBlogSearch();
                gbls.SearchProgressChanged += progress;
                gbls.SearchComplete += complete;
                gbls.SearchFailed += failed;
                gbls.SearchAsync(blsa);
            }).Complete.Result.Response.Results;
            Assert.Single(results);
            Assert.Equal("http://blog.example.com/p2", results[0].PostUrl);
            Assert.Equal("Marathon training week 3", results[0].TitleNoFormatting);
            Assert.Equal("Long runs and rest days.", results[0].Content);
            Assert.Equal("http://blog.example.com/", results[0].BlogUrl);
        }

        [Fact]
        public void PatentSearchReturnsTheBoundFields()
        {
            PatentSearchArgs psa = Filled<PatentSearchArgs>("bicycle lamp");
            psa.Scoring = (SearchScoring)0;
            psa.Types = (SearchPatentStatus)0;
            GPatentResults[] results = SearchRunner.Run<PatentSearchEventArgs>((progress, complete, failed) =>
            {
                GPatentSearch gps = new GPatentSearch();
                gps.SearchProgressChanged += progress;
                gps.SearchComplete += complete;
                gps.SearchFailed += failed;
                gps.SearchAsync(psa);
            }).Complete.Result.Response.Results;
            Assert.Single(results);
            Assert.Equal("http://patents.example.com/p3", results[0].Url);
            Assert.Equal("Bicycle lamp holder", results[0].TitleNoFormatting);
            Assert.Equal("A clamp for a lamp on the handlebar.", results[0].Content);
            Assert.Equal("http://patents.example.com/tb/p3.png", results[0].TbUrl);
        }

        [Fact]
        public void NewsSearchRunsOnATopicWithoutTerms()
        {
            // CheckGoButton allows a news search with no terms once a topic other than None is chosen.
            NewsSearchArgs nsa = Filled<NewsSearchArgs>("");
            nsa.Scoring = (SearchScoring)0;
            nsa.Location = "";
            nsa.QuotedPersonId = "";
            // Value 1 is Headlines, which sends topic=h. The service accepts a news query with no
            // q when a topic is set. It then uses geo as the terms, and the empty Location sends
            // no geo, so the terms are "". The word list is then empty, All over it is true, and
            // every news item matches; four results is therefore the small page limit.
            nsa.Topic = (SearchNewsTopics)1;
            nsa.Edition = (SearchNewsEdition)0;
            SearchEvents<NewsSearchEventArgs> events = SearchRunner.Run<NewsSearchEventArgs>((progress, complete, failed) =>
            {
                GNewsSearch gns = new GNewsSearch();
                gns.SearchProgressChanged += progress;
                gns.SearchComplete += complete;
                gns.SearchFailed += failed;
                gns.SearchAsync(nsa);
            });
            // The last progress is ResultsReceived rather than Error, which shows that the
            // terms-less query was not refused.
            Assert.Equal(SearchStatus.ResultsReceived, events.Progress[events.Progress.Count - 1].Status);
            GNewsResults[] results = events.Complete.Result.Response.Results;
            Assert.Equal(4, results.Length);
            Assert.Equal("http://news.example.com/n1", results[0].Url);
            Assert.Equal("Election results announced", results[0].TitleNoFormatting);
            Assert.Equal("Votes counted overnight.", results[0].Content);
            Assert.Equal("http://news.example.com/r/n1", results[0].SignedRedirectUrl);
            Assert.Equal("Daily Example", results[0].Publisher);
            Assert.Equal("http://news.example.com/c/n1", results[0].ClusterUrl);
        }
    }
}
