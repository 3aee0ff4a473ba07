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

    public bool IsValidCommand(string command)
    {
      if (string.IsNullOrEmpty(command))
        return false;
      foreach (SearchSyntaxCommand supportedCommand in this._supportedCommands)
      {
        if (command.StartsWith(string.Format("{0}:", (object) supportedCommand.Name), StringComparison.OrdinalIgnoreCase))
          return true;
      }
      return false;
    }

    public void Parse(string inputString)
    {
      this.Commands.Clear();
      this.OutputString = inputString;
      if (string.IsNullOrEmpty(inputString) || this._supportedCommands.Count == 0)
        return;
      foreach (string str in inputString.Split(new char[0], StringSplitOptions.RemoveEmptyEntries))
      {
        string[] strArray = str.Split(new char[1]{ SearchSyntax.CommandDelimiter }, StringSplitOptions.RemoveEmptyEntries);
        if (strArray.Length == 2)
        {
          string cmd = strArray[0];
          string data = strArray[1];
          SearchSyntaxCommand syntaxCommand = this._supportedCommands.FirstOrDefault<SearchSyntaxCommand>((Func<SearchSyntaxCommand, bool>) (x => string.Equals(cmd, x.Name, StringComparison.OrdinalIgnoreCase)));
          if (syntaxCommand != null)
          {
            if (!this.Commands.Contains(syntaxCommand))
            {
              syntaxCommand.Value = data;
              this.Commands.Add(syntaxCommand);
            }
            this.OutputString = SearchSyntax.RemoveBlockOccurrencesFromString(this.OutputString, str);
          }
        }
      }
    }

    private static string RemoveBlockOccurrencesFromString(string outputString, string block)
    {
      int num1 = outputString.IndexOf(block, StringComparison.Ordinal);
      int num2 = num1;
      int startIndex = num1 + block.Length;
      for (int index = num1 - 1; index >= 0; --index)
      {
        if (!char.IsWhiteSpace(outputString[index]))
        {
          num2 = index + 1;
          break;
        }
      }
      for (int index = num1 + block.Length; index < outputString.Length; ++index)
      {
        if (!char.IsWhiteSpace(outputString[index]))
        {
          startIndex = index;
          break;
        }
      }
      // A block between two words leaves one space, so "my sc:x docs" gives "my docs".
      string separator = num2 > 0 && startIndex < outputString.Length && !char.IsWhiteSpace(outputString[startIndex]) ? " " : string.Empty;
      return outputString.Remove(num2, startIndex - num2).Insert(num2, separator);
    }
  }
}
