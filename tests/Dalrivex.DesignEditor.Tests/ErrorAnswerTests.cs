using System;
using System.Net;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignEditor.Code.Controllers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalrivex.DesignEditor.Tests
{
    public class ErrorAnswerTests
    {
        /// <summary>
        /// The preview and hi-res answers to a failure: the caller's status, one entry per failed
        /// item, the reason of a refusal, and nothing of an unexpected error's details.
        /// </summary>
        [Fact]
        public void FailuresAreAnsweredWithTheirLevelAndUnexpectedDetailsStayHidden()
        {
            var handler = new WebApiExceptionHandler(null, null, null, null);
            JArray Answer(Exception exception)
            {
                var response = handler.WebApiExceptionToJsonResponse(exception, null, "failed", HttpStatusCode.BadRequest);
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                return JArray.Parse(response.Content.ReadAsStringAsync().Result);
            }

            var items = Answer(new ItemsDataValidationException(new ValidationResult[]
            {
                new ItemDataImageNotFoundValidationResult("photo", "http://127.0.0.1/a.png", true),
                new ItemDataValidationResult("name", false),
            }));
            var refusal = Answer(ControllerHelper.CreateHttpResponseException("Design card not found", HttpStatusCode.NotFound));
            var unexpected = Answer(new InvalidOperationException("C:\\secret"));

            var item = (JObject)Assert.Single(items);
            Assert.Equal(("Image not found: http://127.0.0.1/a.png", "item", "photo", "download-fail", "http://127.0.0.1/a.png"),
                ((string)item["message"], (string)item["errorLevel"], (string)item["itemName"], (string)item["errorType"], (string)item["params"]["imagePath"]));
            Assert.Equal(("Design card not found", "server"), ((string)refusal[0]["message"], (string)refusal[0]["errorLevel"]));
            Assert.Equal(("Internal server error", "unexpected"), ((string)unexpected[0]["message"], (string)unexpected[0]["errorLevel"]));
        }
    }
}
