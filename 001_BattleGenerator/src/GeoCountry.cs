/*
 * Works out at startup whether the player's country, as reported by an IP geolocation web service,
 * is in a fixed list of country codes, and reports the outcome through one of three events. Start
 * runs as a coroutine. It gives up at once when the device has no network; otherwise it sends a
 * GET request, waits frame by frame until the response task finishes, and parses the JSON body
 * into a GeoData. A missing body, a non-success status or any exception while reading raises
 * OnFailedDetectCountry. A listed code raises OnGDPRCountryDetected, and any other code raises
 * OnCountryApproved. The check runs only once, so subscribers must attach before this Start runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Text;
using MiniJSON;
using System.Collections.Generic;

public class GeoCountry : MonoBehaviour
{
    /// <summary>
    /// The events carry no arguments, so listeners learn only which branch was taken, not the
    /// country itself. Each one is null-checked before it is raised, so having no subscriber is
    /// allowed.
    /// </summary>
    public event Action OnGDPRCountryDetected, 
                        OnFailedDetectCountry, 
                        OnCountryApproved;

    /// <summary>
    /// Matched against the parsed countryCode with List.Contains, so matching is exact and
    /// case-sensitive; any code not listed leads to OnCountryApproved.
    /// </summary>
    private readonly List<string> GDPRCountries = new List<string> {  "GB",
                                                                      "DE",
                                                                      "FR",
                                                                      "ES",
                                                                      "IT",
                                                                      "PL",
                                                                      "NL",
                                                                      "SE",
                                                                      "BE",
                                                                      "AT",
                                                                      "CZ",
                                                                      "DK",
                                                                      "FI",
                                                                      "PT",
                                                                      "IE",
                                                                      "RO",
                                                                      "GR",
                                                                      "HU",
                                                                      "SK",
                                                                      "BG",
                                                                      "LT",
                                                                      "LV",
                                                                      "LU",
                                                                      "SI",
                                                                      "HR",
                                                                      "EE",
                                                                      "CY",
                                                                      "MT"};

    /// <summary>
    /// Declared as IEnumerator, so Unity runs it as a coroutine and the wait below spreads over
    /// frames instead of blocking the main thread.
    /// </summary>
    private IEnumerator Start()
    {
        // Only checks that some network interface is available; whether the service itself answers
        // is left to the request and the catch block.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (OnFailedDetectCountry != null) OnFailedDetectCountry();
            yield break;
        }

        var request = WebRequest.Create("http://ip-api.com/json");
        request.Method = "GET";
        request.ContentType = "application/json; charset=utf-8";
        // The request runs off the main thread; frames go on until the service answers or the
        // request times out.
        var pending = request.GetResponseAsync();
        while (!pending.IsCompleted)
            yield return null;

        try
        {
            // Result rethrows a failed request, such as a timeout or an HTTP error, as an
            // AggregateException, which the catch block turns into OnFailedDetectCountry.
            WebResponse response = pending.Result;

            GeoData valuesLoadedJson = null;

            using (Stream stream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);

                string json = reader.ReadToEnd();
                Debug.Log(json);

                // The as cast yields null when the parsed value is not a JSON object, and that
                // case is treated as a failure after the using block.
                var data = Json.Deserialize(json) as Dictionary<string, object>;

                if (data != null)
                {
                    // Indexing throws KeyNotFoundException if a field is absent, and a cast throws
                    // if a value is not a string; both cases end in the catch block.
                    valuesLoadedJson = new GeoData
                    {
                        Country = (string)data["country"],
                        IpAddress = (string)data["query"],
                        Status = (string)data["status"],
                        CountryCode = (string)data["countryCode"]
                    };

                    // A body whose status differs from GeoData.SuccessResult counts as a failure,
                    // even though the HTTP request itself completed.
                    if (valuesLoadedJson.Status != GeoData.SuccessResult)
                    {
                        if (OnFailedDetectCountry != null) OnFailedDetectCountry();
                        Debug.LogError("Unsuccessful geo data request: " + json);
                        // Leaving the coroutine with yield break inside the using block still
                        // disposes the response stream.
                        yield break;
                    }

                    Debug.Log("User's Country: \"" + valuesLoadedJson.Country + "\"; Query: \"" + valuesLoadedJson.IpAddress + "\"");
                }
            }

            // Still null here only when the body did not parse as a JSON object.
            if (valuesLoadedJson == null)
            {
                if (OnFailedDetectCountry != null) OnFailedDetectCountry();
                yield break;
            }

            if (GDPRCountries.Contains(valuesLoadedJson.CountryCode))
            {
                if (OnGDPRCountryDetected != null) OnGDPRCountryDetected();
            }
            else
            {
                if (OnCountryApproved != null) OnCountryApproved();
            }

        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
            if (OnFailedDetectCountry != null) OnFailedDetectCountry();
        }
    }
}
