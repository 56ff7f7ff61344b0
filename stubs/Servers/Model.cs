// Stand-in for the remote services' data and formulas: seed records, mutable state, id decryption,
// images, tides, sun and moon times.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
    public class Seed
    {
        public List<Customer> Customers = new List<Customer>();
        public List<CardType> HardCardTypes = new List<CardType>();
        public Dictionary<string, string> Species = new Dictionary<string, string>();
        public List<int> CwdCounties = new List<int>();
        public List<JsonObject> CwdDropoffs = new List<JsonObject>();
        public List<Station> TideStations = new List<Station>(), SeasStations = new List<Station>();
        public List<Place> Places = new List<Place>();
        public List<JsonObject> Mentors = new List<JsonObject>();
        public List<Bird> Birds = new List<Bird>();
        public string EbirdToken;
    }

    public class Customer
    {
        public int CustomerId, HeightFeet, HeightInch, Weight, HardCardStatus, Updated;
        public string FirstName, MiddleName, LastName, BirthDate, Ssn, DocumentTypeId, DocumentId, Address, Gender, Race, EyeColor, HairColor, ResidencyType;
        public bool IsIndividual, HasHardCard, HasRevocations;
        public int? HardCardTypeID;
        public Cert Certification;
        public List<Lic> Licenses = new List<Lic>();
        public List<Permit> Permits = new List<Permit>();
        public List<Tag> Tags = new List<Tag>();
        public List<Blind> Blinds = new List<Blind>();
        public string Name => FirstName + " " + LastName;
        public DateTime Dob => DateTime.Parse(BirthDate, CultureInfo.InvariantCulture);
    }

    public class Cert { public int CertificationTypeID, Start, End; public string CertificateIdentifier, StateCertificationIssued; }
    public class Lic { public int Id, LicenseTypeId, OrderId, Start, End; public int? Start2, End2; public string Description, LicenseNumber, Duration; }
    public class Permit { public int PermitTypeId; public string PermitTypeName, PermitSeason; public List<Award> Awards = new List<Award>(); }
    public class Award { public int OrderId, Start, End; public string PermitUnitName, UnitType; }
    public class Blind { public int Start, End; public string License, Latitude, Longitude, County, BodyOfWater, LocationDescription; }
    public class CardType { public int HardCardTypeID; public string Name, Description; public bool IsDefault; }
    public class Station { public string Id, Name; public double Mean, Amplitude, Phase; }
    public class Place { public string City, State, StateName, Zip; public double Lat, Lng; }
    public class Bird { public string speciesCode, comName, sciName, locId, locName; public int HoursAgo, howMany; public double lat, lng; }

    public class Tag
    {
        public int Id, LicenseTypeId, SpeciesId, ConfigurationId, OrderId, OrderItemId, TagNumber, Start, End, Deadline, NotchedDays, CountyId;
        public int? FormId, FormResponseId;
        public string SpeciesDescription, Description, BonusDescription, LicenseNumber, ConfirmationNumber, HarvestRecordId, NotchedBy;
        public bool Notched, IsInvalidated;
        public DateTime? NotchedDate, DateCompleted;
    }

    public class Harvest
    {
        public int HarvestRecordID, CustomerID, CountyID, SpeciesID, LandTypeID, WMAID, HarvestTagID;
        public string ConfirmationNumber, DateSubmitted, SpeciesType, LocationName, LandType, DMU, HarvestTime;
        public DateTime HarvestDate;
        public object Answers;
    }

    /// <summary>Everything the server remembers; rebuilt from the seed on start and on /admin/reset.</summary>
    public class State
    {
        public Seed Seed;
        public DateTime Today = DateTime.Today;
        public List<Harvest> Harvests = new List<Harvest>();
        public Dictionary<string, JsonObject> Forms = new Dictionary<string, JsonObject>();
        public Dictionary<int, string> Biometrics = new Dictionary<int, string>();
        public Dictionary<string, int> LoginTokens = new Dictionary<string, int>();
        public List<(string Token, string Type, int CustomerId)> Devices = new List<(string, string, int)>();
        public Dictionary<string, byte[]> Images = new Dictionary<string, byte[]>();
        public int NextHarvest = 5001, NextForm = 1;

        public State()
        {
            using var s = typeof(State).Assembly.GetManifestResourceStream("Servers.seed.json");
            Seed = JsonSerializer.Deserialize<Seed>(s, new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            // Tags notched before the server started carry a harvest record, as if reported then.
            foreach (var c in Seed.Customers)
                foreach (var t in c.Tags.Where(t => t.Notched))
                {
                    var when = Day(t.NotchedDays).AddHours(7.5);
                    AddHarvest(c, t, t.SpeciesId, when, t.CountyId, t.SpeciesDescription, null, null, null, new List<object>()).DateSubmitted = when.ToString("s", CultureInfo.InvariantCulture);
                    t.NotchedDate = t.DateCompleted = when;
                }
        }

        public DateTime Day(int offset) => Today.AddDays(offset);
        public Customer Find(int? id) => Seed.Customers.FirstOrDefault(c => c.CustomerId == id);

        public Harvest AddHarvest(Customer c, Tag tag, int species, DateTime when, int county, string speciesName, string location, string land, string dmu, List<object> answers)
        {
            var h = new Harvest
            {
                HarvestRecordID = NextHarvest++, CustomerID = c.CustomerId, HarvestDate = when, CountyID = county,
                DateSubmitted = DateTime.Now.ToString("s", CultureInfo.InvariantCulture), SpeciesID = species,
                SpeciesType = speciesName, LocationName = location, LandType = land, DMU = dmu, HarvestTagID = tag?.Id ?? 0,
                HarvestTime = when.ToString("M/d/yyyy h:mm tt", CultureInfo.InvariantCulture),
                Answers = new { FormQuestionsAndResponses = answers },
            };
            h.ConfirmationNumber = "GC" + h.HarvestRecordID;
            if (tag != null)
            {
                tag.Notched = true;
                tag.NotchedDate = tag.DateCompleted = DateTime.Now;
                tag.ConfirmationNumber = h.ConfirmationNumber;
                tag.HarvestRecordId = h.HarvestRecordID.ToString();
                tag.FormResponseId = h.HarvestRecordID;
                tag.NotchedBy = c.Name;
            }
            Harvests.Add(h);
            return h;
        }
    }

    public static class Calc
    {
        /// <summary>The apps' ICryptoService: AES-256-CBC, key and IV from PBKDF2-SHA1 (1000 rounds) of "SyteTraKey:"+host.</summary>
        public static string Decrypt(string host, string cipher)
        {
            var (key, iv) = KeyIv(host);
            using var aes = Aes.Create();
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), iv));
        }

        public static string Encrypt(string host, string text)
        {
            var (key, iv) = KeyIv(host);
            using var aes = Aes.Create();
            aes.Key = key;
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv));
        }

        static (byte[], byte[]) KeyIv(string host)
        {
            var bytes = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("SyteTraKey:" + host), Encoding.UTF8.GetBytes("SyteTraSalt"), 1000, HashAlgorithmName.SHA1, 48);
            return (bytes[..32], bytes[32..]);
        }

        public static uint Hash(string s)
        {
            uint h = 2166136261;
            foreach (var ch in s ?? "") h = (h ^ ch) * 16777619;
            return h;
        }

        /// <summary>A striped card-sized PNG whose colours follow the text, e.g. a licence or card id.</summary>
        public static byte[] Png(string text, int w = 240, int h = 150)
        {
            var hash = Hash(text);
            byte r = (byte)(hash >> 16), g = (byte)(hash >> 8), b = (byte)hash;
            var raw = new byte[h * (w * 3 + 1)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * (w * 3 + 1) + 1 + x * 3, shade = y < 24 ? 0 : ((x + y) / 16 % 2 == 0 ? 60 : 120);
                    raw[i] = (byte)Math.Min(255, r / 2 + shade); raw[i + 1] = (byte)Math.Min(255, g / 2 + shade); raw[i + 2] = (byte)Math.Min(255, b / 2 + shade);
                }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Fastest, true)) z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", Be(w).Concat(Be(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] Be(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            var td = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint c = 0xFFFFFFFF;
            foreach (var x in td) { c ^= x; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
            s.Write(Be(data.Length)); s.Write(td); s.Write(Be((int)~c));
        }

        public static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double r = Math.PI / 180, dlat = (lat2 - lat1) * r, dlng = (lng2 - lng1) * r;
            double a = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dlng / 2) * Math.Sin(dlng / 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>Tide height at a time: the station's mean plus a 12.42-hour wave whose range swells over 14.77 days.</summary>
        public static double Tide(Station s, DateTime t)
        {
            double hours = (t - new DateTime(2000, 1, 1)).TotalHours;
            double amp = s.Amplitude * (1 + 0.2 * Math.Cos(2 * Math.PI * hours / (24 * 14.77)));
            return s.Mean + amp * Math.Cos(2 * Math.PI * (hours - s.Phase) / 12.42);
        }

        /// <summary>Station from the seed, or made up from the id's hash.</summary>
        public static Station StationFor(List<Station> known, string id)
        {
            var h = Hash(id);
            return known.FirstOrDefault(s => s.Id == id) ?? new Station
            { Id = id, Name = "Station " + id, Mean = 1 + h % 100 / 100.0, Amplitude = 0.8 + h / 100 % 80 / 100.0, Phase = h / 10000 % 1242 / 100.0 };
        }

        const double Synodic = 29.530588853;
        static readonly string[] Phases = { "New", "Waxing Crescent", "First Quarter", "Waxing Gibbous", "Full", "Waning Gibbous", "Third Quarter", "Waning Crescent" };

        /// <summary>One solunar day: sun times from the sunrise equation, moon from its age in the synodic month.</summary>
        public static object SolunarDay(DateTime date, double lat, double lng, double tz)
        {
            double n = (date.Date - new DateTime(2000, 1, 1)).TotalDays, rad = Math.PI / 180;
            double js = n - lng / 360;
            double m = (357.5291 + 0.98560028 * js) % 360;
            double c = 1.9148 * Math.Sin(m * rad) + 0.02 * Math.Sin(2 * m * rad) + 0.0003 * Math.Sin(3 * m * rad);
            double lambda = (m + c + 180 + 102.9372) % 360;
            double transit = js + 0.0053 * Math.Sin(m * rad) - 0.0069 * Math.Sin(2 * lambda * rad);
            double sinDec = Math.Sin(lambda * rad) * Math.Sin(23.4397 * rad), cosDec = Math.Cos(Math.Asin(sinDec));
            double cosW = (Math.Sin(-0.833 * rad) - Math.Sin(lat * rad) * sinDec) / (Math.Cos(lat * rad) * cosDec);
            // Julian-day offsets from J2000 noon turned into local hours of the day.
            Func<double, double> local = j => ((j - n) * 24 + 12 + tz) % 24 + 24;
            double noon = local(transit) % 24, w = Math.Abs(cosW) <= 1 ? Math.Acos(cosW) / rad / 360 : double.NaN;

            double age = ((2451545 + n - tz / 24 - 2451550.1) % Synodic + Synodic) % Synodic;
            double overhead = (noon + age / Synodic * 24.84) % 24, underfoot = (overhead + 12.42) % 24;
            double rise = (overhead - 6.21 + 24) % 24, set = (overhead + 6.21) % 24;
            return new
            {
                date = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                sunrise = double.IsNaN(w) ? "----" : Clock(local(transit - w)),
                sunset = double.IsNaN(w) ? "----" : Clock(local(transit + w)),
                moonrise = Clock(rise), moonset = Clock(set), moonoverhead = Clock(overhead), moonunderfoot = Clock(underfoot),
                major1period = Period(overhead, 1), major2period = Period(underfoot, 1),
                minor1period = Period(rise, 0.5), minor2period = Period(set, 0.5),
                moonPhasePercentage = Math.Round((1 - Math.Cos(2 * Math.PI * age / Synodic)) / 2 * 100, 1),
                moonPhase = Phases[(int)Math.Floor(age / Synodic * 8 + 0.5) % 8],
            };
        }

        static string Clock(double hours) => DateTime.MinValue.AddMinutes(Math.Round((hours % 24 + 24) % 24 * 60) % 1440).ToString("h:mm tt", CultureInfo.InvariantCulture);
        static string Period(double centre, double half) => Clock(centre - half) + " - " + Clock(centre + half);
    }
}
