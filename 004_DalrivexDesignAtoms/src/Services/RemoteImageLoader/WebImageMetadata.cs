/*
 * Holds the HTTP header values for a cached image and is serialized as JSON next to it. Equals
 * decides whether the cached copy still matches the server, and IsUpToDate decides whether a new
 * HEAD request can be skipped.
 */
using System;

namespace Dalrivex.DesignAtoms.Services.RemoteImageLoader {
    public class WebImageMetadata {
        private const int _metadataValidTime = 60; // in seconds

        public string Url { get; set; }
        public string ETag { get; set; }

        public DateTimeOffset? Date { get; set; }
        public DateTimeOffset? LastModified { get; set; }
        public DateTimeOffset? Expires { get; set; }

        public long? Length { get; set; }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            if (obj.GetType() != this.GetType()) {
                return false;
            }

            return Equals((WebImageMetadata) obj);
        }

        protected bool Equals(WebImageMetadata other) {
            // URL is compared case-insensitively and ETag ordinally; two null dates or two null
            // lengths count as equal, and Date and Expires are not compared.
            return string.Equals(Url, other.Url, StringComparison.InvariantCultureIgnoreCase) && string.Equals(ETag, other.ETag) && CompareDate(LastModified, other.LastModified) &&
                   CompareLength(other);
        }

        private bool CompareDate(DateTimeOffset? date, DateTimeOffset? otherDate) {
            if (date == null && otherDate == null) {
                return true;
            }

            if (date != null && otherDate != null) {
                return date.Value.Equals(otherDate.Value);
            }

            return false;
        }


        private bool CompareLength(WebImageMetadata other) {
            if (Length == null && other.Length == null) {
                return true;
            }

            if (Length != null && other.Length != null) {
                return Length == other.Length;
            }

            return false;
        }

        public bool IsUpToDate(DateTime checkTime) {
            if (Date == null) {
                return false;
            }
            
            // The cast applies the local offset to checkTime. For example, with Date at 12:00:00,
            // a check at 12:00:59 gives 59 < 60, which is true, while 12:01:00 gives false. Abs
            // also accepts a Date up to 60 seconds ahead of the local clock.
            return Math.Abs(((DateTimeOffset) checkTime - Date.Value).TotalSeconds) < _metadataValidTime;
        }
    }
}
