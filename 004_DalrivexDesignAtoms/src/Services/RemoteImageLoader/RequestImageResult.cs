/*
 * Carries the outcome of one image request. The public constructor marks success with metadata,
 * and NotFound builds a failure with an optional exception, which RemoteImageLoader turns into
 * CanNotDownloadImage.
 */
using System;

namespace Dalrivex.DesignAtoms.Services.RemoteImageLoader {
    public class RequestImageResult {
        public WebImageMetadata ImageMetadata { get; }

        public Exception Exception { get; }

        public bool IsSuccess { get; }

        public RequestImageResult(WebImageMetadata metadata) {
            this.ImageMetadata = metadata;
            this.IsSuccess = true;
        }

        private RequestImageResult(Exception exception) {
            this.Exception = exception;
            this.IsSuccess = false;
        }

        public static RequestImageResult NotFound(Exception exception = null) {
            return new RequestImageResult(exception);
        }
    }
}
