/*
 * Runs image searches through the shared core. ImageSearchArgs turns its filters into query
 * parameters by indexing the ArgStrings tables with each enum's numeric value. The core sends the
 * request to ServiceURI and calls Deserialize to read GImageResponse, and the On... overrides
 * rewrap each event as ImageSearchEventArgs for the public handlers.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace GSearch
{
    [DataContract]
    public class GImageResults : GResults
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "tbUrl")]
        public string TbUrl { get; set; }
        [DataMember(Name = "originalContextUrl")]
        public string OriginalContextUrl { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
    }

    [DataContract]
    public class GImageResponseData : GResponseData
    {
        [DataMember(Name = "results")]
        public GImageResults[] Results { get; set; }
    }

    [DataContract]
    public class GImageResponse : GResponse
    {
        [DataMember(Name = "responseData")]
        public GImageResponseData Response { get; set; }
    }

    internal class ImageResources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // Made on first use and reused from the static field afterwards.
                    resourceMan = new global::System.Resources.ResourceManager("GSearch.ImageResources", typeof(ImageResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI"); }
        }
    }

    public class ImageSearchEventArgs : SearchEventArgs
    {
        public ImageSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        public new GImageResponse Result
        {
            // Null while connecting, while waiting on the body and on failure; otherwise the
            // GImageResponse from Deserialize.
            get { return (GImageResponse)(base.Result); }
        }
    }

    public class ImageSearchArgs : SearchArgs
    {
        public override String ToQueryString()
        {
            string retVal = base.ToQueryString();
            // safemap has no empty entry, so safe is always sent; the default Moderate (0) gives
            // "&safe=moderate".
            retVal += OptionalArg("safe", ArgStrings.safemap[Convert.ToInt32(Filter)]);
            // A free-form string, escaped by OptionalArg and left out when null or empty.
            retVal += OptionalArg("as_sitesearch", SearchDomain);
            // Size Any (0) maps to "" and adds nothing; Huge (6) adds "&imgsz=huge".
            retVal += OptionalArg("imgsz", ArgStrings.imgszmap[Convert.ToInt32(ImageSize)]);
            retVal += OptionalArg("imgcolor", ArgStrings.imgcolormap[Convert.ToInt32(Color)]);
            retVal += OptionalArg("imgtype", ArgStrings.imgtypemap[Convert.ToInt32(ImageType)]);
            // Png (2) gives "&as_filetype=png"; an enum value past the end of its table throws
            // IndexOutOfRangeException here.
            retVal += OptionalArg("as_filetype", ArgStrings.filetypemap[Convert.ToInt32(FileType)]);
            retVal += OptionalArg("as_rights", ArgStrings.rightsmap[Convert.ToInt32(Restriction)]);
            return retVal;
        }
        public SearchSafety Filter { get; set; }
        public string SearchDomain { get; set; }
        public SearchImageSize ImageSize { get; set; }
        public SearchImageColor Color { get; set; }
        public SearchImageType ImageType { get; set; }
        public SearchImageFileType FileType { get; set; }
        public SearchImageRestrict Restriction { get; set; }
    }

    /// <summary>
    /// Each value is also the index into imgszmap, so members must stay in step with that table.
    /// </summary>
    public enum SearchImageSize
    {
        Any = 0,
        Icon = 1,
        Small = 2,
        Medium = 3,
        Large = 4,
        ExtraLarge = 5,
        Huge = 6
    };

    /// <summary>
    /// Values index imgcolormap one to one, so reordering members changes what is sent.
    /// </summary>
    public enum SearchImageColor
    {
        Any = 0,
        Black = 1,
        Blue = 2,
        Brown = 3,
        Gray = 4,
        Green = 5,
        Orange = 6,
        Pink = 7,
        Purple = 8,
        Red = 9,
        Teal = 10,
        White = 11,
        Yellow = 12
    };

    public enum SearchImageType
    {
        Any = 0,
        Faces = 1,
        Photo = 2,
        ClipArt = 3,
        LineArt = 4
    };

    public enum SearchImageFileType
    {
        Any = 0,
        Jpg = 1,
        Png = 2,
        Gif = 3,
        Bmp = 4
    };

    /// <summary>
    /// CreativeCommons (1) selects the only non-empty rightsmap entry; None sends nothing.
    /// </summary>
    public enum SearchImageRestrict
    {
        None = 0,
        CreativeCommons = 1
    };

    public class GImageSearch : GSearchCore
    {
        /// <summary>
        /// Hides the protected core method so callers pass image arguments.
        /// </summary>
        public void SearchAsync(ImageSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<ImageSearchEventArgs> SearchComplete;
        public event EventHandler<ImageSearchEventArgs> SearchFailed;
        public event EventHandler<ImageSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            get { return base.ServiceURI + ImageResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // A local copy, so an unsubscribe between the check and the call cannot make the call
            // hit null.
            EventHandler<ImageSearchEventArgs> handler = SearchComplete;
            if (handler != null)
                handler(this, new ImageSearchEventArgs(e));
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<ImageSearchEventArgs> handler = SearchFailed;
            if (handler != null)
                handler(this, new ImageSearchEventArgs(e));
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<ImageSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
                handler(this, new ImageSearchEventArgs(e));
        }

        override protected GResponse Deserialize(Stream result)
        {
            // The concrete type tells the JSON serializer to read responseData as
            // GImageResponseData with image result fields.
            return base.DeserializeImpl<GImageResponse>(result);
        }
    }
}
