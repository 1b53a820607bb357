/*
 * Generic response envelope. Result holds the payload as T, Meta carries an error list with a
 * HasErrors flag, and the envelope also has an int statusCode and an activityId string. Callers
 * choose T per call; for example, SAResponseModel<bool> reads a JSON boolean result.
 */
using Galbera.ServicingPortal.Mobile.Core.Helpers.Convertors;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class SAResponseModel<T> : BaseApiResponseModel
    {
        [JsonProperty("meta")]
        public Meta Meta { get; set; }

        [JsonProperty("result")]
        public T Result { get; set; }

        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }

        [JsonProperty("activityId")]
        public string ActivityId { get; set; }
    }

    public class Meta
    {
        /// <summary>
        /// Errors and HasErrors have no JsonProperty names. Newtonsoft falls back to
        /// case-insensitive name matching, so "errors" and "hasErrors" still map.
        /// </summary>
        public List<Error> Errors { get; set; }
        public bool HasErrors { get; set; }
    }

    public class Error
    {
        /// <summary>
        /// Every Error member except Message is JsonIgnore'd, so only the message is read from or
        /// written to JSON and the rest stay at their defaults.
        /// </summary>
        [JsonIgnore]
        public string ClassName { get; set; }
        public string Message { get; set; }
        [JsonIgnore]
        public object Data { get; set; }
        [JsonIgnore]
        public object InnerException { get; set; }
        [JsonIgnore]
        public object HelpUrl { get; set; }
        [JsonIgnore]
        public object StackTraceString { get; set; }
        [JsonIgnore]
        public object RemoteStackTraceString { get; set; }
        [JsonIgnore]
        public long RemoteStackIndex { get; set; }
        [JsonIgnore]
        public object ExceptionMethod { get; set; }
        [JsonIgnore]
        public long HResult { get; set; }
        [JsonIgnore]
        public object Source { get; set; }
        [JsonIgnore]
        public object WatsonBuckets { get; set; }
        [JsonIgnore]
        public List<object> Errors { get; set; }
    }
}
