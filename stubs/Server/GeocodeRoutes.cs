// Stand-in for the outside map service's geocoding (GET maps/api/geocode/json): an address by its postal code or town, a
// position by the nearest town, from the small table of Italian towns beside this file (Comuni.csv).
using System.Globalization;
using System.Text.RegularExpressions;

namespace EldaTia.Server;

public static class GeocodeRoutes
{
    /// <summary>One row of Comuni.csv: postal code, town, province, a central street, latitude, longitude.</summary>
    record Comune(string Cap, string Citta, string Provincia, string Via, double Lat, double Lng);

    static readonly List<Comune> Comuni = Load();

    static List<Comune> Load()
    {
        using var reader = new StreamReader(typeof(GeocodeRoutes).Assembly.GetManifestResourceStream("Comuni.csv"));
        return reader.ReadToEnd().Split('\n').Skip(1).Where(l => l.Trim() != "").Select(l => l.Trim().Split(';'))
            .Select(f => new Comune(f[0], f[1], f[2], f[3], double.Parse(f[4], CultureInfo.InvariantCulture), double.Parse(f[5], CultureInfo.InvariantCulture)))
            .ToList();
    }

    /// <summary>The town of an address: its postal code, else the town named last in it.</summary>
    static Comune PerIndirizzo(string address) =>
        Comuni.FirstOrDefault(c => Regex.IsMatch(address, $@"\b{c.Cap}\b"))
        ?? Comuni.Where(c => Regex.IsMatch(address, $@"\b{Regex.Escape(c.Citta)}\b", RegexOptions.IgnoreCase))
                 .OrderByDescending(c => address.LastIndexOf(c.Citta, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

    static Comune PerPosizione(string latlng)
    {
        var p = latlng.Split(',').Select(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
        return p.Length != 2 || p.Any(double.IsNaN) ? null : Comuni.MinBy(c => Store.Km(p[0], p[1], c.Lat, c.Lng));
    }

    /// <summary>The service's answer: status OK with the town, or ZERO_RESULTS.</summary>
    static object Risposta(Comune c) => c == null ? new { status = "ZERO_RESULTS", results = new object[0] } : new
    {
        status = "OK",
        results = new[]
        {
            new
            {
                formatted_address = $"{c.Via}, {c.Cap} {c.Citta} {c.Provincia}, Italia",
                geometry = new { location_type = "GEOMETRIC_CENTER", location = new { lat = c.Lat, lng = c.Lng } },
                types = new[] { "route" },
                address_components = new[]
                {
                    new { long_name = c.Via, short_name = c.Via, types = new[] { "route" } },
                    new { long_name = c.Citta, short_name = c.Citta, types = new[] { "locality", "political" } },
                    new { long_name = c.Provincia, short_name = c.Provincia, types = new[] { "administrative_area_level_2", "political" } },
                    new { long_name = "Italia", short_name = "IT", types = new[] { "country", "political" } },
                    new { long_name = c.Cap, short_name = c.Cap, types = new[] { "postal_code" } }
                }
            }
        }
    };

    public static void Map(WebApplication app) =>
        app.MapGet("/maps/api/geocode/json", (HttpContext ctx) => ctx.Request.Query.TryGetValue("latlng", out var latlng)
            ? Api.Json(Risposta(PerPosizione(latlng.ToString())))
            : Api.Json(Risposta(PerIndirizzo(ctx.Request.Query["address"].ToString()))));
}
