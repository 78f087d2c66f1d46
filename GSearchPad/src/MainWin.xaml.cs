/*
 * Runs eight kinds of search (web, image, video, book, local, blog, patent, news) through the
 * GSearch library from a WPF window, one search kind per tab of SearchTypeTabs. Switching tabs
 * shows that tab's argument panel and either its earlier results or a placeholder message. The Go
 * button runs the search of the selected tab. Each Exec method copies the shared controls (terms,
 * host language, result size, API key) and the tab's own controls into a fresh args object kept in
 * a field, then starts an asynchronous search whose progress and failure events drive a message
 * line, a results list and a pager. Clicking a pager label reruns the stored args with only
 * StartIndex changed, and the rebuilt pager marks the page whose start equals that StartIndex.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using GSearch;

namespace GSearchPad
{
    /// <summary>
    /// Interaction logic for GSearchPad.xaml
    /// </summary>
    public partial class MainWin : Window
    {
        public MainWin()
        {
            // Builds the named controls from the XAML. Every handler below reaches them by name,
            // and CheckGoButton skips any work until the window has loaded.
            InitializeComponent();
        }

        /// <summary>
        /// Args of the last web search started by ExecWebSearch. It stays null until the first web
        /// search. WebSearchToPage changes only its StartIndex, and BuildWebPager compares each
        /// page start against it to find the current page.
        /// </summary>
        WebSearchArgs _wsa;
        /// <summary>
        /// Args of the last image search; ImageSearchToPage reuses them and BuildImagePager reads
        /// their StartIndex.
        /// </summary>
        ImageSearchArgs _isa;
        /// <summary>
        /// Args of the last video search, reused for paging and read by BuildVideoPager to mark the
        /// current page.
        /// </summary>
        VideoSearchArgs _vsa;
        /// <summary>
        /// Args of the last book search, reused for paging and read by BuildBookPager.
        /// </summary>
        BookSearchArgs _bsa;
        /// <summary>
        /// Args of the last local search. They may carry an optional search center and bounding
        /// box, and are reused for paging.
        /// </summary>
        LocalSearchArgs _lsa;
        /// <summary>
        /// Args of the last blog search, reused for paging and read by BuildBlogPager.
        /// </summary>
        BlogSearchArgs _blsa;
        /// <summary>
        /// Args of the last patent search, reused for paging and read by BuildPatentPager.
        /// </summary>
        PatentSearchArgs _psa;
        /// <summary>
        /// Args of the last news search, reused for paging and read by BuildNewsPager.
        /// </summary>
        NewsSearchArgs _nsa;

        //
        //  Main Controls
        //
        private void GoSearchButton_OnClick(object sender, EventArgs e)
        {
            // The case numbers must follow the tab order in the XAML, from 0 for web to 7 for
            // news. Any other index, such as -1 when no tab is selected, falls to default and
            // starts nothing.
            switch (SearchTypeTabs.SelectedIndex)
            {
                case 0: //web
                    ExecWebSearch();
                    break;
                case 1: //image
                    ExecImageSearch();
                    break;
                case 2: //video
                    ExecVideoSearch();
                    break;
                case 3: //book
                    ExecBookSearch();
                    break;
                case 4: //local
                    ExecLocalSearch();
                    break;
                case 5: //blog
                    ExecBlogSearch();
                    break;
                case 6: //patent
                    ExecPatentSearch();
                    break;
                case 7: //news
                    ExecNewsSearch();
                    break;
                default:
                    break;
            }
        }

        private void SearchTypeTabs_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Uses the same index-to-kind mapping as GoSearchButton_OnClick, so reordering the
            // tabs means changing both switches and the news index used in CheckGoButton.
            switch (SearchTypeTabs.SelectedIndex)
            {
                case 0: //web
                    OpenWebSearch();
                    break;
                case 1: //image
                    OpenImageSearch();
                    break;
                case 2: //video
                    OpenVideoSearch();
                    break;
                case 3: //book
                    OpenBookSearch();
                    break;
                case 4: //local
                    OpenLocalSearch();
                    break;
                case 5: //blog
                    OpenBlogSearch();
                    break;
                case 6: //patent
                    OpenPatentSearch();
                    break;
                case 7: //news
                    OpenNewsSearch();
                    break;
                default:
                    break;
            }
            // Runs after the panel switch because the Go rule depends on the selected tab. On the
            // news tab (index 7), Go can be enabled without any search terms.
            CheckGoButton();
        }

        /// <summary>
        /// Collapses all eight argument panels. Each Open method calls this first and then shows
        /// its own panel, so exactly one panel is visible after a tab switch.
        /// </summary>
        private void CloseArgPanels()
        {
            WebArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            ImageArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            VideoArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            LocalArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            BookArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            BlogArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            PatentArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
            NewsArgsPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void SearchTermsEdit_TextChanged(Object sender, TextChangedEventArgs e)
        {
            // Every edit of the terms box rechecks whether Go may be enabled.
            CheckGoButton();
        }

        /// <summary>
        /// Enables Go when the search terms are not empty, or, on the news tab only, when a
        /// location, a quoted person id or a topic other than the first list entry is given.
        /// Otherwise Go is disabled.
        /// </summary>
        private void CheckGoButton()
        {
            // Does nothing until the application's first window has loaded. Events raised earlier,
            // such as during InitializeComponent, leave the button's state untouched.
            if (System.Windows.Application.Current.Windows[0].IsLoaded)
            {
                // Example: terms are empty and the news tab is selected with topic index 2, so the
                // third operand is true and Go is enabled. With the same fields on the web tab,
                // the news test fails on index 7 and Go is disabled.
                if (0 < SearchTermsEdit.Text.Length ||
                    (7 == SearchTypeTabs.SelectedIndex && //news tab
                     (0 < NewsSearchLocationEdit.Text.Length || 0 < NewsSearchQPIDEdit.Text.Length ||
                      NewsSearchTopicList.SelectedIndex != 0)))
                {
                    GoSearchButton.IsEnabled = true;
                }
                else
                {
                    GoSearchButton.IsEnabled = false;
                }
            }
        }

        private void HyperLink_RequestNavigate(Object sender, RoutedEventArgs e)
        {
            // The sender is the Hyperlink that raised the event, and its NavigateUri is turned
            // back into a string for the process start.
            string uri = ((System.Windows.Documents.Hyperlink)sender).NavigateUri.ToString();
            // Hands the URI to Process.Start so the system handler opens the link outside the
            // window.
            System.Diagnostics.Process.Start(new ProcessStartInfo(uri));
            // Marks the routed event as handled so it goes no further up the element tree.
            e.Handled = true;
        }

        //
        //  Web Search
        //
        private void SetWebResultsMsg(string msg)
        {
            // A non-null msg shows the message and hides the results list. Null does the reverse
            // and clears the text. The two are never visible at once, and every web status update
            // goes through here.
            if (null != msg)
            {
                WebResultsMsg.Visibility = System.Windows.Visibility.Visible;
                WebResultsList.Visibility = System.Windows.Visibility.Collapsed;
                WebResultsMsg.Text = msg;
            }
            else
            {
                WebResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                WebResultsList.Visibility = System.Windows.Visibility.Visible;
                WebResultsMsg.Text = "";
            }
        }

        private void OpenWebSearch()
        {
            CloseArgPanels();
            // Results from an earlier web search stay bound while other tabs are used, so they are
            // shown again. An empty list gets the placeholder text instead.
            if (WebResultsList.HasItems)
                SetWebResultsMsg(null);
            else
                SetWebResultsMsg("No results to display");
            // Shown last, after CloseArgPanels has collapsed every panel including this one.
            WebArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void WebSearchToPage(int startIdx)
        {
            // A new searcher for each page request. Its events go to the same handlers
            // ExecWebSearch uses, so results land in the same list and pager.
            GWebSearch gws = new GWebSearch();
            gws.SearchFailed += new System.EventHandler<WebSearchEventArgs>(gws_SearchFailed);
            gws.SearchProgressChanged += new System.EventHandler<WebSearchEventArgs>(gws_SearchProgressChanged);
            // Only StartIndex changes here. Terms and filters stay as the last ExecWebSearch set
            // them, even if the controls were edited since. BuildWebPager later compares page
            // starts against this value to mark the current page.
            _wsa.StartIndex = startIdx;
            try
            {
                // The catch sees only exceptions thrown while starting the search. Failures after
                // that arrive through SearchFailed or through a progress status of Error.
                gws.SearchAsync(_wsa);
                // Reached only when SearchAsync returned without throwing; the progress handler
                // later replaces this text.
                SetWebResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetWebResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecWebSearch()
        {
            // The handlers are attached before SearchAsync is called so that no progress or
            // failure event is missed.
            GWebSearch gws = new GWebSearch();
            gws.SearchFailed += new System.EventHandler<WebSearchEventArgs>(gws_SearchFailed);
            gws.SearchProgressChanged += new System.EventHandler<WebSearchEventArgs>(gws_SearchProgressChanged);
            //build new arg set
            _wsa = new WebSearchArgs();
            // Terms, host language, result size and API key come from controls shared by all tabs,
            // so every search kind sends the same values for them.
            _wsa.Terms = SearchTermsEdit.Text;
            // Each SelectedIndex is cast straight to its enum. The list items must stay in the
            // same order as the enum's members, or the wrong value is sent.
            _wsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _wsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _wsa.ApiKey = ApiKeyEdit.Text;
            // Web safety comes from its own WebSafeSearch list, separate from the image tab's
            // safety list.
            _wsa.Filter = (SearchSafety)WebSafeSearch.SelectedIndex;
            _wsa.ResultLang = (SearchResultLang)ResLangList.SelectedIndex;
            // The custom search id and URL are passed as typed, and are empty strings when left
            // blank.
            _wsa.CustomSearchId = CSEIdEdit.Text;
            _wsa.CustomSearchUrl = CSEUrlEdit.Text;
            //execute the search
            try
            {
                // Runs in the background; ExecWebSearch returns at once, and results come back
                // through gws_SearchProgressChanged.
                gws.SearchAsync(_wsa);
                SetWebResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetWebResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gws_SearchFailed(object sender, WebSearchEventArgs e)
        {
            // Reports the exception carried by the event. The same text shape is used by every
            // search kind's failure handler.
            SetWebResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gws_SearchProgressChanged(object sender, WebSearchEventArgs e)
        {
            // Statuses not listed here fall through the switch and leave the current message or
            // list as it is.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    // Shown once the searcher reports it is connecting; it replaces the
                    // "Searching..." text.
                    SetWebResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    // An intermediate status: data has arrived but is still being parsed, so there
                    // is nothing to bind yet.
                    SetWebResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // A response with zero results shows a message instead. The previous
                    // DataContext and pager are not replaced in that case.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        // Binds the whole result array as the list's DataContext. How the items
                        // are shown is left to the XAML templates.
                        WebResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first item so a new page starts at the top rather
                        // than where the previous page was scrolled.
                        WebResultsList.ScrollIntoView(WebResultsList.Items[0]);
                        // Hides the status text and shows the list now that it has content.
                        SetWebResultsMsg(null);
                        // The cursor from the same response supplies the page labels. The current
                        // page is judged against _wsa.StartIndex, which matches the request that
                        // produced this response.
                        BuildWebPager(e.Result.Response.Cursor);
                    }
                    else
                        SetWebResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    // The status route for errors, separate from SearchFailed; both show the
                    // exception's message.
                    SetWebResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildWebPager(GCursor cursor)
        {
            // Removing the old labels also drops their click handlers, so no stale page link
            // survives a rebuild.
            WebResultsPager.Children.Clear();
            // A caption label that always comes first. It is why the visibility test below needs
            // more than one child.
            Label l = new Label();
            l.Content = "Pages:";
            WebResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                // The page's start index is stored in Tag so the click handler can read it back
                // without any other lookup.
                l.Tag = p.Start;
                // A page whose start equals the running search's StartIndex is the current page.
                // It gets no click handler, so clicking it does not repeat the search.
                if (p.Start != _wsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(WebPager_MouseLeftButtonUp);
                    // A hand cursor marks the labels that react to a click.
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    // The current page is gray and bold to set it apart from the clickable pages.
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                WebResultsPager.Children.Add(l);
            }
            // Example: a cursor of three pages starting at 0, 8 and 16 with StartIndex 8 gives
            // four children: the caption, two clickable labels and the bold middle one, so the
            // pager is shown. A cursor with no pages leaves only the caption (count 1), and the
            // pager is collapsed.
            if (1 < WebResultsPager.Children.Count)
                WebResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                WebResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void WebPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only pager labels built by BuildWebPager carry this handler, so the sender is always
            // a Label.
            Label dl = (Label)sender;
            // Converts the stored page start back to an int and reruns the last web search from
            // that index.
            WebSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Image Search
        //
        private void SetImageResultsMsg(string msg)
        {
            // Same switch as SetWebResultsMsg, applied to the image message line and image results
            // list.
            if (null != msg)
            {
                ImageResultsMsg.Visibility = System.Windows.Visibility.Visible;
                ImageResultsList.Visibility = System.Windows.Visibility.Collapsed;
                ImageResultsMsg.Text = msg;
            }
            else
            {
                ImageResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                ImageResultsList.Visibility = System.Windows.Visibility.Visible;
                ImageResultsMsg.Text = "";
            }
        }

        private void OpenImageSearch()
        {
            CloseArgPanels();
            // Image results from an earlier search are kept across tab changes and shown again if
            // present.
            if (ImageResultsList.HasItems)
                SetImageResultsMsg(null);
            else
                SetImageResultsMsg("No results to display");
            ImageArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void ImageSearchToPage(int startIdx)
        {
            // A new image searcher per page, wired to the same two handlers as ExecImageSearch.
            GImageSearch gis = new GImageSearch();
            gis.SearchFailed += new System.EventHandler<ImageSearchEventArgs>(gis_SearchFailed);
            gis.SearchProgressChanged += new System.EventHandler<ImageSearchEventArgs>(gis_SearchProgressChanged);
            // Keeps every image filter from the last ExecImageSearch and moves only the start
            // index, which BuildImagePager then uses to mark the current page.
            _isa.StartIndex = startIdx;
            try
            {
                // A synchronous exception here is caught below; later failures come back through
                // gis_SearchFailed or a status of Error.
                gis.SearchAsync(_isa);
                SetImageResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetImageResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecImageSearch()
        {
            // Handlers are attached before the search is started so that its first events are
            // received.
            GImageSearch gis = new GImageSearch();
            gis.SearchFailed += new System.EventHandler<ImageSearchEventArgs>(gis_SearchFailed);
            gis.SearchProgressChanged += new System.EventHandler<ImageSearchEventArgs>(gis_SearchProgressChanged);
            //build new arg set
            _isa = new ImageSearchArgs();
            _isa.Terms = SearchTermsEdit.Text;
            _isa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _isa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _isa.ApiKey = ApiKeyEdit.Text;
            // Image safety uses its own list, separate from WebSafeSearch on the web tab.
            _isa.Filter = (SearchSafety)ImageSearchSafetyList.SelectedIndex;
            // The domain text is passed unchanged and is an empty string when the box is left
            // blank.
            _isa.SearchDomain = ImageSearchDomainEdit.Text;
            // Size, color, type, file type and restriction are all cast from list indices, so each
            // list's item order must match its enum.
            _isa.ImageSize = (SearchImageSize)ImageSearchSizeList.SelectedIndex;
            _isa.Color = (SearchImageColor)ImageSearchColorList.SelectedIndex;
            _isa.ImageType = (SearchImageType)ImageSearchTypeList.SelectedIndex;
            _isa.FileType = (SearchImageFileType)ImageSearchFileTypeList.SelectedIndex;
            _isa.Restriction = (SearchImageRestrict)ImageSearchRestrictList.SelectedIndex;
            //execute the search
            try
            {
                // Returns at once; results and status changes come back through
                // gis_SearchProgressChanged.
                gis.SearchAsync(_isa);
                SetImageResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetImageResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gis_SearchFailed(object sender, ImageSearchEventArgs e)
        {
            // Shows the exception message from the failure event in place of the image list.
            SetImageResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gis_SearchProgressChanged(object sender, ImageSearchEventArgs e)
        {
            // The same status handling as the web search, aimed at the image controls; other
            // statuses change nothing.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetImageResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetImageResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // Zero image results shows a message and keeps the earlier DataContext and
                    // pager.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        ImageResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls the list back to its first image after the rebind.
                        ImageResultsList.ScrollIntoView(ImageResultsList.Items[0]);
                        SetImageResultsMsg(null);
                        // Builds the image pager from this response's cursor, judged against
                        // _isa.StartIndex.
                        BuildImagePager(e.Result.Response.Cursor);
                    }
                    else
                        SetImageResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetImageResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildImagePager(GCursor cursor)
        {
            // Clearing the old labels drops their handlers before new ones are attached.
            ImageResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            ImageResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The label matching the running search's start is the current page and is left
                // without a click handler.
                if (p.Start != _isa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(ImagePager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                ImageResultsPager.Children.Add(l);
            }
            // The caption alone gives a count of 1, so the pager shows only when the cursor listed
            // at least one page.
            if (1 < ImageResultsPager.Children.Count)
                ImageResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                ImageResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void ImagePager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Reads back the start index stored in Tag and requests that page of the last image
            // search.
            ImageSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Video Search
        //
        private void SetVideoResultsMsg(string msg)
        {
            // Same switch as the other result panes, applied to the video message line and list.
            if (null != msg)
            {
                VideoResultsMsg.Visibility = System.Windows.Visibility.Visible;
                VideoResultsList.Visibility = System.Windows.Visibility.Collapsed;
                VideoResultsMsg.Text = msg;
            }
            else
            {
                VideoResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                VideoResultsList.Visibility = System.Windows.Visibility.Visible;
                VideoResultsMsg.Text = "";
            }
        }

        private void OpenVideoSearch()
        {
            CloseArgPanels();
            // Previous video results stay bound while other tabs are used and are shown again when
            // present.
            if (VideoResultsList.HasItems)
                SetVideoResultsMsg(null);
            else
                SetVideoResultsMsg("No results to display");
            VideoArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void VideoSearchToPage(int startIdx)
        {
            // New searcher per page request, sharing the handlers wired in ExecVideoSearch.
            GVideoSearch gvs = new GVideoSearch();
            gvs.SearchFailed += new System.EventHandler<VideoSearchEventArgs>(gvs_SearchFailed);
            gvs.SearchProgressChanged += new System.EventHandler<VideoSearchEventArgs>(gvs_SearchProgressChanged);
            // Only the start moves; the scoring and terms of the last ExecVideoSearch are reused
            // as they were.
            _vsa.StartIndex = startIdx;
            try
            {
                // Exceptions thrown while starting are reported below; later ones arrive by event.
                gvs.SearchAsync(_vsa);
                SetVideoResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetVideoResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecVideoSearch()
        {
            GVideoSearch gvs = new GVideoSearch();
            gvs.SearchFailed += new System.EventHandler<VideoSearchEventArgs>(gvs_SearchFailed);
            gvs.SearchProgressChanged += new System.EventHandler<VideoSearchEventArgs>(gvs_SearchProgressChanged);
            //build new arg set
            _vsa = new VideoSearchArgs();
            _vsa.Terms = SearchTermsEdit.Text;
            _vsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _vsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _vsa.ApiKey = ApiKeyEdit.Text;
            // Video adds only a scoring choice to the shared fields; its list order must match the
            // SearchScoring members.
            _vsa.VideoScoring = (SearchScoring)VideoSearchScoringList.SelectedIndex;
            //execute the search
            try
            {
                // The result arrives later through gvs_SearchProgressChanged, not as a return
                // value.
                gvs.SearchAsync(_vsa);
                SetVideoResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetVideoResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gvs_SearchFailed(object sender, VideoSearchEventArgs e)
        {
            // Reports the failure event's exception in the video pane.
            SetVideoResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gvs_SearchProgressChanged(object sender, VideoSearchEventArgs e)
        {
            // Same status handling as the other kinds; statuses not listed leave the pane
            // unchanged.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetVideoResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetVideoResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // An empty result array leaves the previous video DataContext and pager in
                    // place behind the message.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        VideoResultsList.DataContext = e.Result.Response.Results;
                        // Brings the first video into view after the new results are bound.
                        VideoResultsList.ScrollIntoView(VideoResultsList.Items[0]);
                        SetVideoResultsMsg(null);
                        // The cursor rebuilds the video pager against _vsa.StartIndex.
                        BuildVideoPager(e.Result.Response.Cursor);
                    }
                    else
                        SetVideoResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetVideoResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildVideoPager(GCursor cursor)
        {
            // Old labels and their handlers are dropped before the rebuild.
            VideoResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            VideoResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // Only pages other than the current one get a click handler and a hand cursor.
                if (p.Start != _vsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(VideoPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                VideoResultsPager.Children.Add(l);
            }
            // More than the caption child means at least one page label exists.
            if (1 < VideoResultsPager.Children.Count)
                VideoResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                VideoResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void VideoPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Converts the Tag back to an int and fetches that page of the last video search.
            VideoSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Book Search
        //
        private void SetBookResultsMsg(string msg)
        {
            // Same switch for the book pane: a message hides the list, and null hides the message.
            if (null != msg)
            {
                BookResultsMsg.Visibility = System.Windows.Visibility.Visible;
                BookResultsList.Visibility = System.Windows.Visibility.Collapsed;
                BookResultsMsg.Text = msg;
            }
            else
            {
                BookResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                BookResultsList.Visibility = System.Windows.Visibility.Visible;
                BookResultsMsg.Text = "";
            }
        }

        private void OpenBookSearch()
        {
            CloseArgPanels();
            // Book results from an earlier search are reshown on return to this tab.
            if (BookResultsList.HasItems)
                SetBookResultsMsg(null);
            else
                SetBookResultsMsg("No results to display");
            BookArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void BookSearchToPage(int startIdx)
        {
            // A new book searcher per page, using the same handlers as ExecBookSearch.
            GBookSearch gbs = new GBookSearch();
            gbs.SearchFailed += new System.EventHandler<BookSearchEventArgs>(gbs_SearchFailed);
            gbs.SearchProgressChanged += new System.EventHandler<BookSearchEventArgs>(gbs_SearchProgressChanged);
            // Keeps the view-type filter and terms of the last book search and changes only the
            // start.
            _bsa.StartIndex = startIdx;
            try
            {
                // The catch reports only errors thrown while starting the search.
                gbs.SearchAsync(_bsa);
                SetBookResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetBookResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecBookSearch()
        {
            GBookSearch gbs = new GBookSearch();
            gbs.SearchFailed += new System.EventHandler<BookSearchEventArgs>(gbs_SearchFailed);
            gbs.SearchProgressChanged += new System.EventHandler<BookSearchEventArgs>(gbs_SearchProgressChanged);
            //build new arg set
            _bsa = new BookSearchArgs();
            _bsa.Terms = SearchTermsEdit.Text;
            _bsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _bsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _bsa.ApiKey = ApiKeyEdit.Text;
            // The book view-type list index is cast directly, so its items must follow the
            // SearchBookViewTypes order.
            _bsa.BookTypes = (SearchBookViewTypes)BookViewTypesList.SelectedIndex;
            //execute the search
            try
            {
                // Returns immediately; the outcome comes through the book progress and failure
                // handlers.
                gbs.SearchAsync(_bsa);
                SetBookResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetBookResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gbs_SearchFailed(object sender, BookSearchEventArgs e)
        {
            // Shows the failure event's exception in the book pane.
            SetBookResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gbs_SearchProgressChanged(object sender, BookSearchEventArgs e)
        {
            // Same statuses as the other kinds; unlisted ones leave the book pane as it is.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetBookResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetBookResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // With no results the message is shown and the previous book list and pager
                    // are left untouched.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        BookResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first book after the new results are bound.
                        BookResultsList.ScrollIntoView(BookResultsList.Items[0]);
                        SetBookResultsMsg(null);
                        // Builds the book pager against _bsa.StartIndex, the start of the request
                        // that produced these results.
                        BuildBookPager(e.Result.Response.Cursor);
                    }
                    else
                        SetBookResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetBookResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildBookPager(GCursor cursor)
        {
            // Clearing first drops the previous labels and their click handlers.
            BookResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            BookResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The current book page is shown bold and gray and cannot be clicked.
                if (p.Start != _bsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(BookPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                BookResultsPager.Children.Add(l);
            }
            // Shown only when at least one page label follows the caption.
            if (1 < BookResultsPager.Children.Count)
                BookResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                BookResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void BookPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Requests the page whose start index was stored in the clicked label's Tag.
            BookSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Local Search
        //
        private void SetLocalResultsMsg(string msg)
        {
            // Same switch for the local pane between its message line and results list.
            if (null != msg)
            {
                LocalResultsMsg.Visibility = System.Windows.Visibility.Visible;
                LocalResultsList.Visibility = System.Windows.Visibility.Collapsed;
                LocalResultsMsg.Text = msg;
            }
            else
            {
                LocalResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                LocalResultsList.Visibility = System.Windows.Visibility.Visible;
                LocalResultsMsg.Text = "";
            }
        }

        private void OpenLocalSearch()
        {
            CloseArgPanels();
            // Local results from a previous search stay bound and are shown again if present.
            if (LocalResultsList.HasItems)
                SetLocalResultsMsg(null);
            else
                SetLocalResultsMsg("No results to display");
            LocalArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void LocalSearchToPage(int startIdx)
        {
            // A new local searcher per page, sharing the handlers wired in ExecLocalSearch.
            GLocalSearch gls = new GLocalSearch();
            gls.SearchFailed += new System.EventHandler<LocalSearchEventArgs>(gls_SearchFailed);
            gls.SearchProgressChanged += new System.EventHandler<LocalSearchEventArgs>(gls_SearchProgressChanged);
            // Reuses the last local args, including any center and bounding box, and moves only
            // the start.
            _lsa.StartIndex = startIdx;
            try
            {
                // Start-up exceptions are caught below; later failures come back by event.
                gls.SearchAsync(_lsa);
                SetLocalResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetLocalResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecLocalSearch()
        {
            GLocalSearch gls = new GLocalSearch();
            gls.SearchFailed += new System.EventHandler<LocalSearchEventArgs>(gls_SearchFailed);
            gls.SearchProgressChanged += new System.EventHandler<LocalSearchEventArgs>(gls_SearchProgressChanged);
            //build new arg set
            _lsa = new LocalSearchArgs();
            _lsa.Terms = SearchTermsEdit.Text;
            _lsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _lsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            // Shared fields first, then the optional coordinates, which may end the method early.
            _lsa.ApiKey = ApiKeyEdit.Text;
            // A search center is sent only when both latitude and longitude boxes have text. If
            // either is empty, no center is set.
            if (0 < SCLatEdit.Text.Length && 0 < SCLngEdit.Text.Length)
            {
                // The Coordinate is created before parsing, so both values land on the same
                // object.
                _lsa.SearchCenter = new Coordinate();
                try
                {
                    _lsa.SearchCenter.Latitude = Convert.ToDouble(SCLatEdit.Text);
                }
                catch (Exception)
                {
                    // On a bad latitude the user sees this message, the box is cleared and no
                    // search starts.
                    SetLocalResultsMsg("Invalid value for Search Center lattitude");
                    SCLatEdit.Text = "";
                    return;
                }
                try
                {
                    // Parsed the same way as latitude; reached only when latitude parsed.
                    _lsa.SearchCenter.Longitude = Convert.ToDouble(SCLngEdit.Text);
                }
                catch (Exception)
                {
                    // On a bad longitude the box is cleared and the search is abandoned before
                    // SearchAsync.
                    SetLocalResultsMsg("Invalid value for Search Center longitude");
                    SCLngEdit.Text = "";
                    return;
                }
            }
            // The bounding box follows the same rule: both terms must be non-empty, or no bounding
            // is set.
            if (0 < BB1Edit.Text.Length && 0 < BB2Edit.Text.Length)
            {
                _lsa.Bounding = new BoundingRect();
                try
                {
                    // Both terms are parsed as doubles with the same culture-dependent conversion
                    // as the center.
                    _lsa.Bounding.Term1 = Convert.ToDouble(BB1Edit.Text);
                }
                catch (Exception)
                {
                    // A term that fails to parse clears its box, shows this message and stops
                    // before any search starts.
                    SetLocalResultsMsg("Invalid value for Bounding Box term 1");
                    BB1Edit.Text = "";
                    return;
                }
                try
                {
                    // Reached only after term 1 parsed; a failure here also ends the method early.
                    _lsa.Bounding.Term2 = Convert.ToDouble(BB2Edit.Text);
                }
                catch (Exception)
                {
                    SetLocalResultsMsg("Invalid value for Bounding Box term 2");
                    BB2Edit.Text = "";
                    return;
                }
            }
            // The result-type list index is cast to SearchLocalResults, so the list order must
            // match that enum.
            _lsa.Results = (SearchLocalResults)LocalResultTypesList.SelectedIndex;
            //execute the search
            try
            {
                // Reached only when every filled coordinate field parsed; returns before the
                // results arrive.
                gls.SearchAsync(_lsa);
                SetLocalResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetLocalResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gls_SearchFailed(object sender, LocalSearchEventArgs e)
        {
            // Shows the failure event's exception in the local pane.
            SetLocalResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gls_SearchProgressChanged(object sender, LocalSearchEventArgs e)
        {
            // Same status handling as the other kinds; unlisted statuses change nothing.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetLocalResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetLocalResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // No local results shows a message and keeps the previous DataContext and
                    // pager.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        LocalResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first local result once the new array is bound.
                        LocalResultsList.ScrollIntoView(LocalResultsList.Items[0]);
                        SetLocalResultsMsg(null);
                        // Builds the local pager against _lsa.StartIndex.
                        BuildLocalPager(e.Result.Response.Cursor);
                    }
                    else
                        SetLocalResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetLocalResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildLocalPager(GCursor cursor)
        {
            // The rebuild discards old labels together with their handlers.
            LocalResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            LocalResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The label for the running search's start is the current page and gets no
                // handler.
                if (p.Start != _lsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(LocalPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                LocalResultsPager.Children.Add(l);
            }
            // The caption alone counts as one child, so one more means there is a page to show.
            if (1 < LocalResultsPager.Children.Count)
                LocalResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                LocalResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void LocalPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Fetches the chosen page of the last local search using the start index stored in
            // Tag.
            LocalSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Blog Search
        //
        private void SetBlogResultsMsg(string msg)
        {
            // Same switch for the blog pane between its message line and results list.
            if (null != msg)
            {
                BlogResultsMsg.Visibility = System.Windows.Visibility.Visible;
                BlogResultsList.Visibility = System.Windows.Visibility.Collapsed;
                BlogResultsMsg.Text = msg;
            }
            else
            {
                BlogResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                BlogResultsList.Visibility = System.Windows.Visibility.Visible;
                BlogResultsMsg.Text = "";
            }
        }

        private void OpenBlogSearch()
        {
            CloseArgPanels();
            // Earlier blog results are reshown when the tab is opened again.
            if (BlogResultsList.HasItems)
                SetBlogResultsMsg(null);
            else
                SetBlogResultsMsg("No results to display");
            BlogArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void BlogSearchToPage(int startIdx)
        {
            // A new blog searcher per page, wired to the handlers from ExecBlogSearch.
            GBlogSearch gbls = new GBlogSearch();
            gbls.SearchFailed += new System.EventHandler<BlogSearchEventArgs>(gbls_SearchFailed);
            gbls.SearchProgressChanged += new System.EventHandler<BlogSearchEventArgs>(gbls_SearchProgressChanged);
            // Keeps the scoring and terms of the last blog search; only the start moves.
            _blsa.StartIndex = startIdx;
            try
            {
                // Errors thrown while starting are shown below; later ones come by event.
                gbls.SearchAsync(_blsa);
                SetBlogResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetBlogResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecBlogSearch()
        {
            GBlogSearch gbls = new GBlogSearch();
            gbls.SearchFailed += new System.EventHandler<BlogSearchEventArgs>(gbls_SearchFailed);
            gbls.SearchProgressChanged += new System.EventHandler<BlogSearchEventArgs>(gbls_SearchProgressChanged);
            //build new arg set
            _blsa = new BlogSearchArgs();
            _blsa.Terms = SearchTermsEdit.Text;
            _blsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _blsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _blsa.ApiKey = ApiKeyEdit.Text;
            // Blog scoring uses its own list but the same SearchScoring enum as video, patent and
            // news.
            _blsa.Scoring = (SearchScoring)BlogSearchScoringList.SelectedIndex;
            //execute the search
            try
            {
                // The outcome is delivered to gbls_SearchProgressChanged or gbls_SearchFailed.
                gbls.SearchAsync(_blsa);
                SetBlogResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetBlogResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gbls_SearchFailed(object sender, BlogSearchEventArgs e)
        {
            // Shows the failure event's exception in the blog pane.
            SetBlogResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gbls_SearchProgressChanged(object sender, BlogSearchEventArgs e)
        {
            // Same statuses as the other kinds; unlisted ones leave the blog pane unchanged.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetBlogResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetBlogResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // An empty result shows a message and keeps the old blog list and pager.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        BlogResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first blog entry after rebinding.
                        BlogResultsList.ScrollIntoView(BlogResultsList.Items[0]);
                        SetBlogResultsMsg(null);
                        // Builds the blog pager against _blsa.StartIndex.
                        BuildBlogPager(e.Result.Response.Cursor);
                    }
                    else
                        SetBlogResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetBlogResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildBlogPager(GCursor cursor)
        {
            // Clearing first drops the previous labels and their handlers.
            BlogResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            BlogResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The page matching the running search's start is shown bold and gray with no
                // click handler.
                if (p.Start != _blsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(BlogPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                BlogResultsPager.Children.Add(l);
            }
            // Visible only when at least one page label was added after the caption.
            if (1 < BlogResultsPager.Children.Count)
                BlogResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                BlogResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void BlogPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Requests the blog page whose start index was stored in the label's Tag.
            BlogSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  Patent Search
        //
        private void SetPatentResultsMsg(string msg)
        {
            // Same switch for the patent pane between its message line and results list.
            if (null != msg)
            {
                PatentResultsMsg.Visibility = System.Windows.Visibility.Visible;
                PatentResultsList.Visibility = System.Windows.Visibility.Collapsed;
                PatentResultsMsg.Text = msg;
            }
            else
            {
                PatentResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                PatentResultsList.Visibility = System.Windows.Visibility.Visible;
                PatentResultsMsg.Text = "";
            }
        }

        private void OpenPatentSearch()
        {
            CloseArgPanels();
            // Earlier patent results are reshown on return to this tab.
            if (PatentResultsList.HasItems)
                SetPatentResultsMsg(null);
            else
                SetPatentResultsMsg("No results to display");
            PatentArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void PatentSearchToPage(int startIdx)
        {
            // A new patent searcher per page, sharing the handlers set in ExecPatentSearch.
            GPatentSearch gps = new GPatentSearch();
            gps.SearchFailed += new System.EventHandler<PatentSearchEventArgs>(gps_SearchFailed);
            gps.SearchProgressChanged += new System.EventHandler<PatentSearchEventArgs>(gps_SearchProgressChanged);
            // Keeps the scoring and status filter of the last patent search; only the start
            // changes.
            _psa.StartIndex = startIdx;
            try
            {
                // Synchronous start-up errors are caught below; later ones arrive by event.
                gps.SearchAsync(_psa);
                SetPatentResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetPatentResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecPatentSearch()
        {
            GPatentSearch gps = new GPatentSearch();
            gps.SearchFailed += new System.EventHandler<PatentSearchEventArgs>(gps_SearchFailed);
            gps.SearchProgressChanged += new System.EventHandler<PatentSearchEventArgs>(gps_SearchProgressChanged);
            //build new arg set
            _psa = new PatentSearchArgs();
            _psa.Terms = SearchTermsEdit.Text;
            _psa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _psa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _psa.ApiKey = ApiKeyEdit.Text;
            _psa.Scoring = (SearchScoring)PatentSearchScoringList.SelectedIndex;
            // The status list index is cast to SearchPatentStatus and sent as Types, so the list
            // order must follow that enum.
            _psa.Types = (SearchPatentStatus)PatentSearchStatusList.SelectedIndex;
            //execute the search
            try
            {
                // Returns at once; results come through gps_SearchProgressChanged.
                gps.SearchAsync(_psa);
                SetPatentResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetPatentResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gps_SearchFailed(object sender, PatentSearchEventArgs e)
        {
            // Shows the failure event's exception in the patent pane.
            SetPatentResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gps_SearchProgressChanged(object sender, PatentSearchEventArgs e)
        {
            // Same statuses as the other kinds; unlisted ones leave the patent pane as it is.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetPatentResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetPatentResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // No patent results shows a message and keeps the previous list and pager.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        PatentResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first patent after the new array is bound.
                        PatentResultsList.ScrollIntoView(PatentResultsList.Items[0]);
                        SetPatentResultsMsg(null);
                        // Builds the patent pager against _psa.StartIndex.
                        BuildPatentPager(e.Result.Response.Cursor);
                    }
                    else
                        SetPatentResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetPatentResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildPatentPager(GCursor cursor)
        {
            // Old labels and their handlers are dropped before the rebuild.
            PatentResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            PatentResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The current patent page stays unclickable and is drawn bold and gray.
                if (p.Start != _psa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(PatentPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                PatentResultsPager.Children.Add(l);
            }
            // More than the caption child means a page label exists, so the pager is shown.
            if (1 < PatentResultsPager.Children.Count)
                PatentResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                PatentResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void PatentPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Fetches the patent page whose start index was stored in Tag.
            PatentSearchToPage(Convert.ToInt32(dl.Tag));
        }

        //
        //  News Search
        //
        private void SetNewsResultsMsg(string msg)
        {
            // Same switch for the news pane between its message line and results list.
            if (null != msg)
            {
                NewsResultsMsg.Visibility = System.Windows.Visibility.Visible;
                NewsResultsList.Visibility = System.Windows.Visibility.Collapsed;
                NewsResultsMsg.Text = msg;
            }
            else
            {
                NewsResultsMsg.Visibility = System.Windows.Visibility.Collapsed;
                NewsResultsList.Visibility = System.Windows.Visibility.Visible;
                NewsResultsMsg.Text = "";
            }
        }

        private void OpenNewsSearch()
        {
            CloseArgPanels();
            // Earlier news results are reshown on return to this tab.
            if (NewsResultsList.HasItems)
                SetNewsResultsMsg(null);
            else
                SetNewsResultsMsg("No results to display");
            NewsArgsPanel.Visibility = System.Windows.Visibility.Visible;
        }

        private void NewsSearchToPage(int startIdx)
        {
            // A new news searcher per page, wired to the handlers from ExecNewsSearch.
            GNewsSearch gns = new GNewsSearch();
            gns.SearchFailed += new System.EventHandler<NewsSearchEventArgs>(gns_SearchFailed);
            gns.SearchProgressChanged += new System.EventHandler<NewsSearchEventArgs>(gns_SearchProgressChanged);
            // Keeps the location, person id, topic and edition of the last news search; only the
            // start moves.
            _nsa.StartIndex = startIdx;
            try
            {
                // Start-up exceptions are reported below; later failures come by event.
                gns.SearchAsync(_nsa);
                SetNewsResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetNewsResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        private void ExecNewsSearch()
        {
            GNewsSearch gns = new GNewsSearch();
            gns.SearchFailed += new System.EventHandler<NewsSearchEventArgs>(gns_SearchFailed);
            gns.SearchProgressChanged += new System.EventHandler<NewsSearchEventArgs>(gns_SearchProgressChanged);
            //build new arg set
            _nsa = new NewsSearchArgs();
            // Terms may be empty here, since CheckGoButton enables Go on the news tab when a
            // location, a person id or a topic is set.
            _nsa.Terms = SearchTermsEdit.Text;
            _nsa.HostLang = (SearchHostLang)HostLangList.SelectedIndex;
            _nsa.ResultSize = (SearchResultSize)ResultSize.SelectedIndex;
            _nsa.ApiKey = ApiKeyEdit.Text;
            _nsa.Scoring = (SearchScoring)NewsSearchScoringList.SelectedIndex;
            // Location and quoted person id are passed as typed and are empty strings when left
            // blank.
            _nsa.Location = NewsSearchLocationEdit.Text;
            _nsa.QuotedPersonId = NewsSearchQPIDEdit.Text;
            // Topic and edition are cast from their list indices, so both lists must follow their
            // enums' order.
            _nsa.Topic = (SearchNewsTopics)NewsSearchTopicList.SelectedIndex;
            _nsa.Edition = (SearchNewsEdition)NewsSearchEditionList.SelectedIndex;
            //execute the search
            try
            {
                // Returns at once; the outcome arrives through the news progress and failure
                // handlers.
                gns.SearchAsync(_nsa);
                SetNewsResultsMsg("Searching...");
            }
            catch (Exception ex)
            {
                SetNewsResultsMsg("Error occured during search: " + ex.Message);
            }
        }

        void gns_SearchFailed(object sender, NewsSearchEventArgs e)
        {
            // Shows the failure event's exception in the news pane.
            SetNewsResultsMsg("Search failed: " + e.Ex.Message);
        }

        void gns_SearchProgressChanged(object sender, NewsSearchEventArgs e)
        {
            // Same statuses as the other kinds; unlisted ones leave the news pane unchanged.
            switch (e.Status)
            {
                case SearchStatus.Connecting:
                    SetNewsResultsMsg("Connecting...");
                    break;
                case SearchStatus.ResultsReceivedWaiting:
                    SetNewsResultsMsg("Results received, parsing...");
                    break;
                case SearchStatus.ResultsReceived:
                    // No news results shows a message and keeps the previous news list and pager.
                    if (0 < e.Result.Response.Results.Length)
                    {
                        NewsResultsList.DataContext = e.Result.Response.Results;
                        // Scrolls back to the first article after the new results are bound.
                        NewsResultsList.ScrollIntoView(NewsResultsList.Items[0]);
                        SetNewsResultsMsg(null);
                        // Builds the news pager against _nsa.StartIndex.
                        BuildNewsPager(e.Result.Response.Cursor);
                    }
                    else
                        SetNewsResultsMsg("Your search did not produce any results");
                    break;
                case SearchStatus.Error:
                    SetNewsResultsMsg("Error occured during search: " + e.Ex.Message);
                    break;
            }
        }

        private void BuildNewsPager(GCursor cursor)
        {
            // Clearing first drops the previous labels and their click handlers.
            NewsResultsPager.Children.Clear();
            Label l = new Label();
            l.Content = "Pages:";
            NewsResultsPager.Children.Add(l);
            foreach (GPage p in cursor.Pages)
            {
                l = new Label();
                l.Content = p.Label;
                l.Tag = p.Start;
                // The current news page gets no handler and is drawn bold and gray.
                if (p.Start != _nsa.StartIndex)
                {
                    l.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(NewsPager_MouseLeftButtonUp);
                    l.Cursor = Cursors.Hand;
                }
                else
                {
                    l.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    l.FontWeight = FontWeights.Bold;
                }
                NewsResultsPager.Children.Add(l);
            }
            // Shown only when the cursor produced at least one page label after the caption.
            if (1 < NewsResultsPager.Children.Count)
                NewsResultsPager.Visibility = System.Windows.Visibility.Visible;
            else
                NewsResultsPager.Visibility = System.Windows.Visibility.Collapsed;
        }

        void NewsPager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Label dl = (Label)sender;
            // Requests the news page whose start index was stored in the clicked label's Tag.
            NewsSearchToPage(Convert.ToInt32(dl.Tag));
        }

        private void NewsSearchLocationEdit_TextChanged(Object sender, TextChangedEventArgs e)
        {
            // Location text alone can enable Go on the news tab, so each edit rechecks the button.
            CheckGoButton();
        }

        private void NewsSearchQPIDEdit_TextChanged(Object sender, TextChangedEventArgs e)
        {
            // A quoted person id alone can enable Go on the news tab, so each edit rechecks the
            // button.
            CheckGoButton();
        }

        private void NewsSearchTopicList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // Any topic other than the first list entry can enable Go on the news tab, so each
            // selection change rechecks the button.
            CheckGoButton();
        }
    }
}
