/*
 * A named search command whose Value is filled in by parsing.
 */
namespace Dorrimex.Core
{
  internal abstract class SearchSyntaxCommand
  {
    public abstract string Name { get; }

    public string Value { get; set; }
  }
}
