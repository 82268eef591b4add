/// <summary>
/// Holds the reply fields that GeoCountry reads; SuccessResult is the status value it expects.
/// </summary>
public class GeoData 
{
    public const string SuccessResult = "success";

    public string Status { get; set; }
    public string Country { get; set; }
    public string IpAddress { get; set; }
    public string CountryCode { get; set; }
}
