/*
 * The search command written as "sc:" followed by its value.
 */
namespace Dorrimex.Core
{
  internal class ScSyntaxCommand : SearchSyntaxCommand
  {
    public override string Name
    {
      get
      {
        return "sc";
      }
    }
  }
}
