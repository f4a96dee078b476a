/*
 * Turns a finished UnityWebRequest into exactly one call of the success, error or timeout
 * callback. The response code and the request wrapper's code-to-type map decide which. OnResponse
 * handles normal answers. ExceedRetries and Timeout are the other ways a request can end, and each
 * builds its own ErrorResponse. The three callbacks are fixed at construction, and any of them may
 * be null, in which case that outcome is dropped.
 */
using System;
using Newtonsoft.Json;
using Talvirio.Api.Responses;
using UnityEngine.Networking;

namespace Talvirio.Api
{
    // Reads a server answer as the response type that the request names for its status code (an unnamed 2xx is a bare
    // success, any other unnamed status an ErrorResponse); errors, too many retries and timeouts (code int.MinValue)
    // go to the error or timeout callback.
    public class TalvirioHandler
    {
        /// <summary>
        /// The result for a 2xx status with no mapped type. It is created directly and never
        /// parsed, so the body of such an answer is ignored.
        /// </summary>
        private class EmptyResponse : ITalvirioResponse
        {
        }

        private readonly Action<ITalvirioResponse> m_onSuccess;
        private readonly Action<ErrorResponse> m_onError;
        private readonly Action<ErrorResponse> m_onTimeout;

        public TalvirioHandler(Action<ITalvirioResponse> onSuccess, Action<ErrorResponse> onError, Action<ErrorResponse> onTimeout)
        {
            m_onSuccess = onSuccess;
            m_onError = onError;
            m_onTimeout = onTimeout;
        }

        public void OnResponse(ITalvirioRequestWrapper request, UnityWebRequest connection)
        {
            // responseCode is a long; it is cast to int to key the Responses map.
            int code = (int)connection.responseCode;
            // With no download handler the body is null, which is treated like an empty body.
            string body = connection.downloadHandler != null ? connection.downloadHandler.text : null;
            Type type;
            // With no map, or no entry for this code, the status range decides. For example, 204
            // gives EmptyResponse and 404 gives ErrorResponse.
            if (request.Responses == null || !request.Responses.TryGetValue(code, out type))
            {
                type = code >= 200 && code < 300 ? typeof(EmptyResponse) : typeof(ErrorResponse);
            }
            ITalvirioResponse response = null;
            string problem = null;
            try
            {
                // An empty body or the EmptyResponse type gives a fresh default instance;
                // otherwise the body is parsed as the chosen type. A mapped type that is not an
                // ITalvirioResponse fails the cast and lands in the catch.
                response = (ITalvirioResponse)(string.IsNullOrEmpty(body) || type == typeof(EmptyResponse) ? Activator.CreateInstance(type) : JsonConvert.DeserializeObject(body, type, TalvirioConfig.JsonSettings));
            }
            catch (Exception e)
            {
                // Parse and creation failures become an error that names the URL, instead of
                // escaping to the caller.
                problem = "unreadable answer from " + connection.url + ": " + e.Message;
            }
            // The check is on the parsed object's type, not the status, so a mapped ErrorResponse
            // type counts as an error even on a 2xx code.
            ErrorResponse error = problem != null ? new ErrorResponse { Error = problem } : response as ErrorResponse;
            if (error != null)
            {
                // The real status overwrites any Code value that the body carried.
                error.Code = code;
                Call(m_onError, error);
            }
            else if (m_onSuccess != null)
            {
                // Success goes straight to its callback because Call only takes ErrorResponse.
                m_onSuccess(response);
            }
        }

        public void Timeout()
        {
            Call(m_onTimeout, new ErrorResponse { Code = int.MinValue, Error = "timed out" });
        }

        public void ExceedRetries(UnityWebRequest connection)
        {
            ErrorResponse error = new ErrorResponse { Error = "too many retries" };
            try
            {
                // If the last answer's body is ErrorResponse JSON, its fields fill the error, and
                // its Error value replaces the default message. A missing or unreadable body is
                // ignored and the default message stays.
                JsonConvert.PopulateObject(connection.downloadHandler.text, error, TalvirioConfig.JsonSettings);
            }
            catch (Exception)
            {
            }
            // The code is set after populating, so the body cannot override it.
            error.Code = (int)connection.responseCode;
            Call(m_onError, error);
        }

        /// <summary>
        /// A null callback is skipped silently.
        /// </summary>
        private static void Call(Action<ErrorResponse> callback, ErrorResponse error)
        {
            if (callback != null)
            {
                callback(error);
            }
        }
    }
}
