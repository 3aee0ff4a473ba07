/*
 * Splits a search string into recognised "name:value" commands and the remaining free text. Parse
 * records each supported command it finds and stores the value on the command instance itself. It
 * then strips that token from OutputString, so only the plain search words remain.
 */
using Dorrimex.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrimex.Core
{
  internal class SearchSyntax
  {
    public const char CommandDelimiter = ':';
    private readonly HashSet<SearchSyntaxCommand> _supportedCommands;

    public HashSet<SearchSyntaxCommand> Commands { get; } = new HashSet<SearchSyntaxCommand>();

    public string OutputString { get; private set; } = string.Empty;

    public SearchSyntax(IEnumerable<SearchSyntaxCommand> supportedCommands)
    {
      this._supportedCommands = new HashSet<SearchSyntaxCommand>(supportedCommands);
    }

    /// <summary>
    /// A case-insensitive prefix test: "SC:foo" and "sc:" pass, but "scx:1" and "sc" do not.
    /// </summary>
    public bool IsValidCommand(string command)
    {
      if (string.IsNullOrEmpty(command))
        return false;
      foreach (SearchSyntaxCommand supportedCommand in this._supportedCommands)
      {
        if (command.StartsWith(string.Format("{0}:", supportedCommand.Name), StringComparison.OrdinalIgnoreCase))
          return true;
      }
      return false;
    }

    public void Parse(string inputString)
    {
      // Each parse starts from scratch. With no input or no supported commands, the whole input
      // becomes the output.
      this.Commands.Clear();
      this.OutputString = inputString;
      if (string.IsNullOrEmpty(inputString) || this._supportedCommands.Count == 0)
        return;
      foreach (string word in inputString.Split(new char[0], StringSplitOptions.RemoveEmptyEntries))
      {
        // Splitting on the colon drops empty pieces, so only tokens with exactly two pieces count.
        // "sc:x" qualifies, while "sc:" and "a:b:c" do not, and ":sc:x" is read as "sc" with value
        // "x".
        string[] parts = word.Split(new char[1]{ SearchSyntax.CommandDelimiter }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2)
        {
          string cmd = parts[0];
          string data = parts[1];
          SearchSyntaxCommand syntaxCommand = this._supportedCommands.FirstOrDefault(x => string.Equals(cmd, x.Name, StringComparison.OrdinalIgnoreCase));
          if (syntaxCommand != null)
          {
            // When a command repeats, the first value is kept, but every occurrence is still
            // removed from the output.
            if (!this.Commands.Contains(syntaxCommand))
            {
              syntaxCommand.Value = data;
              this.Commands.Add(syntaxCommand);
            }
            this.OutputString = SearchSyntax.RemoveBlockOccurrencesFromString(this.OutputString, word);
          }
        }
      }
    }

    private static string RemoveBlockOccurrencesFromString(string outputString, string block)
    {
      // Only the first ordinal occurrence is removed, together with the whitespace on both sides
      // of it; for example, "sc:x   docs" gives "docs".
      int blockStart = outputString.IndexOf(block, StringComparison.Ordinal);
      int removeStart = blockStart;
      int removeEnd = blockStart + block.Length;
      for (int index = blockStart - 1; index >= 0; --index)
      {
        if (!char.IsWhiteSpace(outputString[index]))
        {
          removeStart = index + 1;
          break;
        }
      }
      for (int index = blockStart + block.Length; index < outputString.Length; ++index)
      {
        if (!char.IsWhiteSpace(outputString[index]))
        {
          removeEnd = index;
          break;
        }
      }
      // A block between two words leaves one space, so "my sc:x docs" gives "my docs".
      string separator = removeStart > 0 && removeEnd < outputString.Length && !char.IsWhiteSpace(outputString[removeEnd]) ? " " : string.Empty;
      return outputString.Remove(removeStart, removeEnd - removeStart).Insert(removeStart, separator);
    }
  }
}
