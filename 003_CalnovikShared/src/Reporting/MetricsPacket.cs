using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calnovik.Shared.Reporting
{
    /// <summary> Encapsulates a metrics packet. </summary>
    [JsonConverter(typeof(MetricsPacketJsonConverter))]
    public abstract class MetricsPacket
    {
        /// <summary> Gets the unique app ID. </summary>
        public abstract byte AppId { get; }

        /// <summary> Gets the user-friendly application name. </summary>
        public abstract string AppName { get; }

        /// <summary> Initializes a new instance of the <see cref="MetricsPacket"/> class. </summary>
        protected MetricsPacket()
        {
            // Date is get-only, so it keeps the creation time and is not taken from the JSON
            // during Populate.
            this.Date = DateTimeOffset.UtcNow;
        }

        /// <summary> Gets the UTC date when this metrics packet was created. </summary>
        public DateTimeOffset Date { get; }

        /// <summary> Gets or sets the application language. </summary>
        public string AppLanguage { get; set; }

        /// <summary> Gets or sets the application version. </summary>
        public string AppVersion { get; set; }

        /// <summary> Gets or sets the application code level. </summary>
        public string AppCodeLevel { get; set; }

        /// <summary> Gets or sets the OS version. </summary>
        public string OsVersion { get; set; }

        /// <summary> Gets or sets the OS language. </summary>
        public string OsLanguage { get; set; }

        /// <summary> Gets or sets a value indicating whether the OS is 64-bit. </summary>
        public bool IsOs64Bit { get; set; }

        /// <summary> Gets or sets the unique machine id. </summary>
        public Guid MachineId { get; set; }

        /// <summary> Gets or sets the ip address. </summary>
        public string IpAddress { get; set; }
    }

    /// <summary> Defines the JSON converter responsible for deserializing a relevant instance of the <see cref="MetricsPacket" /> type. </summary>
    public class MetricsPacketJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A report sent without a metrics packet holds null here: it reads back as no packet.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jo = JObject.Load(reader);
            // AppId is read as text and must parse as a byte; a missing or non-numeric value
            // throws the ArgumentException below.
            if (byte.TryParse(jo["AppId"]?.ToString(), out byte key))
            {
                MetricsPacket packet;
                switch (key)
                {
                    // Only Dorrimex packets can be rebuilt; every other application ID is rejected with
                    // ArgumentOutOfRangeException.
                    case 2:
                        packet = new DorrimexMetricsPacket();
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // Get-only members such as AppId and AppName are not written by Populate, so they
                // keep the values fixed by the concrete class.
                serializer.Populate(jo.CreateReader(), packet);
                return packet;
            }

            throw new System.ArgumentException("Invalid key value.", "AppId");
        }

        public override bool CanConvert(System.Type objectType) => (typeof(MetricsPacket)).IsAssignableFrom(objectType);

        public override bool CanWrite => false;
    }
}
