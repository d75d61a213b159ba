/*
 * Wraps the app's network access and mostly reports failure as a returned message string, with
 * null meaning success. The synchronous GET helpers use HttpWebRequest with a shared timeout, and
 * either parse the body as JSON or copy it to a file. The async POST helpers build a fresh
 * HttpClient on the stored server base URL and send form-encoded parameters. SendPostRequest
 * retries once with TLS 1.2 forced when the failure looks like a TLS handshake problem. The last
 * helpers produce the platform and version parameters that API calls attach.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static TalreLia.pages.BasePage;
using File = System.IO.File;
using NetworkAccess = Microsoft.Maui.Networking.NetworkAccess;

namespace TalreLia.tools;

public static class ConnectionTool
{
    /// <summary>
    /// 10 seconds, applied to both the connect/response timeout and the stream read/write timeout
    /// of HttpWebRequest; the HttpClient paths do not use it.
    /// </summary>
    public const int DEFAULT_REQUEST_TIMEOUT_MS = 10000;

    public static string RennetoServerBaseUrl
    {
        get
        {
            // A stored value replaces the default and is trimmed; null or empty falls back to the
            // default host. The POST helpers resolve their relative url against this.
            var storedBaseUrl = BasePage.FileTool.GetStoredBaseUrl();
            return string.IsNullOrEmpty(storedBaseUrl) ? "https://www.federation.example/" : storedBaseUrl.Trim();
        }
    }

    // Méthodes

    public static string NotConnectedMessage => "Vous ne semblez pas être connecté à Internet.";

    public static bool IsConnectedToTheInternet()
    {
        // Only full Internet access counts, so constrained or local-only access is reported as not
        // connected.
        return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
    }

    public static HttpWebRequest CreateHttpWebRequest(string url)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Timeout = DEFAULT_REQUEST_TIMEOUT_MS;
        request.ReadWriteTimeout = DEFAULT_REQUEST_TIMEOUT_MS;
        return request;
    }

    public static FtpWebRequest CreateFtpWebRequest(string url)
    {
        // No timeout is set here, unlike CreateHttpWebRequest.
        return (FtpWebRequest)WebRequest.Create(url);
    }

    /// <summary>
    /// On success the caller's htmlData is replaced and null is returned; on any failure, including
    /// a body that is not a JSON object, htmlData is left as it was and a message is returned.
    /// </summary>
    public static string SendGetRequest(string url, ref JObject htmlData, string jwt = null)
    {
        var request = CreateHttpWebRequest(url);

        if (jwt != null)
            request.Headers.Add("Authorization", "Bearer " + jwt);

        try
        {
            using var response = (HttpWebResponse)request.GetResponse();
            using var receiveStream = response.GetResponseStream();
            using var readStream = new System.IO.StreamReader(receiveStream);
            
            htmlData = JObject.Parse(readStream.ReadToEnd());
            return null;
        }
        catch (Exception ex)
        {
            // While offline, the fixed French message replaces the exception text.
            return IsConnectedToTheInternet() ? ex.Message : NotConnectedMessage;
        }
    }

    /// <summary>Try Post Request while catching exceptions. Returns null if request doesn't go in try block.</summary>
    /// <param name="url">Url to post to</param>
    /// <param name="urlParams">Params to send</param>
    /// <returns>Json response from server or null</returns>
    public static async Task<JObject> SendPostRequest(string url, Dictionary<string, string> urlParams, string jwt = null, bool forceTls12 = false)
    {
        // A new client per call, disposed when the method returns, including before the retry's
        // own client is created.
        using var client = CreateDefaultClient(forceTls12);

        client.BaseAddress = new Uri(RennetoServerBaseUrl);
        if (jwt != null)
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + jwt);
        var content = new FormUrlEncodedContent(urlParams);
        var shouldRetryWithTls12 = false;
        string resultStr = null;
        try
        {
            var result = await client.PostAsync($"{url}", content);
            resultStr = await result.Content.ReadAsStringAsync();
            return JObject.Parse(resultStr);
        }
        catch (HttpRequestException ex)
        {
            Logger.Log($"SendPostRequest HttpRequestException error {(forceTls12 ? "(TLS 1.2)" : "")}: {ex}" + (resultStr != null ? "\n" + resultStr : ""));
            // Only HttpRequestException can lead to a retry; a parse failure goes to the general
            // catch, whose log includes the body read.
            shouldRetryWithTls12 = LooksLikeATlsIssue(ex);
        }
        catch (Exception e)
        {
            Logger.Log($"SendPostRequest error {(forceTls12 ? "(TLS 1.2)" : "")}: {e}" + (resultStr != null ? "\n" + resultStr : ""));
        }

        // The retry passes forceTls12 true, which fails this test, so there is at most one retry.
        if (!forceTls12 && shouldRetryWithTls12)
            return await SendPostRequest(url, urlParams, jwt, forceTls12: true);

        return null;
    }

    public static HttpClient CreateDefaultClient(bool forceTls12 = false)
    {
        var handler = new HttpClientHandler();

        // Restricts the handler to TLS 1.2 only; otherwise the platform defaults apply.
        if (forceTls12)
            handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12;

        return new HttpClient(handler);
    }

    public static string WriteFileFromGetRequest(string url, string filePath, string jwt = null)
    {
        // Same null-or-message convention as SendGetRequest, but the raw body is written to
        // filePath.
        var request = CreateHttpWebRequest(url);

        if (jwt != null)
            request.Headers.Add("Authorization", "Bearer " + jwt);

        try
        {
            using var response = (HttpWebResponse)request.GetResponse();
            using var sourceStream = response.GetResponseStream();
            // File.Create truncates the target, so no bytes from a longer existing file remain
            // past the end of the new data.
            using var targetStream = File.Create(filePath);
            
            sourceStream.CopyTo(targetStream);
            return null;
        }
        catch (Exception ex)
        {
            return IsConnectedToTheInternet() ? ex.Message : NotConnectedMessage;
        }
    }

    /// <summary>Post Request writing the returned file.</summary>
    /// <param name="url">Url to post to</param>
    /// <param name="urlParams">Params to send</param>
    /// <param name="filePath">Path of file to write the file into</param>
    /// <param name="jwt">JWT token or null if not connected </param>
    /// <returns>Error message if error, null if success</returns>
    public static async Task<string> TryWriteFileFromPostRequest(string url, Dictionary<string, string> urlParams, string filePath, string jwt = null, bool forceTls12 = false)
    {
        // Unlike SendPostRequest, exceptions from the request propagate to the caller and no TLS
        // retry is made.
        using var client = CreateDefaultClient(forceTls12);

        client.BaseAddress = new Uri(RennetoServerBaseUrl);
        if (jwt != null)
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + jwt);

        var content = new FormUrlEncodedContent(urlParams);

        var result = await client.PostAsync($"{url}", content);
        // HTML is checked first and its body is returned as the error message, with nothing
        // written.
        if (result.Content.Headers.ContentType.MediaType.Contains("text/html"))
        {
            //save result as error
            return await result.Content.ReadAsStringAsync();
        }
        else if (result.Content.Headers.ContentType.MediaType.Contains("application/x-octet-stream")
                 || result.Content.Headers.ContentType.MediaType.Contains("application/octet-stream"))
        {
            await using var sourceStream = await result.Content.ReadAsStreamAsync();
            // File.Create truncates the target, so a download shorter than an existing file
            // leaves none of that file's old trailing bytes in place.
            await using var targetStream = File.Create(filePath);
            await sourceStream.CopyToAsync(targetStream);
            return null;
        }

        // Any other content type writes nothing and returns this fixed message.
        return "Content-Type non pris en charge.";
    }

    /// <summary>
    /// ContractedAppName forms part of the key and is not encoded. For OsType "Android", name "X"
    /// and version "1.2.3" this gives "pt=Android&amp;vX=1.2.3".
    /// </summary>
    public static string GetGlobalApiParams =>
        $"pt={WebUtility.UrlEncode(BasePage.PlatformDependant.OsType)}&v{BasePage.PlatformDependant.ContractedAppName}={WebUtility.UrlEncode(MainAppVersion)}";

    /// <summary>
    /// Values stay unencoded here because FormUrlEncodedContent encodes them when posted.
    /// </summary>
    public static Dictionary<string, string> GetGlobalApiParamsDict => new()
        {
            { "pt", BasePage.PlatformDependant.OsType },
            { "v" + BasePage.PlatformDependant.ContractedAppName, MainAppVersion }
        };

    /// <summary>
    /// Keeps the text before the first hyphen, so "2.4.0-beta" gives "2.4.0"; a version without a
    /// hyphen is used whole.
    /// </summary>
    private static string MainAppVersion => BasePage.PlatformDependant.AppVersionString.Split('-')[0];

    /// <summary>
    /// Try to identify if the exception comes from an TLS/SSL failure
    /// </summary>
    /// <param name="exception"></param>
    /// <returns></returns>
    public static bool LooksLikeATlsIssue(HttpRequestException exception)
    {
        if (exception is null)
            return false;

        // Walks the inner-exception chain and stops at the first level that matches either test.
        for (Exception current = exception; current != null; current = current.InnerException)
        {
            if (current is System.Security.Authentication.AuthenticationException)
                return true;

            if (MessageIndicatesTlsHandshake(current.Message))
                return true;
        }

        return false;
    }

    private static bool MessageIndicatesTlsHandshake(string message)
    {
        // All checks below are case-insensitive substring matches.
        if (string.IsNullOrWhiteSpace(message))
            return false;

        if (message.Contains("authentication failed", StringComparison.OrdinalIgnoreCase))
            return true;

        var hasHandshake = message.Contains("handshake", StringComparison.OrdinalIgnoreCase);
        var hasTlsSignal =
            message.Contains("tls", StringComparison.OrdinalIgnoreCase)
            || message.Contains("ssl", StringComparison.OrdinalIgnoreCase);

        // "handshake" alone is not enough; a TLS or SSL mention must appear with it.
        if (hasHandshake && hasTlsSignal)
            return true;

        var hasErrorCode = message.Contains("error code", StringComparison.OrdinalIgnoreCase);
        var hasTlsSecureChannel = message.Contains("ssl", StringComparison.OrdinalIgnoreCase);

        // Catches messages such as a platform "error code" report that also mentions SSL.
        return hasErrorCode && hasTlsSecureChannel;
    }
}
