/*
 * Request payload types that controllers receive and pass on. Each BaseRequestData subclass
 * carries request input as a raw query string, as legacy query parameters, or, through
 * RequestData, as parsed fields. The "First" variants add optional thumbnail size bounds.
 * UpdateUserInfoData holds the input for a user-info update together with an optional DPI and
 * print-area size.
 */
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Web;
using AutoMapper;
using Dalrivex.DesignEditor.Models;
using Dalrivex.DesignEditor.Models.Configs;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public abstract class BaseRequestData
    {
        /// <summary>
        /// Gives the runtime class name, such as "LegacyRequestData". JsonIgnore keeps it out of
        /// serialized JSON.
        /// </summary>
        [JsonIgnore] 
        public string Type => GetType().Name;
    }
    
    public class RequestDataByQueryString : BaseRequestData
    {
        public string QueryString;

        public RequestDataByQueryString(string queryString)
        {
            QueryString = queryString;
        }
    }

    public class LegacyRequestData : BaseRequestData
    {
        public string QueryParameters;
        
        public LegacyRequestData(string queryParams)
        {
            this.QueryParameters = queryParams;
        }
    }

    public class FirstRequestData : RequestData
    {
        /// <summary>
        /// Null means no thumbnail bound is given for that dimension.
        /// </summary>
        public int? MaxThumbnailWidth;
        public int? MaxThumbnailHeight;
            
        /// <summary>
        /// Copies only these five members from requestData by reference; other RequestData members
        /// are not set here. requestData must not be null.
        /// </summary>
        public FirstRequestData(RequestData requestData, int? maxThumbnailWidth, int? maxThumbnailHeight)
        {
            ProductDefinition = requestData.ProductDefinition;
            UserId = requestData.UserId;
            States = requestData.States;
            UserInfo = requestData.UserInfo;
            ConfigFromApi = requestData.ConfigFromApi;
            
            MaxThumbnailWidth = maxThumbnailWidth;
            MaxThumbnailHeight = maxThumbnailHeight;
        }

        /// <summary>
        /// Creates an instance with every field left at its default, for code that fills the fields
        /// later.
        /// </summary>
        public FirstRequestData()
        {
            
        }
    }

    public class LegacyFirstRequestData : LegacyRequestData
    {
        public int? MaxThumbnailWidth;
        public int? MaxThumbnailHeight;

        public LegacyFirstRequestData(string queryString, int? maxThumbnailWidth, int? maxThumbnailHeight) : base(queryString)
        {
            MaxThumbnailWidth = maxThumbnailWidth;
            MaxThumbnailHeight = maxThumbnailHeight;
        }
    }
    
    public class FirstRequestDataByQueryString : RequestDataByQueryString
    {
        public int? MaxThumbnailWidth;
        public int? MaxThumbnailHeight;

        public FirstRequestDataByQueryString(string queryString, int? maxThumbnailWidth, int? maxThumbnailHeight) : base(queryString)
        {
            MaxThumbnailWidth = maxThumbnailWidth;
            MaxThumbnailHeight = maxThumbnailHeight;
        }
    }
    
    public class UpdateUserInfoData
    {
        public Dictionary<string, object> UserInfo;
        public string UserId;
        public string SerializedState;

        /// <summary>
        /// Nullable so that callers can leave out Dpi and PrintAreaSize.
        /// </summary>
        public float? Dpi;
        public SizeF? PrintAreaSize;
    }
}
