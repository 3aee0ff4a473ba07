// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// The <c>Message.Attach</c> attached property: <c>[Event E] = [Action M(args)]</c>, several
    /// separated by ';'. When the event fires, M is called on the nearest data context that has it.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (var message in Parser.Parse((string)e.NewValue))
            {
                var eventInfo = d.GetType().GetEvent(message.EventName)
                                ?? throw new ArgumentException($"{d.GetType()} has no event {message.EventName}.");
                var trigger = new Trigger(d, message.MethodName, message.Arguments);
                var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, trigger,
                    typeof(Trigger).GetMethod(nameof(Trigger.Handle)));
                eventInfo.AddEventHandler(d, handler);
            }
        }

        private sealed class Trigger
        {
            private readonly DependencyObject _source;
            private readonly string _methodName;
            private readonly string[] _arguments;

            public Trigger(DependencyObject source, string methodName, string[] arguments)
            {
                _source = source;
                _methodName = methodName;
                _arguments = arguments;
            }

            public async void Handle(object sender, EventArgs e)
            {
                for (var d = _source; d != null; d = LogicalTreeHelper.GetParent(d) ?? (d is Visual ? VisualTreeHelper.GetParent(d) : null))
                {
                    var target = DataContextOf(d);
                    var method = target?.GetType().GetMethods()
                        .FirstOrDefault(m => m.Name == _methodName && m.GetParameters().Length == _arguments.Length);
                    if (method == null)
                    {
                        continue;
                    }

                    var parameters = method.GetParameters();
                    var values = _arguments.Select((a, i) => Resolve(a, parameters[i].ParameterType, e)).ToArray();
                    await ViewModelBinder.InvokeAsync(method, target, values);
                    return;
                }

                throw new InvalidOperationException($"No target found for method {_methodName}.");
            }

            private static object DataContextOf(DependencyObject d) =>
                (d as FrameworkElement)?.DataContext ?? (d as FrameworkContentElement)?.DataContext;

            private object Resolve(string argument, Type type, EventArgs e)
            {
                // Only $datacontext, $source and $eventargs are treated as special here. Other
                // special values that Caliburn.Micro resolves, such as $this or $view, are
                // converted as plain literals in this stub.
                switch (argument.ToLowerInvariant())
                {
                    case "$datacontext":
                        return DataContextOf(_source);
                    case "$source":
                        return _source;
                    case "$eventargs":
                        return e;
                }

                var literal = argument.Length >= 2 && (argument[0] == '\'' || argument[0] == '"') && argument[argument.Length - 1] == argument[0]
                    ? argument.Substring(1, argument.Length - 2)
                    : argument;
                var underlying = Nullable.GetUnderlyingType(type) ?? type;
                if (underlying == typeof(string) || underlying == typeof(object))
                {
                    return literal;
                }

                return underlying.IsEnum
                    ? Enum.Parse(underlying, literal, true)
                    : Convert.ChangeType(literal, underlying, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Reads the <c>Message.Attach</c> syntax.
    /// </summary>
    internal static class Parser
    {
        /// <summary>
        /// Only the full [Event E] = [Action M] form parses in this stub. A bare method name, which
        /// Caliburn.Micro accepts and hooks to the element's default event, throws FormatException
        /// here.
        /// </summary>
        private static readonly Regex MessageRegex = new Regex(
            @"^\s*\[\s*Event\s+(?<event>\w+)\s*\]\s*=\s*\[\s*Action\s+(?<method>\w+)\s*(\((?<args>.*)\))?\s*\]\s*$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Parses <c>[Event E] = [Action M(a, b)]; ...</c> into its events, methods and arguments
        /// (quotes kept on string literals).
        /// </summary>
        public static List<(string EventName, string MethodName, string[] Arguments)> Parse(string text)
        {
            var result = new List<(string EventName, string MethodName, string[] Arguments)>();
            foreach (var part in Split(text, ';').Where(p => p.Length > 0))
            {
                var match = MessageRegex.Match(part);
                if (!match.Success)
                {
                    throw new FormatException($"Cannot parse message \"{part}\".");
                }

                var args = match.Groups["args"].Success ? match.Groups["args"].Value.Trim() : "";
                result.Add((match.Groups["event"].Value, match.Groups["method"].Value,
                    args.Length == 0 ? new string[0] : Split(args, ',').ToArray()));
            }

            return result;
        }

        /// <summary>
        /// Splits on the separator outside quoted literals and trims each part.
        /// </summary>
        private static IEnumerable<string> Split(string text, char separator)
        {
            var current = new StringBuilder();
            char quote = '\0';
            foreach (var c in text)
            {
                if (quote == '\0' && c == separator)
                {
                    yield return current.ToString().Trim();
                    current.Clear();
                    continue;
                }

                if (c == '\'' || c == '"')
                {
                    quote = quote == '\0' ? c : quote == c ? '\0' : quote;
                }

                current.Append(c);
            }

            yield return current.ToString().Trim();
        }
    }
}
