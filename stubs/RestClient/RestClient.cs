// Stand-in for the Proyecto26 RestClient library (promise-based JSON requests over UnityWebRequest).
using System;
using System.Collections.Generic;
using System.Text;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace Proyecto26
{
    /// <summary>
    /// Only the URI, method, headers and body are used here; the library's RequestHelper also
    /// carries options such as query parameters, timeout and retries, which this stub lacks.
    /// </summary>
    public class RequestHelper
    {
        public string Uri { get; set; }
        public string Method { get; set; } = "GET";
        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        /// <summary>Sent as JsonUtility.ToJson(Body) with Content-Type application/json.</summary>
        public object Body { get; set; }
    }

    /// <summary>
    /// Holds only the body text and status code, unlike the library's ResponseHelper, which also
    /// exposes the underlying request, raw data and response headers.
    /// </summary>
    public class ResponseHelper
    {
        public string Text { get; set; }
        public long StatusCode { get; set; }
    }

    public class RequestException : Exception
    {
        public RequestException(string message, bool isHttpError = false, bool isNetworkError = false,
            long statusCode = 0, string response = null) : base(message)
        {
            IsHttpError = isHttpError;
            IsNetworkError = isNetworkError;
            StatusCode = statusCode;
            Response = response;
        }

        public long StatusCode { get; }
        public bool IsHttpError { get; }
        public bool IsNetworkError { get; }
        /// <summary>The response body, if any.</summary>
        public string Response { get; }
    }

    public static class RestClient
    {
        public static IPromise<ResponseHelper> Get(string uri) =>
            Request(new RequestHelper { Uri = uri, Method = "GET" });

        public static IPromise<ResponseHelper> Post(string uri, object body) =>
            Request(new RequestHelper { Uri = uri, Method = "POST", Body = body });

        /// <summary>
        /// Sends the request; the promise settles when the UnityWebRequest completes (resolved on
        /// Result.Success, otherwise rejected with a RequestException). The request is then disposed.
        /// </summary>
        public static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            UnityWebRequest request = null;
            try
            {
                request = new UnityWebRequest(options.Uri, options.Method ?? "GET");
                if (options.Body != null)
                {
                    request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(options.Body)));
                    request.SetRequestHeader("Content-Type", "application/json");
                }
                request.downloadHandler = new DownloadHandlerBuffer();
                if (options.Headers != null)
                    foreach (var header in options.Headers) request.SetRequestHeader(header.Key, header.Value);
                var operation = request.SendWebRequest();
                var sent = request;
                operation.completed += _ => Complete(sent, promise);
            }
            catch (Exception ex)
            {
                request?.Dispose();
                promise.Reject(ex);
            }
            return promise;
        }

        private static void Complete(UnityWebRequest request, Promise<ResponseHelper> promise)
        {
            ResponseHelper response = null;
            Exception error = null;
            try
            {
                string text = request.downloadHandler?.text;
                var result = request.result;
                if (result == UnityWebRequest.Result.Success)
                    response = new ResponseHelper { Text = text, StatusCode = request.responseCode };
                else
                    error = new RequestException(
                        request.error ?? $"Request failed ({result}, status {request.responseCode})",
                        result == UnityWebRequest.Result.ProtocolError,
                        result == UnityWebRequest.Result.ConnectionError,
                        request.responseCode, text);
            }
            catch (Exception ex) { error = ex; }
            finally { request.Dispose(); }

            if (error != null) promise.Reject(error);
            else promise.Resolve(response);
        }
    }
}
