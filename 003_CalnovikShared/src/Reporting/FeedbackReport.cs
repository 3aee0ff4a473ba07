using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calnovik.Shared.Reporting
{
    /// <summary> Encapsulates a feedback report. </summary>
    [JsonConverter(typeof(FeedbackReportJsonConverter))]
    public abstract class FeedbackReportBase
    {
        /// <summary> Gets the report type. </summary>
        public abstract FeedbackReportType Type { get; }

        /// <summary> Gets a user-friendly title for this feedback report. </summary>
        public abstract string GetReportTitle();

        /// <summary> Gets the report-specific message. </summary>
        protected abstract string GetSpecificReportText();

        /// <summary> Gets or sets a topic / title suitable to embed in an email subject. </summary>
        public string Subject { get; set; }

        /// <summary> Gets or sets this report's message. </summary>
        public string Message { get; set; }

        /// <summary> Gets or sets an optional email sender. </summary>
        public string Email { get; set; }

        /// <summary> Gets or set an optional metrics packet holding current application information. </summary>
        public MetricsPacket MetricsPacket { get; set; }

        /// <summary> Gets or sets an optional attachment to include with this report. </summary>
        public byte[] ZippedAttachment { get; set; }

        /// <summary> Gets a plain text representation of the current report. </summary>
        public string GetReportText()
        {
            var text = new StringBuilder();

            // The application info block is written only when a metrics packet is attached, and
            // always comes first.
            if (this.MetricsPacket != null)
            {
                text.AppendLine("[Application Info]");
                text.AppendLine(GetApplicationInfoText());
                text.AppendLine();
            }

            text.AppendLine("[Report]");
            text.AppendLine($"Type: {this.Type}");

            if (!string.IsNullOrEmpty(this.Subject))
            {
                text.AppendLine();
                text.AppendLine("[Subject]");
                text.AppendLine(this.Subject);
            }

            if (!string.IsNullOrEmpty(this.Message))
            {
                text.AppendLine();
                text.AppendLine("[Message]");
                text.AppendLine(this.Message);
            }

            if (!string.IsNullOrEmpty(this.Email))
            {
                text.AppendLine();
                text.AppendLine("[Email]");
                text.AppendLine(this.Email);
            }

            // Subclasses may return null or empty here, as the translation report does, and then
            // no extra block is added.
            string reportSpecificText = this.GetSpecificReportText();
            if (!string.IsNullOrEmpty(reportSpecificText))
            {
                text.AppendLine();
                // Append rather than AppendLine, because the specific text may already end with
                // its own line break before the trailing blank line.
                text.Append(reportSpecificText);
                text.AppendLine();
            }

            return text.ToString();
        }

        private string GetApplicationInfoText()
        {
            // Dump properties using reflection.
            StringBuilder sb = new StringBuilder();
            // Reflection lists every public property of the runtime type, so subclass counters
            // such as the Dorrimex ones appear alongside the base fields.
            System.Reflection.PropertyInfo[] properties = this.MetricsPacket.GetType().GetProperties();

            for (int i = 0; i < properties.Length; ++i)
            {
                sb.AppendFormat("{0}: {1}", properties[i].Name, properties[i].GetValue(this.MetricsPacket));
                // No line break after the last property, because the caller adds one with
                // AppendLine.
                if (i != properties.Length - 1)
                {
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }
    }

    /// <summary> Encapsulates a feedback report. </summary>
    public class FeedbackReport : FeedbackReportBase
    {
        /// <summary> Report type. </summary>
        public override FeedbackReportType Type => FeedbackReportType.Feedback;

        /// <summary> Gets a value indicating whether the feedback is positive. </summary>
        public bool IsPositive { get; set; }

        /// <summary> Gets a user-friendly title for this feedback report. </summary>
        public override string GetReportTitle()
        {
            // A default instance reads as negative feedback, since IsPositive starts false.
            if (!this.IsPositive)
            {
                return "Negative feedback";
            }

            return "Positive feedback";
        }

        /// <summary> Gets the report-specific message. </summary>
        protected override string GetSpecificReportText() => $"Feedback: {(this.IsPositive ? "Positive" : "Negative")}";
    }

    /// <summary> Encapsulates a problem report. </summary>
    public class ProblemReport : FeedbackReportBase
    {
        /// <summary> Gets a value indicating whether this report was auto-generated. </summary>
        public bool IsAutoGenerated { get; set; }

        /// <summary> Gets an optional exception stack trace. </summary>
        public string StackTrace { get; set; }

        /// <summary> Report type. </summary>
        public override FeedbackReportType Type => FeedbackReportType.Problem;

        /// <summary> Gets a user-friendly title for this feedback report. </summary>
        public override string GetReportTitle()
        {
            // A subject made only of whitespace gives the plain "Problem" title.
            string subject = this.Subject?.Trim();
            if (string.IsNullOrEmpty(subject))
            {
                return "Problem";
            }

            return $"Problem ({subject})";
        }

        /// <summary> Gets the report-specific message. </summary>
        protected override string GetSpecificReportText()
        {
            var text = new StringBuilder();
            text.AppendLine($"IsAutoGenerated: {this.IsAutoGenerated}");
            if (!string.IsNullOrEmpty(this.StackTrace))
            {
                text.AppendLine();
                text.AppendLine("[Stack Trace]");
                text.AppendLine(this.StackTrace);
            }

            return text.ToString();
        }
    }

    /// <summary> Encapsulates a translation report. </summary>
    public class TranslationReport : FeedbackReportBase
    {
        /// <summary> Report type. </summary>
        public override FeedbackReportType Type => FeedbackReportType.Translation;

        /// <summary> Gets or sets the language. </summary>
        public string Language { get; set; }

        /// <summary> Gets a user-friendly title for this feedback report. </summary>
        public override string GetReportTitle()
        {
            if (!string.IsNullOrEmpty(this.Language))
            {
                return this.Language + " translation";
            }

            return "Translation";
        }

        /// <summary> Gets the report-specific message. </summary>
        protected override string GetSpecificReportText() => null;
    }

    /// <summary> Specifies all internally supported report types. </summary>
    public enum FeedbackReportType : int
    {
        /// <summary> Problem report. </summary>
        Problem = 0,
        /// <summary> Feedback report. </summary>
        Feedback = 1,
        /// <summary> Text translation report. </summary>
        Translation = 2
    }

    /// <summary> Defines the JSON converter responsible for deserializing a relevant instance of the <see cref="FeedbackReportBase" /> type. </summary>
    public class FeedbackReportJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is buffered first so that the Type field can be read before the
            // concrete report class is chosen.
            JObject jo = JObject.Load(reader);
            // Parsing ignores case and accepts either the enum name or its number; a missing Type
            // field gives null, fails the parse and throws below.
            if (System.Enum.TryParse<FeedbackReportType>(jo["Type"]?.ToString(), true, out FeedbackReportType key))
            {
                FeedbackReportBase report;
                switch (key)
                {
                    case FeedbackReportType.Problem:
                        report = new ProblemReport();
                        break;
                    case FeedbackReportType.Feedback:
                        report = new FeedbackReport();
                        break;
                    case FeedbackReportType.Translation:
                        report = new TranslationReport();
                        break;
                    // A number outside the defined members still parses as an enum value, so it is
                    // rejected here.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // Populate fills the chosen instance from a fresh reader over the buffered object,
                // so it never reaches this converter again.
                serializer.Populate(jo.CreateReader(), report);
                return report;
            }

            // The parameter name comes from nameof(jo.Type), which yields "Type".
            throw new System.ArgumentException("Invalid key value.", nameof(jo.Type));
        }

        public override bool CanConvert(System.Type objectType) => (typeof(FeedbackReportBase)).IsAssignableFrom(objectType);

        /// <summary>
        /// Writing is never routed here, so the default serializer handles output and WriteJson is
        /// not reached.
        /// </summary>
        public override bool CanWrite => false;
    }
}
