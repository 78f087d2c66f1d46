/*
 * Runs local place searches by extending the shared search core. LocalSearchArgs adds a search
 * centre, a span and a result-mode parameter to the base query string, and GLocalSearch forwards
 * those arguments to the core. GLocalSearch then deserializes the JSON reply into GLocalResponse,
 * GLocalResponseData and GLocalResults, and re-raises the core's completion, failure and progress
 * callbacks as events carrying LocalSearchEventArgs. The endpoint is the base service URI followed
 * by a path read from the embedded "GSearch.LocalResources" resources.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GSearch
{
    /// <summary>
    /// One entry of a result's phoneNumbers array; both fields stay as raw strings from the reply.
    /// </summary>
    [DataContract(Name = "phoneNumber")]
    public class GPhoneNumber
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }
        [DataMember(Name = "number")]
        public string Number { get; set; }
    }

    /// <summary>
    /// One place in the results array; the DataMember names must match the reply's JSON keys, so
    /// properties can be renamed freely but the Name values cannot.
    /// </summary>
    [DataContract]
    public class GLocalResults : GResults
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }
        [DataMember(Name = "titleNoFormatting")]
        public string TitleNoFormatting { get; set; }
        [DataMember(Name = "url")]
        public string Url { get; set; }
        /// <summary>
        /// Lat and Lng are read as JSON numbers into doubles; if a key is missing from a result,
        /// the serializer leaves it at 0.0.
        /// </summary>
        [DataMember(Name = "lat")]
        public Double Lat { get; set; }
        [DataMember(Name = "lng")]
        public Double Lng { get; set; }
        [DataMember(Name = "streetAddress")]
        public string StreetAddress { get; set; }
        [DataMember(Name = "city")]
        public string City { get; set; }
        [DataMember(Name = "region")]
        public string Region { get; set; }
        [DataMember(Name = "country")]
        public string Country { get; set; }
        /// <summary>
        /// Left null rather than empty when the reply has no phoneNumbers key.
        /// </summary>
        [DataMember(Name = "phoneNumbers")]
        public GPhoneNumber[] PhoneNumbers { get; set; }
        [DataMember(Name = "ddUrl")]
        public string DdUrl { get; set; }
        [DataMember(Name = "ddUrlToHere")]
        public string DdUrlToHere { get; set; }
        [DataMember(Name = "ddUrlFromHere")]
        public string DdUrlFromHere { get; set; }
        [DataMember(Name = "staticMapUrl")]
        public string StaticMapUrl { get; set; }
        [DataMember(Name = "listingType")]
        public string ListingType { get; set; }
        [DataMember(Name = "content")]
        public string Content { get; set; }
	}

	[DataContract]
	public class GLocalResponseData : GResponseData
	{
        [DataMember(Name = "results")]
        public GLocalResults[] Results { get; set; }
	}

    [DataContract]
    public class GLocalResponse : GResponse
    {
        /// <summary>
        /// The property is named Response but binds to the "responseData" key.
        /// </summary>
        [DataMember(Name = "responseData")]
        public GLocalResponseData Response { get; set; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class LocalResources
    {
        #region Constructors
        internal LocalResources()
        {
        }
        #endregion

        #region static
        /// <summary>
        /// Created on first read of ResourceManager and then reused for every lookup.
        /// </summary>
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GSearch.LocalResources", typeof(LocalResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Read from the resources under the key "ServiceURI" and appended by GLocalSearch to the
        /// base service URI.
        /// </summary>
        internal static string ServiceURI
        {
            get { return ResourceManager.GetString("ServiceURI", resourceCulture); }
        }

        #endregion
    }

    public class LocalSearchEventArgs : SearchEventArgs
    {
        /// <summary>
        /// Copies status, result and exception from the core's arguments so handlers receive the
        /// same outcome in a typed wrapper.
        /// </summary>
        public LocalSearchEventArgs(SearchEventArgs se)
            : base(se.Status, se.Result, se.Ex) {}

        /// <summary>
        /// Hides the base Result with a cast: null stays null, but a result of any other response
        /// type throws InvalidCastException.
        /// </summary>
        public new GLocalResponse Result
        {
            get { return (GLocalResponse)(base.Result); }
        }
    }

    public class Coordinate
    {
        public Coordinate()
        {
            this.Latitude = 0.0;
            this.Longitude = 0.0;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
    public class BoundingRect
    {
        public BoundingRect()
        {
            this.Term1 = 0.0;
            this.Term2 = 0.0;
        }

        /// <summary>
        /// Term1 and Term2 are sent in that order as the sspn pair.
        /// </summary>
        public double Term1 { get; set; }
        public double Term2 { get; set; }
    }

    public class LocalSearchArgs:SearchArgs
    {
        /// <summary>
        /// Defaults the result mode to LocalOnly, so mrt is sent even when the caller sets nothing.
        /// </summary>
        public LocalSearchArgs() : base()
        {
            Results = SearchLocalResults.LocalOnly;
        }

        /// <summary>
        /// Extends the base query string; sll and sspn are added only when their objects are set.
        /// </summary>
        public override String ToQueryString()
        {   
            string retVal = base.ToQueryString();
            // Invariant formatting keeps '.' as the decimal mark, so a centre of 48.85, 2.35 gives
            // "&sll=48.85,2.35" instead of a comma that would split the pair.
            if (SearchCenter != null)
                retVal += "&sll=" + SearchCenter.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
                    + "," + SearchCenter.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            if (Bounding != null)
                retVal += "&sspn=" + Bounding.Term1.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
                    + "," + Bounding.Term2.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            // The enum's integer indexes ArgStrings.lrtmap, so LocalOnly (2) selects its third
            // entry; the enum values and that table must stay in step.
            retVal += "&mrt=" + ArgStrings.lrtmap[Convert.ToInt32(Results)];
            return retVal;
        }
        public Coordinate SearchCenter { get; set; }
        public BoundingRect Bounding { get; set; }

        public SearchLocalResults Results { get; set; }
    }

    public enum SearchLocalResults
    {
        Blended = 0,
        KmlOnly = 1,
        LocalOnly = 2
    };

    public class GLocalSearch : GSearchCore
    {
        /// <summary>
        /// Accepts only LocalSearchArgs, so callers must supply the local parameters before the
        /// core runs the search.
        /// </summary>
        public void SearchAsync(LocalSearchArgs args)
        {
            base.SearchAsync(args);
        }

        public event EventHandler<LocalSearchEventArgs> SearchComplete;
        public event EventHandler<LocalSearchEventArgs> SearchFailed;
        public event EventHandler<LocalSearchEventArgs> SearchProgressChanged;

        public override string ServiceURI
        {
            // Plain concatenation; any separator between the two parts has to be in one of the
            // strings.
            get { return base.ServiceURI + LocalResources.ServiceURI; }
        }

        override protected void OnSearchComplete(SearchEventArgs e)
        {
            // The delegate is read once into a local so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            EventHandler<LocalSearchEventArgs> handler = SearchComplete;
            if (handler != null)
            {
                // A new wrapper is built only when someone is subscribed.
                LocalSearchEventArgs se = new LocalSearchEventArgs(e);
                handler(this, se);
            }
        }

        override protected void OnSearchFailed(SearchEventArgs e)
        {
            EventHandler<LocalSearchEventArgs> handler = SearchFailed;
            if (handler != null)
            {
                LocalSearchEventArgs se = new LocalSearchEventArgs(e);
                handler(this, se);
            }
        }

        override protected void OnSearchProgressChanged(SearchEventArgs e)
        {
            EventHandler<LocalSearchEventArgs> handler = SearchProgressChanged;
            if (handler != null)
            {
                LocalSearchEventArgs se = new LocalSearchEventArgs(e);
                handler(this, se);
            }
        }

        override protected GResponse Deserialize(Stream result)
        {
            // Tells the core which contract type to read the reply into, so results arrive as
            // GLocalResponse.
            return base.DeserializeImpl<GLocalResponse>(result);
        }

    }
}
