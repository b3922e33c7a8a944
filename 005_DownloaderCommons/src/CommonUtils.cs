using Newtonsoft.Json.Linq;
using ZaldeTia.API;
using System.Net.Http;

namespace Downloader.Commons;

/// <summary>
/// Common utilities shared between the Downloader plugins
/// </summary>
public static class CommonUtils
{
    /// <summary>
    /// Parses the <see cref="IConfig"/> instance and converts it to the value of type <typeparamref name="T"/>
    /// </summary>
    /// <typeparam name="T">the type which will be the result of the parsed configuration</typeparam>
    /// <param name="plugin">the plugin whose configuration should be parsed</param>
    /// <param name="config">the configuration</param>
    /// <returns>the configuration parsed to a value of type <typeparamref name="T"/></returns>
    public static T ParseConfig<T>(IPlugin plugin, IConfig config) where T : new()
    {
        // try to obtain the plugin configuration
        JObject? jsonConfig = config.GetPluginConfig(plugin);

        // A plugin with no configuration section gets a default-constructed settings object
        // instead of an error. The new() constraint is what makes this possible.
        if (jsonConfig is null)
        {
            /* most likely not specified in the configuration file, 
               so instead of failing just return the default */
            return new T();
        }

        // convert the JSON config into an appropriate configuration object
        T? parseConfig = jsonConfig.ToObject<T>();

        // ToObject returns null for a JSON null token, so that case falls back to the defaults
        // too.
        if (parseConfig is null)
        {
            // the same as above, the config deserialized to null so use the default
            return new T();
        }

        return parseConfig;
    }

    /// <summary>
    /// Downloads JSON content from a web url
    /// </summary>
    /// <param name="httpClient">the HTTP client instance for making the request</param>
    /// <param name="url">the url to retrieve content from</param>
    /// <returns>a <see cref="JObject"/> that represents the downloaded data</returns>
    /// <exception cref="ValueSourceNotAvailableException">thrown if some error occurs during contacting the URL or parsing the downloaded JSON</exception>
    public static JObject DownloadJson(HttpClient httpClient, string url)
    {
        try
        {
            // Blocks the calling thread on the request. A failure here surfaces as an
            // AggregateException, which the catch below wraps like any other error.
            HttpResponseMessage responseMessage = httpClient.GetAsync(url)
                                                            .Result;

            // The status code is never checked, so an error response is still read and parsed. It
            // only fails if its body is not a JSON object.
            string rawJson = responseMessage.Content.ReadAsStringAsync()
                                                    .Result;

            // JObject.Parse throws when the top-level JSON is an array or a plain value, so only
            // object payloads get through.
            return JObject.Parse(rawJson);
        }
        catch (Exception e)
        {
            // Every failure, whether network, timeout or parse, reaches callers as this one
            // exception type, with the cause kept as the inner exception.
            throw new ValueSourceNotAvailableException("An error occured while retrieving data from the API.", e);
        }
    }

    /// <summary>
    /// Downloads JSON content from a web url in an asynchronous manner
    /// </summary>
    /// <param name="httpClient">the HTTP client instance for making the request</param>
    /// <param name="url">the url to retrieve content from</param>
    /// <returns>a <see cref="Task"/> that represents the to be downloaded <see cref="JObject"/></returns>
    public static Task<JObject> DownloadJsonAsync(HttpClient httpClient, string url)
    {
        // Runs the blocking download on a thread-pool thread so callers can await it. Exceptions
        // come out when the task is awaited.
        return Task.Run(() => DownloadJson(httpClient, url));
    }

    /// <summary>
    /// Converts the time zone of a DateTime
    /// </summary>
    /// <param name="dateTime">the DateTime</param>
    /// <param name="timeZone">the time zone</param>
    /// <returns>a <see cref="DateTime"/> that represents the converted time</returns>
    public static DateTime ConvertToTimeZone(DateTime dateTime, TimeZoneInfo timeZone) 
        => TimeZoneInfo.ConvertTime(dateTime, TimeZoneInfo.Local, timeZone);
}
