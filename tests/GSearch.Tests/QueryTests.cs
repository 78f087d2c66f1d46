/*
 * Checks query building without any network. For every ComboBox in GSearchPad.xaml it confirms the
 * item texts and their order, then sets the bound enum property to each index in turn and checks
 * the parameter that value sends. It also checks that the text options are left out when empty and
 * escaped when given. The class is not in the "service" collection because no search runs; tests
 * still run one at a time, since parallel runs are disabled for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GSearch;
using Xunit;

namespace GSearch.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// For each ComboBox of GSearchPad.xaml: the args that its Exec method fills, the property
        /// that takes the cast SelectedIndex, the items in order, and what each item sends ("" for
        /// nothing, in which case no parameter starting with the given name may appear; a value with
        /// "=" is a whole parameter).
        /// </summary>
        static readonly (string Box, Func<SearchArgs> Args, string Property, string Param, string Items, string Values)[] Lists =
        {
            ("HostLangList", () => new WebSearchArgs(), "HostLang", "hl",
                "English|French|German|Italian|Spanish", "en|fr|de|it|es"),
            ("ResultSize", () => new WebSearchArgs(), "ResultSize", "rsz",
                "Small|Large", "small|large"),
            ("WebSafeSearch", () => new WebSearchArgs(), "Filter", "safe",
                "Moderate|Active|Off", "moderate|active|off"),
            ("ResLangList", () => new WebSearchArgs(), "ResultLang", "lr",
                "Any|English|French|German|Italian|Spanish", "|lang_en|lang_fr|lang_de|lang_it|lang_es"),
            ("ImageSearchSafetyList", () => new ImageSearchArgs(), "Filter", "safe",
                "Moderate|Active|Off", "moderate|active|off"),
            ("ImageSearchSizeList", () => new ImageSearchArgs(), "ImageSize", "imgsz",
                "Any|Icon|Small|Medium|Large|Extra large|Huge", "|icon|small|medium|large|xlarge|huge"),
            ("ImageSearchColorList", () => new ImageSearchArgs(), "Color", "imgcolor",
                "Any|Black|Blue|Brown|Gray|Green|Orange|Pink|Purple|Red|Teal|White|Yellow",
                "|black|blue|brown|gray|green|orange|pink|purple|red|teal|white|yellow"),
            ("ImageSearchTypeList", () => new ImageSearchArgs(), "ImageType", "imgtype",
                "Any|Faces|Photo|Clip art|Line art", "|face|photo|clipart|lineart"),
            ("ImageSearchFileTypeList", () => new ImageSearchArgs(), "FileType", "as_filetype",
                "Any|JPG|PNG|GIF|BMP", "|jpg|png|gif|bmp"),
            ("ImageSearchRestrictList", () => new ImageSearchArgs(), "Restriction", "as_rights",
                "None|Creative Commons", "|cc_publicdomain"),
            ("VideoSearchScoringList", () => new VideoSearchArgs(), "VideoScoring", "scoring",
                "Relevance|Date", "|d"),
            ("BookViewTypesList", () => new BookSearchArgs(), "BookTypes", "as_brr",
                "All books|Full view only", "0|1"),
            ("LocalResultTypesList", () => new LocalSearchArgs(), "Results", "mrt",
                "Blended|KML only|Local only", "blended|kmlonly|localonly"),
            ("BlogSearchScoringList", () => new BlogSearchArgs(), "Scoring", "scoring",
                "Relevance|Date", "|d"),
            ("PatentSearchScoringList", () => new PatentSearchArgs(), "Scoring", "scoring",
                "Relevance|Date", "|d"),
            ("PatentSearchStatusList", () => new PatentSearchArgs(), "Types", "as_psr",
                "All|Issued only|Filed only", "|as_psrg=1|as_psra=1"),
            ("NewsSearchScoringList", () => new NewsSearchArgs(), "Scoring", "scoring",
                "Relevance|Date", "|d"),
            ("NewsSearchTopicList", () => new NewsSearchArgs(), "Topic", "topic",
                "None|Headlines|World|Business|Nation|Science and technology|Elections|Politics|Entertainment|Sports|Health",
                "|h|w|b|n|t|el|p|e|s|m"),
            ("NewsSearchEditionList", () => new NewsSearchArgs(), "Edition", "ned",
                "US|UK|Canada|Australia|India", "us|uk|ca|au|in"),
        };

        [Fact]
        public void EveryListSendsWhatItsItemSays()
        {
            // The XAML is loaded from beside the test assembly, so it must be copied to the output
            // directory.
            XDocument xaml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "GSearchPad.xaml"));
            // x:Name lives in this XAML namespace, so the lookup has to use it rather than a plain
            // Name attribute.
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            foreach (var list in Lists)
            {
                // Single throws if the named box is missing or appears twice.
                XElement box = xaml.Descendants().Single(e => (string)e.Attribute(x + "Name") == list.Box);
                Assert.Equal(list.Items.Split('|'), box.Elements().Select(e => (string)e.Attribute("Content")).ToArray());
                string[] values = list.Values.Split('|');
                for (int i = 0; i < values.Length; i++)
                {
                    SearchArgs args = list.Args();
                    args.Terms = "t";
                    var property = args.GetType().GetProperty(list.Property);
                    // Enum.ToObject turns index i into the property's own enum type, mirroring the
                    // window's cast of SelectedIndex. For example, ImageSearchSizeList at index 5
                    // must send imgsz=xlarge.
                    property.SetValue(args, Enum.ToObject(property.PropertyType, i));
                    // The trailing "&" brackets the last parameter too, so a check for "&hl=en&"
                    // cannot pass on a longer value such as "&hl=enx".
                    string query = args.ToQueryString() + "&";
                    // Values that contain "=" are whole parameters: PatentSearchStatusList index 1
                    // must send as_psrg=1, which has no as_psr= prefix.
                    if (values[i].Contains('='))
                        Assert.Contains("&" + values[i] + "&", query);
                    else if (0 < values[i].Length)
                        Assert.Contains("&" + list.Param + "=" + values[i] + "&", query);
                    else
                        Assert.DoesNotContain("&" + list.Param, query);
                }
            }
        }

        [Fact]
        public void TextOptionsAreSentEscapedOnlyWhenGiven()
        {
            WebSearchArgs wsa = new WebSearchArgs();
            wsa.Terms = "t";
            wsa.CustomSearchId = "";
            wsa.CustomSearchUrl = "";
            // Empty custom-search fields add neither cx nor cref.
            Assert.DoesNotContain("&cx", wsa.ToQueryString());
            Assert.DoesNotContain("&cref", wsa.ToQueryString());
            wsa.CustomSearchId = "0123:abc";
            wsa.CustomSearchUrl = "http://example.com/cse.xml";
            // The colon escapes to %3A, and the slashes and colon of the URL below escape as well.
            Assert.Contains("&cx=0123%3Aabc", wsa.ToQueryString());
            Assert.Contains("&cref=http%3A%2F%2Fexample.com%2Fcse.xml", wsa.ToQueryString());

            ImageSearchArgs isa = new ImageSearchArgs();
            isa.Terms = "t";
            isa.SearchDomain = "";
            Assert.DoesNotContain("&as_sitesearch", isa.ToQueryString());
            isa.SearchDomain = "example.com";
            Assert.Contains("&as_sitesearch=example.com", isa.ToQueryString());

            NewsSearchArgs nsa = new NewsSearchArgs();
            // Empty terms still produce a query string; refusing them is left to the service, as
            // RefusedQueryEndsInProgressError shows.
            nsa.Terms = "";
            nsa.Location = "";
            nsa.QuotedPersonId = "";
            Assert.DoesNotContain("&geo", nsa.ToQueryString());
            Assert.DoesNotContain("&qsid", nsa.ToQueryString());
            nsa.Location = "Boston, MA";
            nsa.QuotedPersonId = "tPjE5CDNzMicnM";
            // The comma escapes to %2C and the space to %20.
            Assert.Contains("&geo=Boston%2C%20MA", nsa.ToQueryString());
            Assert.Contains("&qsid=tPjE5CDNzMicnM", nsa.ToQueryString());
        }
    }
}
